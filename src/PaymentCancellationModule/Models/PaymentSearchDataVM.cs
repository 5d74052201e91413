/*
 * One payment search result: it stores only PaymentId, and Payment queries its own DatabaseContext
 * for that row each time it is read.
 */
using ClassLibrary.Entities.DataAccessLayer;
using ClassLibrary.Entities.Models;
using System.Linq;

namespace ClassLibrary.Service.PaymentCancellationModule.Models
{
    public class PaymentSearchDataVM
    {
        private DatabaseContext db = new DatabaseContext();
        
        public int PaymentId { get; set; }
        public Payment Payment { get { return db.Payments.Where(p => p.PaymentId == PaymentId).FirstOrDefault(); } }
    }
}
