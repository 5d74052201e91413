using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using ClassLibrary.Entities.Helper;

namespace ClassLibrary.Entities.Models
{
    /// <summary>
    /// A school's education year, running from MonthFrom/YearFrom to MonthTo/YearTo inclusive,
    /// with its class groups.
    /// </summary>
    public class EducationYear
    {
        public EducationYear()
        {
            ClassGroups = new List<ClassGroup>();
        }

        public int EducationYearId { get; set; }

        [Display(Name = "Bulan Dari")]
        public MonthEnum MonthFrom { get; set; }

        [Display(Name = "Bulan Sampai")]
        public MonthEnum MonthTo { get; set; }

        [Display(Name = "Tahun Dari")]
        public int YearFrom { get; set; }

        [Display(Name = "Tahun Sampai")]
        public int YearTo { get; set; }

        [Display(Name = "Aktif")]
        public bool IsActive { get; set; }

        [Display(Name = "Sekolah")]
        public virtual School School { get; set; }

        public virtual ICollection<ClassGroup> ClassGroups { get; set; }

        /// <summary>
        /// "&lt;MonthFrom&gt; &lt;YearFrom&gt; - &lt;MonthTo&gt; &lt;YearTo&gt;", e.g. "Juli 2020 - Juni 2021".
        /// </summary>
        [NotMapped]
        [Display(Name = "Tahun Ajaran")]
        public string EducationYearName
        {
            get
            {
                return EnumHelper<MonthEnum>.GetDisplayValue(MonthFrom) + " " + YearFrom.ToString() + " - " +
                    EnumHelper<MonthEnum>.GetDisplayValue(MonthTo) + " " + YearTo.ToString();
            }
        }

        /// <summary>
        /// Every month from MonthFrom/YearFrom to MonthTo/YearTo inclusive, in order, numbered by
        /// MonthYearId 1, 2, 3 ...; empty when the end lies before the start.
        /// </summary>
        [NotMapped]
        public List<MonthYear> MonthYears
        {
            get
            {
                var monthYears = new List<MonthYear>();
                // Months counted from year 0, so that stepping one month is adding one.
                int first = YearFrom * 12 + ((int)MonthFrom - 1);
                int last = YearTo * 12 + ((int)MonthTo - 1);
                int monthYearId = 1;
                for (int i = first; i <= last; i++)
                {
                    monthYears.Add(new MonthYear
                    {
                        MonthYearId = monthYearId,
                        Month = (MonthEnum)(i % 12 + 1),
                        Year = i / 12
                    });
                    monthYearId++;
                }

                return monthYears;
            }
        }
    }
}
