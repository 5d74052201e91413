/*
 * Defines the calendar months numbered 1 to 12, so a value casts directly to or from a calendar
 * month number. The Display name on each member is the text MonthYear.MonthYearName prints, so
 * changing a Name changes that text.
 */
using System.ComponentModel.DataAnnotations;

namespace ClassLibrary.Entities.Models
{
    /// <summary>
    /// Calendar months; the number is the calendar month (1 = January).
    /// </summary>
    public enum MonthEnum
    {
        /// <summary>
        /// Each Display name matches its member name. Editing the Name changes the printed month
        /// and leaves the stored number alone.
        /// </summary>
        [Display(Name = "Januari")]
        Januari = 1,
        [Display(Name = "Februari")]
        Februari = 2,
        [Display(Name = "Maret")]
        Maret = 3,
        [Display(Name = "April")]
        April = 4,
        [Display(Name = "Mei")]
        Mei = 5,
        [Display(Name = "Juni")]
        Juni = 6,
        [Display(Name = "Juli")]
        Juli = 7,
        [Display(Name = "Agustus")]
        Agustus = 8,
        [Display(Name = "September")]
        September = 9,
        [Display(Name = "Oktober")]
        Oktober = 10,
        [Display(Name = "November")]
        November = 11,
        [Display(Name = "Desember")]
        Desember = 12
    }
}
