/*
 * Three sets of submit actions with Indonesian labels read from Display(Name): next, back and save
 * for creating; add and save for class groups; edit, delete, deactivate and cancel for details.
 * Member order fixes each underlying integer.
 */
using System.ComponentModel.DataAnnotations;

namespace ClassLibrary.Service.EducationYearModule.Models
{
    public enum SubmitCreate
    {
        [Display(Name = "Selanjutnya")]
        Next,
        [Display(Name = "Sebelumnya")]
        Back,
        [Display(Name = "Simpan")]
        Save,
    }

    public enum SubmitManageClassGroup
    {
        [Display(Name = "Tambah")]
        Add,
        [Display(Name = "Simpan")]
        Save,
    }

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
