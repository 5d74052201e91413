using System;
using System.Collections.Generic;
using System.Linq;
using ClassLibrary.Entities.DataAccessLayer;
using ClassLibrary.Entities.Models;
using ClassLibrary.Service.PaymentCancellationInformationModule;
using ClassLibrary.Service.PaymentCancellationInformationModule.Models;
using ClassLibrary.Service.PaymentCancellationModule;
using ClassLibrary.Service.PaymentCancellationModule.Models;
using ClassLibrary.Service.PaymentInformationModule;
using ClassLibrary.Service.PaymentInformationModule.Models;
using ClassLibrary.Service.PaymentModule;
using ClassLibrary.Service.PaymentModule.Models;
using ClassLibrary.Service.StudentInformationModule;
using ClassLibrary.Service.StudentInformationModule.Models;
using Xunit;
using static ClassLibrary.Service.Tests.FeeDataSet;

namespace ClassLibrary.Service.Tests
{
    /// <summary>
    /// Payment, cancellation, their histories and student information, on the fee data set.
    /// </summary>
    public class PaymentTests
    {
        readonly FeeDataSet data = new FeeDataSet();

        [Fact]
        public void Payment_BillsWhatEachStudentOwes_AndSavePaymentLowersTheBill()
        {
            Assert.Equal(new[] { "Budi" }, new PaymentService().SearchStudent(new StudentSearchFormVM { Name = "u", IdentificationNumber = "1002", NationalIdentificationNumber = "991002" }).Results.Select(s => s.Name));
            Assert.Equal(new[] { "Study Tour 150000", "SPP Januari 200000" }, Bill(data.AniId));
            Assert.Equal(new[] { "SPP Januari 300000", "Uang Gedung 300000" }, Bill(data.BudiId).Concat(Bill(data.CitraId)));

            var form = new PaymentService().LoadBillFrom(new BillPaymentFormVM { StudentId = data.AniId, PaymentAmmountSumStr = "30.000", MoneyReceivedAmountStr = "20.000", Notes = "Tunai" });
            var tour = form.BillDataVMs.Single(b => b.EducationCostId == data.StudyTourId);
            tour.PaymentAmountStr = "150.001";
            Assert.Equal(new[] { "PaymentAmountStr" }, Errors(tour));
            tour.PaymentAmountStr = "tiga puluh ribu";
            Assert.Equal(new[] { "PaymentAmountStr" }, Errors(tour));
            tour.PaymentAmountStr = "30.000";
            Assert.Equal(new[] { "MoneyReceivedAmountStr" }, Errors(form));
            form.MoneyReceivedAmountStr = "lima puluh ribu";
            Assert.Equal(new[] { "MoneyReceivedAmountStr" }, Errors(form));
            form.PaymentAmmountSumStr = "tiga puluh ribu";
            Assert.Equal(new[] { "PaymentAmmountSumStr" }, Errors(form));
            form.PaymentAmmountSumStr = "30.000";
            form.MoneyReceivedAmountStr = "50.000";
            Assert.Empty(Errors(form));

            int paymentId = new PaymentService().SavePayment(form, data.OfficerId).PaymentId;
            Assert.Equal(new[] { "Study Tour 120000", "SPP Januari 200000" }, Bill(data.AniId));
            var detail = new PaymentService().LoadDetailPayment(paymentId);
            var line = detail.PaymentDetailVMs.Single();
            Assert.Equal("Petugas Kasir 20000 200000 50000 150000 30000", Row(detail.PaymentOfficer.Name, detail.Change, line.CostAmount, line.PreviousPaymentAmount, line.BillAmount, line.PaymentAmount));
        }

        [Fact]
        public void GetBillData_BillsOnlyTheCostsOfTheStudentsOwnYearAndClassLevel()
        {
            using (var db = new DatabaseContext())
            {
                var year = new EducationYear { MonthFrom = MonthEnum.Juli, YearFrom = 2027, MonthTo = MonthEnum.Juni, YearTo = 2028, IsActive = true, School = db.Schools.Single() };
                var seven = db.ClassLevels.Find(data.LevelSevenId);
                var eight = db.ClassLevels.Find(data.LevelEightId);
                db.Enrollments.Add(new Enrollment { Student = db.Students.Find(data.AniId), ClassGroup = new ClassGroup { ClassGroupName = "VIII-A", ClassLevel = eight, EducationYear = year }, EffectiveMonthFrom = MonthEnum.Juli, EffectiveYearFrom = 2027, EffectiveMonthTo = MonthEnum.Juni, EffectiveYearTo = 2028 });
                db.EducationCosts.Add(new EducationCost { CostName = "SPP Juli", Cost = 250000, CostType = CostTypeEnum.PerClassLevel, DueDate = new DateTime(2027, 7, 15), ClassLevel = seven, EducationYear = year, IsActive = true });
                db.EducationCosts.Add(new EducationCost { CostName = "SPP Agustus", Cost = 350000, CostType = CostTypeEnum.PerClassLevel, DueDate = new DateTime(2027, 8, 15), ClassLevel = eight, EducationYear = year, IsActive = true });
                db.SaveChanges();
            }

            Assert.Equal(new[] { "Study Tour 150000", "SPP Januari 200000", "SPP Agustus 350000" }, Bill(data.AniId));
        }

        [Fact]
        public void CancelPayment_RemovesPaymentAndRaisesBill_AndIsFoundByEachFilter()
        {
            using (var db = new DatabaseContext())
            {
                Assert.Null(db.Payments.Find(data.CancelledPaymentId));
                Assert.Empty(db.PaymentDetails.Where(pd => pd.Payment.Student.StudentId == data.BudiId));
            }
            Assert.Equal(new[] { "SPP Januari 300000" }, Bill(data.BudiId));

            var cancellation = new PaymentCancellationInformationService().GetPaymentCancellation(new PaymentCancellationInformationSearchFormVM()).Results.Single().PaymentCancellation;
            Assert.Equal(Row(data.CancelledPaymentId, "Budi Salah input Petugas Kasir"), Row(cancellation.PaymentId, cancellation.Student.Name, cancellation.CancellationReason, cancellation.PaymentOfficer.Name));
            var line = cancellation.PaymentCancellationDetails.Single();
            Assert.Equal("SPP Januari VII Juli 2026 - Juni 2027 100000", Row(line.EducationCostName, line.ClassLevelName, line.EducationYearName, line.PaymentAmount));

            var filters = new[]
            {
                new PaymentCancellationInformationSearchFormVM { PaymentDate = DateTime.Today, PaymentCancellationDate = DateTime.Today, IdentificationNumber = "1002", NationalIdentificationNumber = "991002" },
                new PaymentCancellationInformationSearchFormVM { StudentName = "ud", PaymentOfficerName = "Kasir", PaymentCancellationOfficerName = "Kasir", ReceiptNumber = data.CancelledPaymentId, EducationCostName = "SPP" },
                new PaymentCancellationInformationSearchFormVM { PaymentCancellationDate = DateTime.Today.AddDays(1), EducationCostName = "Gedung" }
            };
            Assert.Equal(new[] { 1, 1, 0 }, filters.Select(f => new PaymentCancellationInformationService().GetPaymentCancellation(f).Results.Count()));
        }

        [Fact]
        public void PaymentSearches_FindPaymentsByEachFilter()
        {
            int ani = data.AniPaymentId, citra = data.CitraPaymentId;
            var expected = new[] { new[] { ani, citra }, new[] { ani }, new[] { citra }, new int[0] };
            var forms = new[]
            {
                new PaymentSearchFormVM { PaymentDate = DateTime.Today, PaymentOfficerName = "Kasir" },
                new PaymentSearchFormVM { IdentificationNumber = "1001", EducationCostName = "Tour" },
                new PaymentSearchFormVM { NationalIdentificationNumber = "991003", StudentName = "itr", ReceiptNumber = citra },
                new PaymentSearchFormVM { PaymentDate = DateTime.Today.AddDays(-1) }
            };
            Assert.Equal(expected, forms.Select(f => new PaymentCancellationService().GetPayment(f).Results.Select(r => r.PaymentId).ToArray()));
            var history = forms.Select(f => new PaymentInformationSearchFormVM { PaymentDate = f.PaymentDate, PaymentOfficerName = f.PaymentOfficerName, IdentificationNumber = f.IdentificationNumber, NationalIdentificationNumber = f.NationalIdentificationNumber, StudentName = f.StudentName, ReceiptNumber = f.ReceiptNumber, EducationCostName = f.EducationCostName });
            Assert.Equal(expected, history.Select(f => new PaymentInformationService().GetPayment(f).Results.Select(r => r.PaymentId).OrderBy(id => id).ToArray()));
        }

        [Fact]
        public void GetStudent_ListsStudentsWithTheirEnrollments()
        {
            var all = new StudentInformationService().GetStudent(new StudentInformationSearchFormVM()).Results;
            Assert.Equal(new[] { "Ani VII-A Juli 2026", "Budi VII-A Juli 2026", "Citra VIII-A Juli 2026" }, all.Select(r => Row(r.Student.Name, r.Enrollments.Single().ClassGroup.ClassGroupName, r.Enrollments.Single().EffectiveMonthFromName)));
        }

        static List<string> Bill(int studentId)
        {
            return new PaymentService().GetBillData(studentId).Select(b => Row(b.EducationCost.CostName, b.BillAmount)).ToList();
        }
    }
}
