/*
 * Draws a 256-bin histogram on a SkiaSharp canvas and exposes summary statistics for binding.
 * SetValues stores the counts, recomputes Min, Max, Mean and the tallest bin, raises change
 * notifications, then invalidates the canvas so the paint handler redraws. The control is its own
 * binding context, so its XAML binds straight to these properties. Painting draws one vertical
 * line per bin, scaled against the tallest count, then 31 rotated axis labels.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using ColorDetector.ViewModels;


namespace ColorDetector.Controls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Graph : ContentView
	{
		#region Properties 

		/// <summary>
		/// Colour of both the bars and the labels; no change callback is set, so changing it alone
		/// does not invalidate the canvas.
		/// </summary>
		public static readonly BindableProperty ColorProperty = 
			BindableProperty.Create("Color", 
									typeof(Color),
									typeof(Graph),        
									null, 
									defaultBindingMode: BindingMode.OneWay,
									validateValue: null,
									propertyChanged: null,
									propertyChanging: null,
									coerceValue: null,
									defaultValueCreator: null);
		
		public int[] Values { get; set; }
		public float Max { get; set; }
		public float Min { get; set; }
		public float Mean { get; set; }
		public float Highest { get; set; }
		public float HighestValue { get; set; }

		public Color Color
		{
			get
			{
				return (Color)GetValue(ColorProperty);
			}
			set
			{
				SetValue(ColorProperty, value);
			}
		}
		#endregion

		public Graph()
		{
			InitializeComponent();
			BindingContext = this;
		}

		public void SetValues(int[] values)
		{
			Values = values;
			CalculateParams();
			OnPropertyChanged("Max");
			OnPropertyChanged("Mean");
			OnPropertyChanged("Min");
			OnPropertyChanged("HighestValue");
			canvas.InvalidateSurface();
		}

		/// <summary>
		/// Expects at least 256 entries in Values. Min and Max are the lowest and highest bin
		/// indices with a nonzero count; Mean is the count-weighted average index. Example: count 2
		/// at bin 10 and 2 at bin 30 gives sum 4, Min 10, Max 30, Mean 10*2/4 + 30*2/4 = 20. If
		/// every count is zero, Min stays 1000 and Max 0.
		/// </summary>
		void CalculateParams()
		{
			Highest = 0;
			Max = 0;
			Min = 1000;
			Mean = 0;

			float sum = 0;
			foreach (int cnt in Values)
			{
				sum += cnt;
				
			}
			for(int i= 0; i < 256; i++)
			{
				int cnt = Values[i];
				// Strict comparison keeps the first bin that reaches the largest count.
				if (cnt> Highest)
				{
					Highest = cnt;
					HighestValue = i;
				}
				if (cnt > 0)
				{
					Max = Math.Max(Max, i);
					Min = Math.Min(Min, i);
				}
				Mean += (i * cnt / sum);
			}
		}

		void SKCanvasView_PaintSurface(object sender, SkiaSharp.Views.Forms.SKPaintSurfaceEventArgs args)
		{
			SKImageInfo info = args.Info;
			SKCanvas canvas = args.Surface.Canvas;

			canvas.Clear();
			if (Values==null)
			return;

			SKPaint paintLine = new SKPaint
			{
				Style = SKPaintStyle.Stroke,				
				Color = Color.ToSKColor(),
				StrokeWidth = (float)(info.Width / 256),
			};

			// Bars use the width less 40 pixels and the top 80% of the height; the bottom 20% is
			// the marker band.
			float width = info.Width-40;
			float height = (int)(info.Height * 0.8);
			for (int i = 0; i < 256; i++)
			{
				// Each bar is scaled by Highest, so the tallest bin reaches the top of the bar
				// area.
				canvas.DrawLine(new SKPoint(i * width / 256, height),
								new SKPoint(i * width / 256, height - (height * Values[i] / Highest)),
								paintLine);
			}
			paintLine.Dispose();
			float markers = 30;
			int markerBorder = (int)(info.Height * 0.2);
			for (int i = 0; i <= markers; i++)
			{
				// Markers run 0 to 30 inclusive; marker 15 gives 256*15/30 = 128, shown as "128".
				string label = Math.Round(256 * i / markers).ToString("000");
				
				SKPaint paintText = new SKPaint
				{
					Style = SKPaintStyle.Fill,
					StrokeWidth = 2,
					Color = Color.ToSKColor(),					
				};
				float labelWidth = paintText.MeasureText(label);
				// Rescales text so each label spans 65% of the marker band; a 100 px band gives 65
				// px wide labels.
				paintText.TextSize = 0.65f *markerBorder * paintText.TextSize / labelWidth;
				SKRect bound = new SKRect();
				paintText.MeasureText(label, ref bound);
				float x = (i / markers) * width; 
				float y = info.Height - 0.8f * markerBorder;
				canvas.DrawCircle(x, info.Height - markerBorder,4, paintText);
				// Save and Restore keep the 80-degree rotation from carrying over to the next
				// label.
				canvas.Save();
				canvas.RotateDegrees(80, x, y);
				canvas.DrawText(label, x,y, paintText);
				canvas.Restore();
				paintText.Dispose();
			}

		}
	}
}
