/*
 * Checks whether a user holds the rights for given activities. The constructor chooses the two
 * check delegates once, from the application version: TrialNoAuthentication makes every check
 * pass, and any other version compares the requested activities against user.GetAllRights(). The
 * overloads without a user resolve one from the current thread principal first. Subclasses can
 * override GetCurrentUser to accept other principal types.
 */
namespace Brimerel.MIP.Platform.SharedComponents
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Security.Principal;
    using System.Threading;
    using Brimerel.MIP.Platform.Domain;

    public class MIPAuthorization : IAuthorization
    {
        public MIPAuthorization(ApplicationVersion version = ApplicationVersion.InstrumentSettings42)
        {
            this._applicationVersion = version;
            // Only the TrialNoAuthentication version turns checking off; every other version
            // enables it.
            var authenticationEnabled = _applicationVersion != ApplicationVersion.TrialNoAuthentication;
            this.SetCheckMethods(authenticationEnabled);
        }

        public ApplicationVersion ApplicationVersion => _applicationVersion;

        public static bool RequireRightsFor(User user, params Activity[] activities) {
            // Always uses InstrumentSettings42, so this static helper enforces the real rights
            // checks whatever version other instances were built with.
            var authorization = new MIPAuthorization(ApplicationVersion.InstrumentSettings42);
            return authorization.HasRightsForAll(user, activities);
        }

        public virtual User GetCurrentUser()
        {
            // A null principal also fails this test, so it throws as well.
            if (!(Thread.CurrentPrincipal is PlatformPrincipal))
            {
                throw new Exception("Security Principal is not supported by platform");
            }

            var platformPrincipal = Thread.CurrentPrincipal as PlatformPrincipal;

            if (platformPrincipal.Identity == null || !(platformPrincipal.Identity is PlatformIdentity))
            {
                throw new Exception("Security Identity is not supported by platform");
            }

            // Identity is known to be a PlatformIdentity here because of the check above.
            return ((PlatformIdentity)platformPrincipal.Identity).User;
        }

        public bool HasRightsForAny(params Activity[] activities)
        {
            var user = this.GetCurrentUser();
            return this.HasRightsForAny(user, activities);
        }

        public bool HasRightsForAll(params Activity[] activities)
        {
            var user = this.GetCurrentUser();
            return this.HasRightsForAll(user, activities);
        }

        public bool HasRightsForAny(User user, params Activity[] activities)
        {
          var userActivities = user.GetAllRights();
          // Delegates to the check chosen in the constructor; with authentication on, this is
          // OneMustMatch.
          return this._checkAny(userActivities, activities);
        }

        public bool HasRightsForAll(User user, params Activity[] activities)
        {
          var userActivities = user.GetAllRights();
          // Delegates to the check chosen in the constructor; with authentication on, this is
          // AllMustMatch.
          return this._checkAll(userActivities, activities);
        }

        private bool HasRights(User user, IEnumerable<Activity> checkFor, Func<IEnumerable<Activity>, IEnumerable<Activity>, bool> check)
        {
            var userActivities = user.GetAllRights();
            return check(userActivities, checkFor);
        }

        private bool AllMustMatch(IEnumerable<Activity> userActivities, IEnumerable<Activity> checkFor)
        {
            // An empty checkFor returns true; for example, rights {A, B} checked for {A, C} return
            // false when C is reached.
            foreach (var item in checkFor)
            {
                if (!userActivities.Contains(item))
                {
                    return false;
                }
            }

            return true;
        }

        private bool OneMustMatch(IEnumerable<Activity> userActivities, IEnumerable<Activity> checkFor)
        {
            // An empty checkFor returns false, since no item can match.
            foreach (var item in checkFor)
            {
                if (userActivities.Contains(item))
                {
                    return true;
                }
            }

            return false;
        }

        private bool AcceptAll(IEnumerable<Activity> userActivities, IEnumerable<Activity> checkFor)
            {
                return true;
            }

        private bool TrialNoAuthenticationAllMustMatch(IEnumerable<Activity> userActivities, IEnumerable<Activity> checkFor) {
            return checkFor.Count() == 1 && checkFor.Contains(Activity.None);
        }

        private bool TrialNoAuthenticationOneMustMatch(IEnumerable<Activity> userActivities, IEnumerable<Activity> checkFor) {
            return checkFor.Contains(Activity.None);
        }

        private bool AllMustMatchTrial(IEnumerable<Activity> userActivities, IEnumerable<Activity> checkFor) {
            return checkFor.Count() == 1 && userActivities.Contains(Activity.None) && checkFor.Contains(Activity.None);
        }

        private bool OneMustMatchTrial(IEnumerable<Activity> userActivities, IEnumerable<Activity> checkFor) {
            return userActivities.Contains(Activity.None) && checkFor.Contains(Activity.None);
        }

        private void SetCheckMethods(bool authenticationEnabled){
            // Both delegates are set only here, from the constructor, and are not changed
            // afterward.
            if(authenticationEnabled){
                _checkAny = OneMustMatch;
                _checkAll = AllMustMatch;

            }
            else {
                _checkAny = AcceptAll;
                _checkAll = AcceptAll;
            }
        }
        private Func<IEnumerable<Activity>, IEnumerable<Activity>, bool> _checkAny;
        private Func<IEnumerable<Activity>, IEnumerable<Activity>, bool> _checkAll;
        private ApplicationVersion _applicationVersion;
    }
}
