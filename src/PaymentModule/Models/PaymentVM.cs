/*
 * A payment being entered or shown, with its detail lines, the student's enrollments and the
 * institution record. Student, Enrollments and Institution are read-only lookups against the
 * instance's own DatabaseContext, and they run again on each read. Change is worked out from the
 * two stored money amounts. PaymentAmmountSum is set by the caller and not summed from
 * PaymentDetailVMs.
 */
using ClassLibrary.Entities.DataAccessLayer;
using ClassLibrary.Entities.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Web;
namespace ClassLibrary.Service.PaymentModule.Models
{
    public class PaymentVM
    {
        private DatabaseContext db = new DatabaseContext();

        /// <summary>
        /// Starting with an empty list lets callers add detail lines without a null check.
        /// </summary>
        public PaymentVM()
        {
            PaymentDetailVMs = new List<PaymentDetailVM>();
        }
        public int PaymentId { get; set; }
        [Display(Name = "Siswa")]
        public int StudentId {get; set; }
        /// <summary>
        /// Null when StudentId matches no student, for example while it is still 0.
        /// </summary>
        public Student Student { get { return db.Students.Where(s => s.StudentId == StudentId).FirstOrDefault(); } }
        [Display(Name = "Total Pembayaran")]
        [DataType(DataType.Currency)]
        public decimal PaymentAmmountSum { get; set; }
        [Display(Name = "Jumlah Uang Diterima")]
        [DataType(DataType.Currency)]
        public virtual decimal MoneyReceivedAmount { get; set; }
        /// <summary>
        /// Received minus total: 100000 received on a 75000 total gives 25000. If less is received
        /// than the total, the result is negative.
        /// </summary>
        [Display(Name = "Kembalian")]
        [DataType(DataType.Currency)]
        public virtual decimal Change { get { return MoneyReceivedAmount - PaymentAmmountSum; } }
        [Display(Name = "Catatan")]
        public string Notes { get; set; }
        [Display(Name = "Tanggal Pembayaran")]
        [DataType(DataType.DateTime)]
        [DisplayFormat(DataFormatString = "{0:yyyy-MM-dd HH:mm:ss}", ApplyFormatInEditMode = true)]
        public DateTime PaymentDate { get; set; }
        [Display(Name = "Petugas Pembayaran")]
        public virtual User PaymentOfficer { get; set; }
        public virtual List<PaymentDetailVM> PaymentDetailVMs { get; set; }
        public virtual List<Enrollment> Enrollments {
            // The first ToList runs the query, so the ordering by year name, class group and start
            // year and month is done in memory through lazy-loaded navigations.
            get { return db.Enrollments.Where(e => e.Student.StudentId == StudentId).ToList().OrderBy(e => e.ClassGroup.EducationYear.EducationYearName).ThenBy(e => e.ClassGroup.ClassGroupName).ThenBy(e => e.EffectiveYearFrom).ThenBy(e => e.EffectiveMonthFrom).ToList(); }
        }
        /// <summary>
        /// Takes the first Institutions row with no ordering, or null if the table is empty.
        /// </summary>
        public virtual Institution Institution {
            get {
                return db.Institutions.FirstOrDefault();
            }
        }
    }
}
