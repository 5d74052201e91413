/*
 * Detail actions with Indonesian labels; Cancel is 2 and Deactivate is 3, in declaration order.
 */
using System.ComponentModel.DataAnnotations;

namespace ClassLibrary.Service.InstitutionModule.Models
{
    public enum SubmitDetail
    {
        [Display(Name = "Edit")]
        Edit,
        [Display(Name = "Hapus")]
        Delete,
        [Display(Name = "Batal")]
        Cancel,
        [Display(Name = "Nonaktifkan")]
        Deactivate,
    }
}
