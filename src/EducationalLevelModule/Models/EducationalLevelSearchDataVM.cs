/*
 * One row of the educational level search results, built inside the search query's projection
 * together with its list of class levels.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Web.Mvc;
using ClassLibrary.Entities.DataAccessLayer;
using ClassLibrary.Entities.Models;
using ClassLibrary.Service.Models;
using System.ComponentModel.DataAnnotations;

namespace ClassLibrary.Service.EducationalLevelModule.Models
{
    public class EducationalLevelSearchDataVM
    {
        [Display(Name = "Id Jenjang Pendidikan")]
        public int EducationalLevelId { get; set; }

        [Display(Name = "Nama Jenjang Pendidikan")]
        public string Name { get; set; }

        [Display(Name = "Keterangan")]
        public string Detail { get; set; }

        /// <summary>
        /// Filled from the level's NumberOfSchoolYears in the search query, not counted from the
        /// class level list below.
        /// </summary>
        [Display(Name = "Jumlah Tingkat Kelas")]
        public int NumberOfClassLevels { get; set; }

        [Display(Name = "Jumlah Semester per Tahun Ajaran")]
        public int NumberOfSemestersPerSchoolYear { get; set; }

        [Display(Name = "Aktif")]
        public bool IsActive { get; set; }


        // Bantuan Tampil
        [Display(Name = "Tingkat Kelas")]
        public List<EducationalLevelSearchDataDetailClassLevelVM> EducationalLevelSearchDataDetailClassLevelVMs { get; set; }

    }
}
