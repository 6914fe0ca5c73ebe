/*
 * Service-side authorization that resolves the current user from either a platform principal or a
 * Windows principal, while the rights checks are inherited unchanged. A Windows principal's
 * security identifier string is used to load the user from Repository.Instance, and any other
 * principal type, including null, throws.
 */
namespace Brimerel.MIP.Platform.SharedComponents
{
    using System.Security.Principal;
    using System.Threading;
    using Brimerel.MIP.Platform.Domain;
    using Brimerel.MIP.Platform.FileStorage;

    public class MIPAuthorizationForService : MIPAuthorization
    {
        public MIPAuthorizationForService(ApplicationVersion version = ApplicationVersion.InstrumentSettings42) : base(version)
        {
        }

        public override User GetCurrentUser()
        {
            switch (Thread.CurrentPrincipal)
            {
                case PlatformPrincipal _:
                {
                    // Reads the User from the principal's identity as a PlatformIdentity, without
                    // the base class's identity check.
                    return (Thread.CurrentPrincipal.Identity as PlatformIdentity).User;
                }
                case WindowsPrincipal _:
                {
                    // WindowsIdentity.User is the account's SecurityIdentifier, and Value is its
                    // string form, which is the key passed to the repository lookup.
                    var userId = (Thread.CurrentPrincipal.Identity as WindowsIdentity).User.Value;
                    return Repository.Instance.GetUser(userId, true);
                }
                default:
                    throw new System.Exception("Principal not implemented");
            }
        }
    }
}
