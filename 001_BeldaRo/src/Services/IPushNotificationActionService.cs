/*
 * Extends INotificationActionService with an event carrying the NotificationActionsEnum value of a
 * triggered action.
 */
using System;
using BeldaRo.Abstractions;
using BeldaRo.Enums;

namespace BeldaRo.Services
{
    public interface IPushNotificationActionService : INotificationActionService
    {
        event EventHandler<NotificationActionsEnum> ActionTriggered;
    }
}
