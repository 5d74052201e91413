/*
 * View model for showing one education year: its school, start month and year, end month and year,
 * and active flag, plus class levels and class group rows. Month names and the combined year name
 * are worked out from the enum and year fields through EnumHelper display values. IsDeletable
 * queries the database through the model's own context to check whether any class group or
 * education cost still points to this year.
 */
using ClassLibrary.Entities.DataAccessLayer;
using ClassLibrary.Entities.Helper;
using ClassLibrary.Entities.Models;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.DataAnnotations;

namespace ClassLibrary.Service.EducationYearModule.Models
{
    public class EducationYearDetailFromVM
    {
        private DatabaseContext db = new DatabaseContext();

        public EducationYearDetailFromVM()
        {
            // Only ClassLevels starts as an empty list. EducationYearDetailFormClassGroupVMs stays
            // null until a caller assigns it.
            ClassLevels = new List<ClassLevel>();
        }

        [Required]
        [Display(Name = "Id Tahun Ajaran")]
        public int EducationYearId { get; set; }
        [Required]
        [Display(Name = "Sekolah")]
        public School School { get; set; }
        public int SchoolId { get; set; }

        [Required]
        [Display(Name = "Bulan Dari")]
        public MonthEnum MonthFrom { get; set; }
        public virtual string MonthFromName { get { return EnumHelper<MonthEnum>.GetDisplayValue(MonthFrom); } }

        /// <summary>
        /// The pattern is checked against the number's string form. For example, 2023 passes, while
        /// 999 and 20230 fail.
        /// </summary>
        [Required]
        [RegularExpression(@"^(\d{4})$", ErrorMessage = "Enter a valid 4 digit Year")]
        [Display(Name = "Tahun Dari")]
        public int? YearFrom { get; set; }

        [Required]
        [Display(Name = "Bulan Sampai")]
        public MonthEnum MonthTo { get; set; }
        public virtual string MonthToName { get { return EnumHelper<MonthEnum>.GetDisplayValue(MonthTo); } }

        [Required]
        [RegularExpression(@"^(\d{4})$", ErrorMessage = "Enter a valid 4 digit Year")]
        [Display(Name = "Tahun Sampai")]
        public int? YearTo { get; set; }

        [Required]
        [Display(Name = "Aktif")]
        public bool IsActive { get; set; }

        public List<ClassLevel> ClassLevels { get; set; }

        public List<EducationYearDetailFormClassGroupVM> EducationYearDetailFormClassGroupVMs { get; set; }

        [Display(Name = "Tahun Ajaran")]
        public string EducationYearName
        {
            get
            {
                // With YearFrom 2023 and YearTo 2024, the result is "<from month> 2023 - <to
                // month> 2024". A null year adds nothing between its spaces.
                return EnumHelper<MonthEnum>.GetDisplayValue(MonthFrom) + " " + YearFrom.ToString() + " - " + EnumHelper<MonthEnum>.GetDisplayValue(MonthTo) + " " + YearTo.ToString();
            }
            // The setter throws away any value it is given, so binding cannot change the name. It
            // always comes from the month and year fields.
            set
            {
            }
        }

        public string GetEnumSubmitDisplayName(SubmitDetail submit)
        {
            return EnumHelper<SubmitDetail>.GetDisplayValue(submit);
        }

        public bool IsDeletable()
        {
            // The non-short-circuit | runs both queries every time. The result is true only when
            // neither finds a row for EducationYearId.
            if(db.ClassGroups.Where(e => e.EducationYear.EducationYearId == EducationYearId).Any()
                |
                db.EducationCosts.Where(e => e.EducationYear.EducationYearId == EducationYearId).Any())
            {
                return false;
            }
            else
            {
                return true;
            }
        }
    }
}
