/*
 * Response shape holding only a success flag, false unless set.
 */
namespace BeldaRo.Data.Notification
{
    public class ResponseRegistreDevice
    {
        public bool success { get; set; }
    }
}
