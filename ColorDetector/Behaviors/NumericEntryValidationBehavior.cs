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
            var double_result = (double)0;
            var int_result = (int)0;
            var Valid = (bool)double.TryParse(args.NewTextValue, NumberStyles.Float, CultureInfo.InvariantCulture, out double_result);

            if (!Valid && args.NewTextValue != null && !int.TryParse(args.NewTextValue, NumberStyles.Float, CultureInfo.InvariantCulture, out int_result))
            {
                string NumbersOnly = args.NewTextValue.Length == 0 ? "" : "1234567890.";
                string Filtered = "";
                foreach (char c in args.NewTextValue)
                {
                    if (NumbersOnly.Contains(c.ToString()))
                        Filtered = Filtered + c;
                }
                ((Entry)sender).Text = Filtered;
            }

            if (Valid)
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
