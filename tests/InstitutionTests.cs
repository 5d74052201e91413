using System.Linq;
using ClassLibrary.Entities.DataAccessLayer;
using ClassLibrary.Entities.Models;
using ClassLibrary.Service.InstitutionModule;
using ClassLibrary.Service.InstitutionModule.Models;
using ClassLibrary.Service.Models;
using Xunit;

namespace ClassLibrary.Service.Tests
{
    /// <summary>
    /// The institution that the first run seeds, and its branches.
    /// </summary>
    public class InstitutionTests
    {
        public InstitutionTests()
        {
            TestDatabase.Reset();
        }

        [Fact]
        public void EditInstitutionSave_ShowsInGetInstitution()
        {
            var seeded = new InstitutionService().GetInstitution();
            Assert.Equal("Yayasan Pendidikan", seeded.InstitutionName);
            Assert.Empty(seeded.InstitutionDetailFormDetailInstitutionBranchVMs);

            var form = new InstitutionService().LoadEditInstitutionForm();
            form.InstitutionName = "Yayasan Harapan Bangsa";
            form.Address = "Jl. Merdeka 1";
            form.City = "Bandung";
            new InstitutionService().EditInstitutionSave(form);

            var shown = new InstitutionService().GetInstitution();
            Assert.Equal(seeded.InstitutionId, shown.InstitutionId);
            Assert.Equal("Yayasan Harapan Bangsa", shown.InstitutionName);
            Assert.Equal("Jl. Merdeka 1", shown.Address);
            Assert.Equal("-", shown.Province);
        }

        [Fact]
        public void Branches_CreateEditDetail_DeleteUnused_DeactivateUsedBySchool()
        {
            var north = CreateBranch("Cabang Utara");
            var south = CreateBranch("Cabang Selatan");

            var edit = new InstitutionService().LoadInstitutionBranchEditForm(north);
            Assert.Equal("Cabang Utara", edit.InstitutionBranchName);
            new InstitutionService().InstitutionBranchEditSave(new InstitutionBranchEditFormVM
            {
                InstitutionBranchId = edit.InstitutionBranchId,
                InstitutionBranchName = "Cabang Utara Baru",
                Address = edit.Address,
                Province = edit.Province,
                City = "Bogor",
                District = edit.District,
                IsActive = edit.IsActive
            });

            var detail = new InstitutionService().LoadInstitutionBranchDetailForm(north);
            Assert.Equal("Cabang Utara Baru", detail.InstitutionBranchName);
            Assert.Equal("Bogor", detail.City);
            var listed = new InstitutionService().GetInstitution().InstitutionDetailFormDetailInstitutionBranchVMs;
            Assert.Equal(new[] { "Cabang Selatan", "Cabang Utara Baru" }, listed.Select(b => b.InstitutionBranchName).OrderBy(n => n));

            using (var context = new DatabaseContext())
            {
                context.Schools.Add(new School { Name = "SD Harapan", IsActive = true, InstitutionBranch = context.InstitutionBranches.Find(north) });
                context.SaveChanges();
            }

            var used = new InstitutionService().LoadInstitutionBranchDetailForm(north);
            Assert.False(used.IsDeletable());
            var deactivated = new InstitutionService().InstitutionBranchDelete(used);
            Assert.Equal(DeleteInfoAction.Deactivated, deactivated.Action);
            Assert.Equal("Data cabang yayasan / lembaga Cabang Utara Baru berhasil di-nonaktifkan.", deactivated.Message);

            var unused = new InstitutionService().LoadInstitutionBranchDetailForm(south);
            Assert.True(unused.IsDeletable());
            var deleted = new InstitutionService().InstitutionBranchDelete(unused);
            Assert.Equal(DeleteInfoAction.Deleted, deleted.Action);
            Assert.Equal("Data cabang yayasan / lembaga Cabang Selatan berhasil dihapus.", deleted.Message);

            var branch = new InstitutionService().GetInstitution().InstitutionDetailFormDetailInstitutionBranchVMs.Single();
            Assert.Equal(north, branch.InstitutionBranchId);
            Assert.False(branch.IsActive);
        }

        private static int CreateBranch(string name)
        {
            return new InstitutionService().CreateInstitutionBranch(new InstitutionBranchCreateFormVM { InstitutionBranchName = name, Address = "Jl. Raya", Province = "Jawa Barat", City = "Bandung", District = "Coblong" });
        }
    }
}
