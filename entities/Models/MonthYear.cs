using ClassLibrary.Entities.Helper;

namespace ClassLibrary.Entities.Models
{
    /// <summary>
    /// One month of an education year (not stored). MonthYearId numbers the months of the year
    /// from 1 in calendar order.
    /// </summary>
    public class MonthYear
    {
        /// <summary>
        /// Position within the education year: 1 for its first month, 2 for the next, and so on.
        /// </summary>
        public int MonthYearId { get; set; }

        public MonthEnum Month { get; set; }

        public int Year { get; set; }

        /// <summary>
        /// "&lt;display of Month&gt; &lt;Year&gt;", e.g. "Juli 2020".
        /// </summary>
        public string MonthYearName
        {
            get { return EnumHelper<MonthEnum>.GetDisplayValue(Month) + " " + Year.ToString(); }
        }
    }
}
