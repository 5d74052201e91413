/*
 * Holds one row of the student search, made from just a student id and a cost id. Student,
 * EducationCost and the registration status are worked out on each read through this object's own
 * context. That is why LoadSearchStudentForm filters and sorts these rows in memory.
 */
using ClassLibrary.Entities.DataAccessLayer;
using ClassLibrary.Entities.Models;
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using ClassLibrary.Entities.Helper;

namespace ClassLibrary.Service.EducationCostOptionalRegistrationModule.Models
{
    public class EducationCostOptionalSearchStudentDataVM
    {

        private DatabaseContext db = new DatabaseContext();

        public int StudentId { get; set; }
        public virtual Student Student
        {
            get
            {
                return db.Students.Where(s => s.StudentId == StudentId).FirstOrDefault();
            }
        }

        public int EducationCostId { get; set; }
        /// <summary>
        /// Looks the cost up again on every read, and the status getter reads it each time.
        /// </summary>
        public virtual EducationCost EducationCost
        {
            get
            {
                return db.EducationCosts.Where(ec => ec.EducationCostId == EducationCostId).FirstOrDefault();
            }
        }

        [Display(Name = "Status")]
        public EducationCostOptionalStatusEnum EducationCostOptionalStatus 
        {
            get
            {

                // The student counts as Registered when any chooser of the cost has this
                // StudentId. With no match, they are NotRegistered.
                if(EducationCost.OptionalEducationCostChoosers.Where(s => s.StudentId == StudentId).Count() > 0)
                    {
                    return EducationCostOptionalStatusEnum.Registered;
                }
                else
                {
                    return EducationCostOptionalStatusEnum.NotRegistered;
                }

            }

        }

        [Display(Name = "Status")]
        public virtual string EducationCostOptionalStatusName
        {
            get
            {
                // Turns the computed status into display text, so each read runs the status
                // queries again.
                return EnumHelper<EducationCostOptionalStatusEnum>.GetDisplayValue(EducationCostOptionalStatus);

            }
        }

    }
}
