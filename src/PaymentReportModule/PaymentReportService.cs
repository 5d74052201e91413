/*
 * Builds the payment-versus-bill chart data for one education year and stores it on the search
 * model passed in. Payment details, active costs, the year's months and its enrollments are loaded
 * into memory first. All grouping, joins and sums then run in memory over those lists. A bill
 * comes from each cost times its student count: per-class-level costs use counts of active
 * students enrolled to the year's end, and optional costs use their active choosers. That bill is
 * set against payments as a pie total, a month-by-month line with early and late buckets, and bars
 * per class level, per class group and per cost.
 */
using ClassLibrary.Entities.DataAccessLayer;
using ClassLibrary.Entities.Models;
using ClassLibrary.Service.PaymentReportModule.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ClassLibrary.Service.PaymentReportModule
{
    /// <summary>
    /// GetPaymentDetail is the only method, and the only input it reads from the model it is given
    /// is EducationYearId.
    /// </summary>
    public class PaymentReportService
    {
        /// <summary>
        /// Created with the service, so every query in a call, and in later calls on the same
        /// instance, shares this one context.
        /// </summary>
        DatabaseContext db = new DatabaseContext();

        public PaymentReportSearchFormVM GetPaymentDetail(PaymentReportSearchFormVM model)
        {
            // Only payments against active costs of active students of this year are loaded.
            // totalPayment and every Payment figure below sum over this list, whatever the payment
            // date.
            List<PaymentDetail> paymentDetails = db.PaymentDetails
                .Where(pd => pd.EducationCost.EducationYear.EducationYearId == model.EducationYearId
                    && pd.EducationCost.IsActive == true
                    && pd.Payment.Student.IsActive == true).ToList();
            // Active costs of both kinds for the year; they are the only source of bill amounts
            // below.
            List<EducationCost> educationCosts = db.EducationCosts
                .Where(ec => ec.EducationYear.EducationYearId == model.EducationYearId && ec.IsActive == true).ToList();


            // The year must exist, because its MonthYears and ClassGroups are read next with no
            // null check.
            EducationYear educationYear = db.EducationYears.Where(ey => ey.EducationYearId == model.EducationYearId).FirstOrDefault();
            List<MonthYear> monthYears = educationYear.MonthYears;

            // Enrollments of every group in the year, for active and inactive students alike; the
            // active-student filter is applied later, in the group counts.
            List<Enrollment> enrollments = db.Enrollments.Where(e => e.ClassGroup.EducationYear.EducationYearId == model.EducationYearId).ToList();

            // Distinct compares the ClassLevel objects themselves, giving one bar per level that
            // has at least one enrollment of any student.
            List<ClassLevel> classLevels = enrollments
                .Select(e => e.ClassGroup.ClassLevel).Distinct().ToList();

            // All of the year's groups, so a group with no counted students still gets a bar, with
            // a zero per-level bill.
            ICollection<ClassGroup> classGroups = educationYear.ClassGroups;

            // Only enrollments whose effective end month and year equal the education year's end
            // are counted, so a student who left mid-year is excluded from the per-group counts.
            // Grouping and the end-date filter both run in memory on the enrollments loaded above.
            var classGroupStudentCounts = enrollments.Where(e => e.Student.IsActive)
                .GroupBy(x => new
                {
                    ClassLevel = x.ClassGroup.ClassLevel,
                    ClassGroup = x.ClassGroup,
                    EffectiveYearTo = x.EffectiveYearTo,
                    EffectiveMonthTo = x.EffectiveMonthTo
                })
                .Select(g => new { Key = g.Key, StudentCount = g.Count() }).ToList().Where(en => en.Key.EffectiveMonthTo == educationYear.MonthTo && en.Key.EffectiveYearTo == educationYear.YearTo).Select(en => new { en.Key.ClassLevel, en.Key.ClassGroup, en.StudentCount }).ToList();

            // One row per pairing of a per-class-level cost with a group of that level, plus one
            // row per optional cost. For example, a level cost of 100 with two groups of 20 and 25
            // students yields rows of 100 by 20 and 100 by 25, adding 4500. An optional cost of 50
            // with 3 active choosers adds one row worth 150. Optional chooser counts are not
            // limited to enrollments that reach the year's end.
            var educationCostStudentCounts =
                            educationCosts
                            .Join(classGroupStudentCounts,
                            ec => ec.ClassLevel,
                            cgsc => cgsc.ClassLevel,
                            (ec, cgsc) => new { ec, cgsc })
                            .Where(a => a.ec.CostType == CostTypeEnum.PerClassLevel)
                            .Select(a => new { EducationCost = a.ec, StudentCount = a.cgsc.StudentCount })
                            .Concat(
                            educationCosts.Where(ec => ec.CostType == CostTypeEnum.OptionalCost)
                            .Select(ec => new { EducationCost = ec, StudentCount = ec.OptionalEducationCostChoosers.Where(s => s.IsActive).Count() })
                            )
                            .ToList();


            // Sum of cost times student count over both cost kinds; the pie and bar charts receive
            // this figure as TotalBill.
            decimal totalBill = educationCostStudentCounts.Select(ecs => ecs.EducationCost.Cost * ecs.StudentCount).Sum();

            // Sums every loaded payment, so payments dated before or after the year's months still
            // count toward the pie total.
            decimal totalPayment = paymentDetails.Select(pd => pd.PaymentAmount).Sum();


            model.PieChartDataPayment = new PieChartDataPayment
            {
                TotalBill = totalBill,
                TotalPayment = totalPayment
            };

            // The first and last of the year's months, however many months the year has.
            MonthYear monthYearFirst = monthYears.FirstOrDefault();
            MonthYear monthYearLast = monthYears.LastOrDefault();

            // Each month gets an equal share of the bill; a bill of 1200 over 12 months gives 100
            // per month. It also gets the payments whose PaymentDate falls in that calendar month
            // and year. Order takes the MonthYearId.
            List<LineChartDataPaymentVsBill> lineChartData = monthYears
                .Select(m => new LineChartDataPaymentVsBill
                {
                    Month = m.Month,
                    Year = m.Year,
                    Order = m.MonthYearId,
                    BillAmmount = totalBill / monthYears.Count,
                    PaymentAmount = paymentDetails
                        .Where(p => p.Payment.PaymentDate.Year == m.Year && p.Payment.PaymentDate.Month == (int)m.Month)
                        .Select(p => p.PaymentAmount)
                        .Sum()
                })
                .Concat(
                    new List<LineChartDataPaymentVsBill>
                    {
                        new LineChartDataPaymentVsBill()
                        {
                            // Order 0 collects payments dated before midnight on the first day of
                            // the first month. With July as the first month, a payment on the last
                            // day of June lands here. This entry's Month and Year play no part in
                            // selecting payments.
                            Month = MonthEnum.Januari,
                            Year = 0,
                            Order = 0,
                            BillAmmount = 0,
                            PaymentAmount = paymentDetails
                                .Where(p => p.Payment.PaymentDate < new DateTime(monthYearFirst.Year, (int)monthYearFirst.Month, 1))
                                .Select(p => p.PaymentAmount)
                                .Sum()
                        }
                    }.ToList()
                )
                .Concat(
                    new List<LineChartDataPaymentVsBill>
                    {
                        new LineChartDataPaymentVsBill()
                        {
                            // Order 13 collects payments dated after the last day of the last
                            // month, from midnight of the day after it.
                            Month = MonthEnum.Januari,
                            Year = 0,
                            Order = 13,
                            BillAmmount = 0,
                            PaymentAmount = paymentDetails
                                .Where(p => p.Payment.PaymentDate >= new DateTime(monthYearLast.Year, (int)monthYearLast.Month, 1).AddMonths(1))
                                .Select(p => p.PaymentAmount)
                                .Sum()
                        }
                    }.ToList()
                ).ToList();

            // Sorting by Order keeps the early bucket first and the late bucket last, so
            // MonthYearId, which runs from 1, must stay within 12 for the months to fall between
            // them.
            model.LineChartDataPaymentVsBills = lineChartData.OrderBy(lc => lc.Order).ToList();

            //Per Class Level
            List<BarChartDataPaymentPerClassLevel> barChartDataPaymentPerClassLevel = classLevels.Select(cl => new BarChartDataPaymentPerClassLevel()
            {
                ClassLevelName = "\"" + cl.Name + "\"",
                Bill = educationCostStudentCounts
                        .Where(ecs => ecs.EducationCost.ClassLevel.ClassLevelId == cl.ClassLevelId)
                        .Select(ecs => ecs.EducationCost.Cost * ecs.StudentCount)
                        .Sum(),
                Payment = paymentDetails
                        .Where(pd => pd.EducationCost.ClassLevel.ClassLevelId == cl.ClassLevelId)
                        .Select(pd => pd.PaymentAmount)
                        .Sum(),
                TotalBill = totalBill
            }).ToList();

            // Per level, the bill adds the rows of educationCostStudentCounts whose cost belongs
            // to that level. The payment adds the payments made against that level's costs. Names
            // are wrapped in double quotes, and every bar carries the same overall totalBill.
            model.BarChartDataPaymentPerClassLevels = barChartDataPaymentPerClassLevel;

            //Per Class Group
            List<BarChartDataPayamnetPerClassGroup> barChartDataPaymentPerClassGroup =
                classGroups
                .Select(cg => new BarChartDataPayamnetPerClassGroup(){
                    ClassGroup = cg,
                    ClassGroupName = "\"" + cg.ClassGroupName + "\"",
                    Bill = classGroupStudentCounts
                        .Join(educationCosts.Where(ec => ec.CostType == CostTypeEnum.PerClassLevel),
                        cgs => cgs.ClassLevel,
                        ec => ec.ClassLevel,
                        (cgs, ec) => new { cgs, ec }
                        )
                        .Where(a => a.cgs.ClassGroup.ClassGroupId == cg.ClassGroupId)
                        .Sum(a => a.cgs.StudentCount * a.ec.Cost)
                        +
                        educationCosts
                        .Where(ec => ec.CostType == CostTypeEnum.OptionalCost)
                        .Where(ec => ec.OptionalEducationCostChoosers.Where(s => s.Enrolments.Where(e => e.ClassGroup.ClassGroupId == cg.ClassGroupId && e.EffectiveYearTo == cg.EducationYear.YearTo && e.EffectiveMonthTo == cg.EducationYear.MonthTo ).Any()).Any())
                        .Select(ec => ec.Cost * ec.OptionalEducationCostChoosers.Where(s => s.IsActive && s.Enrolments.Where(e => e.ClassGroup.ClassGroupId == cg.ClassGroupId && e.EffectiveYearTo == cg.EducationYear.YearTo && e.EffectiveMonthTo == cg.EducationYear.MonthTo).Any()).Count())
                        .Sum(),
                    Payment = paymentDetails.Where(pd => pd.Payment.Student.Enrolments.Where(e => e.ClassGroup.ClassGroupId == cg.ClassGroupId && e.EffectiveYearTo == cg.EducationYear.YearTo && e.EffectiveMonthTo == cg.EducationYear.MonthTo).Any()).Select(pd => pd.PaymentAmount).Sum(),
                    TotalBill = totalBill
                }).ToList()
                .OrderBy(cg => cg.ClassGroup.ClassLevel.ClassLevelOrder).ThenBy(cg => cg.ClassGroup.ClassGroupName)
                .ToList();

            // A group's bill is its student count times each per-level cost of its level. To that
            // it adds, for each optional cost, the cost times its active choosers enrolled in this
            // group to the year's end. An optional cost picked only by inactive choosers passes
            // the first filter but adds zero. Payments count when the paying student has such an
            // enrollment in the group. Bars are ordered by level order, then by group name.
            model.BarChartDataPayamnetPerClassGroups = barChartDataPaymentPerClassGroup;

            //Per Education Cost
            List<BarChartDataPayamnetPerEducationCost> barChartDataPayamnetPerEducationCosts = educationCosts.Select(ec => new BarChartDataPayamnetPerEducationCost()
            {
                EducationCost = ec,
                EducationCostName = "\"" + ec.CostName + "\"",
                Bill = ec.CostType == CostTypeEnum.PerClassLevel ? classGroupStudentCounts.Where(cgs => cgs.ClassLevel.ClassLevelId == ec.ClassLevel.ClassLevelId).Sum(cgs => cgs.StudentCount) * ec.Cost : ec.Cost * ec.OptionalEducationCostChoosers.Where(s => s.IsActive).Count(),
                Payment = paymentDetails.Where(pd => pd.EducationCost.EducationCostId == ec.EducationCostId).Select(pd => pd.PaymentAmount).Sum(),
                TotalBill = totalBill
            }).ToList().OrderBy(ec => ec.EducationCost.ClassLevel.ClassLevelOrder).ThenBy(ec => ec.EducationCost.CostName).ToList();

            // Per-level costs bill the student counts of all groups at their level, and optional
            // costs bill their active choosers. These match the terms summed into totalBill, so
            // the bills of these bars add up to it. Payments are matched by cost id, and bars sort
            // by level order, then by cost name.
            model.barChartDataPayamnetPerEducationCosts = barChartDataPayamnetPerEducationCosts;

            // The same instance passed in is returned, so the caller's model is already filled
            // when this returns.
            return model;
        }
    }
}
