/*
 * Platform numbers cast to int when a device registers; no member is 0.
 */
namespace BeldaRo
{
    public enum DevicePlatformId
    {
        Ios = 1,
        Android = 2,
    }
}
