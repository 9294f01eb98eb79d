/*
 * Response shape with a status flag and an accompanying message text.
 */
namespace BeldaRo.Data.Notification
{
    public class ResponseSinglePushNotification
    {
        public bool status { get; set; }
        public string message { get; set; }
    }
}
