/*
 * Holds one school's contact and address fields and an active flag. It links each school to one
 * educational level and one institution branch. The Display names are the labels shown for the
 * fields on forms. Its key is the SchoolId that CreateSchool returns, which the education year
 * forms then carry as their SchoolId. The example creates one school and passes the ids of its
 * level and branch.
 */
using System.ComponentModel.DataAnnotations;

namespace ClassLibrary.Entities.Models
{
    /// <summary>
    /// A school of an institution branch, teaching one educational level.
    /// </summary>
    public class School
    {
        public int SchoolId { get; set; }

        [Display(Name = "Nama")]
        public string Name { get; set; }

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
        /// Through this level, the education year form can list the school's class levels.
        /// </summary>
        [Display(Name = "Jenjang Pendidikan")]
        public virtual EducationalLevel EducationalLevel { get; set; }

        [Display(Name = "Cabang Yayasan / Lembaga")]
        public virtual InstitutionBranch InstitutionBranch { get; set; }
    }
}
