/*
 * Holds one branch's name, contact and address fields, an active flag and an optional link to its
 * institution. The link maps to a nullable foreign key with no cascade. Schools point at a branch
 * one-way, so a branch object carries no list of its schools.
 */
using System.ComponentModel.DataAnnotations;

namespace ClassLibrary.Entities.Models
{
    /// <summary>
    /// A branch of the institution; schools belong to a branch.
    /// </summary>
    public class InstitutionBranch
    {
        public int InstitutionBranchId { get; set; }

        [Display(Name = "Nama Cabang")]
        public string InstitutionBranchName { get; set; }

        [Display(Name = "Alamat")]
        public string Address { get; set; }

        [Display(Name = "Telepon")]
        public string Telephone { get; set; }

        [Display(Name = "Fax")]
        public string Fax { get; set; }

        [Display(Name = "Website")]
        public string Website { get; set; }

        [Display(Name = "Email")]
        public string Email { get; set; }

        [Display(Name = "Kode Pos")]
        public string PostalCode { get; set; }

        [Display(Name = "Provinsi")]
        public string Province { get; set; }

        [Display(Name = "Kota / Kabupaten")]
        public string City { get; set; }

        [Display(Name = "Kecamatan")]
        public string District { get; set; }

        [Display(Name = "Kelurahan / Desa")]
        public string Region { get; set; }

        [Display(Name = "Aktif")]
        public bool IsActive { get; set; }

        /// <summary>
        /// Virtual for lazy loading; null when the branch is linked to no institution.
        /// </summary>
        [Display(Name = "Yayasan / Lembaga")]
        public virtual Institution Institution { get; set; }
    }
}
