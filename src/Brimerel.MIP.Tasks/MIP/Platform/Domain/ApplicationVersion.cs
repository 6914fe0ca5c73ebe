/*
 * The authorization modes; per tests, TrialNoAuthentication passes every rights check.
 */
namespace Brimerel.MIP.Platform.Domain
{
    public enum ApplicationVersion
    {
        InstrumentSettings42,
        TrialNoAuthentication
    }
}
