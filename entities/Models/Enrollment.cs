using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using ClassLibrary.Entities.Helper;

namespace ClassLibrary.Entities.Models
{
    /// <summary>
    /// A student's membership of a class group, effective from one month to another of the
    /// group's education year; a class change ends one enrollment and starts the next.
    /// </summary>
    public class Enrollment
    {
        public int EnrollmentId { get; set; }

        [Display(Name = "Bulan Efektif Dari")]
        public MonthEnum EffectiveMonthFrom { get; set; }

        [Display(Name = "Bulan Efektif Sampai")]
        public MonthEnum EffectiveMonthTo { get; set; }

        [Display(Name = "Tahun Efektif Dari")]
        public int EffectiveYearFrom { get; set; }

        [Display(Name = "Tahun Efektif Sampai")]
        public int EffectiveYearTo { get; set; }

        [Display(Name = "Siswa")]
        public virtual Student Student { get; set; }

        [Display(Name = "Kelas")]
        public virtual ClassGroup ClassGroup { get; set; }

        /// <summary>
        /// "&lt;EffectiveMonthFrom&gt; &lt;EffectiveYearFrom&gt;", e.g. "Juli 2020".
        /// </summary>
        [NotMapped]
        [Display(Name = "Efektif Dari")]
        public string EffectiveMonthFromName
        {
            get { return EnumHelper<MonthEnum>.GetDisplayValue(EffectiveMonthFrom) + " " + EffectiveYearFrom.ToString(); }
        }

        /// <summary>
        /// "&lt;EffectiveMonthTo&gt; &lt;EffectiveYearTo&gt;", e.g. "Juni 2021".
        /// </summary>
        [NotMapped]
        [Display(Name = "Efektif Sampai")]
        public string EffectiveMonthToName
        {
            get { return EnumHelper<MonthEnum>.GetDisplayValue(EffectiveMonthTo) + " " + EffectiveYearTo.ToString(); }
        }

        /// <summary>
        /// True when the enrollment runs to the end of its education year, i.e. it is the
        /// student's latest class in that year and the only one that may be removed.
        /// </summary>
        [NotMapped]
        public bool IsRemoveable
        {
            get
            {
                var educationYear = ClassGroup == null ? null : ClassGroup.EducationYear;
                if (educationYear == null)
                {
                    return false;
                }

                return EffectiveMonthTo == educationYear.MonthTo && EffectiveYearTo == educationYear.YearTo;
            }
        }
    }
}
