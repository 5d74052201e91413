/*
 * Holds one class level row posted with the create form, with no id because every row becomes a
 * new ClassLevel; all three fields are required, and the service copies them as they stand.
 */
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using ClassLibrary.Entities.Models;
using ClassLibrary.Service.Models;
using ClassLibrary.Entities.DataAccessLayer;
using System.Web.Mvc;
namespace ClassLibrary.Service.EducationalLevelModule.Models
{
    public class EducationalLevelCreateFormDetailClassLevelVM
    {
        [Display(Name = "Urutan Tingkat Kelas")]
        [Required]
        public int ClassLevelOrder { get; set; }

        [Display(Name = "Nama Tingkat Kelas")]
        [Required]
        public string Name { get; set; }

        [Display(Name = "Keterangan")]
        [Required]
        public string Detail { get; set; }


    }
}
