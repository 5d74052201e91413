/*
 * Carries the edit form for an existing education year. It holds the year's id and school, its
 * month range, its active flag, its class groups and the class levels available to them. The same
 * Required and four-digit year checks as the create form apply. Nullable months and years let an
 * empty field fail validation instead of being read as 0.
 */
using ClassLibrary.Entities.Models;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace ClassLibrary.Service.EducationYearModule.Models
{
    public class EducationYearEditFromVM
    {
        [Required]
        [Display(Name = "Id Tahun Ajaran")]
        public int EducationYearId { get; set; }

        [Required]
        [Display(Name = "Sekolah")]
        public int SchoolId { get; set; }

        [Required]
        [Display(Name = "Bulan Dari")]
        public MonthEnum? MonthFrom { get; set; }

        [Required]
        [RegularExpression(@"^(\d{4})$", ErrorMessage = "Enter a valid 4 digit Year")]
        [Display(Name = "Tahun Dari")]
        public int? YearFrom { get; set; }

        [Required]
        [Display(Name = "Bulan Sampai")]
        public MonthEnum? MonthTo { get; set; }

        [Required]
        [RegularExpression(@"^(\d{4})$", ErrorMessage = "Enter a valid 4 digit Year")]
        [Display(Name = "Tahun Sampai")]
        public int? YearTo { get; set; }

        [Required]
        [Display(Name = "Aktif")]
        public bool IsActive { get; set; }

        /// <summary>
        /// LoadEditForm fills this; the example reads the one class group's ClassGroupId from it
        /// after saving a year.
        /// </summary>
        public List<EducationYearEditFromDetailClassGroupVM> EducationYearEditFromDetailClassGroupVMs { get; set; }

        public List<ClassLevel> ClassLevels { get; set; }
    }
}
