/*
 * Holds the filters and one page of results for a payment search, with paging settings from
 * SearchFormVM. Unlike the cancellation search form, it has no filter for cancellation date or
 * cancellation officer.
 */
using ClassLibrary.Service.Models;
using PagedList;
using System;
using System.ComponentModel.DataAnnotations;

namespace ClassLibrary.Service.PaymentCancellationModule.Models
{
    public class PaymentSearchFormVM : SearchFormVM
    {
        [Display(Name = "Nama Siswa")]
        public string StudentName { get; set; }

        [Display(Name = "NIS")]
        public string IdentificationNumber { get; set; }

        [Display(Name = "NISN")]
        public string NationalIdentificationNumber { get; set; }

        /// <summary>
        /// Nullable, so the date can be left unset instead of holding DateTime's default value.
        /// </summary>
        [Display(Name = "Tanggal Pembayaran"), DataType(DataType.Date)]
        public DateTime? PaymentDate { get; set; }

        /// <summary>
        /// Nullable, so it can be left unset rather than defaulting to zero.
        /// </summary>
        [Display(Name = "Nomor Kwitansi")]
        public int? ReceiptNumber { get; set; }

        [Display(Name = "Petugas Pembayaran")]
        public string PaymentOfficerName { get; set; }

        [Display(Name = "Nama Biaya Pendidikan")]
        public string EducationCostName { get; set; }

        /// <summary>
        /// Holds the current page of hits, and is null until it is assigned.
        /// </summary>
        public IPagedList<PaymentSearchDataVM> Results { get; set; }
    }
}
