using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace ClassLibrary.Entities.Models
{
    /// <summary>
    /// A payment by a student, received by a payment officer; PaymentId is the receipt number.
    /// </summary>
    public class Payment
    {
        public Payment()
        {
            PaymentDetails = new List<PaymentDetail>();
        }

        public int PaymentId { get; set; }

        [Display(Name = "Tanggal Pembayaran")]
        public DateTime PaymentDate { get; set; }

        [Display(Name = "Uang Diterima")]
        public decimal MoneyReceivedAmount { get; set; }

        [Display(Name = "Catatan")]
        public string Notes { get; set; }

        [Display(Name = "Siswa")]
        public virtual Student Student { get; set; }

        [Display(Name = "Petugas Pembayaran")]
        public virtual User PaymentOfficer { get; set; }

        /// <summary>
        /// One line per cost paid; the lines are deleted with the payment (cascade).
        /// </summary>
        public virtual ICollection<PaymentDetail> PaymentDetails { get; set; }
    }
}
