/*
 * Searches payment cancellations by building a single query step by step. Each filled-in field of
 * the form adds a Where clause, so all the given filters must hold together, and empty fields add
 * none. The matching ids are loaded, sorted in memory by newest payment date and then student
 * name, and paged by the form's CurrentPage and PageSize. The same form object is returned with
 * Results set.
 */
using ClassLibrary.Entities.DataAccessLayer;
using ClassLibrary.Entities.Models;
using ClassLibrary.Service.PaymentCancellationInformationModule.Models;
using PagedList;
using System;
using System.Linq;

namespace ClassLibrary.Service.PaymentCancellationInformationModule
{
    public class PaymentCancellationInformationService
    {
        private DatabaseContext db = new DatabaseContext();

        public PaymentCancellationInformationSearchFormVM GetPaymentCancellation(PaymentCancellationInformationSearchFormVM model)
        {
            // Starting from a queryable lets the Where clauses chain. Nothing runs against the
            // database until ToList.
            var paymentCancellations = db.PaymentCancellations.AsQueryable();

            if (model.PaymentDate != null)
            {
                // Only the date part of this value is kept below.
                var paymentDate = (DateTime)model.PaymentDate;

                // The day's bounds run from 00:00:00 up to midnight of the next day, so a chosen 5
                // March matches every time of 5 March.
                var dtPaymentFrom = new DateTime(paymentDate.Year, paymentDate.Month, paymentDate.Day, 0, 0, 0);
                var dtPaymentTo = dtPaymentFrom.AddDays(1);

                paymentCancellations = paymentCancellations.Where(p => p.PaymentDate < dtPaymentTo && p.PaymentDate >= dtPaymentFrom);
            }

            if (model.PaymentCancellationDate != null)
            {
                var paymentCancellationDate = (DateTime)model.PaymentCancellationDate;

                // Uses the same whole-day range as the payment date filter.
                var dtCancellationFrom = new DateTime(paymentCancellationDate.Year, paymentCancellationDate.Month, paymentCancellationDate.Day, 0, 0, 0);
                var dtCancellationTo = dtCancellationFrom.AddDays(1);

                paymentCancellations = paymentCancellations.Where(p => p.PaymentCancellationDate < dtCancellationTo && p.PaymentCancellationDate >= dtCancellationFrom);
            }

            if (!string.IsNullOrEmpty(model.IdentificationNumber))
            {
                // Both sides are lowercased, so this is an exact match that ignores case; "ab12"
                // matches "AB12".
                paymentCancellations = paymentCancellations.Where(p => p.Student.IdentificationNumber.ToLower() == model.IdentificationNumber.ToLower());
            }

            if (!string.IsNullOrEmpty(model.NationalIdentificationNumber))
            {
                paymentCancellations = paymentCancellations.Where(p => p.Student.NationalIdentificationNumber.ToLower() == model.NationalIdentificationNumber.ToLower());
            }

            if (!string.IsNullOrEmpty(model.StudentName))
            {
                // Name filters match any part of the text, so "Ani" matches a name that contains
                // it.
                paymentCancellations = paymentCancellations.Where(p => p.Student.Name.Contains(model.StudentName));
            }

            if (!string.IsNullOrEmpty(model.PaymentOfficerName))
            {
                paymentCancellations = paymentCancellations.Where(p => p.PaymentOfficer.Name.Contains(model.PaymentOfficerName));
            }

            if (!string.IsNullOrEmpty(model.PaymentCancellationOfficerName))
            {
                paymentCancellations = paymentCancellations.Where(p => p.PaymentCancellationOfficer.Name.Contains(model.PaymentCancellationOfficerName));
            }

            if (model.ReceiptNumber != null)
            {
                // The receipt number is matched to the payment id.
                paymentCancellations = paymentCancellations.Where(p => p.PaymentId == (model.ReceiptNumber ?? 0));
            }

            if (!string.IsNullOrEmpty(model.EducationCostName))
            {
                // A cancellation matches if any one of its detail lines names a fee containing the
                // text.
                paymentCancellations = paymentCancellations.Where(p => p.PaymentCancellationDetails.Where(pd => pd.EducationCostName.Contains(model.EducationCostName)).Any());
            }

            // Only ids are selected from the database. Sorting comes after ToList and runs in
            // memory, and each comparison reads PaymentCancellation, which queries again on every
            // read.
            var results = paymentCancellations.Select(p => new PaymentCancellationInformationSearchDataVM
            {
                PaymentCancellationId = p.PaymentCancellationId,
            }).ToList().OrderByDescending(p => p.PaymentCancellation.PaymentDate).ThenBy(p => p.PaymentCancellation.Student.Name).AsQueryable();

            // PagedList counts pages from 1 and takes the page size from the form.
            model.Results = results.ToPagedList(model.CurrentPage, model.PageSize);

            return model;
        }
    }
}
