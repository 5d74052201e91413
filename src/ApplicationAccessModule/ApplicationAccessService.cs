/*
 * Signs users in and out with an OWIN cookie scheme named "ApplicationCookie" and lists the active
 * users who may use a module. It also finds the signed-in user again. Login writes the user id
 * into the NameIdentifier claim, and GetUser parses that claim to look the user up.
 */
using System.Linq;
using ClassLibrary.Service.ApplicationAccessModule.Models;
using Microsoft.Owin;
using Microsoft.Owin.Security;
using System.Security.Claims;
using ClassLibrary.Entities.DataAccessLayer;
using PagedList;

namespace ClassLibrary.Service.ApplicationAccessModule
{
    public class ApplicationAccessService
    {
        DatabaseContext db = new DatabaseContext();

        /// <summary>
        /// Requires model.User to be set, as LoginFormVM.Validate does on success. Each of the
        /// user's modules becomes a Role claim named after the enum value. The cookie is not
        /// persistent.
        /// </summary>
        public void Login(LoginFormVM model, IOwinContext context)
        {
            var claims = new[]
            {
                new Claim(ClaimTypes.Name, model.Email),
                new Claim(ClaimTypes.Email, model.Email),
                new Claim(ClaimTypes.NameIdentifier, model.User.UserId.ToString()),
            }.ToList();

            foreach (var applicationModule in model.User.ApplicationModules)
            {
                claims.Add(new Claim(ClaimTypes.Role, applicationModule.Module.ToString()));
            }

            var identity = new ClaimsIdentity(claims, "ApplicationCookie");

            context.Authentication.SignIn(new AuthenticationProperties
            {
                IsPersistent = false
            }, identity);
        }

        public void Logout(IOwinContext context)
        {
            context.Authentication.SignOut("ApplicationCookie");
        }

        /// <summary>
        /// Keeps only active users linked to model.Module, sorts them by name and pages them with
        /// CurrentPage and PageSize.
        /// </summary>
        public UnauthorizedFormVM LoadUsers(UnauthorizedFormVM model)
        {
            var users = db.Users
                .Where(u => u.ApplicationModules.Any(am => am.Module == model.Module) && u.IsActive == true)
                .AsQueryable()
                .OrderBy(r => r.Name);

            model.Users = users.ToPagedList(model.CurrentPage, model.PageSize);

            return model;
        }

        /// <summary>
        /// Expects an identity that carries the NameIdentifier claim set by Login. Returns null if
        /// that user no longer exists or is inactive.
        /// </summary>
        public Entities.Models.User GetUser(IOwinContext context)
        {
            var identity = (ClaimsIdentity)context.Authentication.User.Identity;

            int userId = int.Parse(identity.Claims.Where(i => i.Type == ClaimTypes.NameIdentifier).FirstOrDefault().Value);
            var user = db.Users.Where(u => u.UserId == userId && u.IsActive == true).FirstOrDefault();

            return user;
        }
    }
}
