/*
 * Form model for editing an existing class group, keyed by ClassGroupId. Its option lists and
 * level check work as in the create form, except that every education year is offered, not just
 * active ones. Validate reports a duplicate only when the id finds no stored row or a field was
 * changed, and another group already has the submitted name, level and year.
 */
using ClassLibrary.Entities.DataAccessLayer;
using ClassLibrary.Entities.Models;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Web.Mvc;

namespace ClassLibrary.Service.ClassGroupModule.Models
{
    public class ClassGroupEditFormVM : IValidatableObject
    {
        /// <summary>
        /// Each instance opens its own context, which the option lists and Validate share.
        /// </summary>
        private DatabaseContext db = new DatabaseContext();

        [Required]
        [Display(Name = "Id Rombongan Belajar (Kelas)")]
        public int ClassGroupId { get; set; }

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

            // All years are listed here, inactive ones included.
            foreach (EducationYear educationYear in db.EducationYears.ToList())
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

        public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            // Loads the stored group by id; the result is null when the id matches no row.
            ClassGroup classGroupOriginal = db.ClassGroups.Where(cg => cg.ClassGroupId == ClassGroupId).FirstOrDefault();

            // The duplicate lookup runs only when there is no stored row or name, level or year
            // differs from its values, because otherwise the lookup would find this same row.
            if (classGroupOriginal == null || classGroupOriginal.ClassGroupName != ClassGroupName || classGroupOriginal.ClassLevel.ClassLevelId != ClassLevelId || classGroupOriginal.EducationYear.EducationYearId != EducationYearId)
            {
                // Example: renaming group 7 from A to B in the same level and year fails here if
                // another group there is already named B. Keeping A with the same level and year
                // skips this lookup entirely.
                if (db.ClassGroups.Where(cg => cg.ClassGroupName == ClassGroupName && cg.ClassLevel.ClassLevelId == ClassLevelId && cg.EducationYear.EducationYearId == EducationYearId).FirstOrDefault() != null)
                {
                    yield return new ValidationResult("Data sudah ada");
                }
            }

            EducationYear educationYear = db.EducationYears.Where(ey => ey.EducationYearId == EducationYearId).FirstOrDefault();

            // Same rule as on creation: the check is skipped when the year id matches no year.
            // Otherwise the level must be among the class levels of the year's school's
            // educational level, and the error is tied to ClassLevelId.
            if (educationYear != null && educationYear.School.EducationalLevel.ClassLevels.Where(cl => cl.ClassLevelId == ClassLevelId).Count() <= 0)
            {
                yield return new ValidationResult("Tingkat kelas yang dipilih tidak sesuai dengan jenjang pendidikan pada tahun ajaran", new[] { "ClassLevelId" });
            }
        }
    }
}
