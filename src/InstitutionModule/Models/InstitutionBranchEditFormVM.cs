/*
 * Holds the fields of an institution branch edit form, along with the parent Institution entity.
 * Its DataAnnotations drive MVC model validation and supply the labels that
 * GeneralHelper.DisplayName reads.
 */
using ClassLibrary.Entities.Models;
using System.ComponentModel.DataAnnotations;

namespace ClassLibrary.Service.InstitutionModule.Models
{
    /// <summary>
    /// ViewModel for edit InstitutionBranch
    /// </summary>
    public class InstitutionBranchEditFormVM
    {
        /// <summary>
        /// Has no Required attribute, and as an int it defaults to 0 when unset.
        /// </summary>
        [Display(Name = "Institution Branch Id")]
        public int InstitutionBranchId { get; set; }

        /// <summary>
        /// Required fields fail validation when left empty, while Telephone, Fax, Website, Email,
        /// PostalCode and Region stay optional.
        /// </summary>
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

        [Required]
        [Display(Name = "Aktif")]
        public bool IsActive { get; set; }

        /// <summary>
        /// Parent Institution entity; it has no Display attribute, so GeneralHelper.DisplayName
        /// falls back to the name Institution.
        /// </summary>
        public Institution Institution { get; set; }
    }
}
