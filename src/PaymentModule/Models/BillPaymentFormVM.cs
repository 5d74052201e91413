/*
 * Carries the whole payment form for one student. The total, money received and change arrive as
 * text, and their getters parse them into decimals. BillDataVMs holds one row per cost, while
 * Student and Enrollments query the database through the instance's own context on every read.
 * Validate requires a non-zero total and at least that much money received.
 */
using ClassLibrary.Entities.DataAccessLayer;
using ClassLibrary.Entities.Models;
using Microsoft.Owin;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace ClassLibrary.Service.PaymentModule.Models
{
    public class BillPaymentFormVM : IValidatableObject
    {
        /// <summary>
        /// Each form instance opens its own context, which Student and Enrollments use on every
        /// read.
        /// </summary>
        DatabaseContext db = new DatabaseContext();

        public BillPaymentFormVM()
        {
            // Starting with an empty list means a form built before LoadBillFrom, or posted
            // without rows, gives SavePayment an empty sequence to loop over.
            this.BillDataVMs = new List<BillDataVM>();
        }

        [Required]
        [Display(Name = "Siswa")]
        public int StudentId { get; set; }
        
        public Student Student
        {
            get
            {
                return db.Students.Where(s => s.StudentId == this.StudentId).FirstOrDefault();
            }
        }

        /// <summary>
        /// Required only checks that some text is present; Validate checks that it parses to a
        /// non-zero amount.
        /// </summary>
        [Required]
        [Display(Name = "Total Pembayaran")]
        public string PaymentAmmountSumStr { get; set; }

        [DataType(DataType.Currency)]
        public virtual decimal PaymentAmmountSum {
            get {

                if (string.IsNullOrEmpty(this.PaymentAmmountSumStr))
                {
                    return 0;
                }

                // Dots are stripped as thousand separators, for example "250.000" becomes 250000;
                // text that is not a number gives 0, as do the amounts below.
                decimal paymentAmmountSum;
                return decimal.TryParse(PaymentAmmountSumStr.Replace(".", ""), out paymentAmmountSum) ? paymentAmmountSum : 0;
            }
        }

        [Required]
        [Display(Name = "Jumlah Uang Diterima")]
        public string MoneyReceivedAmountStr { get; set; }

        /// <summary>
        /// When this is 0, whether blank or not a number, the received-money check in Validate
        /// fails for any positive total.
        /// </summary>
        [DataType(DataType.Currency)]
        public virtual decimal MoneyReceivedAmount
        {
            get
            {
                if (string.IsNullOrEmpty(this.MoneyReceivedAmountStr))
                {
                    return 0;
                }

                decimal moneyReceivedAmount;
                return decimal.TryParse(MoneyReceivedAmountStr.Replace(".", ""), out moneyReceivedAmount) ? moneyReceivedAmount : 0;
            }
        }

        [Display(Name = "Kembalian")]
        public string ChangeStr { get; set; }

        [DataType(DataType.Currency)]
        public decimal Change
        {
            get
            {
                if (string.IsNullOrEmpty(this.ChangeStr))
                {
                    return 0;
                }

                decimal change;
                return decimal.TryParse(ChangeStr.Replace(".", ""), out change) ? change : 0;
            }
        }

        [Required]
        [Display(Name = "Catatan")]
        public string Notes { get; set; }

        public string ActionSubmitOption { get; set; }

        public virtual List<BillDataVM> BillDataVMs { get; set; }

        public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            // A total of 0 also covers an empty field or one that is not a number, since the parsed
            // value then returns 0.
            if (PaymentAmmountSum == 0)
            {
                yield return new ValidationResult("Silahkan isi minimal 1 item pembayaran", new[] { "PaymentAmmountSumStr" });
            }

            // Equal amounts pass. A total of 250000 needs at least 250000 received, so 200000
            // would add this error.
            if (PaymentAmmountSum > MoneyReceivedAmount)
            {
                yield return new ValidationResult("Jumlah uang diterima kurang", new[] { "MoneyReceivedAmountStr" });
            }
        }

        /// <summary>
        /// Each read runs the query again and builds a new list, so changes to a returned list are
        /// not kept. Year and class group are ordered by their names as text.
        /// </summary>
        public virtual List<Enrollment> Enrollments
        {
            get
            {
                // Loaded into memory first so the ordering can walk the ClassGroup navigation;
                // year sorts before month within a class group.
                return db.Enrollments.Where(e => e.Student.StudentId == this.StudentId).ToList()
                        .OrderBy(e => e.ClassGroup.EducationYear.EducationYearName)
                        .ThenBy(e => e.ClassGroup.ClassGroupName)
                        .ThenBy(e => e.EffectiveYearFrom)
                        .ThenBy(e => e.EffectiveMonthFrom)
                        .ToList();
            }
        }
    }
}
