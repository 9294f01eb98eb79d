/*
 * Attaches to an Entry and, on every text change, compares the new text with another entry found
 * by name, switching the text colour between red and the colour the entry had when the behaviour
 * was attached.
 */
using Xamarin.Forms;

namespace BeldaRo.Behaviors
{
    /// <summary>
    /// Colours the entry's text red while it differs from the entry named OtherElementName.
    /// </summary>
    public class CompareValidationBehavior : Behavior<Entry>
    {
        Color textColor;

        public string OtherElementName { get; set; }

        protected override void OnAttachedTo(Entry entry)
        {
            base.OnAttachedTo(entry);
            // Captured once at attach, so a TextColor set on the entry later is overwritten
            // whenever the texts match again.
            textColor = entry.TextColor;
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
            // The lookup goes through the entry's name scope, and no match restores the original
            // colour. For example, with the other entry holding "abc", typing "ab" turns red and
            // "abc" restores the colour.
            var other = entry.FindByName<Entry>(OtherElementName);
            entry.TextColor = other != null && other.Text != e.NewTextValue ? Color.Red : textColor;
        }
    }
}
