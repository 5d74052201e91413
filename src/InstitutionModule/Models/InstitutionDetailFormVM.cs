/*
 * Holds an institution's details for a view, with its branches nested as a list of
 * InstitutionDetailFormDetailInstitutionBranchVM items. The Display names supply labels that
 * GeneralHelper.DisplayName can read.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace ClassLibrary.Service.InstitutionModule.Models
{
    /// <summary>
    /// ViewModel untuk detail Institution
    /// </summary>
    public class InstitutionDetailFormVM
    {
        /// <summary>
        /// Has no Required attribute, and as an int it stays 0 until set.
        /// </summary>
        [Display(Name = "Institution Id")]
        public int InstitutionId { get; set; }

        [Required]
        [Display(Name = "Nama Yayasan / Lembaga")]
        public string InstitutionName { get; set; }

        [Required]
        [Display(Name = "Alamat")]
        public string Address { get; set; }

        [Display(Name = "Telepon")]
        public string Telephone { get; set; }

        [Display(Name = "Fax")]
        public string Fax { get; set; }

        [Display(Name = "Situs Web")]
        public string Website { get; set; }

        [Display(Name = "Email")]
        public string Email { get; set; }

        [Display(Name = "Kode Pos")]
        public string PostalCode { get; set; }

        [Required]
        [Display(Name = "Provinsi")]
        public string Province { get; set; }

        [Required]
        [Display(Name = "Kabupaten / Kota")]
        public string City { get; set; }

        [Required]
        [Display(Name = "Kecamatan")]
        public string District { get; set; }

        [Display(Name = "Desa / Kelurahan")]
        public string Region { get; set; }

        /// <summary>
        /// Branch rows of this institution; an institution with no branches is represented by an
        /// empty list rather than null.
        /// </summary>
        public List<InstitutionDetailFormDetailInstitutionBranchVM> InstitutionDetailFormDetailInstitutionBranchVMs { get; set; }

        public InstitutionDetailFormVM()
        {
            // Starting with an empty list lets callers add branches, and lets views loop over
            // them, without a null check.
            InstitutionDetailFormDetailInstitutionBranchVMs = new List<InstitutionDetailFormDetailInstitutionBranchVM>();
        }
    }
}
