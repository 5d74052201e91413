/*
 * One payment information search result: it keeps a PaymentId, and Payment looks that payment up
 * in its own DatabaseContext on every read.
 */
using ClassLibrary.Entities.DataAccessLayer;
using ClassLibrary.Entities.Models;
using System.Linq;

namespace ClassLibrary.Service.PaymentInformationModule.Models
{
    public class PaymentInformationSearchDataVM
    {
        private DatabaseContext db = new DatabaseContext();

        public int PaymentId { get; set; }
        public Payment Payment { get { return db.Payments.Where(p => p.PaymentId == PaymentId).FirstOrDefault(); } }
    }
}
