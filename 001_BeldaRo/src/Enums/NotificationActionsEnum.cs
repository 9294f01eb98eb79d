/*
 * Notification action values, carried by IPushNotificationActionService.ActionTriggered.
 */
namespace BeldaRo.Enums
{
    public enum NotificationActionsEnum
    {
        extras,
        ActionB,
    }
}
