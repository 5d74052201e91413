/*
 * Checks the access services against the test database: users are made through UserAccessService,
 * signed in by ApplicationAccessService into a fresh OwinContext, and then read back from that
 * context's claims. xUnit builds a new instance for each test, so the constructor's reset runs
 * before every test and each test starts with no users. CreateUser deactivates a user by loading
 * and saving the edit form, the same path the first test uses to cut off a user who is already
 * signed in.
 */
using System.Linq;
using System.Security.Claims;
using ClassLibrary.Entities.Models;
using ClassLibrary.Service.ApplicationAccessModule;
using ClassLibrary.Service.ApplicationAccessModule.Models;
using ClassLibrary.Service.UserAccessModule;
using ClassLibrary.Service.UserAccessModule.Models;
using Microsoft.Owin;
using Xunit;
using static ClassLibrary.Service.Tests.TestDatabase;

namespace ClassLibrary.Service.Tests
{
    /// <summary>
    /// Signing in and out, who is signed in, and the users who may open a module.
    /// </summary>
    public class AccessTests
    {
        public AccessTests()
        {
            TestDatabase.Reset();
        }

        [Fact]
        public void Login_GetUser_Logout()
        {
            // Ani holds other modules, so the sign-in must pick Budi's record by email rather than
            // take the only user there is.
            var budi = CreateUser("budi@sekolah.id", "Budi", true, ModuleEnum.Payment, ModuleEnum.Student);
            CreateUser("ani@sekolah.id", "Ani", true, ModuleEnum.School);
            var login = new LoginFormVM { Email = "budi@sekolah.id", Password = "rahasia1" };
            // The second test shows that a wrong password is reported by validation, so an empty
            // result here means the credentials match before Login runs.
            Assert.Empty(Validate(login));
            var owin = new OwinContext();

            new ApplicationAccessService().Login(login, owin);

            var identity = (ClaimsIdentity)owin.Authentication.User.Identity;
            Assert.True(identity.IsAuthenticated);
            Assert.Equal("budi@sekolah.id", identity.Name);
            Assert.Equal("budi@sekolah.id", identity.FindFirst(ClaimTypes.Email).Value);
            // The NameIdentifier claim carries the user id returned by CreateUser, as text.
            Assert.Equal(budi.ToString(), identity.FindFirst(ClaimTypes.NameIdentifier).Value);
            // One role claim is made per selected module, named after the module; the values are
            // sorted because their order is not what is being checked.
            Assert.Equal(new[] { "Payment", "Student" }, identity.FindAll(ClaimTypes.Role).Select(c => c.Value).OrderBy(v => v));

            var user = new ApplicationAccessService().GetUser(owin);
            Assert.Equal("Budi", user.Name);
            var edit = new UserAccessService().LoadEditForm(budi);
            edit.IsActive = false;
            new UserAccessService().EditUserAccess(edit);
            // The same OwinContext still holds the signed-in identity, yet GetUser gives null once
            // the user is inactive, so its result depends on the stored user and not only on the
            // claims.
            Assert.Null(new ApplicationAccessService().GetUser(owin));

            new ApplicationAccessService().Logout(owin);
            // After Logout the context's user is no longer authenticated.
            Assert.False(owin.Authentication.User.Identity.IsAuthenticated);
        }

        [Fact]
        public void LoginFormVM_RejectsWrongPassword_AndDeactivatedUser()
        {
            CreateUser("budi@sekolah.id", "Budi", true, ModuleEnum.Payment);
            CreateUser("ani@sekolah.id", "Ani", false, ModuleEnum.Payment);

            var wrong = new LoginFormVM { Email = "budi@sekolah.id", Password = "salah" };
            // A wrong password gives exactly one error, with a message that does not say whether
            // the email or the password was wrong.
            Assert.Equal("Email atau Kata Sandi tidak cocok", Validate(wrong).Single().ErrorMessage);

            var deactivated = new LoginFormVM { Email = "ani@sekolah.id", Password = "rahasia1" };
            var error = Validate(deactivated).Single();
            Assert.Equal("Akun sudah di-nonaktifkan", error.ErrorMessage);
            // The deactivated-account error is tied to the Email member, so a form shows it beside
            // the email field.
            Assert.Equal("Email", error.MemberNames.Single());
        }

        [Fact]
        public void LoadUsers_ListsOnlyActiveUsersHoldingTheModule()
        {
            CreateUser("dodi@sekolah.id", "Dodi", true, ModuleEnum.Payment, ModuleEnum.Student);
            CreateUser("budi@sekolah.id", "Budi", true, ModuleEnum.Payment);
            CreateUser("ani@sekolah.id", "Ani", false, ModuleEnum.Payment);
            CreateUser("citra@sekolah.id", "Citra", true, ModuleEnum.School);

            // Of the four users only Budi and Dodi are active and hold Payment: Ani is inactive
            // and Citra holds only School.
            var model = new ApplicationAccessService().LoadUsers(new UnauthorizedFormVM { Module = ModuleEnum.Payment });

            // Dodi was created first but comes second, so the list is not in creation order; name
            // and email both sort this way.
            Assert.Equal(new[] { "Budi", "Dodi" }, model.Users.Select(u => u.Name));
        }

        private static int CreateUser(string email, string name, bool active, params ModuleEnum[] modules)
        {
            var model = new UserAccessCreateVM { Email = email, Name = name, Tittle = "Staf", UnitDivisionDepartment = "Keuangan", MobileNumber = "0811", WhatsAppNumber = "0811", Password = "rahasia1", PasswordConfirmation = "rahasia1" };
            // The create form arrives with one detail per module, and only the modules passed in
            // are ticked.
            model.UserAccessCreateDetailApplicationModuleVMs.Where(m => modules.Contains(m.Module)).ToList().ForEach(m => m.IsSelected = true);
            var userId = new UserAccessService().CreateNewUserAccess(model);
            // Deactivation takes a second step because the create form is saved as active.
            if (!active)
            {
                var edit = new UserAccessService().LoadEditForm(userId);
                edit.IsActive = false;
                new UserAccessService().EditUserAccess(edit);
            }
            return userId;
        }
    }
}
