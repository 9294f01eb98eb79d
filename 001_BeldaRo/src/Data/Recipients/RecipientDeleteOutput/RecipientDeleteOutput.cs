// Response of DELETE /recipient/api/recipients/delete (no caller reads it yet).
namespace BeldaRo.Data.Recipients.RecipientDeleteOutput
{
    public class RecipientDeleteOutput
    {
    }
}
