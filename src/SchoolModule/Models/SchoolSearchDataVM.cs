/*
 * Represents one row of a school search result, carrying the related level and branch as entity
 * objects rather than ids.
 */
using ClassLibrary.Entities.Models;
using System;
using System.ComponentModel.DataAnnotations;

namespace ClassLibrary.Service.SchoolModule.Models
{
    public class SchoolSearchDataVM
    {
        /// <summary>
        /// Starts both related objects as new empty entities. A fresh row then has non-null
        /// EducationalLevel and InstitutionBranch until they are replaced, so reading their members
        /// doesn't hit a null reference.
        /// </summary>
        public SchoolSearchDataVM()
        {
            EducationalLevel = new EducationalLevel();
            InstitutionBranch = new InstitutionBranch();
        }

        [Display(Name = "Sekolah Id")]
        public int SchoolId { get; set; }

        [Required]
        [Display(Name = "Nama Sekolah")]
        public String Name { get; set; }

        /// <summary>
        /// Holds the whole entity, so a view can show its Name without another lookup.
        /// </summary>
        [Required]
        [Display(Name = "Jenjang Pendidikan")]
        public EducationalLevel EducationalLevel { get; set; }

        [Required]
        [Display(Name = "Alamat")]
        public String Address { get; set; }

        [Display(Name = "Telepon")]
        public String Telephone { get; set; }

        [Display(Name = "Fax")]
        public String Fax { get; set; }

        [Display(Name = "Situs Web")]
        public String Website { get; set; }

        [Display(Name = "Email")]
        public String Email { get; set; }

        [Display(Name = "Kode Pos")]
        public String PostalCode { get; set; }

        [Required]
        [Display(Name = "Provinsi")]
        public String Province { get; set; }

        [Required]
        [Display(Name = "Kabupaten / Kota")]
        public String City { get; set; }

        [Required]
        [Display(Name = "Kecamatan")]
        public String District { get; set; }

        [Display(Name = "Desa / Kelurahan")]
        public String Region { get; set; }

        [Required]
        [Display(Name = "Aktif")]
        public Boolean IsActive { get; set; }

        /// <summary>
        /// Holds the whole entity, so a view can show the branch name directly.
        /// </summary>
        [Required]
        [Display(Name = "Cabang Yayasan / Lembaga")]
        public InstitutionBranch InstitutionBranch { get; set; }
    }
}
