// Response of PATCH /recipient/api/recipients/bankAccount (callers ignore it).
namespace BeldaRo.Data.Recipients.RecipientIdTypeNumberOutput
{
    public class RecipientIdTypeNumberOutput
    {
    }
}
