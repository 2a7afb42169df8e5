// Part of the stand-in for the Windows Phone 7.1 SDK (Microsoft.Phone.Net.NetworkInformation); not the real thing.
using System.Net.NetworkInformation;

namespace Microsoft.Phone.Net.NetworkInformation
{
    public enum NetworkInterfaceType
    {
        None = 0,
        Ethernet = 6,
        Wireless80211 = 71
    }

    /// <summary>
    /// The phone's connection, read from this machine's network interfaces.
    /// </summary>
    public class NetworkInterface
    {
        /// <summary>
        /// Gets the kind of the first interface that is up, not counting loopback; None when there is none.
        /// </summary>
        public static NetworkInterfaceType NetworkInterfaceType
        {
            get
            {
                foreach (System.Net.NetworkInformation.NetworkInterface adapter in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (adapter.OperationalStatus == OperationalStatus.Up && adapter.NetworkInterfaceType != System.Net.NetworkInformation.NetworkInterfaceType.Loopback)
                    {
                        return adapter.NetworkInterfaceType == System.Net.NetworkInformation.NetworkInterfaceType.Wireless80211 ? NetworkInterfaceType.Wireless80211 : NetworkInterfaceType.Ethernet;
                    }
                }

                return NetworkInterfaceType.None;
            }
        }
    }
}
