/*
 * One row of a student's bill and payment listing: ids for the student, class group and education
 * cost, plus the cost and payment amounts. Each navigation property runs a fresh query on this
 * model's own DatabaseContext every time it is read.
 */
using ClassLibrary.Entities.DataAccessLayer;
using ClassLibrary.Entities.Models;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace ClassLibrary.Service.BillAndPaymentInformationModule.Models
{
    public class BillAndPaymentInformationSearchDataVM
    {
        private DatabaseContext db = new DatabaseContext();

        public int StudentId { get; set; }
        /// <summary>
        /// Returns null when no student has StudentId. ClassGroup and EducationCost below work the
        /// same way.
        /// </summary>
        public virtual Student Student
        {
            get
            {
                return db.Students
                    .Where(s => s.StudentId == StudentId)
                    .FirstOrDefault();
            }
        }

        public int ClassGroupId { get; set; }
        public virtual ClassGroup ClassGroup
        {
            get
            {
                return db.ClassGroups
                    .Where(cg => cg.ClassGroupId == ClassGroupId)
                    .FirstOrDefault();
            }
        }

        public int EducationCostId { get; set; }
        public virtual EducationCost EducationCost
        {
            get
            {
                return db.EducationCosts
                    .Where(ec => ec.EducationCostId == EducationCostId)
                    .FirstOrDefault();
            }
        }

        [DataType(DataType.Currency)]
        public decimal CostAmount { get; set; }

        /// <summary>
        /// What is still owed on this item, e.g. cost 500000 minus payment 200000 gives 300000. It
        /// goes negative if payment exceeds cost.
        /// </summary>
        [DataType(DataType.Currency)]
        public virtual decimal BillAmount { get { return CostAmount - PaymentAmount; } }

        [DataType(DataType.Currency)]
        public decimal PaymentAmount { get; set; }
    }
}
