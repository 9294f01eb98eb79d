using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaRo.Useful
{
    /// <summary>
    /// Padding from Value ("left,top,right,bottom"); Key names the spacing for readers of the XAML.
    /// </summary>
    public class FrameLayoutPaddingExtension : IMarkupExtension<Thickness>
    {
        public string Key { get; set; }
        public string Value { get; set; }

        public Thickness ProvideValue(IServiceProvider serviceProvider)
        {
            return (Thickness)new ThicknessTypeConverter().ConvertFromInvariantString(Value ?? "0");
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider)
        {
            return ProvideValue(serviceProvider);
        }
    }
}
