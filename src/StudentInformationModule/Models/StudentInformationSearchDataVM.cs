/*
 * Holds only a student id and fetches the student and that student's enrollments each time one of
 * those properties is read. It uses a context that the instance creates for itself.
 */
using ClassLibrary.Entities.DataAccessLayer;
using ClassLibrary.Entities.Helper;
using ClassLibrary.Entities.Models;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.DataAnnotations;


namespace ClassLibrary.Service.StudentInformationModule.Models
{
    public class StudentInformationSearchDataVM
    {
        public int StudentId { get; set; }

        /// <summary>
        /// Each instance opens its own context. Every read of Student or Enrollments sends a new
        /// query, so a caller that needs the value repeatedly should read it once and keep it.
        /// </summary>
        DatabaseContext db = new DatabaseContext();
        public virtual Student Student
        {
            // Returns null when no student has this id.
            get { return db.Students.Where(p => p.StudentId == this.StudentId).FirstOrDefault(); }
        }

        public virtual List<Enrollment> Enrollments
        {
            get
            {
                // Ordered in memory by education year name, class group name, then start year,
                // then start month.
                return db.Enrollments.Where(e => e.Student.StudentId == StudentId).ToList()
                    .OrderBy(e => e.ClassGroup.EducationYear.EducationYearName)
                    .ThenBy(e => e.ClassGroup.ClassGroupName)
                    .ThenBy(e => e.EffectiveYearFrom)
                    .ThenBy(e => e.EffectiveMonthFrom).ToList();
            }
        }
    }
}
