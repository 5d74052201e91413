/*
 * Searches payments for display. It filters the same way as the cancellation search: a day range
 * on the date, case-insensitive exact matches on the two identification numbers, and substring
 * matches on the student, officer and cost names. It loads only the matching ids and sorts them in
 * memory with the newest payment date first, then by student name. It then fills model.Results
 * with the page given by CurrentPage and PageSize.
 */
using ClassLibrary.Entities.DataAccessLayer;
using ClassLibrary.Entities.Models;
using ClassLibrary.Service.PaymentInformationModule.Models;
using PagedList;
using System;
using System.Linq;

namespace ClassLibrary.Service.PaymentInformationModule
{
    public class PaymentInformationService
    {
        private DatabaseContext db = new DatabaseContext();
        public PaymentInformationSearchFormVM GetPayment(PaymentInformationSearchFormVM model)
        {
            //get all data
            var qry = db.Payments.AsQueryable();
            if (model.PaymentDate.HasValue)
            {
                var selectedPaymentDate = model.PaymentDate.Value;
                var dtPaymentFrom = new DateTime(selectedPaymentDate.Year, selectedPaymentDate.Month, selectedPaymentDate.Day, 0, 0, 0);
                // The day's range runs up to midnight of the next day, so every time of the
                // chosen day is in it.
                var dtPaymentTo = dtPaymentFrom.AddDays(1);
                qry = qry.Where(p => p.PaymentDate < dtPaymentTo && p.PaymentDate >= dtPaymentFrom);
            }
            // Lowering both sides makes this an exact, case-insensitive match.
            if (!string.IsNullOrEmpty(model.IdentificationNumber))
            {
                qry = qry.Where(p => p.Student.IdentificationNumber.ToLower() == model.IdentificationNumber.ToLower());
            }
            if (!string.IsNullOrEmpty(model.NationalIdentificationNumber))
            {
                qry = qry.Where(p => p.Student.NationalIdentificationNumber.ToLower() == model.NationalIdentificationNumber.ToLower());
            }
            if (!string.IsNullOrEmpty(model.StudentName))
            {
                qry = qry.Where(p => p.Student.Name.Contains(model.StudentName));
            }
            if (!string.IsNullOrEmpty(model.PaymentOfficerName))
            {
                qry = qry.Where(p => p.PaymentOfficer.Name.Contains(model.PaymentOfficerName));
            }
            if (model.ReceiptNumber.HasValue)
            {
                // Receipt numbers are payment ids, so this filter leaves at most one row.
                qry = qry.Where(p => p.PaymentId == (model.ReceiptNumber ?? 0));
            }
            if (!string.IsNullOrEmpty(model.EducationCostName))
            {
                // One matching detail is enough for the payment to be kept.
                qry = qry.Where(p => p.PaymentDetails.Where(pd => pd.EducationCost.CostName.Contains(model.EducationCostName)).Any());
            }
            //map to searchdata and ordering
            var results =
                qry.Select(p => new PaymentInformationSearchDataVM
                {
                    PaymentId = p.PaymentId
                }).ToList().OrderByDescending(p => p.Payment.PaymentDate).ThenBy(p => p.Payment.Student.Name).AsQueryable();

            //paging
            model.Results = results.ToPagedList(model.CurrentPage, model.PageSize);
            // Sorting reads each result's Payment property, so one query runs for every match
            // before the page is cut.
            return model;
        }
    }
}
