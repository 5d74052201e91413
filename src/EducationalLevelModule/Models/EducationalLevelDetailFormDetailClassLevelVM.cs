/*
 * One class level row of the detail form, copied by the service from a stored ClassLevel with its
 * id, order, name and detail; unlike the other three fields, the id carries no Required attribute.
 */
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using ClassLibrary.Entities.Models;
using ClassLibrary.Service.Models;
using ClassLibrary.Entities.DataAccessLayer;
using System.Web.Mvc;

namespace ClassLibrary.Service.EducationalLevelModule.Models
{
    public class EducationalLevelDetailFormDetailClassLevelVM
    {
        [Display(Name = "Id Tingkat Kelas")]
        public int ClassLevelId { get; set; }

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
