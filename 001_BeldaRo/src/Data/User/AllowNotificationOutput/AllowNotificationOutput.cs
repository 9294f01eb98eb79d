// Response of PATCH /user/api/allownotifications (callers ignore it).
namespace BeldaRo.Data.User.AllowNotificationOutput
{
    public class AllowNotificationOutput
    {
    }
}
