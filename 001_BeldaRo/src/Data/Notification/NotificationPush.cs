/*
 * Holds a pushed notification's numeric action type and its pin number.
 */
namespace BeldaRo.Data.Notification
{
    public class NotificationPush
    {
        public int ActionType { get; set; }
        public string PinNumber { get; set; }
    }
}
