// Stand-in for XF.Material's MaterialConfiguration and MaterialColorConfiguration (App.xaml, App.xaml.cs).
using Xamarin.Forms;

namespace XF.Material.Forms.Resources
{
    /// <summary>
    /// Only ColorConfiguration is kept here, while XF.Material's class also has a
    /// FontConfiguration.
    /// </summary>
    public class MaterialConfiguration
    {
        public MaterialColorConfiguration ColorConfiguration { get; set; }
    }

    public class MaterialColorConfiguration
    {
        public Color Background { get; set; }

        public Color Error { get; set; }

        public Color OnBackground { get; set; }

        public Color OnError { get; set; }

        public Color OnPrimary { get; set; }

        public Color OnSecondary { get; set; }

        public Color OnSurface { get; set; }

        public Color Primary { get; set; }

        public Color PrimaryVariant { get; set; }

        public Color Secondary { get; set; }

        public Color SecondaryVariant { get; set; }

        public Color Surface { get; set; }
    }
}
