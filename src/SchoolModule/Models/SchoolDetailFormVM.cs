/*
 * Carries a school for read-only display, holding the related level and branch entities rather
 * than their ids. It also gives the display text of a SubmitDetail value and tells whether the
 * school can be deleted, using a context created with each instance.
 */
using ClassLibrary.Entities.DataAccessLayer;
using ClassLibrary.Entities.Helper;
using ClassLibrary.Entities.Models;
using ClassLibrary.Service.Helper;
using ClassLibrary.Service.Models;
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Web.Mvc;

namespace ClassLibrary.Service.SchoolModule.Models
{
    public class SchoolDetailFormVM
    {
        private DatabaseContext db = new DatabaseContext();

        [Display(Name = "Sekolah Id")]
        public int SchoolId { get; set; }

        [Display(Name = "Nama Sekolah")]
        public String Name { get; set; }

        [Display(Name = "Jenjang Pendidikan")]
        public virtual EducationalLevel EducationalLevel { get; set; }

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

        [Display(Name = "Provinsi")]
        public String Province { get; set; }

        [Display(Name = "Kabupaten / Kota")]
        public String City { get; set; }

        [Display(Name = "Kecamatan")]
        public String District { get; set; }

        [Display(Name = "Desa / Kelurahan")]
        public String Region { get; set; }

        [Display(Name = "Aktif")]
        public Boolean IsActive { get; set; }

        [Display(Name = "Cabang Yayasan / Lembaga")]
        public virtual InstitutionBranch InstitutionBranch { get; set; }

        /// <summary>
        /// Hands the value to EnumHelper&lt;SubmitDetail&gt;.GetDisplayValue and returns that text
        /// unchanged.
        /// </summary>
        public String GetEnumSubmitDisplayName(SubmitDetail submit)
        {
            return EnumHelper<SubmitDetail>.GetDisplayValue(submit);
        }

        /// <summary>
        /// Returns false as soon as any education year row references this SchoolId, and true
        /// otherwise. SchoolId must be set before the call, because the query filters on it. Each
        /// call queries the database again, so the answer reflects rows added after the model was
        /// built.
        /// </summary>
        public Boolean IsDeletable()
        {
            if(db.EducationYears.Where(e => e.School.SchoolId == SchoolId).Any())
            {
                return false;
            }

            return true;
        }
    }
}
