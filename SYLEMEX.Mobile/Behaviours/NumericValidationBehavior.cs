/*
 * Limits an Entry's text to digits whose value is at most Max. Attaching subscribes to TextChanged
 * and detaching unsubscribes. Each non-blank change that fails the check has its last character
 * dropped.
 */
using System.Linq;
using Xamarin.Forms;

namespace SYLEMEX.Mobile.Behaviours
{
    public class NumericValidationBehavior : Behavior<Entry>
    {
        public int Max { get; set; }

        public int Min { get; set; }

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

        private void OnEntryTextChanged(object sender, TextChangedEventArgs args)
        {
            if (!string.IsNullOrWhiteSpace(args.NewTextValue))
            {
                var isNumber = int.TryParse(args.NewTextValue, out var parsedValue);
                // For example, with Max 50, typing "57" fails and the text goes back to "5". A
                // digit string too long for int also fails, because TryParse returns false.
                bool isValid = args.NewTextValue.ToCharArray().All(char.IsDigit) && isNumber && (parsedValue <= Max);

                ((Entry)sender).Text = isValid ? args.NewTextValue : args.NewTextValue.Remove(args.NewTextValue.Length - 1);
            }
        }
    }
}
