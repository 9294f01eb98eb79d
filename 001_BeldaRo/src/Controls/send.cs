/*
 * Declares class send, which has only an empty parameterless constructor.
 */
namespace BeldaRo.Controls
{
    public class send
    {
        public send()
        {
        }
    }
}
