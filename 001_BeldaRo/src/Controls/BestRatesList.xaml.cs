/*
 * Shows best-rate rows in a collection view whose item template is built in the constructor. The
 * row-selection command, a list of rate view models and a configuration are held in bindable
 * properties. A changed configuration is passed with its old and new values to ResetItemsSource.
 */
using System.Collections.Generic;
using BeldaRo.Models;
using BeldaRo.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaRo.Controls
{
    public partial class BestRatesList : CollectionView
    {
        public BestRatesList()
        {
            InitializeComponent();
            // This runs after InitializeComponent, so it replaces any item template the markup
            // set; the template loader gets this control as its parent value.
            ItemTemplate = new DataTemplate(new _Xamarin_Forms_DataTemplate { parentValues = new object[] { this } }.LoadDataTemplate);
        }

        /// <summary>
        /// Command given to every rate row that has none of its own.
        /// </summary>
        public Command<BestRateViewModel> ItemSelectedCommand
        {
            // The value is stored under ItemClickedCommandProperty.
            get { return (Command<BestRateViewModel>)GetValue(ItemClickedCommandProperty); }
            set { SetValue(ItemClickedCommandProperty, value); }
        }

        /// <summary>
        /// The list of rate view models is stored under ItemClickedCommandParameterProperty.
        /// </summary>
        public IEnumerable<BestRateViewModel> ItemSelectedCommandParameter
        {
            get { return (IEnumerable<BestRateViewModel>)GetValue(ItemClickedCommandParameterProperty); }
            set { SetValue(ItemClickedCommandParameterProperty, value); }
        }

        public BestRateConfig Config
        {
            get { return (BestRateConfig)GetValue(ConfigProperty); }
            set { SetValue(ConfigProperty, value); }
        }

        /// <summary>
        /// A new configuration redraws the rows.
        /// </summary>
        private static void OnConfigPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // The control and both configurations are passed on unchanged.
            ResetItemsSource(bindable, oldValue, newValue);
        }
    }
}
