/*
 * Contract for dispatching a notification either from a single action string or from a title and
 * body pair.
 */
namespace BeldaRo.Abstractions
{
    public interface INotificationActionService
    {
        void TriggerAction(string action);

        void TriggerAction(string title, string body);
    }
}
