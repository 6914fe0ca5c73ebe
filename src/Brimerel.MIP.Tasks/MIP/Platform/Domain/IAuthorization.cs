/*
 * Checks rights for the thread's current user or for a given user. Per tests, Any needs at least
 * one listed activity granted, and All needs every one.
 */
namespace Brimerel.MIP.Platform.Domain
{
    public interface IAuthorization
    {
        ApplicationVersion ApplicationVersion { get; }

        User GetCurrentUser();

        bool HasRightsForAny(params Activity[] activities);

        bool HasRightsForAll(params Activity[] activities);

        bool HasRightsForAny(User user, params Activity[] activities);

        bool HasRightsForAll(User user, params Activity[] activities);
    }
}
