/*
 * Exercises the class group service and its create and edit forms against a reset database. The
 * constructor seeds two educational levels and one school with two years, and keeps their
 * generated ids in fields. Each test then creates groups through the Create helper, which
 * validates the form before saving, and reads them back through the search. The first test follows
 * one group from creation through search, the edit form's dropdowns and a saved edit. The second
 * checks that the forms reject a duplicate name and a class level from another educational level.
 */
using System.Linq;
using ClassLibrary.Entities.DataAccessLayer;
using ClassLibrary.Entities.Models;
using ClassLibrary.Service.ClassGroupModule;
using ClassLibrary.Service.ClassGroupModule.Models;
using Xunit;
using static ClassLibrary.Service.Tests.TestDatabase;

namespace ClassLibrary.Service.Tests
{
    /// <summary>
    /// Class groups: search, create, edit, the form dropdowns and the duplicate and class-level checks.
    /// </summary>
    public class ClassGroupTests
    {
        /// <summary>
        /// These ids exist only after SaveChanges in the constructor, so they are kept for the
        /// tests. xUnit builds a new instance for each test, so each test gets its own reset and
        /// seed.
        /// </summary>
        private int sdYear, sdYear2, kelas1, kelas2, kelas7;

        // An SD school (Kelas 1, Kelas 2) with an active and an inactive year; an SMP level (Kelas 7).
        public ClassGroupTests()
        {
            TestDatabase.Reset();
            using (var db = new DatabaseContext())
            {
                var k1 = new ClassLevel { Name = "Kelas 1" };
                var k2 = new ClassLevel { Name = "Kelas 2" };
                var k7 = new ClassLevel { Name = "Kelas 7" };
                var sd = new EducationalLevel { Name = "SD", ClassLevels = { k1, k2 } };
                var smp = new EducationalLevel { Name = "SMP", ClassLevels = { k7 } };
                var school = new School { Name = "SD Harapan", EducationalLevel = sd };
                var y1 = new EducationYear { School = school, MonthFrom = MonthEnum.Juli, YearFrom = 2020, MonthTo = MonthEnum.Juni, YearTo = 2021, IsActive = true };
                var y2 = new EducationYear { School = school, MonthFrom = MonthEnum.Juli, YearFrom = 2019, MonthTo = MonthEnum.Juni, YearTo = 2020, IsActive = false };
                // Only the two years and the SMP level are added explicitly. The school, SD and
                // its class levels are reached through the years' navigation properties and are
                // saved with them.
                db.EducationYears.Add(y1);
                db.EducationYears.Add(y2);
                db.EducationalLevels.Add(smp);
                db.SaveChanges();
                // EF fills these keys during SaveChanges, so they are read only after that call.
                sdYear = y1.EducationYearId;
                sdYear2 = y2.EducationYearId;
                kelas1 = k1.ClassLevelId;
                kelas2 = k2.ClassLevelId;
                kelas7 = k7.ClassLevelId;
            }
        }

        private int Create(string name, int classLevelId, int educationYearId)
        {
            var form = new ClassGroupCreateFormVM { ClassGroupName = name, ClassLevelId = classLevelId, EducationYearId = educationYearId };
            // The form is asserted valid first. A setup row that the duplicate or level rules
            // would reject fails the test here instead of being created.
            Assert.Empty(Validate(form));
            return new ClassGroupService().CreateClassGroup(form);
        }

        [Fact]
        public void ClassGroup_CreateSearchAndEdit_WithFormDropdowns()
        {
            var a = Create("1A", kelas1, sdYear);
            Create("1B", kelas1, sdYear);
            Create("2A", kelas2, sdYear);

            // An empty search form returns all three groups, in the order 1A, 1B, 2A.
            var all = new ClassGroupService().GetClassGroup(new ClassGroupSearchFormVM()).Results.ToList();
            Assert.Equal(new[] { "1A", "1B", "2A" }, all.Select(r => r.ClassGroupName));
            // The year name is built from the seeded months and years: Juli 2020 and Juni 2021
            // give "Juli 2020 - Juni 2021".
            Assert.Equal("Juli 2020 - Juni 2021", all[0].EducationYear.EducationYearName);
            // The name filter "1", together with Kelas 1 and the active year, narrows the three
            // groups to 1A and 1B.
            var found = new ClassGroupService().GetClassGroup(new ClassGroupSearchFormVM { ClassGroupName = "1", ClassLevelId = kelas1, EducationYearId = sdYear }).Results;
            Assert.Equal(new[] { "1A", "1B" }, found.Select(r => r.ClassGroupName));

            // Create offers active years only, edit every year; both offer every class level.
            Assert.Equal(new[] { sdYear.ToString() }, new ClassGroupCreateFormVM().EducationYears().Select(i => i.Value));
            // Three levels are counted: Kelas 1 and Kelas 2 from SD plus Kelas 7 from SMP. The
            // list is therefore not limited to the school's educational level.
            Assert.Equal(3, new ClassGroupCreateFormVM().ClassLevels().Count);
            var edit = new ClassGroupService().LoadEditForm(a);
            // Two years are offered: the edit form also includes the inactive 2019 year that the
            // create form left out.
            Assert.Equal(2, edit.EducationYears().Count);
            Assert.Equal(3, edit.ClassLevels().Count);
            // A freshly loaded edit form passes, so the duplicate check does not count the group
            // being edited against itself.
            Assert.Empty(Validate(edit));
            edit.ClassGroupName = "2B";
            edit.ClassLevelId = kelas2;
            // On edit, a group may be moved to the inactive year.
            edit.EducationYearId = sdYear2;
            Assert.Empty(Validate(edit));
            new ClassGroupService().EditSave(edit);

            // Single() holds because the only group in the 2019 year is the one just edited.
            var saved = new ClassGroupService().GetClassGroup(new ClassGroupSearchFormVM { EducationYearId = sdYear2 }).Results.Single();
            Assert.Equal("2B", saved.ClassGroupName);
            Assert.Equal("Kelas 2", saved.ClassLevel.Name);
        }

        [Fact]
        public void Forms_RejectDuplicateGroup_AndClassLevelOfAnotherEducationalLevel()
        {
            var a = Create("1A", kelas1, sdYear);
            Create("1B", kelas1, sdYear);

            // Same name, level and year as the existing 1A.
            var duplicate = new ClassGroupCreateFormVM { ClassGroupName = "1A", ClassLevelId = kelas1, EducationYearId = sdYear };
            Assert.Equal("Data sudah ada", Validate(duplicate).Single().ErrorMessage);
            // Kelas 7 belongs to SMP while the year's school is SD. The form reports exactly one
            // error, tied to ClassLevelId.
            var otherLevel = new ClassGroupCreateFormVM { ClassGroupName = "7A", ClassLevelId = kelas7, EducationYearId = sdYear };
            Assert.Equal("ClassLevelId", Validate(otherLevel).Single().MemberNames.Single());

            var edit = new ClassGroupService().LoadEditForm(a);
            edit.ClassGroupName = "1B";
            // Renaming to another existing group's name in the same level and year is rejected on
            // edit as well.
            Assert.Equal("Data sudah ada", Validate(edit).Single().ErrorMessage);
            // The name is restored so that the only remaining error is the class level check.
            edit.ClassGroupName = "1A";
            edit.ClassLevelId = kelas7;
            Assert.Equal("ClassLevelId", Validate(edit).Single().MemberNames.Single());
        }
    }
}
