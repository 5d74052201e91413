/*
 * Carries one educational level and its class levels to the detail view and back to the delete
 * action. Besides the displayed fields it keeps its own DatabaseContext, which IsDeletable uses to
 * look up references by EducationalLevelId, so the id must be set before calling it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using System.Web.Mvc;
using System.Linq;
using ClassLibrary.Entities.Models;
using ClassLibrary.Service.Models;
using ClassLibrary.Entities.DataAccessLayer;
using ClassLibrary.Entities.Helper;
namespace ClassLibrary.Service.EducationalLevelModule.Models
{
    public class EducationalLevelDetailFormVM
    {
        /// <summary>
        /// Opened with every instance and separate from the service's context, so it only serves
        /// the lookups in IsDeletable.
        /// </summary>
        DatabaseContext db = new DatabaseContext();
        public EducationalLevelDetailFormVM()
        {
            EducationalLevelDetailFormDetailClassLevelVMs = new List<EducationalLevelDetailFormDetailClassLevelVM>();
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
        public List<EducationalLevelDetailFormDetailClassLevelVM> EducationalLevelDetailFormDetailClassLevelVMs { get; set; }


        public String GetEnumSubmitDisplayName(SubmitDetail submit)
        {
            return EnumHelper<SubmitDetail>.GetDisplayValue(submit);
        }

        /// <summary>
        /// Returns false when any school uses the level or any of its class levels has at least one
        /// class group; e.g. a level with three class levels, one of which has a class group, is
        /// not deletable, while class levels without class groups never block deletion.
        /// </summary>
        public Boolean IsDeletable()
        {
            var isAnySchool = db.Schools.Where(p => p.EducationalLevel.EducationalLevelId == this.EducationalLevelId).Any();
            var isAnyClassLevelAndHaveClassGroup = db.ClassLevels.Where(p => p.EducationalLevel.EducationalLevelId == this.EducationalLevelId && p.ClassGroups.Any()).Any();

            if (isAnySchool || isAnyClassLevelAndHaveClassGroup)
            {
                return false;
            }

            return true;
        }


    }
}
