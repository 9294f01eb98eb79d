/*
 * Extends the notification action contract with an event that carries a triggered action as a
 * PushDemoAction.
 */
using System;
using BeldaRo.Models;

namespace BeldaRo.Abstractions
{
    public interface IPushDemoNotificationActionService : INotificationActionService
    {
        event EventHandler<PushDemoAction> ActionTriggered;
    }
}
