/*
 * Checks MIPAuthorization rights rules for explicit users and for the thread's principal, the
 * refusal of principals that are not PlatformPrincipal, trial mode, and how Repository loads or
 * reports a missing stored user.
 */
namespace Brimerel.MIP.Platform.SharedComponents.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Security.Principal;
    using System.Threading;
    using Brimerel.MIP.Platform.Domain;
    using Brimerel.MIP.Platform.FileStorage;
    using Xunit;

    public class MIPAuthorizationTests
    {
        /// <summary>
        /// Each call builds a fresh user holding only ReadSettings, so no test sees another test's
        /// changes.
        /// </summary>
        private static User Reader()
        {
            return new User { Name = "reader", Rights = new List<Activity> { Activity.ReadSettings } };
        }

        [Fact]
        public void UserNeedsOneRightForAnyAndEveryRightForAll()
        {
            IAuthorization authorization = new MIPAuthorization();

            // Any passes when one listed right is held, All only when all are held;
            // RequireRightsFor reports false for a right the user lacks.
            Assert.True(authorization.HasRightsForAny(Reader(), Activity.ReadSettings, Activity.WriteSettings));
            Assert.False(authorization.HasRightsForAny(Reader(), Activity.WriteSettings));
            Assert.True(authorization.HasRightsForAll(Reader(), Activity.ReadSettings));
            Assert.False(authorization.HasRightsForAll(Reader(), Activity.ReadSettings, Activity.WriteSettings));
            Assert.False(MIPAuthorization.RequireRightsFor(Reader(), Activity.WriteSettings));
        }

        [Fact]
        public void CurrentPlatformPrincipalIsChecked()
        {
            // The overloads without a user read Thread.CurrentPrincipal, so the principal must be
            // set before checking.
            Thread.CurrentPrincipal = new PlatformPrincipal(new PlatformIdentity(Reader()));
            IAuthorization authorization = new MIPAuthorization();

            Assert.True(authorization.HasRightsForAny(Activity.ReadSettings, Activity.WriteSettings));
            Assert.False(authorization.HasRightsForAll(Activity.ReadSettings, Activity.WriteSettings));
        }

        [Fact]
        public void OtherPrincipalIsRefused()
        {
            // A plain GenericPrincipal is refused: each class throws its own message.
            Thread.CurrentPrincipal = new GenericPrincipal(new GenericIdentity("reader"), null);

            var error = Assert.Throws<Exception>(() => new MIPAuthorization().HasRightsForAny(Activity.ReadSettings));
            Assert.Equal("Security Principal is not supported by platform", error.Message);
            error = Assert.Throws<Exception>(() => new MIPAuthorizationForService().GetCurrentUser());
            Assert.Equal("Principal not implemented", error.Message);
        }

        [Fact]
        public void TrialWithoutAuthenticationAcceptsAll()
        {
            // In trial mode even a user with no rights passes every check.
            var authorization = new MIPAuthorization(ApplicationVersion.TrialNoAuthentication);

            Assert.True(authorization.HasRightsForAll(new User(), Activity.ReadSettings, Activity.WriteSettings));
            Assert.True(authorization.HasRightsForAny(new User(), Activity.WriteSettings));
        }

        [Fact]
        public void ServiceFindsUserOfPlatformPrincipal()
        {
            var user = Reader();
            Thread.CurrentPrincipal = new PlatformPrincipal(new PlatformIdentity(user));

            // The service returns the very User object held by the identity, not a copy.
            Assert.Same(user, new MIPAuthorizationForService().GetCurrentUser());
        }

        [Fact]
        public void RepositoryReadsStoredUserOrReportsMissingOne()
        {
            var folder = Path.Combine(AppContext.BaseDirectory, "Users");
            Directory.CreateDirectory(folder);
            // Writes a stored user into the folder that Repository reads; Rights [1] stands for
            // ReadSettings.
            File.WriteAllText(Path.Combine(folder, "S-1-5-21-7.json"), "{\"Name\":\"reader\",\"Rights\":[1]}");

            var user = Repository.Instance.GetUser("S-1-5-21-7", true);

            Assert.Equal("reader", user.Name);
            Assert.Equal(new[] { Activity.ReadSettings }, user.GetAllRights());
            // With throwIfMissing true, the message names the missing id; with false, null is
            // returned instead.
            Assert.Contains("S-1-5-21-8", Assert.Throws<Exception>(() => Repository.Instance.GetUser("S-1-5-21-8", true)).Message);
            Assert.Null(Repository.Instance.GetUser("S-1-5-21-8", false));
        }
    }
}
