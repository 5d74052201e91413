/*
 * Carries the create form for an educational level and its class level rows to the service, which
 * copies the fields into new entities. Attribute validation checks the required fields, and
 * Validate adds errors for year or semester counts below 1.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using ClassLibrary.Entities.Helper;
namespace ClassLibrary.Service.EducationalLevelModule.Models
{
    public class EducationalLevelCreateFormVM:IValidatableObject
    {
        /// <summary>
        /// The list starts empty so a form posted with no rows still gives the service a list to
        /// loop over.
        /// </summary>
        public EducationalLevelCreateFormVM()
        {
            EducationalLevelCreateFormDetailClassLevelVMs = new List<EducationalLevelCreateFormDetailClassLevelVM>();
        }

        [Display(Name = "Nama Jenjang Pendidikan")]
        [Required]
        public string Name { get; set; }

        [Display(Name = "Keterangan")]
        [Required]
        public string Detail { get; set; }

        [Display(Name = "Jumlah Tahun Ajaran")]
        [Required]
        public int NumberOfSchoolYears { get; set; }

        [Display(Name = "Jumlah Semester per Tahun Ajaran")]
        [Required]
        public int NumberOfSemestersPerSchoolYear { get; set; }

        //Bantuan Tampil
        public List<EducationalLevelCreateFormDetailClassLevelVM> EducationalLevelCreateFormDetailClassLevelVMs { get; set; }

        public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            // Each check yields its own result bound to its property, so both errors can appear
            // together; e.g. 0 years and 2 semesters yields only the years error.
            if (NumberOfSchoolYears < 1)
            {
                yield return new ValidationResult("Harus lebih besar dari 0", new string[] { "NumberOfSchoolYears" });
            }
            if (NumberOfSemestersPerSchoolYear < 1)
            {
                yield return new ValidationResult("Harus lebih besar dari 0", new string[] { "NumberOfSemestersPerSchoolYear" });
            }
        }

        /// <summary>
        /// Returns the display text of a Submit value through EnumHelper.
        /// </summary>
        public String GetEnumSubmitDisplayName(Submit submit)
        {
            return EnumHelper<Submit>.GetDisplayValue(submit);
        }

    }
}
