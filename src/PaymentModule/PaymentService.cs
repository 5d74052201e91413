/*
 * Serves the payment screens: it searches students with paging, builds the costs a student still
 * owes, saves a payment with its detail rows and loads a saved payment for display. GetBillData is
 * the centre. LoadBillFrom fills the form from it, and SavePayment calls it again so each posted
 * row is checked against amounts read at save time. All queries and the save go through one
 * context owned by the service instance.
 */
using ClassLibrary.Entities.DataAccessLayer;
using ClassLibrary.Entities.Models;
using ClassLibrary.Service.PaymentModule.Models;
using PagedList;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ClassLibrary.Service.PaymentModule
{
    public class PaymentService
    {
        DatabaseContext db = new DatabaseContext();

        public StudentSearchFormVM SearchStudent(StudentSearchFormVM model)
        {
            var studentQry = db.Students.AsQueryable();

            // Each filter applies only when its field is not null, so an empty search lists every
            // student. The name matches any part of the name, while both identification numbers
            // must match in full, ignoring case.
            if (model.Name != null)
            {
                studentQry = studentQry.Where(s => s.Name.Contains(model.Name));
            }

            if (model.IdentificationNumber != null)
            {
                studentQry = studentQry.Where(s => s.IdentificationNumber.ToLower() == model.IdentificationNumber.ToLower());
            }

            if (model.NationalIdentificationNumber != null)
            {
                studentQry = studentQry.Where(s => s.NationalIdentificationNumber.ToLower() == model.NationalIdentificationNumber.ToLower());
            }

            var studentDataQry = studentQry.Select(s => new StudentSearchDataVM
                {
                    StudentId = s.StudentId,
                    BiologicalMotherName = s.BiologicalMotherName,
                    BirthDate = s.BirthDate,
                    PlaceOfBirth = s.PlaceOfBirth,
                    NationalIdentificationNumber = s.NationalIdentificationNumber,
                    Gender = s.Gender,
                    IdentificationNumber = s.IdentificationNumber,
                    Name = s.Name,
                    IsActive = s.IsActive
                });

            // The query needs an order before paging skips rows, and sorting by name keeps pages
            // stable between requests.
            studentDataQry = studentDataQry
                .OrderBy(r => r.Name);

            model.Results = studentDataQry.ToPagedList(model.CurrentPage, model.PageSize);

            return model;
        }

        /// <summary>
        /// Returns one row per cost the student still owes. An optional cost is billed only if the
        /// student is among its choosers; other cost types are always billed. Rows with BillAmount
        /// of 0 or less are dropped. For example, a 300000 cost with 300000 paid is dropped, and
        /// with 100000 paid it appears owing 200000.
        /// </summary>
        public List<BillDataVM> GetBillData(int StudentId)
        {
            // The class-level ids taken from these enrolments narrow the cost query that is sent
            // to the database.
            List<Enrollment> enrollments = db.Enrollments.Where(e => e.Student.StudentId == StudentId).ToList();

            List<int> classLevelIds = enrollments.Select(e => e.ClassGroup.ClassLevel.ClassLevelId).Distinct().ToList();

            // ToList pulls the costs into memory before Select, because BillDataVM reads the
            // database through its own properties and those reads cannot run inside the SQL query.
            // A cost is billed only when an enrolment is in its education year and at its class level.
            return db.EducationCosts.Where(ec => classLevelIds.Contains(ec.ClassLevel.ClassLevelId) && ec.IsActive == true).ToList()
                .Where(ec => enrollments.Any(e => e.ClassGroup.EducationYear.EducationYearId == ec.EducationYear.EducationYearId && e.ClassGroup.ClassLevel.ClassLevelId == ec.ClassLevel.ClassLevelId))
                .Select(ec => new BillDataVM
                {
                    IsBilled = ec.CostType == CostTypeEnum.OptionalCost ? ec.OptionalEducationCostChoosers.Where(s => s.StudentId == StudentId).Any() : true,
                    CostAmount = ec.Cost,
                    StudentId = StudentId,
                    EducationCostId = ec.EducationCostId,
                    EducationYearId = ec.EducationYear.EducationYearId
                }).Where(z => z.BillAmount > 0 && z.IsBilled == true).ToList()
                .OrderBy(x => x.EducationYear.YearFrom).ThenBy(x => x.EducationYear.MonthFrom).ThenBy(x => x.EducationCost.ClassLevel.ClassLevelOrder).ThenBy(x => x.EducationCost.DueDate).ThenBy(x => x.EducationCost.CostName)
                .ToList();
        }

        /// <summary>
        /// Replaces any posted rows with freshly built bill rows and leaves the rest of the model
        /// as it is.
        /// </summary>
        public BillPaymentFormVM LoadBillFrom(BillPaymentFormVM model)
        {
            model.BillDataVMs = GetBillData(model.StudentId);

            return model;
        }

        public Payment SavePayment(BillPaymentFormVM model, int UserId)
        {
            Payment payment = new Payment()
            {
                MoneyReceivedAmount = model.MoneyReceivedAmount,
                PaymentOfficer = db.Users.Where(u => u.UserId == UserId).FirstOrDefault(),
                PaymentDetails = new List<PaymentDetail>(),
                Student = db.Students.Where(s => s.StudentId == model.StudentId).FirstOrDefault(),
                PaymentDate = DateTime.Now,
                Notes = model.Notes
            };

            // GetBillData yields one row per cost, so the keys are unique. The stored amounts
            // below come from this fresh read and not from the posted rows.
            Dictionary<int, BillDataVM> studentBills = GetBillData(model.StudentId).ToDictionary(b => b.EducationCostId);

            // Blank text and text that is not a number both give 0, so such rows are skipped here
            // along with negative amounts.
            foreach (var item in model.BillDataVMs.Where(b => b.PaymentAmount > 0))
            {
                BillDataVM bill;
                // A posted row is skipped without error when its cost is not currently owed by
                // this student or when it exceeds the fresh BillAmount. For example, with 200000
                // owed, 250000 is skipped; the payment is still saved with the remaining rows.
                if (!studentBills.TryGetValue(item.EducationCostId, out bill) || item.PaymentAmount > bill.BillAmount)
                {
                    continue;
                }

                // Stores the amounts as they stood before this payment, which LoadDetailPayment
                // later shows unchanged.
                payment.PaymentDetails.Add(new PaymentDetail
                {
                    BillAmount = bill.BillAmount,
                    CostAmount = bill.CostAmount,
                    PaymentAmount = item.PaymentAmount,
                    EducationCost = db.EducationCosts.Where(e => e.EducationCostId == bill.EducationCostId).FirstOrDefault(),
                    PreviousPaymentAmount = bill.PreviousPaymentAmount
                });
            }

            // Adding the payment also adds its detail rows, and the single SaveChanges writes them
            // together.
            db.Payments.Add(payment);
            db.SaveChanges();

            return payment;
        }

        public PaymentVM LoadDetailPayment(int PaymentId)
        {
            Payment payment = db.Payments.Where(p => p.PaymentId == PaymentId).FirstOrDefault();
            if (payment == null)
            {
                return null;
            }

            var model = new PaymentVM();

            model.MoneyReceivedAmount = payment.MoneyReceivedAmount;
            // Sums the saved detail rows; for example, 150000 and 50000 give 200000.
            model.PaymentAmmountSum = payment.PaymentDetails.Select(pd => pd.PaymentAmount).Sum();
            model.Notes = payment.Notes;
            model.StudentId = payment.Student.StudentId;
            model.PaymentId = payment.PaymentId;
            model.PaymentDate = payment.PaymentDate;
            model.PaymentOfficer = payment.PaymentOfficer;
            model.PaymentDetailVMs = new List<PaymentDetailVM>();

            // Cost name sorts before due date here, the reverse of GetBillData, so a saved payment
            // can list rows in a different order than the bill form.
            List<PaymentDetail> paymentDetails = payment.PaymentDetails.OrderBy(x => x.EducationCost.EducationYear.YearFrom)
                .ThenBy(x => x.EducationCost.EducationYear.MonthFrom)
                .ThenBy(x => x.EducationCost.ClassLevel.ClassLevelOrder)
                .ThenBy(x => x.EducationCost.CostName)
                .ThenBy(x => x.EducationCost.DueDate)
                .ToList();

            model.PaymentDetailVMs = paymentDetails.Select(a => new PaymentDetailVM
            {
                BillAmount = a.BillAmount,
                CostAmount = a.CostAmount,
                StudentId = a.Payment.Student.StudentId,
                EducationCostId = a.EducationCost.EducationCostId,
                EducationYearId = a.EducationCost.EducationYear.EducationYearId,
                PaymentAmount = a.PaymentAmount,
                PreviousPaymentAmount = a.PreviousPaymentAmount
            }).ToList();

            return model;
        }
    }
}
