/*
 * Abstracts how the device's IP address is obtained; platform code returns it as a string.
 */
namespace BeldaRo.Abstractions
{
    public interface IIPAddressManager
    {

        string GetIPAddress();

    }
}
