/*
 * Registration contract: register the device with any number of tags, or refresh a registration
 * with a new token.
 */
using System.Threading.Tasks;

namespace BeldaRo.Abstractions
{
    public interface INotificationRegistrationService
    {
        Task RegisterDeviceAsync(params string[] tags);

        Task RefreshRegistrationAsync(string Token);
    }
}
