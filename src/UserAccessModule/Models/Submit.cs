/*
 * Edit, Delete, Deactivate and Cancel actions, each labelled in Indonesian through Display(Name).
 */
using System.ComponentModel.DataAnnotations;

namespace ClassLibrary.Service.UserAccessModule.Models
{
    public enum Submit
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
