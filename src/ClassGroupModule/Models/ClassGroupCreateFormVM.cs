/*
 * Form model for creating a class group, with three required fields, option lists for the year and
 * level pickers, and a Validate method that MVC model validation calls. Validate rejects an exact
 * duplicate of name, level and year. It also rejects a level that is not among the class levels of
 * the chosen year's school's educational level.
 */
using ClassLibrary.Entities.DataAccessLayer;
using ClassLibrary.Entities.Models;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Web.Mvc;

namespace ClassLibrary.Service.ClassGroupModule.Models
{
    public class ClassGroupCreateFormVM : IValidatableObject
    {
        /// <summary>
        /// Each form instance opens its own context, which both option lists and Validate use.
        /// </summary>
        private DatabaseContext db = new DatabaseContext();

        [Required]
        [Display(Name = "Nama Rombongan Belajar (Kelas)")]
        public string ClassGroupName { get; set; }

        [Required]
        [Display(Name = "Tahun Ajaran")]
        public int EducationYearId { get; set; }

        [Required]
        [Display(Name = "Tingkat Kelas")]
        public int ClassLevelId { get; set; }

        public List<SelectListItem> EducationYears()
        {
            List<SelectListItem> selectListItems = new List<SelectListItem>();

            // Only years whose IsActive is true are offered for a new class group.
            foreach (EducationYear educationYear in db.EducationYears.Where(ey => ey.IsActive == true).ToList())
            {
                selectListItems.Add(new SelectListItem()
                {
                    Text = educationYear.EducationYearName,
                    Value = educationYear.EducationYearId.ToString()
                });
            }

            return selectListItems;
        }

        public List<SelectListItem> ClassLevels()
        {
            List<SelectListItem> selectListItems = new List<SelectListItem>();

            foreach (ClassLevel classLevel in db.ClassLevels.ToList())
            {
                selectListItems.Add(new SelectListItem()
                {
                    Text = classLevel.Name,
                    Value = classLevel.ClassLevelId.ToString()
                });
            }

            return selectListItems;
        }

        /// <summary>
        /// Because Validate uses yield, its queries run only when the results are enumerated, and
        /// both errors can come back together.
        /// </summary>
        public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            // The duplicate message names no member, so it is a form-level error rather than one
            // attached to a field.
            if (db.ClassGroups.Where(cg => cg.ClassGroupName == ClassGroupName && cg.ClassLevel.ClassLevelId == ClassLevelId && cg.EducationYear.EducationYearId == EducationYearId).FirstOrDefault() != null)
            {
                yield return new ValidationResult("Data sudah ada");
            }

            EducationYear educationYear = db.EducationYears.Where(ey => ey.EducationYearId == EducationYearId).FirstOrDefault();

            // A missing year skips this check. Example: if the year's educational level has class
            // levels 1, 2 and 3 and ClassLevelId is 5, the count is 0, and the error is attached
            // to ClassLevelId.
            if(educationYear != null && educationYear.School.EducationalLevel.ClassLevels.Where(cl => cl.ClassLevelId == ClassLevelId).Count() <= 0)
            {
                yield return new ValidationResult("Tingkat kelas yang dipilih tidak sesuai dengan jenjang pendidikan pada tahun ajaran", new[] { "ClassLevelId" });
            }
        }
    }
}
