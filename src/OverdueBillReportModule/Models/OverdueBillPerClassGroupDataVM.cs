/*
 * Holds one row of the overdue-bill report per class group. It pairs a group id with its overdue
 * amount and fetches the group itself through its own database context.
 */
using ClassLibrary.Entities.DataAccessLayer;
using ClassLibrary.Entities.Models;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace ClassLibrary.Service.OverdueBillReportModule.Models
{
    public class OverdueBillPerClassGroupDataVM
    {
        private DatabaseContext db = new DatabaseContext();

        public int ClassGroupId { get; set; }
        /// <summary>
        /// Each read runs a fresh query and yields null when no class group has this id.
        /// </summary>
        public virtual ClassGroup ClassGroup => db.ClassGroups.Where(cg => cg.ClassGroupId == ClassGroupId).FirstOrDefault();

        [DataType(DataType.Currency)]
        public decimal OverdueBill { get; set; }
    }
}
