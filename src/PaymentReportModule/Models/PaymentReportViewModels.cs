/*
 * View models for a payment report screen: a search form that holds the chosen education year, the
 * chart data, and dropdown lists read from the database, plus one item class for each chart. The
 * chart lists start empty and are only read by the form's string properties, so whatever fills
 * them must do so before the view reads those strings. Each string property joins one value per
 * item with commas, in list order, so the label and value series of one chart line up by position.
 * The item classes work out remaining amounts and percentages from the totals they are given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.ComponentModel.DataAnnotations;
using ClassLibrary.Entities.DataAccessLayer;
using ClassLibrary.Entities.Models;
using ClassLibrary.Service.Models;

namespace ClassLibrary.Service.PaymentReportModule.Models
{
    public class PaymentReportSearchFormVM : SearchFormVM
    {
        /// <summary>
        /// Each form instance opens its own context when constructed; both dropdown methods query
        /// through it.
        /// </summary>
        DatabaseContext db = new DatabaseContext();

        /// <summary>
        /// Every chart collection starts empty, so the joined-string getters return an empty string
        /// rather than failing on a null list, unless a setter later assigns null.
        /// </summary>
        public PaymentReportSearchFormVM()
        {
            PieChartDataPayment = new PieChartDataPayment();
            LineChartDataPaymentVsBills = new List<LineChartDataPaymentVsBill>();
            BarChartDataPayamnetPerClassGroups = new List<BarChartDataPayamnetPerClassGroup>();

            BarChartDataPaymentPerClassLevels = new List<BarChartDataPaymentPerClassLevel>();
            barChartDataPayamnetPerEducationCosts = new List<BarChartDataPayamnetPerEducationCost>();
        }

        /// <summary>
        /// Being nullable, a missing year binds as null rather than 0, so the Required check can
        /// report it. ClassLevels also relies on the null to skip its query.
        /// </summary>
        [Required]
        [Display(Name = "Tahun Ajaran")]
        public int? EducationYearId { set; get; }

        public PieChartDataPayment PieChartDataPayment { set; get; }
        public List<LineChartDataPaymentVsBill> LineChartDataPaymentVsBills { set; get; }

        public virtual string LineChartDataPaymentVsBillLables
        {
            get
            {
                // Each MonthYearName already carries its own double quotes, so items with Order 0
                // and 13 join to "Sebelum","Sesudah" as a list of quoted strings.
                return (String.Join(",", LineChartDataPaymentVsBills.Select(l => l.MonthYearName)));
            }
        }
        public virtual string LineChartDataPaymentVsBillPayments
        {
            get
            {
                // Rounding to whole numbers leaves no decimal separator in the text, so the comma
                // join cannot split a value. The bill series below is rounded the same way.
                return (String.Join(",", LineChartDataPaymentVsBills.Select(l => Math.Round(l.PaymentAmount, 0))));
            }
        }
        public virtual string LineChartDataPaymentVsBillBills
        {
            get
            {
                return (String.Join(",", LineChartDataPaymentVsBills.Select(l => Math.Round(l.BillAmmount, 0))));
            }
        }
        public virtual decimal LineChartDataPaymentVsBillMaxVal
        {
            get
            {
                // The Any check keeps Max away from an empty sequence, where it would throw, and
                // gives 0 instead. Example: payments peaking at 1200.6 and bills at 1500.4 give
                // 1201 and 1500, so 1500 is returned.
                decimal payment = LineChartDataPaymentVsBills.Any() ? LineChartDataPaymentVsBills.DefaultIfEmpty().Select(s => s.PaymentAmount).Max() : 0;
                decimal bill = LineChartDataPaymentVsBills.Any() ? LineChartDataPaymentVsBills.DefaultIfEmpty().Select(s => s.BillAmmount).Max() : 0;

                // When the two peaks are equal, the rounded payment peak is returned.
                return payment < bill ? Math.Round(bill, 0) : Math.Round(payment, 0);
            }
        }

        public List<BarChartDataPaymentPerClassLevel> BarChartDataPaymentPerClassLevels { set; get; }
        public virtual string BarChartDataPaymentPerClassLevelLables
        {
            get
            {
                // Labels come from ClassLevelName as stored, unlike the line chart labels, which
                // carry their own quotes.
                return (String.Join(",", BarChartDataPaymentPerClassLevels.Select(l => l.ClassLevelName)));
            }
        }
        public virtual string BarChartDataPaymentPerClassLevelPayments
        {
            get
            {
                return (String.Join(",", BarChartDataPaymentPerClassLevels.Select(l => l.PaymentPercentageStr)));
            }
        }
        public virtual string BarChartDataPaymentPerClassLevelBills
        {
            get
            {
                return (String.Join(",", BarChartDataPaymentPerClassLevels.Select(l => l.BillPercentageStr)));
            }
        }
        public virtual string BarChartDataPaymentPerClassLevelPercentages
        {
            get
            {
                return (String.Join(",", BarChartDataPaymentPerClassLevels.Select(l => l.PercentageStr)));
            }
        }
        public virtual int BarChartDataPaymentPerClassLevelMaxVal
        {
            get
            {
                // The axis maximum is a constant, whatever the data. A Percentage value can exceed
                // it, for example when a level's payment is more than twice its remaining bill.
                return 120;
            }
        }

        public List<BarChartDataPayamnetPerClassGroup> BarChartDataPayamnetPerClassGroups { set; get; }
        /// <summary>
        /// The constructor initializes this list too, but none of the joined-string properties read
        /// it.
        /// </summary>
        public List<BarChartDataPayamnetPerEducationCost> barChartDataPayamnetPerEducationCosts { set; get; }
        public virtual string BarChartDataPayamnetPerClassGroupLables
        {
            get
            {
                return (String.Join(",", BarChartDataPayamnetPerClassGroups.Select(l => l.ClassGroupName)));
            }
        }
        public virtual string BarChartDataPayamnetPerClassGroupPayments
        {
            get
            {
                return (String.Join(",", BarChartDataPayamnetPerClassGroups.Select(l => l.PaymentPercentageStr)));
            }
        }
        public virtual string BarChartDataPayamnetPerClassGroupBills
        {
            get
            {
                return (String.Join(",", BarChartDataPayamnetPerClassGroups.Select(l => l.BillPercentageStr)));
            }
        }
        public virtual string BarChartDataPayamnetPerClassGroupPercentages
        {
            get
            {
                return (String.Join(",", BarChartDataPayamnetPerClassGroups.Select(l => l.PercentageStr)));
            }
        }
        public virtual int BarChartDataPayamnetPerClassGroupMaxVal
        {
            get
            {
                // Same constant axis maximum as the class level chart.
                return 120;
            }
        }

        /* dropdown data */
        public List<System.Web.Mvc.SelectListItem> EducationYears()
        {
            // Lists every education year with its id as the value, so the chosen item binds back
            // to EducationYearId on post.
            var returnObj = new List<System.Web.Mvc.SelectListItem>();
            foreach (var item in db.EducationYears.ToList())
            {
                returnObj.Add(new System.Web.Mvc.SelectListItem()
                {
                    Text = item.EducationYearName,
                    Value = item.EducationYearId.ToString()
                });
            }
            return returnObj;
        }
        public List<System.Web.Mvc.SelectListItem> ClassLevels()
        {
            var returnObj = new List<System.Web.Mvc.SelectListItem>();
            // With no year chosen, the list is empty and no query runs.
            if (!EducationYearId.HasValue)
            {
                return returnObj;
            }
            // Goes from the chosen year through its school and educational level to that level's
            // class levels. An id with no matching year leaves FirstOrDefault null, and the member
            // access that follows then throws.
            foreach (var item in db.EducationYears.Where(ey => ey.EducationYearId == EducationYearId).FirstOrDefault().School.EducationalLevel.ClassLevels)
            {
                returnObj.Add(new System.Web.Mvc.SelectListItem()
                {
                    Text = item.Name,
                    Value = item.ClassLevelId.ToString()
                });
            }
            return returnObj;
        }
    }

    /// <summary>
    /// Pie chart data: the paid amount against what remains of the total bill.
    /// </summary>
    public class PieChartDataPayment
    {
        public decimal TotalPayment { set; get; }
        public decimal TotalBill { set; get; }

        [DataType(DataType.Currency)]
        public virtual decimal PaymentAmount
        {
            get
            {
                return TotalPayment;
            }
        }

        [DataType(DataType.Currency)]
        public virtual decimal BillAmmount
        {
            get
            {
                // The remaining bill, not the total. TotalBill 1000 and TotalPayment 250 give 750.
                // A payment larger than the bill makes this negative.
                return TotalBill - TotalPayment;
            }
        }

        public virtual string PaymentLabelName
        {
            get
            {
                // Both labels use the current culture's number format; no comma replacement is
                // applied here.
                return "Pembayaran : " + PaymentAmountPercentage.ToString() + "%";
            }
        }
        public virtual string BillLabelName
        {
            get
            {
                return "Sisa Tagihan : " + BillAmmountPercentage.ToString() + "%";
            }
        }

        public decimal PaymentAmountPercentage
        {
            get
            {
                // A zero total bill gives 0 instead of dividing by zero. With the example above,
                // the two percentages are 25 and 75.
                if (TotalBill != 0)
                {
                    return Math.Round((PaymentAmount / TotalBill) * 100, 2);
                }
                return 0;
            }
        }
        public decimal BillAmmountPercentage
        {
            get
            {
                if (TotalBill != 0)
                {
                    return Math.Round((BillAmmount / TotalBill) * 100, 2);
                }
                return 0;
            }
        }
    }

    /// <summary>
    /// One point on the payment versus bill line chart.
    /// </summary>
    public class LineChartDataPaymentVsBill
    {
        public int Order { set; get; }
        public MonthEnum Month { set; get; }
        public int Year { set; get; }
        public virtual string MonthYearName
        {
            get
            {
                // Order 0 and 13 are fixed edge labels; any other Order is labelled from Month and
                // Year, so both must be set for those points.
                if (Order == 0)
                {
                    return "\"Sebelum\"";
                }
                else if (Order == 13)
                {
                    return "\"Sesudah\"";
                }
                else
                {
                    return "\"" + ClassLibrary.Entities.Helper.EnumHelper<MonthEnum>.GetDisplayValue(Month) + " " + Year.ToString() + "\"";
                }
            }
        }
        [DataType(DataType.Currency)]
        public decimal PaymentAmount { set; get; }
        
        [DataType(DataType.Currency)]
        public decimal BillAmmount { set; get; }
    }

    /// <summary>
    /// Bar chart data for one class level, with Payment and Bill each taken as a share of
    /// TotalBill.
    /// </summary>
    public class BarChartDataPaymentPerClassLevel
    {
        public string ClassLevelName { set; get; }
        public decimal TotalBill { set; get; }
        [DataType(DataType.Currency)]
        public decimal Payment { set; get; }
        [DataType(DataType.Currency)]
        public decimal Bill { set; get; }

        public virtual decimal PaymentPercentage
        {
            get
            {
                if (TotalBill != 0)
                {
                    return (Payment / TotalBill) * 100;
                }
                // This branch runs only when TotalBill is 0, so it returns 0. The same holds for
                // BillPercentage below.
                return TotalBill;
            }
        }
        public virtual decimal BillPercentage
        {
            get
            {
                if (TotalBill != 0)
                {
                    return (Bill / TotalBill) * 100;
                }
                return TotalBill;
            }
        }
        public virtual decimal Percentage
        {
            get
            {
                // Payment as a share of this level's own bill rather than of the total bill,
                // worked from the two percentages. For example, TotalBill 900, Payment 300 and
                // Bill 600 give 33.33 and 66.67, so the result is 50. With no bill for the level,
                // the result is 0.
                if (BillPercentage != 0)
                {
                    return (PaymentPercentage / BillPercentage) * 100;
                }
                return 0;
            }
        }
        public virtual string PaymentPercentageStr
        {
            get
            {
                // Rounded to whole numbers, unlike the class group and education cost series,
                // which keep 2 decimals. Any comma the current culture uses as a decimal separator
                // becomes a dot, so the value is not split when the series is joined with commas.
                return (Math.Round(PaymentPercentage, 0).ToString().Replace(",", "."));
            }
        }
        public virtual string BillPercentageStr
        {
            get
            {
                // Same whole-number rounding and dot separator as PaymentPercentageStr.
                return (Math.Round(BillPercentage, 0).ToString().Replace(",", "."));
            }
        }
        public virtual string PercentageStr
        {
            get
            {
                return (Math.Round(Percentage, 0).ToString().Replace(",", "."));
            }
        }
    }

    /// <summary>
    /// Same calculation as the class level data, but every string keeps 2 decimals. The ClassGroup
    /// entity is held alongside the name; only ClassGroupName feeds the form's labels.
    /// </summary>
    public class BarChartDataPayamnetPerClassGroup
    {
        public ClassGroup ClassGroup { set; get; }
        public string ClassGroupName { set; get; }
        public decimal TotalBill { set; get; }
        [DataType(DataType.Currency)]
        public decimal Payment { set; get; }
        [DataType(DataType.Currency)]
        public decimal Bill { set; get; }

        public virtual decimal PaymentPercentage
        {
            get
            {
                if (TotalBill != 0)
                {
                    return (Payment / TotalBill) * 100;
                }
                // Returns TotalBill only when it is 0, so the result is 0.
                return TotalBill;
            }
        }
        public virtual decimal BillPercentage
        {
            get
            {
                if (TotalBill != 0)
                {
                    return (Bill / TotalBill) * 100;
                }
                return TotalBill;
            }
        }
        public virtual decimal Percentage
        {
            get
            {
                // Example: TotalBill 1000, Payment 250 and Bill 500 give 25 and 50, so the result
                // is 50. Zero bill percentage gives 0.
                if (BillPercentage != 0)
                {
                    return (PaymentPercentage / BillPercentage) * 100;
                }
                return 0;
            }
        }
        public virtual string PaymentPercentageStr
        {
            get
            {
                // For example, 33.3333 becomes "33.33", and a culture that writes "33,33" is
                // switched to a dot so the comma-joined series stays intact.
                return (Math.Round(PaymentPercentage, 2).ToString().Replace(",", "."));
            }
        }
        public virtual string BillPercentageStr
        {
            get
            {
                return (Math.Round(BillPercentage, 2).ToString().Replace(",", "."));
            }
        }
        public virtual string PercentageStr
        {
            get
            {
                return (Math.Round(Percentage, 2).ToString().Replace(",", "."));
            }
        }
    }

    /// <summary>
    /// Bar chart data for one education cost, calculated like the class group data with 2-decimal
    /// strings. The search form keeps a list of these but builds no joined strings from it.
    /// </summary>
    public class BarChartDataPayamnetPerEducationCost
    {
        public EducationCost EducationCost { set; get; }
        public string EducationCostName { set; get; }
        public decimal TotalBill { set; get; }
        [DataType(DataType.Currency)]
        public decimal Payment { set; get; }
        [DataType(DataType.Currency)]
        public decimal Bill { set; get; }

        public virtual decimal PaymentPercentage
        {
            get
            {
                if (TotalBill != 0)
                {
                    return (Payment / TotalBill) * 100;
                }
                // As in the other bar classes, this returns 0 because TotalBill is 0 here.
                return TotalBill;
            }
        }
        public virtual decimal BillPercentage
        {
            get
            {
                if (TotalBill != 0)
                {
                    return (Bill / TotalBill) * 100;
                }
                return TotalBill;
            }
        }
        public virtual decimal Percentage
        {
            get
            {
                if (BillPercentage != 0)
                {
                    // Payment as a share of the remaining bill. For example, 20 and 40 give 50.
                    return (PaymentPercentage / BillPercentage) * 100;
                }
                return 0;
            }
        }
        public virtual string PaymentPercentageStr
        {
            get
            {
                // 2 decimals with a dot separator, matching the class group strings rather than
                // the whole-number class level ones.
                return (Math.Round(PaymentPercentage, 2).ToString().Replace(",", "."));
            }
        }
        public virtual string BillPercentageStr
        {
            get
            {
                return (Math.Round(BillPercentage, 2).ToString().Replace(",", "."));
            }
        }
        public virtual string PercentageStr
        {
            get
            {
                return (Math.Round(Percentage, 2).ToString().Replace(",", "."));
            }
        }
    }
}
