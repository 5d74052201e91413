/*
 * Detail actions with Indonesian labels; Deactivate is 2 and Cancel is 3, in declaration order.
 */
using System.ComponentModel.DataAnnotations;

namespace ClassLibrary.Service.SchoolModule.Models
{
    public enum SubmitDetail
    {
        [Display(Name = "Edit")]
        Edit,
        [Display(Name = "Hapus")]
        Delete,
        [Display(Name = "Nonaktifkan")]
        Deactivate,
        [Display(Name = "Batal")]
        Cancel,
    }
}
