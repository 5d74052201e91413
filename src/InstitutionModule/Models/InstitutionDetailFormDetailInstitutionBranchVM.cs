/*
 * Describes one branch row shown in an institution's detail view, and InstitutionDetailFormVM
 * holds a list of these. Its fields mirror the branch edit form except for the parent Institution
 * reference.
 */
using System.ComponentModel.DataAnnotations;

namespace ClassLibrary.Service.InstitutionModule.Models
{
    /// <summary>
    /// ViewModel untuk detail InstitutionBranch
    /// </summary>
    public class InstitutionDetailFormDetailInstitutionBranchVM
    {
        /// <summary>
        /// Plain int key with no Required attribute, so it defaults to 0 when unset.
        /// </summary>
        [Display(Name = "Institution Branch Id")]
        public int InstitutionBranchId { get; set; }

        [Required]
        [Display(Name = "Nama Cabang Yayasan / Lembaga")]
        public string InstitutionBranchName { get; set; }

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
        /// Among these view models, IsActive appears only on the branch ones, which lets the detail
        /// list show each branch's active state.
        /// </summary>
        [Required]
        [Display(Name = "Aktif")]
        public bool IsActive { get; set; }
    }
}
