using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace ClassLibrary.Entities.Models
{
    /// <summary>
    /// An educational level (e.g. SD, SMP) with its ordered class levels.
    /// </summary>
    public class EducationalLevel
    {
        public EducationalLevel()
        {
            ClassLevels = new List<ClassLevel>();
            Schools = new List<School>();
        }

        public int EducationalLevelId { get; set; }

        [Display(Name = "Nama")]
        public string Name { get; set; }

        [Display(Name = "Keterangan")]
        public string Detail { get; set; }

        [Display(Name = "Jumlah Tahun Sekolah")]
        public int NumberOfSchoolYears { get; set; }

        [Display(Name = "Jumlah Semester per Tahun")]
        public int NumberOfSemestersPerSchoolYear { get; set; }

        [Display(Name = "Aktif")]
        public bool IsActive { get; set; }

        /// <summary>
        /// Its class levels; they are deleted with it (cascade).
        /// </summary>
        public virtual ICollection<ClassLevel> ClassLevels { get; set; }

        public virtual ICollection<School> Schools { get; set; }
    }
}
