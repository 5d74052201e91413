using System.ComponentModel.DataAnnotations;

namespace ClassLibrary.Entities.Models
{
    /// <summary>
    /// One line of a payment: what was paid towards one education cost, with the cost and the
    /// amounts already paid and outstanding at the time.
    /// </summary>
    public class PaymentDetail
    {
        public int PaymentDetailId { get; set; }

        [Display(Name = "Biaya")]
        public decimal CostAmount { get; set; }

        [Display(Name = "Pembayaran Sebelumnya")]
        public decimal PreviousPaymentAmount { get; set; }

        [Display(Name = "Tagihan")]
        public decimal BillAmount { get; set; }

        [Display(Name = "Pembayaran")]
        public decimal PaymentAmount { get; set; }

        /// <summary>
        /// The payment it belongs to (required; deleted with it).
        /// </summary>
        public virtual Payment Payment { get; set; }

        [Display(Name = "Biaya Pendidikan")]
        public virtual EducationCost EducationCost { get; set; }
    }
}
