/*
 * Carries one cancellation-search hit as only its id. PaymentCancellation looks up the full record
 * through this object's own context on every read, and yields null when none matches.
 */
using ClassLibrary.Entities.DataAccessLayer;
using ClassLibrary.Entities.Models;
using System.Linq;

namespace ClassLibrary.Service.PaymentCancellationInformationModule.Models
{
    public class PaymentCancellationInformationSearchDataVM
    {
        private DatabaseContext db = new DatabaseContext();

        public int PaymentCancellationId { get; set; }

        public PaymentCancellation PaymentCancellation => db.PaymentCancellations.Where(p => p.PaymentCancellationId == PaymentCancellationId).FirstOrDefault();
    }
}
