/*
 * Search criteria and paged results for payment information. PaymentInformationService.GetPayment
 * reads these fields, adding one filter for each field that is set, and writes the matching page
 * into Results.
 */
using ClassLibrary.Entities.DataAccessLayer;
using ClassLibrary.Entities.Models;
using ClassLibrary.Service.Models;
using PagedList;
using System;
using System.ComponentModel.DataAnnotations;

namespace ClassLibrary.Service.PaymentInformationModule.Models
{
    public class PaymentInformationSearchFormVM : SearchFormVM
    {
        [Display(Name = "Nama Siswa")]
        public string StudentName { get; set; }
        [Display(Name = "NIS")]
        public string IdentificationNumber { get; set; }
        [Display(Name = "NISN")]
        public string NationalIdentificationNumber { get; set; }
        /// <summary>
        /// GetPayment matches the whole calendar day of this value and ignores any time part.
        /// </summary>
        [Display(Name = "Tanggal Pembayaran")]
        [DataType(DataType.Date)]
        public DateTime? PaymentDate { get; set; }
        /// <summary>
        /// Matched against PaymentId, since the receipt number is the payment id.
        /// </summary>
        [Display(Name = "Nomor Kwitansi")]
        public int? ReceiptNumber { get; set; }
        [Display(Name = "Petugas Pembayaran")]
        public string PaymentOfficerName { get; set; }
        /// <summary>
        /// Matches payments where any detail's cost name contains this text.
        /// </summary>
        [Display(Name = "Nama Biaya Pendidikan")]
        public string EducationCostName { get; set; }
        public IPagedList<PaymentInformationSearchDataVM> Results { get; set; }
    }
}
