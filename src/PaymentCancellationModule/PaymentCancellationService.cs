/*
 * Searches payments and cancels one by moving it into a cancellation record. GetPayment adds a
 * filter for each search field that is filled in, then loads the matching ids. It orders them in
 * memory by student name and then by payment date, and puts one page of them into model.Results.
 * CancelPayment copies a payment and its details into a new PaymentCancellation, removes the
 * payment and saves both changes together. Both methods use the one DatabaseContext that belongs
 * to the service instance.
 */
using ClassLibrary.Entities.DataAccessLayer;
using ClassLibrary.Entities.Models;
using ClassLibrary.Service.PaymentCancellationModule.Models;
using PagedList;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ClassLibrary.Service.PaymentCancellationModule
{
    public class PaymentCancellationService
    {
        /// <summary>
        /// Both methods share this context, so entities they load stay tracked for the life of the
        /// service object.
        /// </summary>
        private DatabaseContext db = new DatabaseContext();
        /// <summary>
        /// Fields left null or empty add no filter, so an empty form matches every payment. The
        /// filters that are set are combined with AND.
        /// </summary>
        public PaymentSearchFormVM GetPayment(PaymentSearchFormVM model)
        {
            //get all data
            var qry = db.Payments.AsQueryable();
            if (model.PaymentDate.HasValue)
            {
                var selectedPaymentDate = model.PaymentDate.Value;
                // Removes the time part so the filter covers the whole chosen day: a payment at
                // 23:59 that day matches, one at 00:00 the next day does not.
                var dtPaymentFrom = new DateTime(selectedPaymentDate.Year, selectedPaymentDate.Month, selectedPaymentDate.Day, 0, 0, 0);
                var dtPaymentTo = dtPaymentFrom.AddDays(1);
                qry = qry.Where(p => p.PaymentDate < dtPaymentTo && p.PaymentDate >= dtPaymentFrom);
            }
            if (!string.IsNullOrEmpty(model.IdentificationNumber))
            {
                // Both sides are lowered, so identification numbers match exactly but without
                // regard to case.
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
                // The receipt number is the PaymentId, so this finds at most one payment.
                qry = qry.Where(p => p.PaymentId == (model.ReceiptNumber ?? 0));
            }
            if (!string.IsNullOrEmpty(model.EducationCostName))
            {
                // Keeps a payment if any one of its details has a cost name that contains the
                // text.
                qry = qry.Where(p => p.PaymentDetails.Where(pd => pd.EducationCost.CostName.Contains(model.EducationCostName)).Any());
            }
            //map to searchdata and ordering
            var results =
                qry.Select(p => new PaymentSearchDataVM
                {
                    PaymentId = p.PaymentId
                }).ToList().OrderBy(p => p.Payment.Student.Name).ThenBy(p => p.Payment.PaymentDate).AsQueryable();

            //paging
            model.Results = results.ToPagedList(model.CurrentPage, model.PageSize);
            // Results holds only ids. Sorting reads each result's Payment property, which runs one
            // query per item, and this happens before paging.
            return model;
        }
        /// <summary>
        /// Returns the saved cancellation, or null when no payment has the given id.
        /// </summary>
        public PaymentCancellation CancelPayment(PaymentCancellationCreateFormVM model)
        {
            // A PaymentId with no matching payment, such as one already cancelled, gives null.
            var payment = db.Payments.Where(p => p.PaymentId == model.PaymentId).FirstOrDefault();
            if (payment == null)
            {
                return null;
            }
            // The cancellation copies the payment's amounts, notes, dates, people and id, and
            // takes its officer from the user whose UserId is 1.
            var newPaymentCancellation =
                new PaymentCancellation
                {
                    CancellationReason=model.CancellationReason,
                    MoneyReceivedAmount=payment.MoneyReceivedAmount,
                    Notes=payment.Notes,
                    PaymentCancellationDate=DateTime.Now,
                    PaymentDate=payment.PaymentDate,
                    PaymentId=payment.PaymentId,
                    PaymentOfficer=payment.PaymentOfficer,
                    Student=payment.Student,
                    PaymentCancellationOfficer=db.Users.Where(u=>u.UserId==1).FirstOrDefault(),
                    PaymentCancellationDetails=new List<PaymentCancellationDetail>()
                };
            // The details must be copied before the payment is removed. The cost, class level and
            // year names are stored as text, not as references.
            foreach (var item in payment.PaymentDetails)
            {
                newPaymentCancellation.PaymentCancellationDetails.Add(new PaymentCancellationDetail
                {
                    BillAmount=item.BillAmount,
                    CostAmount=item.CostAmount,
                    EducationCostName=item.EducationCost.CostName,
                    ClassLevelName=item.EducationCost.ClassLevel.Name,
                    EducationYearName=item.EducationCost.EducationYear.EducationYearName,
                    PaymentAmount=item.PaymentAmount,
                    PreviousPaymentAmount=item.PreviousPaymentAmount
                });
            }
            //delete current payment
            db.Payments.Remove(payment);

            //save
            db.PaymentCancellations.Add(newPaymentCancellation);
            // One SaveChanges commits the removal and the new cancellation together.
            db.SaveChanges();
            return newPaymentCancellation;
        }
    }
}
