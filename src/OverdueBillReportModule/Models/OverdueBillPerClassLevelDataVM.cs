/*
 * Holds one row of the overdue-bill report per grade level. It pairs a level id with its overdue
 * amount and fetches the level through its own database context.
 */
using ClassLibrary.Entities.DataAccessLayer;
using ClassLibrary.Entities.Models;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace ClassLibrary.Service.OverdueBillReportModule.Models
{
    public class OverdueBillPerClassLevelDataVM
    {
        private DatabaseContext db = new DatabaseContext();

        public int ClassLevelId { get; set; }
        /// <summary>
        /// Each read queries again and yields null when no level has this id.
        /// </summary>
        public virtual ClassLevel ClassLevel => db.ClassLevels.Where(cl => cl.ClassLevelId == ClassLevelId).FirstOrDefault();

        [DataType(DataType.Currency)]
        public decimal OverdueBill { get; set; }
    }
}
