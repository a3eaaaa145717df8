/*
 * Bindable color model that holds one color in many notations at once: RGB 0–255, HSL, HSV, CMYK,
 * hex, and the nearest named and RAL colors from ColorsDataBase. The Color setter is the hub. Each
 * editable notation converts its new value back into a Color, and that setter recomputes all the
 * others in GetAllValues and raises change notifications for them. Rounding guards on the setters
 * stop two-way bindings from feeding recomputed values straight back in.
 */
using System;
using System.ComponentModel;
using System.Resources;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace ColorDetector.Models
{
	public class NamedColor : INotifyPropertyChanged
    {

        string name = "White";
        string ralName;

        /// <summary>
        /// The Name and RalName setters store without notifying, and both values are overwritten on
        /// the next color change.
        /// </summary>
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }
        public string RalName
        {
            get
            {
                return ralName;
            }
            set
            {
                ralName = value;
            }
        }

        /// <summary>
        /// Assigning Color runs the full recompute, which also triggers the first load of the color
        /// database.
        /// </summary>
        public NamedColor(SKColor Color)
        {
            this.Color = Color.ToFormsColor();
        }
        /// <summary>
        /// Recomputes every derived field from the current Color; it is called only from the Color
        /// setter, after sKColor is already updated.
        /// </summary>
        private void GetAllValues()
        {
            hue = Color.Hue * 360;
            sat = Color.Saturation * 100;
            lum = Color.Luminosity * 100;
            // SkiaSharp reports HSV saturation and value as percentages, which matches the /100f
            // scaling in Sat2 and Val.
            SKColor.ToHsv(out _, out sat2, out val);

            hex = SKColor.ToString();

            double red = Color.R;
            double green = Color.G;
            double blue = Color.B;

            double black = (1 - Math.Max(red, Math.Max(green, blue)));
            // Clamping keeps 1 − black at 0.01 or more, so the divisions below never divide by
            // zero; pure black becomes C=M=Y=100 and K=99.
            black = Math.Min(black, 0.99);

            // Pure red (1,0,0) gives black 0, so C=0, M=100, Y=100 and K=0.
            c = (100 * (1 - red - black) / (1 - black));
            m = (100 * (1 - green - black) / (1 - black));
            y = (100 * (1 - blue - black) / (1 - black));
            k = (black * 100);

            int minIndex = 0;
            double minVal = double.MaxValue;
            for (int i = 0; i < ColorsDataBase.Instance.AllColors.Count; i++)
            {
                var value = ColorsDataBase.Instance.AllColors[i];
                // Squared RGB distance; ties keep the earlier entry because only a strictly
                // smaller value replaces the best.
                var diff = Math.Pow(SKColor.Red - value.Red, 2) + Math.Pow(SKColor.Green - value.Green, 2) + Math.Pow(SKColor.Blue - value.Blue, 2);
                if (diff < minVal)
                {
                    minVal = diff;
                    minIndex = i;
                    ResourceManager rm = new ResourceManager(typeof(ColorDetector.Resx.ColorResources));
                    // The CSV name is used as a key into the localized color resources and is
                    // looked up each time a closer entry is found.
                    name = rm.GetString(ColorsDataBase.Instance.AllColorsName[minIndex]);
                }
            }

            minIndex = 0;
            minVal = double.MaxValue;
            for (int i = 0; i < ColorsDataBase.Instance.RalColors.Count; i++)
            {
                var value = ColorsDataBase.Instance.RalColors[i];
                var diff = Math.Pow(SKColor.Red - value.Red, 2) + Math.Pow(SKColor.Green - value.Green, 2) + Math.Pow(SKColor.Blue - value.Blue, 2);
                if (diff < minVal)
                {
                    minVal = diff;
                    minIndex = i;
                }
            }
            // The RAL subset uses the same distance rule, with the name taken from the RAL column.
            ralName = ColorsDataBase.Instance.RalColorsName[minIndex];

            OnPropertyChanged("Name");
            OnPropertyChanged("RalName");
            OnPropertyChanged("Red");
            OnPropertyChanged("Green");
            OnPropertyChanged("Blue");
            OnPropertyChanged("C");
            OnPropertyChanged("M");
            OnPropertyChanged("Y");
            OnPropertyChanged("K");
            OnPropertyChanged("Hue");
            OnPropertyChanged("Sat");
            OnPropertyChanged("Lum");
            OnPropertyChanged("Sat2");
            OnPropertyChanged("Val");
            OnPropertyChanged("Hex");
            OnPropertyChanged("SKColor");
            OnPropertyChanged("Color");
            OnPropertyChanged("ForeColor");
        }

        public double Red
        {
            get
            {
                return 255 * Color.R;
            }
            // Each setter builds a new Color from the other two current channels, scaled back to
            // 0–1, which triggers the full recompute.
            set { Color = new Color(value / 255, Green / 255, Blue / 255); }
        }
        public double Green
        {
            get
            {
                return 255 * Color.G;
            }
            set { Color = new Color(Red / 255, value / 255, Blue / 255); }
        }
        public double Blue
        {
            get
            {
                return 255 * Color.B;
            }
            set { Color = new Color(Red / 255, Green / 255, value / 255); }
        }

        public Xamarin.Forms.Color BackgroundColor
        {
            get
            {
                if (IsSelected)
                {
                    // A selected item gets a background 0.2 lighter than its own color; an
                    // unselected one gets a fully transparent background.
                    return Color.AddLuminosity(0.2);
                }
                return Xamarin.Forms.Color.FromHex("00000000");
            }
        }

        bool isSelected;
        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                isSelected = value;
                // Only the background depends on selection, so only it is notified.
                OnPropertyChanged("BackgroundColor");
            }
        }

        /// <summary>
        /// Round-trips through the hex text, so the copy recomputes all of its own derived values.
        /// </summary>
        internal NamedColor Clone()
        {
            return new NamedColor(SKColor.Parse(SKColor.ToString()));
        }


        private void CMYKToRGB()
        {
            // CMYK-to-RGB in the 0–1 range; C=0, M=100, Y=100, K=0 gives r=1, g=0, b=0.
            double r = (1 - C / 100) * (1 - K / 100);
            double g = (1 - M / 100) * (1 - K / 100);
            double b = (1 - Y / 100) * (1 - K / 100);
            Color = new Color(r, g, b);
        }

        private double c;
        public double C
        {
            get
            {
                return c;
            }
            set
            {
                // A value that rounds to the same whole number is ignored. Otherwise the component
                // is stored and RGB is rebuilt, after which the recompute replaces all four CMYK
                // fields from the new color.
                if (Math.Round(c) != Math.Round(value))
                {
                    c = value;
                    CMYKToRGB();
                }

            }
        }
        private double m;
        public double M
        {
            get
            {
                return m;
            }
            set
            {
                if (Math.Round(m) != Math.Round(value))
                {
                    m = value;
                    CMYKToRGB();
                }
            }
        }
        private double y;

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName = null)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public double Y
        {
            get
            {
                return y;
            }
            set
            {
                if (Math.Round(y) != Math.Round(value))
                {
                    y = value;
                    CMYKToRGB();
                }
            }
        }
        private double k;
        public double K
        {
            get
            {
                return k;
            }
            set
            {
                if (Math.Round(k) != Math.Round(value))
                {
                    k = value;
                    CMYKToRGB();
                }
            }
        }


        private double hue;
        private double sat;
        private double lum;
        private float sat2;
        private float val;
        private string hex;

        private Color color;

        public double Hue
        {
            get
            {
                return hue;
            }
            set
            {
                if (Math.Round(hue) != Math.Round(value))
                {
                    // The hue field is not set here; it is refreshed from the new Color, and
                    // FromHsla expects 0–1, hence the divisions.
                    Color = Xamarin.Forms.Color.FromHsla(value / 360, Sat / 100, Lum / 100, 1);
                }
            }
        }
        public double Sat
        {
            get
            {
                return sat;
            }
            set
            {
                if (Math.Round(sat) != Math.Round(value))
                {
                    Color = Xamarin.Forms.Color.FromHsla(Hue / 360, value / 100, Lum / 100, 1);
                }
            }
        }
        public double Lum
        {
            get
            {
                return lum;
            }
            set
            {
                if (Math.Round(lum) != Math.Round(value))
                {
                    Color = Xamarin.Forms.Color.FromHsla(Hue / 360, Sat / 100, value / 100, 1);
                }
            }
        }

        public float Sat2
        {
            get
            {
                return sat2;
            }
            set
            {
                if (Math.Round(sat2) != Math.Round(value))
                {
                    // Sat2 and Val store their field before converting, while hue is taken from
                    // the HSL hue.
                    sat2 = value;
                    Color = Xamarin.Forms.Color.FromHsv(Hue / 360, sat2 / 100f, val / 100f);
                }
            }
        }

        public float Val
        {
            get
            {
                return val;
            }
            set
            {
                if (Math.Round(val) != Math.Round(value))
                {
                    val = value;
                    Color = Xamarin.Forms.Color.FromHsv(Hue / 360, Sat2 / 100f, value / 100f);
                }
            }
        }


        public string Hex
        {
            get
            {
                return hex;
            }
            set
            {
                // Text shorter than three characters resets the field to "#ff" without changing
                // the color.
                if (value.Length < 3)
                {
                    hex = "#ff";
                    OnPropertyChanged("Hex");
                }
                // Only full #AARRGGBB text, the format SKColor.ToString produces, is parsed. A
                // failed parse leaves the default color, which prints as "#00000000", so both that
                // input and fully transparent black are ignored.
                if (value.Length == 9 && hex != value)
                {
                    SKColor.TryParse(value, out var sKColor);

                    if (sKColor.ToString() != "#00000000")
                    {
                        hex = value;
                        Color = sKColor.ToFormsColor();
                    }
                }
                if (value.Length > 9)
                {
                    // Longer input is cut to nine characters and announced again without changing
                    // the color.
                    hex = value.Substring(0, 9);
                    OnPropertyChanged("Hex");
                }
            }
        }
        public SKColor SKColor
        {
            get
            {
                return sKColor;
            }
            set
            {
                // Setting this directly updates only the field; Color, the derived values and the
                // notifications stay unchanged.
                if (sKColor != value)
                {
                    sKColor = value;
                }
            }
        }

        public Xamarin.Forms.Color Color
        {
            get
            {
                return color;
            }
            set
            {
                // Every notation change ends here, and sKColor must be set before GetAllValues,
                // which reads it for hex, HSV and distances.
                color = value;
                sKColor = color.ToSKColor();
                GetAllValues();
            }
        }


        public Xamarin.Forms.Color ForeColor
        {
            get
            {
                // Colors with luminosity below 0.4 get white text and all others black, so a
                // luminosity of 0.5 gives black.
                if (Color.Luminosity < 0.4)
                    return Xamarin.Forms.Color.White;
                return Xamarin.Forms.Color.Black;
            }
        }

        SKColor sKColor;
    }
}
