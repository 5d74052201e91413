/*
 * Carries an educational level's editable fields and its class level rows between LoadEditForm,
 * the view and EditSave. Unlike the create form it keeps EducationalLevelId, which EditSave uses
 * to find the stored level, and IsActive, which EditSave writes back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using ClassLibrary.Entities.Models;
using ClassLibrary.Service.Models;
using ClassLibrary.Entities.DataAccessLayer;
using ClassLibrary.Entities.Helper;
using System.Web.Mvc;
namespace ClassLibrary.Service.EducationalLevelModule.Models
{
    public class EducationalLevelEditFormVM:IValidatableObject
    {
        public EducationalLevelEditFormVM()
        {
            // Starts with an empty list; EditSave treats every stored class level absent from this
            // list as removed, so an empty posted list asks to remove every row without class
            // groups.
            EducationalLevelEditFormDetailClassLevelVMs = new List<EducationalLevelEditFormDetailClassLevelVM>();
        }

        [Display(Name = "Id Jenjang Pendidikan")]
        public int EducationalLevelId { get; set; }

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

        [Required]
        [Display(Name = "Aktif")]
        public bool IsActive { get; set; }

        //Bantuan Tampil
        public List<EducationalLevelEditFormDetailClassLevelVM> EducationalLevelEditFormDetailClassLevelVMs { get; set; }

        /// <summary>
        /// Same checks as the create form: each count below 1 adds an error on its own property,
        /// e.g. 0 years and 0 semesters give two errors.
        /// </summary>
        public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            if (NumberOfSchoolYears < 1)
            {
                yield return new ValidationResult("Harus lebih besar dari 0", new string[] { "NumberOfSchoolYears" });
            }
            if (NumberOfSemestersPerSchoolYear < 1)
            {
                yield return new ValidationResult("Harus lebih besar dari 0", new string[] { "NumberOfSemestersPerSchoolYear" });
            }
        }

        public String GetEnumSubmitDisplayName(SubmitEdit submit)
        {
            return EnumHelper<SubmitEdit>.GetDisplayValue(submit);
        }

    }
}
