using System.ComponentModel.DataAnnotations;

namespace ClassLibrary.Entities.Models
{
    /// <summary>
    /// A student's gender, by the letter used on forms and in the Excel import (L/P).
    /// </summary>
    public enum GenderEnum
    {
        [Display(Name = "Laki-laki")]
        L,
        [Display(Name = "Perempuan")]
        P
    }
}
