/*
 * Outcomes of authorizing against a server; OK is zero, the default.
 */
namespace SynchronizationModels.Outlook
{
    public enum AuthorizationStatus
    {
        OK,
        UserCredentialsInvalid,
        AutodiscoveryServiceNotFound,
        ServerUrlNotFound,
        TrustFailure,
        ServerAccessForbidden,
        HostNotFound,
        ServerMethodNotAllowed
    }
}
