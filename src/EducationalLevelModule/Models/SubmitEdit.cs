using System.ComponentModel.DataAnnotations;

namespace ClassLibrary.Service.EducationalLevelModule.Models
{
    /// <summary>
    /// Add, Remove, Save and Cancel actions for editing, each with an Indonesian label.
    /// </summary>
    public enum SubmitEdit
    {
        [Display(Name = "Tambah")]
        Add,
        [Display(Name = "Hapus")]
        Remove,
        [Display(Name = "Simpan")]
        Save,
        [Display(Name = "Batal")]
        Cancel,
    }
}
