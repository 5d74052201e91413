using System;
using System.Collections.Generic;
using System.Linq;
using ClassLibrary.Entities.DataAccessLayer;
using ClassLibrary.Entities.Models;
using ClassLibrary.Service.EducationCostOptionalRegistrationModule;
using ClassLibrary.Service.EducationCostOptionalRegistrationModule.Models;
using ClassLibrary.Service.PaymentCancellationModule;
using ClassLibrary.Service.PaymentCancellationModule.Models;
using ClassLibrary.Service.PaymentModule;
using ClassLibrary.Service.PaymentModule.Models;

namespace ClassLibrary.Service.Tests
{
    /// <summary>
    /// Fee data on fresh databases: Juli 2026 - Juni 2027, VII-A (Ani, Budi), VIII-A (Citra); Uang Gedung (VIII, 500.000, overdue), SPP Januari (VII, 300.000, not due), optional Study Tour (VII, 200.000, overdue) for Ani; paid: Ani 50.000 + 100.000, Citra 200.000, Budi 100.000 (cancelled).
    /// </summary>
    public class FeeDataSet
    {
        /// <summary>
        /// The constructor fills these ids for the tests to use.
        /// </summary>
        public int OfficerId, EducationYearId, LevelSevenId, LevelEightId, AniId, BudiId, CitraId;
        public int EntranceFeeId, TuitionId, StudyTourId, AniPaymentId, CitraPaymentId, CancelledPaymentId;

        public FeeDataSet()
        {
            // Every instance resets the database before seeding.
            TestDatabase.Reset();
            using (var db = new DatabaseContext())
            {
                var officer = new User { Name = "Petugas Kasir", IsActive = true };
                // Two school years, matching levels VII and VIII.
                var level = new EducationalLevel { Name = "SMP", NumberOfSchoolYears = 2, IsActive = true };
                var seven = new ClassLevel { Name = "VII", ClassLevelOrder = 1, EducationalLevel = level };
                var eight = new ClassLevel { Name = "VIII", ClassLevelOrder = 2, EducationalLevel = level };
                var school = new School { Name = "SMP Harapan", EducationalLevel = level };
                var year = new EducationYear { MonthFrom = MonthEnum.Juli, YearFrom = 2026, MonthTo = MonthEnum.Juni, YearTo = 2027, IsActive = true, School = school };
                var groupSeven = new ClassGroup { ClassGroupName = "VII-A", ClassLevel = seven, EducationYear = year };
                // Enrol adds only the enrollments. The students and Citra's inline VIII-A group
                // are saved through them.
                var students = new[] { Enrol(db, "Ani", "1001", groupSeven), Enrol(db, "Budi", "1002", groupSeven), Enrol(db, "Citra", "1003", new ClassGroup { ClassGroupName = "VIII-A", ClassLevel = eight, EducationYear = year }) };
                Func<string, int, ClassLevel, DateTime, EducationCost> cost = (name, amount, classLevel, due) => new EducationCost { CostName = name, Cost = amount, CostType = CostTypeEnum.PerClassLevel, DueDate = due, ClassLevel = classLevel, EducationYear = year, IsActive = true };
                var costs = new[] { cost("Uang Gedung", 500000, eight, new DateTime(2026, 8, 15)), cost("SPP Januari", 300000, seven, new DateTime(2027, 1, 15)), cost("Study Tour", 200000, seven, new DateTime(2026, 10, 1)) };
                // The shared builder sets PerClassLevel, so Study Tour is switched to optional
                // afterwards.
                costs[2].CostType = CostTypeEnum.OptionalCost;
                db.Users.Add(officer);
                // The costs reach the year, the school and the levels through navigation
                // properties. The officer is added separately.
                db.EducationCosts.AddRange(costs);
                db.SaveChanges();
                OfficerId = officer.UserId;
                EducationYearId = year.EducationYearId;
                LevelSevenId = seven.ClassLevelId;
                LevelEightId = eight.ClassLevelId;
                AniId = students[0].StudentId;
                BudiId = students[1].StudentId;
                CitraId = students[2].StudentId;
                EntranceFeeId = costs[0].EducationCostId;
                TuitionId = costs[1].EducationCostId;
                StudyTourId = costs[2].EducationCostId;
            }

            // NotRegistered is Ani's current status, so this call registers her.
            new EducationCostOptionalRegistrationService().registration(new EducationCostOptionalRegisterUnRegisterFormVM { StudentId = AniId, EducationCostId = StudyTourId, EducationCostOptionalStatus = EducationCostOptionalStatusEnum.NotRegistered });
            // Ani hands over 200.000 and splits it 50.000 to Study Tour and 100.000 to SPP,
            // 150.000 in all.
            AniPaymentId = Pay(AniId, "200.000", Tuple.Create(StudyTourId, "50.000"), Tuple.Create(TuitionId, "100.000"));
            CitraPaymentId = Pay(CitraId, "200.000", Tuple.Create(EntranceFeeId, "200.000"));
            // Budi's payment is cancelled right away, so his SPP stays unpaid.
            CancelledPaymentId = Pay(BudiId, "100.000", Tuple.Create(TuitionId, "100.000"));
            new PaymentCancellationService().CancelPayment(new PaymentCancellationCreateFormVM { PaymentId = CancelledPaymentId, CancellationReason = "Salah input" });
        }

        public int Pay(int studentId, string received, params Tuple<int, string>[] lines)
        {
            var form = new PaymentService().LoadBillFrom(new BillPaymentFormVM { StudentId = studentId, MoneyReceivedAmountStr = received, Notes = "Tunai" });
            foreach (var line in lines)
            {
                // Single throws when the cost is not among the bills loaded for this student.
                form.BillDataVMs.Single(b => b.EducationCostId == line.Item1).PaymentAmountStr = line.Item2;
            }
            // The total covers every bill line, untouched ones included, written as plain digits.
            // For Ani that is 150000.
            form.PaymentAmmountSumStr = form.BillDataVMs.Sum(b => b.PaymentAmount).ToString("0");
            return new PaymentService().SavePayment(form, OfficerId).PaymentId;
        }

        public static List<string> Errors(object vm)
        {
            // Member names are flattened in order, so assertions can compare whole field lists.
            return TestDatabase.Validate(vm).SelectMany(r => r.MemberNames).ToList();
        }

        public static string Row(params object[] values)
        {
            // Decimals print with no separators or fraction digits; other values use their own
            // ToString.
            return string.Join(" ", values.Select(v => v is decimal ? ((decimal)v).ToString("0") : v));
        }

        public static Student Enrol(DatabaseContext db, string name, string nis, ClassGroup group)
        {
            // The national number is "99" plus the NIS, e.g. 1001 gives 991001. The enrollment
            // spans the seeded year.
            var student = new Student { Name = name, IdentificationNumber = nis, NationalIdentificationNumber = "99" + nis, BirthDate = new DateTime(2013, 5, 1), IsActive = true };
            db.Enrollments.Add(new Enrollment { Student = student, ClassGroup = group, EffectiveMonthFrom = MonthEnum.Juli, EffectiveYearFrom = 2026, EffectiveMonthTo = MonthEnum.Juni, EffectiveYearTo = 2027 });
            // The StudentId is assigned only when the caller saves.
            return student;
        }
    }
}
