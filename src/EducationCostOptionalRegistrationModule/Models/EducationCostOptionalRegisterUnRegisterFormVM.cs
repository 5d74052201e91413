/*
 * Carries one register or unregister request, with the student id, cost id and current status that
 * registration reads.
 */
using ClassLibrary.Entities.DataAccessLayer;
using ClassLibrary.Entities.Models;
using System.Linq;

namespace ClassLibrary.Service.EducationCostOptionalRegistrationModule.Models
{
    public class EducationCostOptionalRegisterUnRegisterFormVM
    {
        private DatabaseContext db = new DatabaseContext();

        public int StudentId { get; set; }
        /// <summary>
        /// Each read runs a new lookup through this object's own context.
        /// </summary>
        public virtual Student Student
        {
            get
            {
                return db.Students.Where(s => s.StudentId == StudentId).FirstOrDefault();
            }
        }
        public int EducationCostId { get; set; }
        public EducationCostOptionalStatusEnum EducationCostOptionalStatus { get; set; }

        public EducationCostOptionalSearchStudentFormVM SearchStudentFormVM { get; set; }
        
    }
}
