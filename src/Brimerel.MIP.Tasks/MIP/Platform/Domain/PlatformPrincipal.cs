/*
 * Principal around a PlatformIdentity with a null role array; tests show a plain GenericPrincipal
 * being refused.
 */
namespace Brimerel.MIP.Platform.Domain
{
    using System.Security.Principal;

    public class PlatformPrincipal : GenericPrincipal
    {
        public PlatformPrincipal(PlatformIdentity identity) : base(identity, null)
        {
        }
    }
}
