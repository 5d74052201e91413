using System.Linq;
using ClassLibrary.Entities.DataAccessLayer;
using ClassLibrary.Entities.Models;
using ClassLibrary.Service.Models;
using ClassLibrary.Service.SchoolModule;
using ClassLibrary.Service.SchoolModule.Models;
using Xunit;
using static ClassLibrary.Service.Tests.TestDatabase;

namespace ClassLibrary.Service.Tests
{
    /// <summary>
    /// Schools: search, create, edit, detail, delete or deactivate, form dropdowns and the level-change rule.
    /// </summary>
    public class SchoolTests
    {
        public SchoolTests()
        {
            TestDatabase.Reset();
        }

        private static int AddLevel(string name, bool isActive = true)
        {
            return Add(new EducationalLevel { Name = name, IsActive = isActive }).EducationalLevelId;
        }

        private static int AddBranch(string name, bool isActive = true)
        {
            return Add(new InstitutionBranch { InstitutionBranchName = name, IsActive = isActive }).InstitutionBranchId;
        }

        private static T Add<T>(T entity) where T : class
        {
            using (var db = new DatabaseContext())
            {
                db.Set<T>().Add(entity);
                db.SaveChanges();
                return entity;
            }
        }

        private static void AddEducationYear(int schoolId)
        {
            using (var db = new DatabaseContext())
            {
                db.EducationYears.Add(new EducationYear { School = db.Schools.Find(schoolId), MonthFrom = MonthEnum.Juli, YearFrom = 2020, MonthTo = MonthEnum.Juni, YearTo = 2021 });
                db.SaveChanges();
            }
        }

        private static int CreateSchool(string name, int levelId, int branchId)
        {
            var form = new SchoolCreateFormVM { Name = name, EducationalLevelId = levelId, InstitutionBranchId = branchId, Address = "Jl. Dago", Province = "Jabar", City = "Bandung", District = "Coblong" };
            return new SchoolService().CreateSchool(form);
        }

        [Fact]
        public void School_CreateSearchEditAndDetail()
        {
            var sd = AddLevel("SD");
            var smp = AddLevel("SMP");
            var branch = AddBranch("Pusat");
            var branch2 = AddBranch("Timur");
            var first = CreateSchool("SD Harapan", sd, branch);
            CreateSchool("SMP Harapan", smp, branch);

            var all = new SchoolService().GetSchool(new SchoolSearchFormVM()).Results;
            Assert.Equal(new[] { "SD Harapan:SD", "SMP Harapan:SMP" }, all.Select(s => s.Name + ":" + s.EducationalLevel.Name));
            Assert.Equal("SMP Harapan", new SchoolService().GetSchool(new SchoolSearchFormVM { Name = "SMP" }).Results.Single().Name);

            var edit = new SchoolService().LoadEditForm(first);
            Assert.Equal(sd, edit.EducationalLevelId);
            edit.Name = "SD Harapan Baru";
            edit.EducationalLevelId = smp;
            edit.InstitutionBranchId = branch2;
            Assert.Empty(Validate(edit));
            new SchoolService().EditSave(edit);

            var detail = new SchoolService().LoadDetailForm(first);
            Assert.Equal("SD Harapan Baru", detail.Name);
            Assert.Equal("SMP", detail.EducationalLevel.Name);
            Assert.Equal("Timur", detail.InstitutionBranch.InstitutionBranchName);
        }

        [Fact]
        public void Forms_CreateOffersActiveChoices_EditRefusesInactiveOnesAndLevelChangeAfterYears()
        {
            var sd = AddLevel("SD");
            var smp = AddLevel("SMP");
            var old = AddLevel("SMA Lama", false);
            var branch = AddBranch("Pusat");
            var closed = AddBranch("Tutup", false);
            var school = CreateSchool("SD Harapan", sd, branch);
            Assert.Equal(new[] { "SD", "SMP" }, new SchoolCreateFormVM().EducationalLevels().Select(i => i.Text));
            Assert.Equal("Pusat", new SchoolCreateFormVM().InstitutionBranches().Single().Text);

            var edit = new SchoolService().LoadEditForm(school);
            Assert.Equal(3, edit.EducationalLevels().Count);
            Assert.Equal(2, edit.InstitutionBranches().Count);
            edit.EducationalLevelId = old;
            edit.InstitutionBranchId = closed;
            Assert.Equal(new[] { "EducationalLevelId", "InstitutionBranchId" }, Validate(edit).Select(r => r.MemberNames.Single()));

            AddEducationYear(school);
            edit = new SchoolService().LoadEditForm(school);
            Assert.Empty(Validate(edit));
            edit.EducationalLevelId = smp;
            Assert.Equal("Tidak bisa diubah karena sudah terdapat data tahun ajaran untuk sekolah ini.", Validate(edit).Single().ErrorMessage);
        }

        [Fact]
        public void DeleteSchool_DeletesUnused_DeactivatesOneWithEducationYears()
        {
            var sd = AddLevel("SD");
            var branch = AddBranch("Pusat");
            var unused = CreateSchool("SD Satu", sd, branch);
            var used = CreateSchool("SD Dua", sd, branch);
            AddEducationYear(used);

            var deleted = new SchoolService().DeleteSchool(new SchoolService().LoadDetailForm(unused));
            var deactivated = new SchoolService().DeleteSchool(new SchoolService().LoadDetailForm(used));

            Assert.Equal(DeleteInfoAction.Deleted, deleted.Action);
            Assert.Equal(DeleteInfoAction.Deactivated, deactivated.Action);
            using (var db = new DatabaseContext())
            {
                Assert.Equal("SD Dua", db.Schools.Single().Name);
                Assert.False(db.Schools.Single().IsActive);
            }
        }
    }
}
