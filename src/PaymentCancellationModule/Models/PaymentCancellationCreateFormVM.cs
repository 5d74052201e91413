/*
 * Holds the two inputs for cancelling a payment, the receipt's PaymentId and a reason, and both
 * are marked required for validation.
 */
using System.ComponentModel.DataAnnotations;

namespace ClassLibrary.Service.PaymentCancellationModule.Models
{
    public class PaymentCancellationCreateFormVM
    {
        [Required]
        [Display(Name = "No Kwitansi")]
        public int PaymentId { get; set; }
        [Required]
        [Display(Name = "Alasan Pembatalan")]
        public string CancellationReason { get; set; }
    }
}
