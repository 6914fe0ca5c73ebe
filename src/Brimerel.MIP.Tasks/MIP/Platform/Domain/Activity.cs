/*
 * The activities a user's rights can grant. JSON stores them as numbers, so 1 means ReadSettings.
 */
namespace Brimerel.MIP.Platform.Domain
{
    public enum Activity
    {
        None,
        ReadSettings,
        WriteSettings
    }
}
