using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace ClassLibrary.Entities.Models
{
    /// <summary>
    /// A class group (rombongan belajar) of one class level in one education year.
    /// </summary>
    public class ClassGroup
    {
        public ClassGroup()
        {
            Enrolments = new List<Enrollment>();
        }

        public int ClassGroupId { get; set; }

        [Display(Name = "Nama Kelas")]
        public string ClassGroupName { get; set; }

        [Display(Name = "Tingkat Kelas")]
        public virtual ClassLevel ClassLevel { get; set; }

        [Display(Name = "Tahun Ajaran")]
        public virtual EducationYear EducationYear { get; set; }

        /// <summary>
        /// The students' enrollments in this class group.
        /// </summary>
        public virtual ICollection<Enrollment> Enrolments { get; set; }
    }
}
