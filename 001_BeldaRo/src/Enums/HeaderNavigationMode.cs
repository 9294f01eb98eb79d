/*
 * Header navigation modes; Modal is zero, so it is the default.
 */
namespace BeldaRo.Enums
{
    public enum HeaderNavigationMode
    {
        Modal,
        RootPage,
        NavigationItem,
    }

}
