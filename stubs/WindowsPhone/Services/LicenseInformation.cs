// Part of the stand-in for the Windows Phone 7.1 SDK (Microsoft.Phone.Marketplace); not the real thing.
namespace Microsoft.Phone.Marketplace
{
    /// <summary>
    /// The app's licence from the Marketplace. This copy was not bought, so it is a trial.
    /// </summary>
    public sealed class LicenseInformation
    {
        private static bool isTrial = true;

        public bool IsTrial()
        {
            return isTrial;
        }

        /// <summary>
        /// Makes this copy a trial or a bought one (stand-in only: for tests; nothing else calls it).
        /// </summary>
        public static void SetTrialForTest(bool trial)
        {
            isTrial = trial;
        }
    }
}
