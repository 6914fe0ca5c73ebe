/*
 * Identity that carries the platform User, whose Name becomes the identity's name; user must not
 * be null.
 */
namespace Brimerel.MIP.Platform.Domain
{
    using System.Security.Principal;

    public class PlatformIdentity : GenericIdentity
    {
        public PlatformIdentity(User user) : base(user.Name)
        {
            this.User = user;
        }

        public User User { get; }
    }
}
