// Stand-in for Microsoft.Owin and Microsoft.Owin.Security, which no registry here serves: only
// the members this project calls, plus a plain OwinContext that keeps the signed-in user in
// memory for callers outside a web host. The OWIN web host itself is not rebuilt.
using System.Linq;
using System.Security.Claims;
using Microsoft.Owin.Security;

namespace Microsoft.Owin
{
    /// <summary>
    /// The request context the services receive; only its authentication part is used.
    /// </summary>
    public interface IOwinContext
    {
        IAuthenticationManager Authentication { get; }
    }

    /// <summary>
    /// A context for one caller, holding its sign-in state in memory.
    /// </summary>
    public class OwinContext : IOwinContext
    {
        private readonly AuthenticationManager authentication = new AuthenticationManager();

        public IAuthenticationManager Authentication
        {
            get { return authentication; }
        }
    }
}

namespace Microsoft.Owin.Security
{
    public interface IAuthenticationManager
    {
        ClaimsPrincipal User { get; set; }
        void SignIn(AuthenticationProperties properties, params ClaimsIdentity[] identities);
        void SignOut(params string[] authenticationTypes);
    }

    public class AuthenticationProperties
    {
        public bool IsPersistent { get; set; }
    }

    /// <summary>
    /// Signs identities in and out of an in-memory ClaimsPrincipal; an empty principal stands for
    /// no one signed in.
    /// </summary>
    public class AuthenticationManager : IAuthenticationManager
    {
        public AuthenticationManager()
        {
            User = new ClaimsPrincipal(new ClaimsIdentity());
        }

        public ClaimsPrincipal User { get; set; }

        public AuthenticationProperties Properties { get; private set; }

        public void SignIn(AuthenticationProperties properties, params ClaimsIdentity[] identities)
        {
            Properties = properties;
            User = new ClaimsPrincipal(identities);
        }

        /// <summary>
        /// Drops the identities of the given types; with no type given, all of them.
        /// </summary>
        public void SignOut(params string[] authenticationTypes)
        {
            var kept = User.Identities
                .Where(i => i.IsAuthenticated && authenticationTypes.Length > 0 && !authenticationTypes.Contains(i.AuthenticationType))
                .ToList();
            User = kept.Any() ? new ClaimsPrincipal(kept) : new ClaimsPrincipal(new ClaimsIdentity());
        }
    }
}
