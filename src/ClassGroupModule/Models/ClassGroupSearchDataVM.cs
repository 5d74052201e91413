/*
 * Holds one class group row of a search result, with its year and level kept as entity objects.
 */
using ClassLibrary.Entities.Models;
using System.ComponentModel.DataAnnotations;

namespace ClassLibrary.Service.ClassGroupModule.Models
{
    public class ClassGroupSearchDataVM
    {
        [Display(Name = "Id Rombongan Belajar (Kelas)")]
        public int ClassGroupId { get; set; }

        [Display(Name = "Nama Rombongan Belajar (Kelas)")]
        public string ClassGroupName { get; set; }

        [Display(Name = "Tahun Ajaran")]
        public EducationYear EducationYear { get; set; }

        [Display(Name = "Tingkat Kelas")]
        public ClassLevel ClassLevel { get; set; }

        /// <summary>
        /// Both entities start as empty instances, so a new row never returns null for them unless
        /// they are reassigned.
        /// </summary>
        public ClassGroupSearchDataVM()
        {
            EducationYear = new EducationYear();
            ClassLevel = new ClassLevel();
        }
    }
}
