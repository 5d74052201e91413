/*
 * Holds one row of the overdue-bill report per education fee. It pairs a fee id with its overdue
 * amount and fetches the fee record through its own database context.
 */
using ClassLibrary.Entities.DataAccessLayer;
using ClassLibrary.Entities.Models;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace ClassLibrary.Service.OverdueBillReportModule.Models
{
    public class OverdueBillPerEducationCostDataVM
    {
        private DatabaseContext db = new DatabaseContext();

        public int EducationCostId { get; set; }
        /// <summary>
        /// Each read runs a new query and yields null when no fee has this id.
        /// </summary>
        public virtual EducationCost EducationCost => db.EducationCosts.Where(ec => ec.EducationCostId == EducationCostId).FirstOrDefault();

        [DataType(DataType.Currency)]
        public decimal OverdueBill { get; set; }
    }
}
