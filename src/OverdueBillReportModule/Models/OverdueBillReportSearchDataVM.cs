/*
 * One row of the overdue-bill report. Ids and amounts are stored, while Student, ClassGroup and
 * EducationCost each query this instance's own DatabaseContext by id on every read and return null
 * when no row matches.
 */
using ClassLibrary.Entities.DataAccessLayer;
using ClassLibrary.Entities.Models;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace ClassLibrary.Service.OverdueBillReportModule.Models
{
    public class OverdueBillReportSearchDataVM
    {
        DatabaseContext db = new DatabaseContext();

        public int StudentId { get; set; }
        public virtual Student Student { get { return db.Students.Where(s => s.StudentId == this.StudentId).FirstOrDefault(); } }

        public int ClassGroupId { get; set; }
        public virtual ClassGroup ClassGroup { get { return db.ClassGroups.Where(cg => cg.ClassGroupId == this.ClassGroupId).FirstOrDefault(); } }

        public int EducationCostId { get; set; }
        public virtual EducationCost EducationCost { get { return db.EducationCosts.Where(ec => ec.EducationCostId == this.EducationCostId).FirstOrDefault(); } }

        [DataType(DataType.Currency)]
        public decimal CostAmount { get; set; }

        /// <summary>
        /// Outstanding amount, computed on read. Example: CostAmount 500000 and PaymentAmount
        /// 200000 give 300000; a payment above the cost gives a negative value.
        /// </summary>
        [DataType(DataType.Currency)]
        public virtual decimal BillAmount { get { return this.CostAmount - this.PaymentAmount; } }

        [DataType(DataType.Currency)]
        public decimal PaymentAmount { get; set; }
    }
}
