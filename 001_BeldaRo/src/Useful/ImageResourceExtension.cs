/*
 * Markup extension whose positional argument sets Source through ContentProperty. It returns null
 * when Source is unset, and the non-generic ProvideValue forwards to the typed one.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaRo.Useful
{
    /// <summary>
    /// {prefix:ImageResourceExtension name} gives the app image with that file name.
    /// </summary>
    [ContentProperty(nameof(Source))]
    public class ImageResourceExtension : IMarkupExtension<ImageSource>
    {
        public string Source { get; set; }

        public ImageSource ProvideValue(IServiceProvider serviceProvider)
        {
            return Source == null ? null : ImageSource.FromFile(Source);
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider)
        {
            return ProvideValue(serviceProvider);
        }
    }
}
