// Stand-in for the missing palette names; each member names a Color key of App.xaml.
namespace BeldaRo.Resources.Themes
{
    public enum ColorPallet
    {
        CharcoalGray,
        CharcoalGray80,
        Monza,
    }
}
