/*
 * Registers a bindable Config property on this collection view, holding a BestRateConfig and
 * running OnConfigPropertyChanged whenever its value changes.
 */
using BeldaRo.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaRo.Controls
{
    public partial class BestRatesList : CollectionView
    {
        /// <summary>
        /// No default value is passed, so Config stays null until it is set or bound.
        /// </summary>
        public static readonly BindableProperty ConfigProperty =
            BindableProperty.Create(
                propertyName: "Config",
                returnType: typeof(BestRateConfig),
                declaringType: typeof(BestRatesList),
                propertyChanged: OnConfigPropertyChanged);
    }
}
