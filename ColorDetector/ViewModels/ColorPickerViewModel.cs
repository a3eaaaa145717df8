/*
 * Backs the colour picker screen, which edits one shared NamedColor instance. Step commands change
 * one component at a time, each within its range. The random command replaces the colour, and the
 * save command stores a copy in the session's saved-colour list and persists it. IsNavigation
 * records whether an existing colour was passed in or a fresh random one was generated.
 */
using System.Windows.Input;
using Xamarin.Forms;
using ColorDetector.Models;
using SkiaSharp.Views.Forms;
using SkiaSharp;
using System;
using ColorDetector.Models.Touch;
using ColorDetector.Resx;

namespace ColorDetector.ViewModels
{
    public class ColorPickerViewModel : BaseViewModel
    {
        public bool IsNavigation { get; set; }
        public bool IsNotNavigation { get { return !IsNavigation; } }
        /// <summary>
        /// Each step command is rebuilt on every property read and moves one component of
        /// NamedColor by 1, clamped to its range. Red, Green and Blue run 0–255, Hue runs 0–360,
        /// and the rest run 0–100. Pressing PlusRed at 255 leaves 255.
        /// </summary>
        public ICommand PlusRedCommand => new Command(() => { NamedColor.Red = Math.Min(255, NamedColor.Red + 1); });
        public ICommand MinusRedCommand => new Command(() => { NamedColor.Red = Math.Max(0, NamedColor.Red - 1); });
        public ICommand PlusGreenCommand => new Command(() => { NamedColor.Green = Math.Min(255, NamedColor.Green + 1); });
        public ICommand MinusGreenCommand => new Command(() => { NamedColor.Green = Math.Max(0, NamedColor.Green - 1); });
        public ICommand PlusBlueCommand => new Command(() => { NamedColor.Blue = Math.Min(255, NamedColor.Blue + 1); });
        public ICommand MinusBlueCommand => new Command(() => { NamedColor.Blue = Math.Max(0, NamedColor.Blue - 1); });
        public ICommand PlusHueCommand => new Command(() => { NamedColor.Hue = Math.Min(360, NamedColor.Hue + 1); });
        public ICommand MinusHueCommand => new Command(() => { NamedColor.Hue = Math.Max(0, NamedColor.Hue - 1); });
        public ICommand PlusSatCommand => new Command(() => { NamedColor.Sat = Math.Min(100, NamedColor.Sat + 1); });
        public ICommand MinusSatCommand => new Command(() => { NamedColor.Sat = Math.Max(0, NamedColor.Sat - 1); });
        public ICommand PlusLumCommand => new Command(() => { NamedColor.Lum = Math.Min(100, NamedColor.Lum + 1); });
        public ICommand MinusLumCommand => new Command(() => { NamedColor.Lum = Math.Max(0, NamedColor.Lum - 1); });
        public ICommand PlusSat2Command => new Command(() => { NamedColor.Sat2 = Math.Min(100, NamedColor.Sat2 + 1); });
        public ICommand MinusSat2Command => new Command(() => { NamedColor.Sat2 = Math.Max(0, NamedColor.Sat2 - 1); });
        public ICommand PlusValCommand => new Command(() => { NamedColor.Val = Math.Min(100, NamedColor.Val + 1); });
        public ICommand MinusValCommand => new Command(() => { NamedColor.Val = Math.Max(0, NamedColor.Val - 1); });
        public ICommand PlusMCommand => new Command(() => { NamedColor.M = Math.Min(100, NamedColor.M + 1); });
        public ICommand MinusMCommand => new Command(() => { NamedColor.M = Math.Max(0, NamedColor.M - 1); });
        public ICommand PlusCCommand => new Command(() => { NamedColor.C = Math.Min(100, NamedColor.C + 1); });
        public ICommand MinusCCommand => new Command(() => { NamedColor.C = Math.Max(0, NamedColor.C - 1); });
        public ICommand PlusYCommand => new Command(() => { NamedColor.Y = Math.Min(100, NamedColor.Y + 1); });
        public ICommand MinusYCommand => new Command(() => { NamedColor.Y = Math.Max(0, NamedColor.Y - 1); });
        public ICommand PlusKCommand => new Command(() => { NamedColor.K = Math.Min(100, NamedColor.K + 1); });
        public ICommand MinusKCommand => new Command(() => { NamedColor.K = Math.Max(0, NamedColor.K - 1); });

        public ICommand RandomColorCommand { get; }
        public ICommand SaveColorColorCommand { get; }

        /// <summary>
        /// With a colour passed in, that same instance is edited in place. With null, a white
        /// NamedColor is created and immediately overwritten with a random colour.
        /// </summary>
        public ColorPickerViewModel(NamedColor selectedColor)
        {
            Title = "Picker";
            RandomColorCommand = new Command(() => { SetRandomColor(); });
            SaveColorColorCommand = new Command(() => { SaveColor(); });

            if (selectedColor != null)
            {
                IsNavigation = true;
                NamedColor = selectedColor;
            }
            else
            {
                NamedColor = new NamedColor(SKColors.White);
                IsNavigation = false;
                SetRandomColor();
            }

            // IsNavigation is a plain auto-property and IsNotNavigation is computed from it, so
            // listeners are told of both by hand once the branch has set the value.
            OnPropertyChanged("IsNavigation");
            OnPropertyChanged("IsNotNavigation");
        }

        NamedColor namedColor;

        public SavedColorsManagement SavedColorsManagement
        {
            get
            {
                return Session.Instance.SavedColorsManagement;
            }
        }

        public NamedColor NamedColor
        {
            get => namedColor;
            set => SetProperty(ref namedColor, value);
        }

        void SaveColor()
        {
            Session.Instance.firebaseAnalyticsService?.LogEvent("pickerSaveColor");
            // The clone is inserted at index 0, so the newest save comes first and later edits to
            // the live NamedColor stay separate from the saved entry. SaveData runs after the
            // insert so that the insert is what gets stored.
            SavedColorsManagement.ColorsList.Insert(0, NamedColor.Clone());
            SavedColorsManagement.SaveData();
            App.Current.MainPage.DisplayAlert("", string.Format(AppResources.save_color_result, NamedColor.Name), "OK");
        }

        void SetRandomColor()
        {
            // Three generators are chained: r2 is seeded from r1 and r3 from r2. Next(255) returns
            // 0 to 254, so no channel reaches 255 here.
            Random r1 = new Random();
            Random r2 = new Random(r1.Next());
            Random r3 = new Random(r2.Next());
            NamedColor.Color = new SKColor((byte)r1.Next(255), (byte)r2.Next(255), (byte)r3.Next(255)).ToFormsColor();
            // The colour is assigned on the existing instance rather than through the NamedColor
            // setter, so the change notification is raised explicitly.
            OnPropertyChanged("NamedColor");
        }
    }
}
