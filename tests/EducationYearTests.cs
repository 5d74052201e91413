/*
 * Exercises the education year service: search, a create form that builds class group rows per
 * class level, edit, detail, delete or deactivate, and the per-level class group management form.
 * AddSchool seeds schools directly through DatabaseContext. CreateYear makes years through the
 * service by calling LoadCreateForm twice before saving, as the create page does. The constructor
 * calls TestDatabase.Reset before any test adds its schools.
 */
using System.ComponentModel.DataAnnotations;
using System.Linq;
using ClassLibrary.Entities.DataAccessLayer;
using ClassLibrary.Entities.Models;
using ClassLibrary.Service.EducationYearModule;
using ClassLibrary.Service.EducationYearModule.Models;
using ClassLibrary.Service.Models;
using Xunit;

namespace ClassLibrary.Service.Tests
{
    /// <summary>
    /// Education years: search, create with class groups, edit, detail, delete or deactivate, manage class groups.
    /// </summary>
    public class EducationYearTests
    {
        public EducationYearTests()
        {
            TestDatabase.Reset();
        }

        /// <summary>
        /// The educational level is created with the school and shares its name. Class levels are
        /// numbered 1, 2, ... in argument order, which the tests rely on when sorting by
        /// ClassLevelOrder.
        /// </summary>
        private static int AddSchool(string name, params string[] classLevels)
        {
            using (var db = new DatabaseContext())
            {
                var level = new EducationalLevel { Name = name, IsActive = true };
                for (int i = 0; i < classLevels.Length; i++)
                {
                    level.ClassLevels.Add(new ClassLevel { Name = classLevels[i], ClassLevelOrder = i + 1 });
                }
                var school = new School { Name = name, IsActive = true, EducationalLevel = level };
                db.Schools.Add(school);
                db.SaveChanges();
                return school.SchoolId;
            }
        }

        // As the create form does: LoadCreateForm lists the levels; with the counts set, it adds the name rows.
        private static int CreateYear(int schoolId, int yearFrom, params string[][] groupsPerLevel)
        {
            // Years always run from July to June of the next year, so a yearFrom of 2020 is named
            // "Juli 2020 - Juni 2021".
            var form = new EducationYearCreateFromVM { SchoolId = schoolId, MonthFrom = MonthEnum.Juli, YearFrom = yearFrom, MonthTo = MonthEnum.Juni, YearTo = yearFrom + 1 };
            form = new EducationYearService().LoadCreateForm(form);
            // The first load lists one count row per class level of the school, so the caller must
            // pass one group-name list per level.
            Assert.Equal(groupsPerLevel.Length, form.EducationYearCreateFromClassLevelCountVMs.Count);
            for (int i = 0; i < groupsPerLevel.Length; i++)
            {
                form.EducationYearCreateFromClassLevelCountVMs[i].ClassLevelCount = groupsPerLevel[i].Length;
            }
            // The second load turns each count into that many name rows; a count of 2 gives two
            // rows.
            form = new EducationYearService().LoadCreateForm(form);
            for (int i = 0; i < groupsPerLevel.Length; i++)
            {
                var rows = form.EducationYearCreateFromClassLevelCountVMs[i].EducationYearCreateFromClassLevelDetailVMs;
                Assert.Equal(groupsPerLevel[i].Length, rows.Count);
                // Each row takes the name at its own index in this level's list.
                rows.ForEach(r => r.ClassGroupName = groupsPerLevel[i][rows.IndexOf(r)]);
            }
            return new EducationYearService().CreateEducationYear(form);
        }

        [Fact]
        public void EducationYear_CreateSearchEditAndDetail()
        {
            var school = AddSchool("SD Harapan", "Kelas 1", "Kelas 2");
            var other = AddSchool("SMP Harapan", "Kelas 7");
            var year = CreateYear(school, 2020, new[] { "1A", "1B" }, new[] { "2A" });
            // An empty list for Kelas 1 gives a year with no groups in that level.
            CreateYear(school, 2019, new string[0], new[] { "2X" });
            // The other school's year is there to show that a search by school leaves it out.
            CreateYear(other, 2020, new[] { "7A" });

            // A count changed after its rows exist tops the rows up or cuts them back to it.
            var form = new EducationYearService().LoadCreateForm(new EducationYearCreateFromVM { SchoolId = school });
            var count = form.EducationYearCreateFromClassLevelCountVMs[0];
            count.ClassLevelCount = 2;
            form = new EducationYearService().LoadCreateForm(form);
            count.ClassLevelCount = 3;
            form = new EducationYearService().LoadCreateForm(form);
            // There are three rows, not five, so the rows are topped up to the new count rather
            // than appended to the earlier two.
            Assert.Equal(3, count.EducationYearCreateFromClassLevelDetailVMs.Count);
            count.ClassLevelCount = 1;
            form = new EducationYearService().LoadCreateForm(form);
            Assert.Single(count.EducationYearCreateFromClassLevelDetailVMs);

            var found = new EducationYearService().GetEducationYear(new EducationYearSearchFormVM { SchoolId = school }).Results.ToList();
            // Both years of this school are returned, earliest first; the SMP school's 2020 year
            // is excluded.
            Assert.Equal(new[] { "Juli 2019 - Juni 2020", "Juli 2020 - Juni 2021" }, found.Select(r => r.EducationYearName));
            // Each class level of the school's level with its own groups (EF leaves an OUTER APPLY here).
            var groups = found.Select(y => string.Join(";", y.ClassLevels.OrderBy(cl => cl.ClassLevelOrder).Select(cl => cl.Name + ":" + string.Join(",", cl.ClassGroups.Select(cg => cg.ClassGroupName).OrderBy(n => n)))));
            // The 2019 year still lists Kelas 1 with an empty group list, so class levels without
            // groups are shown too.
            Assert.Equal(new[] { "Kelas 1:;Kelas 2:2X", "Kelas 1:1A,1B;Kelas 2:2A" }, groups);

            var edit = new EducationYearService().LoadEditForm(year);
            // The edit form lists the year's groups across all levels: 1A and 1B, then 2A.
            Assert.Equal(new[] { "1A", "1B", "2A" }, edit.EducationYearEditFromDetailClassGroupVMs.Select(cg => cg.ClassGroupName));
            edit.MonthFrom = MonthEnum.Agustus;
            edit.YearTo = 2022;
            new EducationYearService().EditSave(edit);

            var detail = new EducationYearService().LoadDetailForm(year);
            // The edited month and end year flow into the name, giving "Agustus 2020 - Juni 2022".
            Assert.Equal("Agustus 2020 - Juni 2022", detail.EducationYearName);
            Assert.Equal("SD Harapan", detail.School.Name);
            // There is one entry per group, labelled with its level, so Kelas 1 appears twice, for
            // 1A and 1B.
            Assert.Equal(new[] { "Kelas 1", "Kelas 1", "Kelas 2" }, detail.EducationYearDetailFormClassGroupVMs.Select(cg => cg.ClassLevelName));
        }

        [Fact]
        public void Delete_DeletesUnusedYear_DeactivatesYearWithClassGroups()
        {
            var school = AddSchool("SD Harapan", "Kelas 1");
            // The unused year has no groups; the used one has 1A.
            var unused = CreateYear(school, 2019, new string[0]);
            var used = CreateYear(school, 2020, new[] { "1A" });

            var deleted = new EducationYearService().Delete(new EducationYearService().LoadDetailForm(unused));
            var deactivated = new EducationYearService().Delete(new EducationYearService().LoadDetailForm(used));

            Assert.Equal(DeleteInfoAction.Deleted, deleted.Action);
            // The message names the school and the year's name.
            Assert.Equal("Data (SD Harapan Juli 2019 - Juni 2020) berhasil dihapus", deleted.Message);
            Assert.Equal(DeleteInfoAction.Deactivated, deactivated.Action);
            using (var db = new DatabaseContext())
            {
                // Single() holds because the unused year's row is gone, and the remaining row is
                // the deactivated year.
                Assert.False(db.EducationYears.Single().IsActive);
            }
        }

        [Fact]
        public void ManageClassGroups_AddsRenamesRemoves_AndRefusesRemovingGroupWithStudents()
        {
            var school = AddSchool("SD Harapan", "Kelas 1", "Kelas 2");
            var year = CreateYear(school, 2020, new[] { "1A", "1B", "1C" }, new[] { "2A" });
            int classLevelId;
            using (var db = new DatabaseContext())
            {
                var group = db.ClassGroups.Single(cg => cg.ClassGroupName == "1C");
                classLevelId = group.ClassLevel.ClassLevelId;
                // Enrolling a student in 1C makes it a group that has students.
                db.Enrollments.Add(new Enrollment { ClassGroup = group, Student = new Student { Name = "Budi", BirthDate = new System.DateTime(2014, 1, 1) } });
                db.SaveChanges();
            }

            // The form covers one year and one class level, so it lists only Kelas 1's three
            // groups.
            var form = new EducationYearService().LoadManageClassgroupForm(year, classLevelId);
            var rows = form.EducationYearManageClassGroupFromDetailClassGroupVMs;
            Assert.Equal(new[] { "1A", "1B", "1C" }, rows.Select(r => r.ClassGroupName));
            rows[0].ClassGroupName = "1 Alpha";
            rows[1].IsDeleteRequsted = true;
            rows[2].IsDeleteRequsted = true;
            // Only 1C, which has a student, fails when marked for deletion. Renaming 1A and
            // deleting the empty 1B both pass.
            Assert.Equal(new[] { 0, 0, 1 }, rows.Select(r => r.Validate(new ValidationContext(r)).Count()));
            // The flag is cleared so that 1C is kept and the save can go through.
            rows[2].IsDeleteRequsted = false;
            // A row added without an existing group is saved as a new group.
            rows.Add(new EducationYearManageClassGroupFromDetailClassGroupVM { ClassGroupName = "1D" });
            new EducationYearService().LoadManageClassgroupSave(form);

            var after = new EducationYearService().LoadManageClassgroupForm(year, classLevelId);
            // 1A is renamed, 1B is gone, 1C stays and 1D is added.
            Assert.Equal(new[] { "1 Alpha", "1C", "1D" }, after.EducationYearManageClassGroupFromDetailClassGroupVMs.Select(r => r.ClassGroupName));
        }
    }
}
