using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace ClassLibrary.Entities.Models
{
    /// <summary>
    /// The record of a cancelled payment: a copy of the payment (which is deleted) with the
    /// reason, date and officer of the cancellation.
    /// </summary>
    public class PaymentCancellation
    {
        public PaymentCancellation()
        {
            PaymentCancellationDetails = new List<PaymentCancellationDetail>();
        }

        public int PaymentCancellationId { get; set; }

        /// <summary>
        /// The id (receipt number) of the cancelled payment; a plain number, as the payment row
        /// is deleted.
        /// </summary>
        [Display(Name = "Nomor Kwitansi")]
        public int PaymentId { get; set; }

        [Display(Name = "Tanggal Pembayaran")]
        public DateTime PaymentDate { get; set; }

        [Display(Name = "Tanggal Pembatalan")]
        public DateTime PaymentCancellationDate { get; set; }

        [Display(Name = "Uang Diterima")]
        public decimal MoneyReceivedAmount { get; set; }

        [Display(Name = "Catatan")]
        public string Notes { get; set; }

        [Display(Name = "Alasan Pembatalan")]
        public string CancellationReason { get; set; }

        [Display(Name = "Siswa")]
        public virtual Student Student { get; set; }

        [Display(Name = "Petugas Pembayaran")]
        public virtual User PaymentOfficer { get; set; }

        [Display(Name = "Petugas Pembatalan")]
        public virtual User PaymentCancellationOfficer { get; set; }

        public virtual ICollection<PaymentCancellationDetail> PaymentCancellationDetails { get; set; }
    }
}
