/*
 * Chooses whether a provider syncs automatically or only on demand. Descriptions are
 * "LocalizedKey:" resource names.
 */
using System.ComponentModel;

namespace Telerik.WindowsPhone.Tasks
{
    public enum ProviderUpdateInterval
    {
        [Description("LocalizedKey:ProviderUpdateIntervalAutomatically")]
        Automatically,
        [Description("LocalizedKey:ProviderUpdateIntervalManuallyText")]
        Manually
    }
}
