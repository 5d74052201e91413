/*
 * Represents one cost a student may pay. The caller sets the ids and CostAmount; EducationYear,
 * EducationCost, Student and PreviousPaymentAmount are read from the database through the
 * instance's own context each time they are read. BillAmount is CostAmount minus the summed
 * earlier payments, and PaymentAmount parses the typed text. Validate checks that the text is a
 * number and that a positive payment does not exceed what is still owed.
 */
using ClassLibrary.Entities.DataAccessLayer;
using ClassLibrary.Entities.Models;
using Microsoft.Owin;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace ClassLibrary.Service.PaymentModule.Models
{
    public class BillDataVM : IValidatableObject
    {
        /// <summary>
        /// Every instance opens its own context, and the getters below query through it on each
        /// read, so nothing is cached between calls.
        /// </summary>
        DatabaseContext db = new DatabaseContext();

        public int EducationYearId { get; set; }

        [Display(Name = "Tahun Ajaran")]
        public virtual EducationYear EducationYear
        {
            get
            {
                return db.EducationYears.Where(ey => ey.EducationYearId == this.EducationYearId).FirstOrDefault();
            }
        }

        public int EducationCostId { get; set; }
        [Display(Name = "Biaya Pendidikan")]

        public virtual EducationCost EducationCost
        {
            get
            {
                return db.EducationCosts.Where(ec => ec.EducationCostId == this.EducationCostId).FirstOrDefault();
            }
        }

        public int StudentId { get; set; }

        [Display(Name = "Siswa")]
        public virtual Student Student
        {
            get
            {
                return db.Students.Where(s => s.StudentId == this.StudentId).FirstOrDefault();
            }
        }

        [Display(Name = "Jumlah Biaya")]
        [DataType(DataType.Currency)]
        public decimal CostAmount { get; set; }

        [Display(Name = "Jumlah Pembayaran Sebelumnya")]
        [DataType(DataType.Currency)]
        public virtual decimal PreviousPaymentAmount {
            get {
                // Sums every earlier detail row for this cost and this student across all
                // payments. With DefaultIfEmpty(0), the result is 0 when there are none; for
                // example, rows of 100000 and 50000 give 150000.
                return db.PaymentDetails.Where(e => e.EducationCost.EducationCostId == this.EducationCostId && e.Payment.Student.StudentId == this.StudentId).Select(e => e.PaymentAmount).DefaultIfEmpty(0).Sum();
            }
        }

        [Display(Name = "Jumlah Tagihan/Sisa Tagihan")]
        [DataType(DataType.Currency)]
        public virtual decimal BillAmount
        {
            get
            {
                // For example, a CostAmount of 500000 with 200000 already paid gives 300000.
                // GetBillData keeps only rows where this is above 0.
                return this.CostAmount - this.PreviousPaymentAmount;
            }
        }

        [Display(Name = "Ditagihkan")]
        public bool IsBilled { get; set; }

        [Display(Name = "Jumlah Pembayaran")]
        public string PaymentAmountStr { get; set; }

        [DataType(DataType.Currency)]
        public decimal PaymentAmount {
            get {
                if (string.IsNullOrEmpty(this.PaymentAmountStr))
                {
                    return 0;
                }

                // Dots are removed as thousand separators, so "1.500.000" parses as 1500000; text
                // that is still not a number gives 0, and Validate reports it.
                decimal paymentAmount;
                return decimal.TryParse(PaymentAmountStr.Replace(".", ""), out paymentAmount) ? paymentAmount : 0;
            }
        }

        public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            decimal paymentAmount;
            // Repeats the parse so that a blank field, which is allowed, can be told apart from
            // text that is not a number, because PaymentAmount returns 0 for both.
            if (!string.IsNullOrEmpty(this.PaymentAmountStr) && !decimal.TryParse(this.PaymentAmountStr.Replace(".", ""), out paymentAmount))
            {
                yield return new ValidationResult("Jumlah pembayaran harus berupa angka", new[] { "PaymentAmountStr" });
            }

            if (this.PaymentAmount > 0)
            {
                var educationCost = this.EducationCost;
                // When the cost row exists, its current Cost from the database sets the limit
                // rather than the bound CostAmount; for example, Cost 300000 with 100000 paid
                // allows at most 200000.
                decimal billAmount = educationCost != null ? educationCost.Cost - this.PreviousPaymentAmount : this.BillAmount;

                if (this.PaymentAmount > billAmount)
                {
                    yield return new ValidationResult("Jumlah pembayaran tidak boleh lebih dari jumlah tagihan/sisa tagihan", new[] { "PaymentAmountStr" });
                }
            }
        }
    }
}
