/*
 * Holds the filters and one page of results for the payment-cancellation search, with paging
 * settings from SearchFormVM. The service narrows its query by each filter that is filled in and
 * stores the hits in Results.
 */
using ClassLibrary.Service.Models;
using PagedList;
using System;
using System.ComponentModel.DataAnnotations;

namespace ClassLibrary.Service.PaymentCancellationInformationModule.Models
{
    public class PaymentCancellationInformationSearchFormVM : SearchFormVM
    {
        [Display(Name = "Nama Siswa")]
        public string StudentName { get; set; }

        [Display(Name = "NIS")]
        public string IdentificationNumber { get; set; }

        [Display(Name = "NISN")]
        public string NationalIdentificationNumber { get; set; }

        /// <summary>
        /// Only the calendar day is used; any time part is dropped and the whole day is matched.
        /// </summary>
        [Display(Name = "Tanggal Pembayaran"), DataType(DataType.Date)]
        public DateTime? PaymentDate { get; set; }

        /// <summary>
        /// Matched in the same whole-day way as the payment date.
        /// </summary>
        [Display(Name = "Tanggal Pembatalan Pembayaran"), DataType(DataType.Date)]
        public DateTime? PaymentCancellationDate { get; set; }

        /// <summary>
        /// Compared against the payment id of the cancellation.
        /// </summary>
        [Display(Name = "Nomor Kwitansi")]
        public int? ReceiptNumber { get; set; }

        [Display(Name = "Petugas Pembayaran")]
        public string PaymentOfficerName { get; set; }

        [Display(Name = "Petugas Pembatalan Pembayaran")]
        public string PaymentCancellationOfficerName { get; set; }

        [Display(Name = "Nama Biaya Pendidikan")]
        public string EducationCostName { get; set; }

        /// <summary>
        /// Set by the search as a page of hits. It stays null until the search has run.
        /// </summary>
        public IPagedList<PaymentCancellationInformationSearchDataVM> Results { get; set; }
    }
}
