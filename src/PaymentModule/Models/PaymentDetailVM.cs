/*
 * One line of a payment being entered, for a student, an education year and an education cost. The
 * ids are stored, and EducationYear, EducationCost and Student each query the instance's own
 * DatabaseContext for the matching row whenever they are read. Each returns null if no row
 * matches. The four amounts are plain stored values, and nothing here computes one from another.
 */
using ClassLibrary.Entities.DataAccessLayer;
using ClassLibrary.Entities.Models;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Web;

namespace ClassLibrary.Service.PaymentModule.Models
{
    public class PaymentDetailVM
    {
        private DatabaseContext db = new DatabaseContext();
        public int EducationYearId { get; set; }
        /// <summary>
        /// Read-only and looked up again on each access, so it always follows the current
        /// EducationYearId.
        /// </summary>
        [Display(Name = "Tahun Ajaran")]
        public virtual EducationYear EducationYear { get { return db.EducationYears.Where(ey => ey.EducationYearId == EducationYearId).FirstOrDefault(); } }
        public int EducationCostId { get; set; }
        [Display(Name = "Biaya Pendidikan")]
        public virtual EducationCost EducationCost { get { return db.EducationCosts.Where(ec => ec.EducationCostId == EducationCostId).FirstOrDefault(); } }
        public int StudentId { get; set; }
        /// <summary>
        /// Same lookup as the others, written in query syntax: first student whose StudentId
        /// matches, or null.
        /// </summary>
        [Display(Name = "Siswa")]
        public virtual Student Student { get { return (from s in db.Students
                                                       where s.StudentId == StudentId
                                                       select s).FirstOrDefault(); } }
        [Display(Name = "Jumlah Biaya")]
        [DataType(DataType.Currency)]
        public decimal CostAmount { get; set; }
        [Display(Name = "Jumlah Pembayaran Sebelumnya")]
        [DataType(DataType.Currency)]
        public virtual decimal PreviousPaymentAmount { get; set; }
        /// <summary>
        /// Display name marks this as the bill or its remaining balance, set by the caller, not
        /// derived from CostAmount and PreviousPaymentAmount.
        /// </summary>
        [Display(Name = "Jumlah Tagihan/Sisa Tagihan")]
        [DataType(DataType.Currency)]
        public virtual decimal BillAmount { get; set; }
        [Display(Name = "Jumlah Pembayaran")]
        [DataType(DataType.Currency)]
        public decimal PaymentAmount { get; set; }
    }
}
