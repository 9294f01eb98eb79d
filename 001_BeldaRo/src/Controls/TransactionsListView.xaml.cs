/*
 * A CollectionView subclass, laid out by compiled XAML, that exposes a bindable SelectedCommand so
 * a page can bind an ICommand to it.
 */
using BeldaRo.ViewModels;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaRo.Controls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TransactionsListView : CollectionView
    {
        /// <summary>
        /// No default value or change callback is given, so SelectedCommand stays null until bound
        /// or set.
        /// </summary>
        public static readonly BindableProperty SelectedCommandProperty =
           BindableProperty.Create(nameof(SelectedCommand), typeof(ICommand), typeof(TransactionsListView));

        public ICommand SelectedCommand
        {
            get => (ICommand)GetValue(SelectedCommandProperty);
            set => SetValue(SelectedCommandProperty, value);
        }

        public TransactionsListView ()
		{
			InitializeComponent ();
		}
	}
}
