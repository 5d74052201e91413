/*
 * Carries one branch's values for the detail view and for the delete request, and answers whether
 * the branch can be removed outright. Each instance opens its own DatabaseContext, which
 * IsDeletable queries for Schools linked to InstitutionBranchId, so that id must be set before the
 * check.
 */
using ClassLibrary.Entities.DataAccessLayer;
using ClassLibrary.Entities.Helper;
using ClassLibrary.Entities.Models;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Web.Mvc;

namespace ClassLibrary.Service.InstitutionModule.Models
{
    public class InstitutionBranchDetailFormVM
    {
        /// <summary>
        /// Created with each instance, so a model rebuilt from form data can still run its query in
        /// IsDeletable.
        /// </summary>
        DatabaseContext db = new DatabaseContext();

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

        [Required]
        [Display(Name = "Aktif")]
        public bool IsActive { get; set; }

        public Institution Institution { get; set; }

        /// <summary>
        /// Delegates to EnumHelper for the display value of a SubmitDetail member.
        /// </summary>
        public string GetEnumSubmitDisplayName(SubmitDetail submit)
        {
            return EnumHelper<SubmitDetail>.GetDisplayValue(submit);
        }

        /// <summary>
        /// True when no School's InstitutionBranch has this id. Example: branch 4 with two schools
        /// pointing at it returns false, so InstitutionBranchDelete deactivates it instead of
        /// deleting it.
        /// </summary>
        public bool IsDeletable()
        {
            if(db.Schools.Where(p => p.InstitutionBranch.InstitutionBranchId == this.InstitutionBranchId).Any()){
                return false;
            }

            return true;
        }
    }
}
