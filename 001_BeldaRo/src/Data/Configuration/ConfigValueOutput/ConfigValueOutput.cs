// Response of GET /configuration/api/configValue (no caller reads it yet).
namespace BeldaRo.Data.Configuration.ConfigValueOutput
{
    public class ConfigValueOutput
    {
    }
}
