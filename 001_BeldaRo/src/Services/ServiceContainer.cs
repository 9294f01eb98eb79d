using System;
using System.Collections.Generic;
using BeldaRo.Abstractions;
using Xamarin.Forms;

namespace BeldaRo.Services
{
    /// <summary>
    /// Hands out the shared push registration and notification action services; any other type comes from DependencyService.
    /// </summary>
    public static class ServiceContainer
    {
        static readonly Dictionary<Type, object> services = new Dictionary<Type, object>
        {
            [typeof(INotificationRegistrationService)] = new NotificationRegistrationService(),
            [typeof(IPushNotificationActionService)] = new PushNotificationActionService(),
        };

        public static T Resolve<T>() where T : class
        {
            return services.TryGetValue(typeof(T), out var service) ? (T)service : DependencyService.Get<T>();
        }
    }
}
