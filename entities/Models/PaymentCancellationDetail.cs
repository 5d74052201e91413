using System.ComponentModel.DataAnnotations;

namespace ClassLibrary.Entities.Models
{
    /// <summary>
    /// A copy of one line of a cancelled payment; names are kept as text, since the cost may
    /// change or go later.
    /// </summary>
    public class PaymentCancellationDetail
    {
        public int PaymentCancellationDetailId { get; set; }

        [Display(Name = "Tahun Ajaran")]
        public string EducationYearName { get; set; }

        [Display(Name = "Tingkat Kelas")]
        public string ClassLevelName { get; set; }

        [Display(Name = "Biaya Pendidikan")]
        public string EducationCostName { get; set; }

        [Display(Name = "Biaya")]
        public decimal CostAmount { get; set; }

        [Display(Name = "Pembayaran Sebelumnya")]
        public decimal PreviousPaymentAmount { get; set; }

        [Display(Name = "Tagihan")]
        public decimal BillAmount { get; set; }

        [Display(Name = "Pembayaran")]
        public decimal PaymentAmount { get; set; }

        /// <summary>
        /// The cancellation it belongs to (required).
        /// </summary>
        public virtual PaymentCancellation PaymentCancellation { get; set; }
    }
}
