using BeldaRo.Localization;
using Xamarin.Forms;

namespace BeldaRo.Behaviors
{
    /// <summary>
    /// While the entry is blank its placeholder shows the message named by MessageFromResource.
    /// </summary>
    public class ValidationBehavior : Behavior<Entry>
    {
        string placeholder;

        public string MessageFromResource { get; set; }

        /// <summary>
        /// Size name of the message text, e.g. "Normal".
        /// </summary>
        public string ErrorMessageFontSize { get; set; }

        protected override void OnAttachedTo(Entry entry)
        {
            base.OnAttachedTo(entry);
            placeholder = entry.Placeholder;
            entry.TextChanged += OnTextChanged;
        }

        protected override void OnDetachingFrom(Entry entry)
        {
            entry.TextChanged -= OnTextChanged;
            base.OnDetachingFrom(entry);
        }

        void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            var entry = (Entry)sender;
            entry.Placeholder = string.IsNullOrWhiteSpace(e.NewTextValue)
                ? AppResources.ResourceManager.GetString(MessageFromResource ?? string.Empty, AppResources.Culture) ?? MessageFromResource
                : placeholder;
        }
    }
}
