/*
 * Tests UserAccessService against freshly recreated databases. Users are made through CreateUser,
 * which ticks the wanted application modules on a create form and insists it validates before
 * saving. The tests cover sorting by title and by email, and a module selection surviving search,
 * detail and edit. They also cover a user referenced by a payment or a payment cancellation being
 * deactivated instead of deleted. The remaining checks are the form messages for a taken email and
 * a password confirmation that differs.
 */
using System;
using System.Linq;
using ClassLibrary.Entities.DataAccessLayer;
using ClassLibrary.Entities.Helper;
using ClassLibrary.Entities.Models;
using ClassLibrary.Service.UserAccessModule;
using ClassLibrary.Service.UserAccessModule.Models;
using Xunit;
using static ClassLibrary.Service.Tests.TestDatabase;

namespace ClassLibrary.Service.Tests
{
    /// <summary>
    /// Creating, searching, showing, editing and deleting or deactivating users, and their forms' checks.
    /// </summary>
    public class UserAccessTests
    {
        /// <summary>
        /// As in the student tests, this runs before every test, so no user from another test is
        /// visible.
        /// </summary>
        public UserAccessTests()
        {
            TestDatabase.Reset();
        }

        [Fact]
        public void CreateSearchDetailEdit_KeepsModulesAndOrder()
        {
            // Budi's title is Admin and Ani's is Kasir, so sorting by title puts Budi first while
            // sorting by email puts Ani first.
            var budi = CreateUser("budi@sekolah.id", "Budi", "Admin", ModuleEnum.Payment, ModuleEnum.Student);
            CreateUser("ani@sekolah.id", "Ani", "Kasir", ModuleEnum.School);

            var all = new UserAccessService().GetUserAccess(new UserAccessSearchFormVM { ShortOrder = SortableColumn.TittleAsc.ToString() }).Results;
            Assert.Equal(new[] { "Budi", "Ani" }, all.Select(u => u.Name));
            var byEmail = new UserAccessService().GetUserAccess(new UserAccessSearchFormVM { ShortOrder = SortableColumn.EmailAsc.ToString() }).Results;
            Assert.Equal(new[] { "ani@sekolah.id", "budi@sekolah.id" }, byEmail.Select(u => u.Email));
            // "bud" matches only Budi. His modules are sorted by enum value so the comparison does
            // not depend on the order the service returns them.
            var found = new UserAccessService().GetUserAccess(new UserAccessSearchFormVM { Name = "bud" }).Results.Single();
            Assert.Equal("Payment,Student", string.Join(",", found.UserAccessSearchDataDetailApplicationModuleVMs.Select(m => m.Module).OrderBy(m => m)));

            Assert.Equal("Payment,Student", SelectedModules(new UserAccessService().LoadDetailForm(budi)));

            var edit = new UserAccessService().LoadEditForm(budi);
            edit.Name = "Budi Santoso";
            // Clears Student and ticks School while Payment stays, so the detail should then list
            // Payment and School.
            edit.UserAccessEditDetailApplicationModuleVMs.Single(m => m.Module == ModuleEnum.Student).IsSelected = false;
            edit.UserAccessEditDetailApplicationModuleVMs.Single(m => m.Module == ModuleEnum.School).IsSelected = true;
            Assert.Empty(Validate(edit));
            new UserAccessService().EditUserAccess(edit);

            var detail = new UserAccessService().LoadDetailForm(budi);
            Assert.Equal("Budi Santoso", detail.Name);
            Assert.Equal("Payment,School", SelectedModules(detail));
            using (var context = new DatabaseContext())
            {
                // The edit never sets a password, yet the stored value still equals the hash of
                // "rahasia1" from creation. Saving an edit therefore keeps the existing password
                // hash.
                Assert.Equal(Security.GetHashString("rahasia1"), context.Users.Single(u => u.UserId == budi).Password);
            }
        }

        [Fact]
        public void DeleteUserAccess_DeletesUnusedUser_DeactivatesUserWithPaymentOrCancellation()
        {
            var unused = CreateUser("ani@sekolah.id", "Ani", "Admin", ModuleEnum.School);
            var officer = CreateUser("budi@sekolah.id", "Budi", "Kasir", ModuleEnum.Payment);
            var canceller = CreateUser("citra@sekolah.id", "Citra", "Kasir", ModuleEnum.PaymentCancellation);
            using (var context = new DatabaseContext())
            {
                // The payment points at the officer and the cancellation at the canceller, one
                // user for each kind of reference that blocks deletion.
                context.Payments.Add(new Payment { PaymentDate = DateTime.Today, MoneyReceivedAmount = 100000m, PaymentOfficer = context.Users.Find(officer) });
                context.PaymentCancellations.Add(new PaymentCancellation { PaymentDate = DateTime.Today, PaymentCancellationDate = DateTime.Today, PaymentCancellationOfficer = context.Users.Find(canceller) });
                context.SaveChanges();
            }
            Assert.False(new UserAccessService().LoadDetailForm(canceller).IsDeletable());

            var unusedDetail = new UserAccessService().LoadDetailForm(unused);
            Assert.True(unusedDetail.IsDeletable());
            // The unreferenced user is removed, while the officer below is only deactivated.
            new UserAccessService().DeleteUserAccess(unusedDetail);

            var officerDetail = new UserAccessService().LoadDetailForm(officer);
            Assert.False(officerDetail.IsDeletable());
            new UserAccessService().DeleteUserAccess(officerDetail);

            using (var context = new DatabaseContext())
            {
                Assert.Null(context.Users.Find(unused));
                Assert.False(context.Users.Find(officer).IsActive);
            }
        }

        [Fact]
        public void Validate_RejectsDifferentPasswords_AndTakenEmail()
        {
            var budi = CreateUser("budi@sekolah.id", "Budi", "Kasir", ModuleEnum.Payment);
            CreateUser("ani@sekolah.id", "Ani", "Admin", ModuleEnum.School);

            var create = NewUser("budi@sekolah.id", "Budi 2", "Kasir");
            create.PasswordConfirmation = "lain";
            // A taken email plus a different confirmation yields exactly these two messages. They
            // are sorted so the order of the results does not matter.
            Assert.Equal(new[] { "Email sudah ada", "Tidak sama." }, Validate(create).Select(e => e.ErrorMessage).OrderBy(m => m));
            Assert.Empty(Validate(NewUser("citra@sekolah.id", "Citra", "Guru")));

            var edit = new UserAccessService().LoadEditForm(budi);
            // An upper-case form of the user's own email is still accepted.
            edit.Email = "BUDI@sekolah.id";
            Assert.Empty(Validate(edit));
            // Switching to Ani's email and entering two different passwords gives the same two
            // messages as on the create form.
            edit.Email = "ani@sekolah.id";
            edit.Password = "baru";
            edit.PasswordConfirmation = "lain";
            Assert.Equal(new[] { "Email sudah ada", "Tidak sama." }, Validate(edit).Select(e => e.ErrorMessage).OrderBy(m => m));
        }

        /// <summary>
        /// Ticks each module passed in and asserts the form is valid, so a bad setup fails here
        /// rather than inside the service. It returns the new user's id.
        /// </summary>
        private static int CreateUser(string email, string name, string title, params ModuleEnum[] modules)
        {
            var model = NewUser(email, name, title);
            foreach (var module in model.UserAccessCreateDetailApplicationModuleVMs.Where(m => modules.Contains(m.Module)))
            {
                module.IsSelected = true;
            }
            Assert.Empty(Validate(model));
            return new UserAccessService().CreateNewUserAccess(model);
        }

        private static UserAccessCreateVM NewUser(string email, string name, string title)
        {
            // Password and confirmation are both "rahasia1", the value whose hash the edit test
            // checks.
            return new UserAccessCreateVM { Email = email, Name = name, Tittle = title, UnitDivisionDepartment = "Keuangan", MobileNumber = "0811", WhatsAppNumber = "0811", Password = "rahasia1", PasswordConfirmation = "rahasia1" };
        }

        private static string SelectedModules(UserAccessDetailVM detail)
        {
            // Only ticked modules are kept, sorted by enum value and joined with commas, for
            // example "Payment,Student".
            return string.Join(",", detail.UserAccessDetailDetailApplicationModuleVMs.Where(m => m.IsSelected).Select(m => m.Module).OrderBy(m => m));
        }
    }
}
