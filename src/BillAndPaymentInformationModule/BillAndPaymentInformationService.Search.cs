/*
 * Builds the bill-and-payment view for one student in one education year. It loads the year, the
 * student's enrolments in that year and the year's active costs. It keeps each cost the student is
 * billed for and sums that student's payment lines against it. A kept row's BillAmount adds to the
 * overdue total if the cost was due before today, and to the current bill total otherwise. The
 * cost and payment totals are plain sums over the rows.
 */
using ClassLibrary.Entities.Models;
using ClassLibrary.Service.BillAndPaymentInformationModule.Models;
using PagedList;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ClassLibrary.Service.BillAndPaymentInformationModule
{
    public partial class BillAndPaymentInformationService
    {
        /// <summary>
        /// Fills the model with the student's enrolments in the chosen year and one row per cost of
        /// that year billed to the student, with the totals. The outstanding of a cost due before
        /// today counts as overdue. With all set, every row goes on one page (the download).
        /// </summary>
        public BillAndPaymentInformationSearchFormVM GetBillAndPayment(BillAndPaymentInformationSearchFormVM model, bool all)
        {
            // The student comes from the model, not from a lookup here; if it is null, the result
            // has no rows and zero totals.
            Student student = model.Student;
            EducationYear educationYear = db.EducationYears.Where(ey => ey.EducationYearId == model.EducationYearId).FirstOrDefault();
            // If no year is found, "-" is shown and no rows are built.
            model.EducationYearName = educationYear == null ? "-" : educationYear.EducationYearName;

            List<BillAndPaymentInformationSearchDataVM> rows = new List<BillAndPaymentInformationSearchDataVM>();
            decimal billAmount = 0;
            decimal overdueBillAmount = 0;
            if (student != null && educationYear != null)
            {
                // Enrolments are ordered by EffectiveYearFrom and then EffectiveMonthFrom, so
                // LastOrDefault below picks the latest. For example, a student who moved from 1A
                // to 1B during the year gets 1B on that level's rows.
                model.Enrollments = db.Enrollments
                    .Where(e => e.Student.StudentId == student.StudentId && e.ClassGroup.EducationYear.EducationYearId == educationYear.EducationYearId)
                    .OrderBy(e => e.EffectiveYearFrom).ThenBy(e => e.EffectiveMonthFrom)
                    .ToList();

                // This order (class level order, then due date, then name) is the row order, which
                // decides what falls on each page.
                List<EducationCost> educationCosts = db.EducationCosts
                    .Where(ec => ec.EducationYear.EducationYearId == educationYear.EducationYearId && ec.IsActive == true)
                    .OrderBy(ec => ec.ClassLevel.ClassLevelOrder).ThenBy(ec => ec.DueDate).ThenBy(ec => ec.CostName)
                    .ToList();

                foreach (EducationCost educationCost in educationCosts)
                {
                    // The student's latest class at the cost's class level; an optional cost is
                    // billed only to the students who chose it.
                    Enrollment enrollment = model.Enrollments.LastOrDefault(e => e.ClassGroup.ClassLevel.ClassLevelId == educationCost.ClassLevel.ClassLevelId);
                    // A cost at a class level where the student has no enrolment this year gives
                    // no row.
                    if (enrollment == null || (educationCost.CostType == CostTypeEnum.OptionalCost && !educationCost.OptionalEducationCostChoosers.Any(s => s.StudentId == student.StudentId)))
                    {
                        continue;
                    }

                    int educationCostId = educationCost.EducationCostId;
                    // PaymentAmount adds up all of this student's payment lines for the cost,
                    // across payments; for example, 200.000 and 100.000 give 300.000.
                    // DefaultIfEmpty(0) makes a cost with no lines sum to 0, so the database sum
                    // is never null.
                    BillAndPaymentInformationSearchDataVM row = new BillAndPaymentInformationSearchDataVM
                    {
                        StudentId = student.StudentId,
                        ClassGroupId = enrollment.ClassGroup.ClassGroupId,
                        EducationCostId = educationCostId,
                        CostAmount = educationCost.Cost,
                        PaymentAmount = db.PaymentDetails.Where(pd => pd.EducationCost.EducationCostId == educationCostId && pd.Payment.Student.StudentId == student.StudentId).Select(pd => pd.PaymentAmount).DefaultIfEmpty(0).Sum()
                    };
                    rows.Add(row);

                    // The comparison is strict, so a cost due today counts as a current bill, not
                    // an overdue one.
                    if (educationCost.DueDate < DateTime.Today)
                    {
                        overdueBillAmount += row.BillAmount;
                    }
                    else
                    {
                        billAmount += row.BillAmount;
                    }
                }
            }

            model.BillAndPaymentInformationSearchDataVMs = rows;
            model.CostAmmount = rows.Sum(r => r.CostAmount);
            model.PaymentAmmount = rows.Sum(r => r.PaymentAmount);
            model.BillAmmount = billAmount;
            model.OverdueBillAmmount = overdueBillAmount;
            // With all set, the result is one page as large as the row count; Math.Max keeps the
            // page size at least 1, so 0 rows still give one empty page.
            model.Results = all ? rows.ToPagedList(1, Math.Max(rows.Count, 1)) : rows.ToPagedList(model.CurrentPage, model.PageSize);
            return model;
        }
    }
}
