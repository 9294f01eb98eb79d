/*
 * Refit client for the notifications service. Both calls are POSTs, and their string and int
 * arguments are sent as query values, with the subscription key and LanguageId as headers.
 * DeviceId is passed to both calls.
 */
using System.Threading.Tasks;
using BeldaRo.Data.Notification;
using Refit;

namespace BeldaRo.Abstractions
{
    public interface INotificationsApiService
    {
        [Post("/notifications/api/devices")]
        Task<ResponseRegistreDevice> registerDevice([Header("Ocp-Apim-Subscription-Key")] string apiKey, string WebAgentUserId, int TypeId, string DeviceId, string Handle, [Header("LanguageId")] int languageid = 1);

        [Post("/notifications/api/notifications")]
        Task<ResponseSinglePushNotification> singlePushNotification([Header("Ocp-Apim-Subscription-Key")] string apiKey, string DeviceId, string MessageBody, string MessageTitle, [Header("LanguageId")] int languageid = 1);
    }
}
