/*
 * Returns the string form of the first address that DNS resolves for the device's own host name,
 * or null when the lookup yields no addresses.
 */
using System.Net;
using BeldaRo.Abstractions;

[assembly: Xamarin.Forms.Dependency(typeof(BeldaRo.Droid.DependencyServices.IPAddressManager))]

namespace BeldaRo.Droid.DependencyServices
{
    public class IPAddressManager : IIPAddressManager
    {
        public string GetIPAddress()
        {
            IPAddress[] Hosts;
            Hosts = Dns.GetHostAddresses(Dns.GetHostName());
            string IP = null;
            foreach (IPAddress Host in Hosts)
            {
                IP = Host.ToString();
                break;
            }

            return IP;
        }
    }
}
