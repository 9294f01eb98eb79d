/*
 * Status bar font color choice; Black is zero, the default.
 */
namespace BeldaRo.Platform
{
    public enum StatusBarColor
    {
        Black,
        White
    }
}
