/*
 * One class level row of the edit form; ClassLevelId 0 marks a row added on the form, and EditSave
 * matches a stored row by both id and order. IsRemoveable is true when the stored row has no class
 * groups.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using ClassLibrary.Entities.Models;
using ClassLibrary.Service.Models;
using ClassLibrary.Entities.DataAccessLayer;
using System.Web.Mvc;

namespace ClassLibrary.Service.EducationalLevelModule.Models
{
    public class EducationalLevelEditFormDetailClassLevelVM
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


        public virtual Boolean IsRemoveable { get; set; }

    }
}
