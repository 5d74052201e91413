using System.ComponentModel.DataAnnotations;

namespace ClassLibrary.Service.EducationalLevelModule.Models
{
    /// <summary>
    /// Next, Back and Save actions, each labelled in Indonesian through Display(Name).
    /// </summary>
    public enum Submit
    {
        [Display(Name = "Selanjutnya")]
        Next,
        [Display(Name = "Kembali")]
        Back,
        [Display(Name = "Simpan")]
        Save,
    }
}
