/*
 * Read-only row that pairs a class level (id and name) with a class group name. It is used as an
 * item of the detail view model's class group list and has no validation rules.
 */
using ClassLibrary.Entities.Models;
using System.ComponentModel.DataAnnotations;

namespace ClassLibrary.Service.EducationYearModule.Models
{
    public class EducationYearDetailFormClassGroupVM
    {
        public int ClassLevelId { get; set; }
        [Display(Name = "Tingkat Kelas")]
        public string ClassLevelName { get; set; }
        [Display(Name = "Nama Rombongan Belajar (Kelas)")]
        public string ClassGroupName { get; set; }

        public EducationYearDetailFormClassGroupVM()
        {
            
        }
    }
}
