using System;
using BeldaRo.Enums;

namespace BeldaRo.Services
{
    /// <summary>
    /// Raises ActionTriggered with the action a notification names by a NotificationActionsEnum member name.
    /// </summary>
    public class PushNotificationActionService : IPushNotificationActionService
    {
        public event EventHandler<NotificationActionsEnum> ActionTriggered;

        public void TriggerAction(string action)
        {
            if (Enum.TryParse(action, out NotificationActionsEnum notificationAction))
            {
                ActionTriggered?.Invoke(this, notificationAction);
            }
        }

        /// <summary>
        /// A title and body name no action.
        /// </summary>
        public void TriggerAction(string title, string body)
        {
        }
    }
}
