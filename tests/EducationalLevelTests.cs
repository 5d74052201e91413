/*
 * Exercises the educational level service: search, create with class levels, an edit that renames,
 * adds and drops class levels, detail, validation of the school-year count, and delete or
 * deactivate. CreateLevel builds levels through the create form. AddClassGroup inserts a class
 * group directly, so that a level and its class level count as used. The constructor calls
 * TestDatabase.Reset before each test adds its data.
 */
using System.Collections.Generic;
using System.Linq;
using ClassLibrary.Entities.DataAccessLayer;
using ClassLibrary.Entities.Models;
using ClassLibrary.Service.EducationalLevelModule;
using ClassLibrary.Service.EducationalLevelModule.Models;
using ClassLibrary.Service.Models;
using Xunit;

namespace ClassLibrary.Service.Tests
{
    /// <summary>
    /// Educational levels: search, create with class levels, edit, detail, delete or deactivate.
    /// </summary>
    public class EducationalLevelTests
    {
        public EducationalLevelTests()
        {
            TestDatabase.Reset();
        }

        private static int CreateLevel(string name, params string[] classLevels)
        {
            // NumberOfSchoolYears is set to the number of class levels given, and each level has
            // two semesters per school year.
            var form = new EducationalLevelCreateFormVM { Name = name, Detail = name, NumberOfSchoolYears = classLevels.Length, NumberOfSemestersPerSchoolYear = 2 };
            for (int i = 0; i < classLevels.Length; i++)
            {
                // ClassLevelOrder starts at 1 and follows argument order; Name and Detail take the
                // same text.
                form.EducationalLevelCreateFormDetailClassLevelVMs.Add(new EducationalLevelCreateFormDetailClassLevelVM { ClassLevelOrder = i + 1, Name = classLevels[i], Detail = classLevels[i] });
            }
            return new EducationalLevelService().CreateEducationalLevel(form);
        }

        private static void AddClassGroup(int educationalLevelId, string classLevelName)
        {
            using (var db = new DatabaseContext())
            {
                var classLevel = db.ClassLevels.Single(cl => cl.EducationalLevel.EducationalLevelId == educationalLevelId && cl.Name == classLevelName);
                // The group is named after its class level plus "A", for example "Kelas 4A". It
                // exists only to mark the class level as used.
                db.ClassGroups.Add(new ClassGroup { ClassGroupName = classLevelName + "A", ClassLevel = classLevel });
                db.SaveChanges();
            }
        }

        [Fact]
        public void EducationalLevel_CreateSearchDetailAndEditClassLevels()
        {
            var sd = CreateLevel("SD", "Kelas 1", "Kelas 2", "Kelas 3", "Kelas 4");
            CreateLevel("SMP", "Kelas 7", "Kelas 8");
            AddClassGroup(sd, "Kelas 4");

            var all = new EducationalLevelService().GetEducationalLevel(new EducationalLevelSearchFormVM()).Results.ToList();
            Assert.Equal(new[] { "SD", "SMP" }, all.Select(e => e.Name));
            // Each search row carries its class levels: four for SD and two for SMP.
            Assert.Equal(new[] { 4, 2 }, all.Select(e => e.EducationalLevelSearchDataDetailClassLevelVMs.Count));
            // The name filter "SM" matches only SMP; ShortOrder sets a sort key as well.
            var found = new EducationalLevelService().GetEducationalLevel(new EducationalLevelSearchFormVM { Name = "SM", ShortOrder = "DetailAsc" }).Results;
            Assert.Equal("SMP", found.Single().Name);

            // Rename Kelas 1, drop Kelas 2 (no groups) and Kelas 4 (has a group), keep Kelas 3, add Kelas 5.
            var edit = new EducationalLevelService().LoadEditForm(sd);
            var rows = edit.EducationalLevelEditFormDetailClassLevelVMs.OrderBy(r => r.ClassLevelOrder).ToList();
            // Kelas 4, which has a group, is the only class level marked as not removable.
            Assert.Equal(new[] { true, true, true, false }, rows.Select(r => r.IsRemoveable));
            rows[0].Name = "Kelas Satu";
            // The new list keeps the renamed Kelas 1 and Kelas 3, adds Kelas 5, and leaves out
            // Kelas 2 and Kelas 4.
            edit.EducationalLevelEditFormDetailClassLevelVMs = new List<EducationalLevelEditFormDetailClassLevelVM>
            {
                rows[0], rows[2], new EducationalLevelEditFormDetailClassLevelVM { ClassLevelOrder = 5, Name = "Kelas 5", Detail = "Kelas 5" }
            };
            edit.Name = "SD Baru";
            new EducationalLevelService().EditSave(edit);

            var detail = new EducationalLevelService().LoadDetailForm(sd);
            Assert.Equal("SD Baru", detail.Name);
            // Kelas 2 is removed, but Kelas 4 remains because a group uses it. A class level left
            // off the edit list is dropped only when it is removable.
            Assert.Equal(new[] { "Kelas Satu", "Kelas 3", "Kelas 4", "Kelas 5" },
                detail.EducationalLevelDetailFormDetailClassLevelVMs.OrderBy(c => c.ClassLevelOrder).Select(c => c.Name));
        }

        [Fact]
        public void CreateAndEditForm_RejectZeroSchoolYears()
        {
            var create = new EducationalLevelCreateFormVM { Name = "SD", Detail = "d", NumberOfSchoolYears = 0, NumberOfSemestersPerSchoolYear = 2 };
            // The edit form carries the same zero count, so both forms are held to the same rule.
            var edit = new EducationalLevelEditFormVM { EducationalLevelId = 1, Name = "SD", Detail = "d", NumberOfSchoolYears = 0, NumberOfSemestersPerSchoolYear = 2, IsActive = true };

            foreach (var vm in new object[] { create, edit })
            {
                // In each form, the zero count is the single error.
                Assert.Equal("NumberOfSchoolYears", TestDatabase.Validate(vm).Single().MemberNames.Single());
            }
        }

        [Fact]
        public void DeleteEducationalLevel_DeletesUnused_DeactivatesUsed()
        {
            var unused = CreateLevel("SD", "Kelas 1", "Kelas 2");
            var used = CreateLevel("SMP", "Kelas 7");
            AddClassGroup(used, "Kelas 7");

            // The unused SD level goes along with its two class levels; SMP has a group, so it is
            // only deactivated.
            var deleted = new EducationalLevelService().DeleteEducationalLevel(new EducationalLevelService().LoadDetailForm(unused));
            var deactivated = new EducationalLevelService().DeleteEducationalLevel(new EducationalLevelService().LoadDetailForm(used));

            Assert.Equal(DeleteInfoAction.Deleted, deleted.Action);
            Assert.Equal(DeleteInfoAction.Deactivated, deactivated.Action);
            using (var db = new DatabaseContext())
            {
                Assert.False(db.EducationalLevels.Single().IsActive);
                // The one remaining class level is Kelas 7 of the deactivated SMP, since SD's two
                // class levels were deleted with it.
                Assert.Equal(1, db.ClassLevels.Count());
            }
        }
    }
}
