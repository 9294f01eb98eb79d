// Stand-in for the missing device platform enum sent as TypeId; in the root namespace, which its caller sees.
namespace BeldaRo
{
    public enum DevicePlatformId
    {
        Ios = 1,
        Android = 2,
    }
}
