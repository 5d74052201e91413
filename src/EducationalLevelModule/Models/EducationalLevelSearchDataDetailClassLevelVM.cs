/*
 * One class level inside a search result row; filled only by the search query's projection, it
 * carries display names but no validation attributes.
 */
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using ClassLibrary.Entities.Models;
using ClassLibrary.Service.Models;
using ClassLibrary.Entities.DataAccessLayer;
using System.Web.Mvc;

namespace ClassLibrary.Service.EducationalLevelModule.Models
{
    public class EducationalLevelSearchDataDetailClassLevelVM
    {
        [Display(Name = "Id Tingkat Kelas")]
        public int ClassLevelId { get; set; }

        [Display(Name = "Urutan Tingkat Kelas")]
        public int ClassLevelOrder { get; set; }

        [Display(Name = "Nama Tingkat Kelas")]
        public string Name { get; set; }

        [Display(Name = "Keterangan")]
        public string Detail { get; set; }
    }
}
