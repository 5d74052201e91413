/*
 * Holds the submitted edit of an existing school and checks it against the stored record. The
 * dropdown methods list every educational level and branch, active or not. Validate loads the
 * stored school by SchoolId and checks only the fields whose id has changed. A level change is
 * rejected when IsDeletable finds education years for the school or when the new level is
 * inactive. A branch change is rejected when the new branch is inactive. Unchanged fields pass
 * even if they now point at inactive rows.
 */
using ClassLibrary.Entities.DataAccessLayer;
using ClassLibrary.Entities.Helper;
using ClassLibrary.Entities.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Web.Mvc;

namespace ClassLibrary.Service.SchoolModule.Models
{
    public class SchoolEditFormVM : IValidatableObject
    {
        private DatabaseContext db = new DatabaseContext();

        [Required]
        [Display(Name = "Sekolah Id")]
        public int SchoolId { get; set; }

        [Required]
        [Display(Name = "Nama Sekolah")]
        public String Name { get; set; }

        [Required]
        [Display(Name = "Jenjang Pendidikan")]
        public int EducationalLevelId { get; set; }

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

        [Required]
        [Display(Name = "Cabang Yayasan / Lembaga")]
        public int InstitutionBranchId { get; set; }

        /// <summary>
        /// Unlike the create form, lists inactive levels as well, so a school's current level can
        /// still be shown as selected. Choosing a different inactive level is caught in Validate.
        /// </summary>
        public List<SelectListItem> EducationalLevels()
        {
            var model = new List<SelectListItem>();

            var educationalLevels = db.EducationalLevels.ToList();

            foreach (var educationalLevel in educationalLevels)
            {
                model.Add(new SelectListItem
                {
                    Text = educationalLevel.Name,
                    Value = educationalLevel.EducationalLevelId.ToString()
                });
            }

            return model;
        }

        /// <summary>
        /// Lists all branches, inactive ones included, as id-valued items. Choosing a different
        /// inactive branch is rejected in Validate.
        /// </summary>
        public List<SelectListItem> InstitutionBranches()
        {
            var model = new List<SelectListItem>();

            var institutionBranches = db.InstitutionBranches.ToList();

            foreach (var institutionBranch in institutionBranches)
            {
                model.Add(new SelectListItem
                {
                    Text = institutionBranch.InstitutionBranchName,
                    Value = institutionBranch.InstitutionBranchId.ToString()
                });
            }

            return model;
        }

        /// <summary>
        /// Same rule as on the detail model. Validate also calls it, to block a level change once
        /// education year rows exist.
        /// </summary>
        public Boolean IsDeletable()
        {
            if (db.EducationYears.Where(e => e.School.SchoolId == SchoolId).Any())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// An iterator, so the queries run only when the results are enumerated. Each failure is
        /// tied to the field it concerns, so the message appears beside that input.
        /// </summary>
        public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            // The stored row is the baseline: a check runs only when a submitted id differs from
            // it.
            var school = db.Schools.Where(s => s.SchoolId == SchoolId).FirstOrDefault();

            // Example: stored level 2 and submitted level 3, with education years present and
            // level 3 inactive. This yields two results, both on EducationalLevelId.
            if (school.EducationalLevel.EducationalLevelId != EducationalLevelId)
            {
                if (!IsDeletable())
                {
                    yield return new ValidationResult("Tidak bisa diubah karena sudah terdapat data tahun ajaran untuk sekolah ini.", new String[] { "EducationalLevelId" });
                }
                if (!db.EducationalLevels.Where(el => el.EducationalLevelId == EducationalLevelId).FirstOrDefault().IsActive)
                {
                    yield return new ValidationResult("Sudah tidak aktif.", new String[] { "EducationalLevelId" });
                }
            }

            // Only a changed branch is checked, and only for being active. Education years don't
            // block a branch change.
            if(school.InstitutionBranch.InstitutionBranchId != InstitutionBranchId)
            {
                if (!db.InstitutionBranches.Where(ib => ib.InstitutionBranchId == InstitutionBranchId).FirstOrDefault().IsActive)
                {
                    yield return new ValidationResult("Sudah tidak aktif.", new String[] { "InstitutionBranchId" });
                }
            }
        }
    }
}
