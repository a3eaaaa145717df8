/*
 * Keeps an Entry's text numeric. On every text change, text that fails to parse loses every
 * character except digits and '.'. The text is then coloured dark if it parses as an
 * invariant-culture double, and red otherwise. The handler is hooked when the behavior is attached
 * and unhooked when it is detached.
 */
using System;
using System.Globalization;
using Xamarin.Forms;


namespace ColorDetector.Behaviors
{
    public class NumericEntryValidationBehavior : Behavior<Entry>
    {
        protected override void OnAttachedTo(Entry bindable)
        {
            bindable.TextChanged += OnEntryTextChanged;
            base.OnAttachedTo(bindable);
        }

        private void OnEntryTextChanged(object sender, TextChangedEventArgs args)
        {
            var entry = (Entry)sender;
            var valid = double.TryParse(args.NewTextValue, NumberStyles.Float, CultureInfo.InvariantCulture, out _);

            // Example: "12a3" fails both parses and is rewritten to "123". "1.2.3" also fails both
            // parses but passes the filter unchanged, so it stays red.
            if (!valid && args.NewTextValue != null && !int.TryParse(args.NewTextValue, NumberStyles.Float, CultureInfo.InvariantCulture, out _))
            {
                string numbersOnly = args.NewTextValue.Length == 0 ? "" : "1234567890.";
                string filtered = "";
                foreach (char c in args.NewTextValue)
                {
                    if (numbersOnly.Contains(c.ToString()))
                        filtered = filtered + c;
                }
                entry.Text = filtered;
            }

            if (valid)
            {
                entry.TextColor = Color.FromRgb(31, 31, 31);
            }
            else
            {
                entry.TextColor = Color.FromRgb(193, 6, 6);
            }
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            bindable.TextChanged -= OnEntryTextChanged;
            base.OnDetachingFrom(bindable);
        }
    }
}
