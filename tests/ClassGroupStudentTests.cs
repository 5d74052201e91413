/*
 * Tests class placement through ClassGroupStudentService on a small school built in the
 * constructor. It has one educational level with class levels 1 and 2, a 2020/2021 year holding
 * classes 1A, 1B and 2A, a 2021/2022 year with its own 1A, and three students. The ids kept in
 * fields let each test call the service by id. Enrollments are made only through the service,
 * while payments are written straight to the database to test the rule that blocks removal.
 */
using System;
using System.Linq;
using ClassLibrary.Entities.DataAccessLayer;
using ClassLibrary.Entities.Models;
using ClassLibrary.Service.ClassGroupStudentModule;
using ClassLibrary.Service.ClassGroupStudentModule.Models;
using Xunit;
using static ClassLibrary.Service.Tests.TestDatabase;

namespace ClassLibrary.Service.Tests
{
    /// <summary>
    /// Class placement jobs: class groups with student counts, student search, add, change class, remove and a student's enrollments.
    /// </summary>
    public class ClassGroupStudentTests
    {
        /// <summary>
        /// These keys are read back after SaveChanges so the tests can refer to the seeded rows
        /// without querying for them.
        /// </summary>
        private int yearId;
        private int levelOneId;
        private int classOneAId;
        private int classOneBId;
        private int classTwoAId;
        private int aniId;
        private int budiId;

        public ClassGroupStudentTests()
        {
            TestDatabase.Reset();
            using (var db = new DatabaseContext())
            {
                var level = new EducationalLevel { Name = "SD", NumberOfSchoolYears = 6, NumberOfSemestersPerSchoolYear = 2, IsActive = true };
                var levelOne = new ClassLevel { Name = "Kelas 1", ClassLevelOrder = 1, EducationalLevel = level };
                var levelTwo = new ClassLevel { Name = "Kelas 2", ClassLevelOrder = 2, EducationalLevel = level };
                var school = new School { Name = "SD Harapan", IsActive = true, EducationalLevel = level };
                var year = new EducationYear { School = school, MonthFrom = MonthEnum.Juli, YearFrom = 2020, MonthTo = MonthEnum.Juni, YearTo = 2021, IsActive = true };
                var oneA = new ClassGroup { ClassGroupName = "1A", ClassLevel = levelOne, EducationYear = year };
                var oneB = new ClassGroup { ClassGroupName = "1B", ClassLevel = levelOne, EducationYear = year };
                var twoA = new ClassGroup { ClassGroupName = "2A", ClassLevel = levelTwo, EducationYear = year };
                var nextYear = new EducationYear { School = school, MonthFrom = MonthEnum.Juli, YearFrom = 2021, MonthTo = MonthEnum.Juni, YearTo = 2022, IsActive = true };
                // The next year's 1A has the same name and level as this year's 1A, so a result
                // that leaves it out shows that filtering by year works.
                db.ClassGroups.Add(new ClassGroup { ClassGroupName = "1A", ClassLevel = levelOne, EducationYear = nextYear });
                var ani = NewStudent("Ani Lestari", "S-001");
                var budi = NewStudent("Budi Santoso", "S-002");
                // Adding the class groups also inserts the level, school and years they reach
                // through navigation properties, all in one SaveChanges.
                db.ClassGroups.AddRange(new[] { oneA, oneB, twoA });
                // Citra is saved but not kept in a field; she appears only in the student search.
                db.Students.AddRange(new[] { ani, budi, NewStudent("Citra Dewi", "S-003") });
                // The ids are assigned by SaveChanges, so they can only be read after it.
                db.SaveChanges();
                yearId = year.EducationYearId;
                levelOneId = levelOne.ClassLevelId;
                classOneAId = oneA.ClassGroupId;
                classOneBId = oneB.ClassGroupId;
                classTwoAId = twoA.ClassGroupId;
                aniId = ani.StudentId;
                budiId = budi.StudentId;
            }
        }

        [Fact]
        public void SearchClassGroupsAndStudents_AddStudent_RefusesSecondClassOfTheYear()
        {
            // Adding returns a message text rather than a flag, so the tests compare the exact
            // wording.
            Assert.Equal("Siswa berhasil ditambahkan ke kelas ini.", new ClassGroupStudentService().AddStudentToClassGroup(classOneAId, aniId));
            Assert.Equal("Siswa berhasil ditambahkan ke kelas ini.", new ClassGroupStudentService().AddStudentToClassGroup(classOneAId, budiId));
            // Adding the same student to the same class again gives an already-there message.
            Assert.Equal("Siswa sudah ada di kelas ini.", new ClassGroupStudentService().AddStudentToClassGroup(classOneAId, aniId));
            // A student already placed in a class this year cannot be added to another class of
            // that year, even at another class level. The message names the current class as level
            // | group and points to change class.
            Assert.Equal("Gagal menambahkan. Siswa sudah berada di kelas Kelas 1 | 1A pada tahun ajaran ini, silahkan gunakan fasilitas pindah kelas.",
                new ClassGroupStudentService().AddStudentToClassGroup(classTwoAId, aniId));

            var groups = new ClassGroupStudentService().GetClassGroupStudent(new ClassGroupStudentSearchFormVM { EducationYearId = yearId }).Results;
            Assert.Equal(new[] { "1A", "1B", "2A" }, groups.Select(g => g.ClassGroupName));
            // Ani and Budi are both in 1A, so the counts are 2, 0 and 0; the refused add to 2A
            // left no row behind.
            Assert.Equal(new[] { 2, 0, 0 }, groups.Select(g => g.StudentCount));
            Assert.Equal("Juli 2020 - Juni 2021", groups.First().EducationYear.EducationYearName);
            // Without a year, the search filters by class level and part of the name: "B" matches
            // only 1B among the level 1 classes of both years.
            var levelOne = new ClassGroupStudentService().GetClassGroupStudent(new ClassGroupStudentSearchFormVM { ClassLevelId = levelOneId, ClassGroupName = "B" }).Results;
            Assert.Equal(classOneBId, levelOne.Single().ClassGroupId);
            Assert.Equal("Kelas 1", levelOne.Single().ClassLevel.Name);

            // A prefix of the identification number finds all three students, including the two
            // already in 1A.
            var students = new ClassGroupStudentService().GetManageStudentSearchStudent(new ClassGroupStudentManageStudentSearchFormVM { ClassGroupId = classOneAId, IdentificationNumber = "S-00" }).Results;
            Assert.Equal(new[] { "Ani Lestari", "Budi Santoso", "Citra Dewi" }, students.Select(s => s.Name));
            // With no search field filled in, the search returns nothing rather than every
            // student.
            Assert.Empty(new ClassGroupStudentService().GetManageStudentSearchStudent(new ClassGroupStudentManageStudentSearchFormVM { ClassGroupId = classOneAId }).Results);
        }

        [Fact]
        public void ChangeClass_ThenRemoveLaterClass_EarlierRunsToYearEnd()
        {
            new ClassGroupStudentService().AddStudentToClassGroup(classOneAId, aniId);
            // Without a year id, GetEnrollments gives all of Ani's enrollments; so far she has
            // only one.
            var firstId = new ClassGroupStudentService().GetEnrollments(aniId).Enrollments.Single().EnrollmentId;

            var form = new ClassGroupStudentService().LoadChangeClassForm(aniId, firstId);
            // The range is given as month numbers of the school year: 1 is July 2020, the year's
            // first month, and 12 is June 2021.
            Assert.Equal(1, form.FromClassGroupMonthYearIdFromId);
            Assert.Equal(12, form.FromClassGroupMonthYearIdToId);
            // Only classes of the same level and year are offered, so 2A and the next year's 1A
            // are left out.
            Assert.Equal(new[] { "1A", "1B" }, form.ClassGroups().Select(c => c.Text));
            Assert.Equal(12, form.MonthYears().Count);
            Assert.Equal("Juli 2020", form.MonthYears().First().Text);
            // Ani stays in 1A for months 1 to 5 (July to November 2020) and moves for months 6 to
            // 12 (December 2020 to June 2021).
            form.FromClassGroupMonthYearIdToId = 5;
            form.ToClassGroupMonthYearIdFromId = 6;
            form.ToClassGroupMonthYearIdToId = 12;
            form.ToClassGroupId = classOneAId;
            // Moving to the class she is already in fails validation on ToClassGroupId.
            Assert.Equal("ToClassGroupId", Validate(form).Single().MemberNames.Single());
            form.ToClassGroupId = classOneBId;
            Assert.Empty(Validate(form));
            // ChangeClass reports success with the same message as adding.
            Assert.Equal("Siswa berhasil ditambahkan ke kelas ini.", new ClassGroupStudentService().ChangeClass(form));

            var enrollments = new ClassGroupStudentService().GetEnrollments(aniId, yearId).Enrollments;
            Assert.Equal(new[] { "1A", "1B" }, enrollments.Select(e => e.ClassGroup.ClassGroupName));
            // Month 6 becomes December 2020 and month 5 becomes November 2020, matching the split
            // set on the form.
            Assert.Equal(new[] { "Juli 2020", "Desember 2020" }, enrollments.Select(e => e.EffectiveMonthFromName));
            Assert.Equal(new[] { "November 2020", "Juni 2021" }, enrollments.Select(e => e.EffectiveMonthToName));
            // Only the later enrollment can be removed; the earlier one is blocked while a later
            // one exists.
            Assert.Equal(new[] { false, true }, enrollments.Select(e => e.IsRemoveable));

            // Removing Ani from 1A is refused, and the message names 1B as the class she must
            // leave first.
            Assert.Equal("Tidak bisa mengeluarkan siswa dari kelas ini, silahkan keluarkan dari kelas 1B terlebih dahulu",
                new ClassGroupStudentService().RemoveStudentFromClassGroup(classOneAId, aniId));
            Assert.Equal("Sukses mengeluarkan siswa Ani Lestari (S-001) dari kelas ini", new ClassGroupStudentService().RemoveStudentFromClassGroup(classOneBId, aniId));
            // After 1B is removed, the 1A enrollment is the only one left. Its end goes back to
            // June 2021, month 12, so it covers the whole year again and becomes removable.
            var left = new ClassGroupStudentService().GetEnrollments(aniId).Enrollments.Single();
            Assert.Equal(classOneAId, left.ClassGroup.ClassGroupId);
            Assert.Equal("Juni 2021", left.EffectiveMonthToName);
            Assert.True(left.IsRemoveable);
        }

        [Fact]
        public void RemoveStudent_RefusedOnlyByTheStudentsOwnPaymentAtTheClassLevel()
        {
            new ClassGroupStudentService().AddStudentToClassGroup(classOneAId, aniId);
            new ClassGroupStudentService().AddStudentToClassGroup(classOneAId, budiId);
            using (var db = new DatabaseContext())
            {
                // A per-class-level cost for level 1 in this year, paid in full by Budi only.
                var cost = new EducationCost { CostName = "SPP Juli", Cost = 100000, CostType = CostTypeEnum.PerClassLevel, DueDate = new DateTime(2020, 7, 10), IsActive = true, ClassLevel = db.ClassLevels.Find(levelOneId), EducationYear = db.EducationYears.Find(yearId) };
                var payment = new Payment { PaymentDate = new DateTime(2020, 7, 1), MoneyReceivedAmount = 100000, Student = db.Students.Find(budiId) };
                payment.PaymentDetails.Add(new PaymentDetail { EducationCost = cost, CostAmount = 100000, BillAmount = 100000, PaymentAmount = 100000 });
                db.Payments.Add(payment);
                db.SaveChanges();
            }

            // Budi's payment at level 1 blocks his removal, and the message names the class level
            // rather than the class.
            Assert.Equal("Tidak bisa mengeluarkan siswa Budi Santoso (S-002) dari kelas ini, karena terdapat data pembayaran siswa pada tingkat kelas Kelas 1",
                new ClassGroupStudentService().RemoveStudentFromClassGroup(classOneAId, budiId));
            // Ani is in the same class and level but has no payment of her own, so Budi's payment
            // does not stop her removal.
            Assert.Equal("Sukses mengeluarkan siswa Ani Lestari (S-001) dari kelas ini", new ClassGroupStudentService().RemoveStudentFromClassGroup(classOneAId, aniId));
            using (var db = new DatabaseContext())
            {
                // Budi's enrollment is the only row left: the refused removal changed nothing and
                // Ani's row is gone.
                Assert.Equal(budiId, db.Enrollments.Select(e => e.Student.StudentId).Single());
            }
        }

        private static Student NewStudent(string name, string nis)
        {
            // Every student gets the same fixed details apart from name and numbers. The national
            // number is "9" followed by the identification number from index 2, so S-001 gives
            // "001" and then 9001.
            return new Student
            {
                Name = name,
                IdentificationNumber = nis,
                NationalIdentificationNumber = "9" + nis.Substring(2),
                Gender = GenderEnum.P,
                BiologicalMotherName = "Siti",
                PlaceOfBirth = "Bogor",
                BirthDate = new DateTime(2010, 7, 5),
                Address = "Jl. Melati 1",
                Province = "Jawa Barat",
                City = "Bogor",
                District = "Tanah Sareal",
                IsActive = true
            };
        }
    }
}
