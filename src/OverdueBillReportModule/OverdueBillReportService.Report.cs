/*
 * Builds the overdue bill report. It takes each active cost due before today, in the chosen year,
 * or in every year when EducationYearId is null. For each cost, it finds the active students
 * enrolled at the cost's class level in the cost's own year and sums each student's payment lines
 * for it. A row is kept only when its BillAmount is above zero. The kept rows are grouped by class
 * level, by class group and by cost, each group summing BillAmount, and all are summed into one
 * total. rowCosts leads from a row back to its cost, which the class-level grouping needs.
 */
using ClassLibrary.Entities.Models;
using ClassLibrary.Service.OverdueBillReportModule.Models;
using PagedList;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ClassLibrary.Service.OverdueBillReportModule
{
    public partial class OverdueBillReportService
    {
        /// <summary>
        /// Overdue bills of one education year (every year when none is chosen): one row per active
        /// student and billed cost due before today with something still owed, and the sums per
        /// class level, class group and cost. With all set, every row goes on one page.
        /// </summary>
        public OverdueBillReportSearchFromVM LoadReport(OverdueBillReportSearchFromVM model, bool all)
        {
            EducationYear educationYear = db.EducationYears.Where(ey => ey.EducationYearId == model.EducationYearId).FirstOrDefault();
            // If no year is chosen or found, "-" is shown; the cost query still runs.
            model.EducationYearName = educationYear == null ? "-" : educationYear.EducationYearName;

            // Today is read once, so every cost is compared with the same day.
            DateTime today = DateTime.Today;
            List<EducationCost> educationCosts = db.EducationCosts
                .Where(ec => ec.IsActive == true && ec.DueDate < today && (model.EducationYearId == null || ec.EducationYear.EducationYearId == model.EducationYearId))
                .OrderBy(ec => ec.ClassLevel.ClassLevelOrder).ThenBy(ec => ec.DueDate).ThenBy(ec => ec.CostName)
                .ToList();

            List<OverdueBillReportSearchDataVM> rows = new List<OverdueBillReportSearchDataVM>();
            Dictionary<OverdueBillReportSearchDataVM, EducationCost> rowCosts = new Dictionary<OverdueBillReportSearchDataVM, EducationCost>();
            foreach (EducationCost educationCost in educationCosts)
            {
                int educationCostId = educationCost.EducationCostId;
                int educationYearId = educationCost.EducationYear.EducationYearId;
                int classLevelId = educationCost.ClassLevel.ClassLevelId;
                // The list is sorted before grouping, and the in-memory GroupBy keeps that order
                // inside each group. Each student's enrolments therefore run in time order, and
                // Last() picks the latest class group.
                var enrollmentsPerStudent = db.Enrollments
                    .Where(e => e.Student.IsActive == true && e.ClassGroup.EducationYear.EducationYearId == educationYearId && e.ClassGroup.ClassLevel.ClassLevelId == classLevelId)
                    .OrderBy(e => e.Student.Name).ThenBy(e => e.EffectiveYearFrom).ThenBy(e => e.EffectiveMonthFrom)
                    .ToList()
                    .GroupBy(e => e.Student);

                foreach (var enrollments in enrollmentsPerStudent)
                {
                    Student student = enrollments.Key;
                    // An optional cost gives a row only for the students among its choosers.
                    if (educationCost.CostType == CostTypeEnum.OptionalCost && !educationCost.OptionalEducationCostChoosers.Any(s => s.StudentId == student.StudentId))
                    {
                        continue;
                    }

                    // The student's latest class at the cost's class level in that year.
                    OverdueBillReportSearchDataVM row = new OverdueBillReportSearchDataVM
                    {
                        StudentId = student.StudentId,
                        ClassGroupId = enrollments.Last().ClassGroup.ClassGroupId,
                        EducationCostId = educationCostId,
                        CostAmount = educationCost.Cost,
                        PaymentAmount = db.PaymentDetails.Where(pd => pd.EducationCost.EducationCostId == educationCostId && pd.Payment.Student.StudentId == student.StudentId).Select(pd => pd.PaymentAmount).DefaultIfEmpty(0).Sum()
                    };
                    // A row whose BillAmount is zero or less is left out, so it counts in no group
                    // and not in the total.
                    if (row.BillAmount > 0)
                    {
                        rows.Add(row);
                        // The dictionary uses the row object itself as its key.
                        rowCosts.Add(row, educationCost);
                    }
                }
            }

            model.OverdueBillPerStudents = rows;
            // The class level comes from the row's cost, not from its class group.
            model.OverdueBillPerClassLevelDataVMs = rows.GroupBy(r => rowCosts[r].ClassLevel.ClassLevelId)
                .Select(g => new OverdueBillPerClassLevelDataVM { ClassLevelId = g.Key, OverdueBill = g.Sum(r => r.BillAmount) }).ToList();
            model.OverdueBillPerClassGroupDataVMs = rows.GroupBy(r => r.ClassGroupId)
                .Select(g => new OverdueBillPerClassGroupDataVM { ClassGroupId = g.Key, OverdueBill = g.Sum(r => r.BillAmount) }).ToList();
            model.OverdueBillPerEducationCostDataVMs = rows.GroupBy(r => r.EducationCostId)
                .Select(g => new OverdueBillPerEducationCostDataVM { EducationCostId = g.Key, OverdueBill = g.Sum(r => r.BillAmount) }).ToList();
            // The total is the sum of BillAmount over the kept rows, so it matches the sum of any
            // one grouping.
            model.OverdueBillSum = rows.Sum(r => r.BillAmount);
            // Paging works as in the bill view: with all set, one page holds every row, and
            // Math.Max keeps the page size at least 1.
            model.Results = all ? rows.ToPagedList(1, Math.Max(rows.Count, 1)) : rows.ToPagedList(model.CurrentPage, model.PageSize);
            return model;
        }
    }
}
