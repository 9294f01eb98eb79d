using Xamarin.Forms;

namespace BeldaRo.Controls
{
    /// <summary>
    /// Check box with a title shown beside it.
    /// </summary>
    public class Checkbox : CheckBox
    {
        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create(nameof(Title), typeof(string), typeof(Checkbox), null);

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }
    }
}
