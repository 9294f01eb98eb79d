// Response of GET /media/api/Recipient (no caller reads it yet).
namespace BeldaRo.Data.Configuration.GetRecipientOutput
{
    public class GetRecipientOutput
    {
    }
}
