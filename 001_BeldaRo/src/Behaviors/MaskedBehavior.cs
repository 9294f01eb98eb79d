/*
 * Entry behavior that reformats typed text to a mask. In the mask, '#' marks a free character, and
 * every other character is a literal that is inserted automatically. Setting Mask rebuilds a map
 * from position to literal. On each TextChanged, the handler trims input that is too long or, when
 * IsNumeric is set, ends in a non-digit. It then inserts missing literals, strips literals left at
 * the end, and writes the text back only if it changed. That write raises TextChanged again, and
 * the second pass finds nothing to change.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace BeldaRo.Behaviors
{
    public class MaskedBehavior : Behavior<Entry>
    {
        const char MaskSymbol = '#';
        string _mask = "";
        public string Mask
        {
            get { return _mask; }
            set
            {
                _mask = value;
                SetPositions();
            }
        }

        public bool IsNumeric { get; set; } = false;

        protected override void OnAttachedTo(Entry entry)
        {
            entry.TextChanged += OnEntryTextChanged;
            base.OnAttachedTo(entry);
        }

        protected override void OnDetachingFrom(Entry entry)
        {
            entry.TextChanged -= OnEntryTextChanged;
            base.OnDetachingFrom(entry);
        }

        IDictionary<int, char> _positions;
        /// <summary>
        /// A null map means there is no mask, and the handler then leaves the text untouched. For
        /// example, the mask "##/##" gives {2:'/'}.
        /// </summary>
        void SetPositions()
        {
            if (string.IsNullOrEmpty(Mask))
            {
                _positions = null;
                return;
            }

            var query = new Dictionary<int, char>();
            for (int i = 0; i < Mask.Length; i++)
            {
                if (Mask[i] != MaskSymbol)
                    query.Add(i, Mask[i]);
            }
            _positions = query;
        }
        void OnEntryTextChanged(object sender, TextChangedEventArgs args)
        {
            var entry = (Entry)sender;
            var unmasked = entry.Text;

            if (string.IsNullOrWhiteSpace(unmasked) || _positions == null)
                return;

            // Only the last character is checked and removed, and assigning Text re-enters this
            // handler. A paste that overshoots by three characters is therefore trimmed one
            // character per re-entry.
            if (unmasked.Length > _mask.Length || (IsNumeric && !char.IsDigit(unmasked[unmasked.Length - 1])))
            {
                entry.Text = unmasked.Remove(unmasked.Length - 1);
                return;
            }

            // Each literal is inserted at its index once the text reaches that far, which shifts
            // later characters right. For example, the mask "##/##" with the text "123" becomes
            // "12/3".
            foreach (var position in _positions)
            {
                if (unmasked.Length >= position.Key + 1)
                {
                    var c = position.Value.ToString();

                    if (unmasked.Substring(position.Key, 1) != c)
                        unmasked = unmasked.Insert(position.Key, c);
                }
            }

            // Literals left dangling at the end are dropped, so deleting "3" from "12/3" leaves
            // "12" rather than "12/". Without this step, backspacing past an auto-inserted
            // separator would keep reinserting it.
            for (int i = unmasked.Length - 1; i >= 0; i--)
            {
                if (_positions.ContainsKey(i))
                {
                    unmasked = unmasked.Remove(unmasked.Length - 1);
                }
                else
                    break;
            }


            if (entry.Text != unmasked)
                entry.Text = unmasked;
        }
    }
}
