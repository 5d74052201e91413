/*
 * Editable row for an existing class group. ClassGroupId and the group name are required, while
 * the class level id and name are carried only for display.
 */
using ClassLibrary.Entities.Models;
using System.ComponentModel.DataAnnotations;

namespace ClassLibrary.Service.EducationYearModule.Models
{
    public class EducationYearEditFromDetailClassGroupVM
    {
        /// <summary>
        /// ClassLevelId and ClassLevelName have the same display label, so forms show them under
        /// one caption.
        /// </summary>
        [Display(Name = "Tingkat Kelas")]
        public int ClassLevelId { get; set; }
        [Display(Name = "Tingkat Kelas")]
        public string ClassLevelName { get; set; }

        /// <summary>
        /// Identifies the existing class being edited.
        /// </summary>
        [Required]
        [Display(Name = "Id Rombongan Belajar (Kelas)")]
        public int ClassGroupId { get; set; }
        [Required]
        [Display(Name = "Nama Rombongan Belajar (Kelas)")]
        public string ClassGroupName { get; set; }

        public EducationYearEditFromDetailClassGroupVM()
        {

        }
    }
}
