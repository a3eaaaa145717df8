/*
 * Previews and applies colour filters to the session's TouchManipulationBitmap. A downscaled copy
 * of its backup is drawn in one canvas, and a filtered copy in another. Property setters only mark
 * the preview as dirty. A background loop, polling every 200 ms, refilters and triggers a repaint
 * until Apply or Cancel stops it. Apply runs the same Filter on the full session bitmap and then
 * closes the modal page. One lock guards the dirty flag and both preview bitmaps, so painting and
 * filtering never overlap.
 */
using ColorDetector.Models;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using SkiaSharp.Views.Forms;
using SkiaSharp;
using System.Threading.Tasks;
using System;
using System.Threading;

namespace ColorDetector.ViewModels
{
    public class FilterLabViewModel : BaseViewModel
    {
        /// <summary>
        /// The fields ending in 0 hold each channel's measured extent in the preview bitmap, filled
        /// by CreateSkBitmap. The plain min/max fields are the user's target range, onto which that
        /// extent is stretched linearly.
        /// </summary>
        int redMax0 = 0;
        int redMax = 0;
        int redMin = 255;
        int redMin0 = 255;
        int greenMax0 = 0;
        int greenMax = 0;
        int greenMin = 255;
        int greenMin0 = 255;
        int blueMax0 = 0;
        int blueMax = 0;
        int blueMin = 255;
        int blueMin0 = 255;
        int saturation = 0;
        int brightness = 0;
        int hue = 0;
        int chromaChannels = 256;

        /// <summary>
        /// Each setter ignores an unchanged value. On a real change it notifies the UI and marks
        /// the preview for refiltering instead of filtering on the caller's thread.
        /// </summary>
        public int RedMax { get => redMax; set { if (value != redMax) { redMax = value; OnPropertyChanged("RedMax"); UpdateCanvas(); } } }
        public int RedMin { get => redMin; set { if (value != redMin) { redMin = value; OnPropertyChanged("RedMin"); UpdateCanvas(); } } }
        public int GreenMax { get => greenMax; set { if (value != greenMax) { greenMax = value; OnPropertyChanged("GreenMax"); UpdateCanvas(); } } }
        public int GreenMin { get => greenMin; set { if (value != greenMin) { greenMin = value; OnPropertyChanged("GreenMin"); UpdateCanvas(); } } }
        public int BlueMax { get => blueMax; set { if (value != blueMax) { blueMax = value; OnPropertyChanged("BlueMax"); UpdateCanvas(); } } }
        public int BlueMin { get => blueMin; set { if (value != blueMin) { blueMin = value; OnPropertyChanged("BlueMin"); UpdateCanvas(); } } }
        public int Saturation { get => saturation; set { if (value != saturation) { saturation = value; OnPropertyChanged("Saturation"); UpdateCanvas(); } } }
        public int Brightness { get => brightness; set { if (value != brightness) { brightness = value; OnPropertyChanged("Brightness"); UpdateCanvas(); } } }
        public int Hue { get => hue; set { if (value != hue) { hue = value; OnPropertyChanged("Hue"); UpdateCanvas(); } } }
        /// <summary>
        /// Unlike the other setters, this one notifies and marks the preview dirty even when the
        /// value is the same.
        /// </summary>
        public int ChromaChannels { get => chromaChannels; set { chromaChannels = value; OnPropertyChanged("ChromaChannels"); UpdateCanvas(); } }

        public ICommand ApplyCommand { get; }
        public ICommand CancelCommand { get; }
        public ICommand RandomCommand { get; }

        SKCanvasView sKCanvasView;
        SKCanvasView sKCanvasViewOriginal;
        SKBitmap sKBitmap;
        SKBitmap sKBitmapFiltered;
        INavigation Navigation;
        Action<bool> action;
        /// <summary>
        /// finalThread ends the polling loop. needFilter is the dirty flag it polls, and it is read
        /// and written only under lockneedfilter.
        /// </summary>
        bool finalThread;
        bool needFilter;
        object lockneedfilter = new object();

        public FilterLabViewModel(INavigation Navigation, SKCanvasView sKCanvasViewOriginal, SKCanvasView sKCanvasView, Action<bool> action)
        {
            this.Navigation = Navigation;
            this.sKCanvasView = sKCanvasView;
            this.sKCanvasView.PaintSurface += OnFilteredCanvasPaintSurface;
            this.sKCanvasViewOriginal = sKCanvasViewOriginal;
            this.sKCanvasViewOriginal.PaintSurface += OnOriginalCanvasPaintSurface;
            ApplyCommand = new Command(async () =>
            {
                if(!IsBusy)
                {
                    // Setting finalThread first stops the preview loop before the full-size bitmap
                    // is filtered.
                    finalThread = true;
                    this.action.Invoke(true);
                    await ApplyFilterAsync();
                    Navigation.PopModalAsync();
                    this.action.Invoke(false);
                }
            });
            CancelCommand = new Command(() =>
            {
                if (!IsBusy)
                {
                    finalThread = true;
                    Navigation.PopModalAsync();
                    this.action.Invoke(false);
                }
            });

            RandomCommand = new Command(() =>
            {
                var random = new Random();
                Hue = random.Next(-360, 361);
                Saturation = random.Next(-100, 101);
                Brightness = random.Next(-100, 101);
            });

            this.action = action;
            finalThread = false;
            lockneedfilter = new object();
            // The loop checks the flag and filters inside the lock, so a setter arriving
            // mid-filter simply sets the flag again and triggers one more pass. Exceptions are
            // written to the console so that one failed pass does not end the loop. The 200 ms
            // sleep merges rapid slider moves into a single refilter.
            Task.Run(() =>
            {
                while(!finalThread)
                {
                    lock (lockneedfilter)
                    {
                        if (needFilter)
                        {
                            needFilter = false;
                            try { FilterBitmap(); } catch(Exception e) { System.Console.WriteLine(e); }
                        }
                    }

                    Thread.Sleep(200);
                }
            });
        }

        async Task ApplyFilterAsync()
        {
            if (!IsBusy)
            {
                IsBusy = true;
                // Filter reuses the Max0/Min0 extents and the coefficients measured on the
                // preview, so the full-size result matches the preview's mapping.
                await Task.Run(() =>
                {
                    Session.Instance.TouchManipulationBitmap.ResetBackup();
                    Filter(Session.Instance.TouchManipulationBitmap.SKBitmap);
                });
                IsBusy = false;
            }
        }

        void UpdateCanvas()
        {
            lock(lockneedfilter)
            {
                needFilter = true;
            }
        }

        void OnFilteredCanvasPaintSurface(object sender, SKPaintSurfaceEventArgs args)
        {
            SKCanvas canvas = args.Surface.Canvas;

            canvas.Clear();

            lock (lockneedfilter)
            {
                // The preview is built lazily on the first paint, once the canvas has a size.
                // Either paint handler can trigger this, and the lock stops the two from building
                // it concurrently.
                if (sKBitmap == null || sKBitmap.Height <= 0)
                {
                    CreateSkBitmap();
                }

                if (sKBitmapFiltered != null)
                    canvas.DrawBitmap(sKBitmapFiltered, (sKCanvasView.CanvasSize.Width - sKBitmapFiltered.Width) / 2, 0);
            }
        }

        void OnOriginalCanvasPaintSurface(object sender, SKPaintSurfaceEventArgs args)
        {
            SKCanvas canvas = args.Surface.Canvas;

            canvas.Clear();

            lock (lockneedfilter)
            {
                if (sKBitmap == null || sKBitmap.Height <= 0)
                {
                    CreateSkBitmap();
                }

                if (sKBitmap != null)
                    canvas.DrawBitmap(sKBitmap, (sKCanvasViewOriginal.CanvasSize.Width - sKBitmap.Width) / 2, 0);
            }
        }

        /// <summary>
        /// Scales the backup to the filtered canvas's height, keeping the aspect ratio. It then
        /// scans every pixel to record each channel's minimum and maximum, and resets the target
        /// ranges to those extents. The target fields are written directly rather than through the
        /// setters, so no extra refilter is queued before the final FilterBitmap call.
        /// </summary>
        unsafe void CreateSkBitmap()
        {
            double height = sKCanvasView.CanvasSize.Height;
            var backup = Session.Instance.TouchManipulationBitmap.SKBitmapBackup;
            sKBitmap = new SKBitmap((int)(height * backup.Width / backup.Height), (int)height, SKColorType.Rgba8888, SKAlphaType.Premul);
            backup.ScalePixels(sKBitmap, SKFilterQuality.None);

            var ptr = sKBitmap.GetPixels();
            byte* firstPixel = (byte*)ptr.ToPointer();

            // The nested loops only count Width × Height pixels; memory is walked linearly at four
            // bytes per Rgba8888 pixel, reading R, G and B and skipping alpha. Order does not
            // matter for min/max.
            for (int i = 0; i < sKBitmap.Width; i++)
            {
                for (int j = 0; j < sKBitmap.Height; j++)
                {
                    int currentR = *firstPixel++;
                    int currentG = *firstPixel++;
                    int currentB = *firstPixel++;

                    redMax0 = Math.Max(currentR, redMax0);
                    redMin0 = Math.Min(currentR, redMin0);
                    greenMax0 = Math.Max(currentG, greenMax0);
                    greenMin0 = Math.Min(currentG, greenMin0);
                    blueMax0 = Math.Max(currentB, blueMax0);
                    blueMin0 = Math.Min(currentB, blueMin0);
                    firstPixel++;
                }
            }
            redMax = redMax0;
            redMin = redMin0;
            greenMax = greenMax0;
            greenMin = greenMin0;
            blueMax = blueMax0;
            blueMin = blueMin0;

            OnPropertyChanged("RedMax");
            OnPropertyChanged("RedMin");
            OnPropertyChanged("GreenMax");
            OnPropertyChanged("GreenMin");
            OnPropertyChanged("BlueMax");
            OnPropertyChanged("BlueMin");

            sKCanvasViewOriginal.InvalidateSurface();
            FilterBitmap();
        }

        /// <summary>
        /// Copies the preview into a fresh bitmap and filters it, leaving the unfiltered preview
        /// intact. Nothing is done until the filtered canvas has a height.
        /// </summary>
        void FilterBitmap()
        {
            if (sKCanvasView.Height > 0)
            {
                if (sKBitmapFiltered != null)
                {
                    sKBitmapFiltered.Dispose();
                }

                if (sKBitmap != null)
                {
                    sKBitmapFiltered = sKBitmap.Copy();
                    Filter(sKBitmapFiltered);
                }
            }
        }

        void AddHue(ref float r, ref float g, ref float b)
        {
            var color = new SKColor((byte)r, (byte)g, (byte)b);
            float colorHue, colorSaturation, colorValue;

            color.ToHsv(out colorHue, out colorSaturation, out colorValue);

            // The hue offset is added and then wrapped once. For example, 350 + 30 = 380 becomes
            // 20, and 0 + (−360) = −360 becomes 0. Saturation and brightness offsets are clamped
            // to 0–100 below.
            colorHue += Hue;
            if (colorHue < 0)
                colorHue += 360;
            if (colorHue > 360)
                colorHue -= 360;
            colorSaturation += Saturation;
            colorValue += Brightness;

            var newColor = SKColor.FromHsv(colorHue, Math.Min(Math.Max(colorSaturation, 0), 100), Math.Min(Math.Max(colorValue, 0), 100), 255);
            r = newColor.Red;
            g = newColor.Green;
            b = newColor.Blue;
        }

        unsafe void Filter(SKBitmap bitmapToFilter)
        {
            var ptr = bitmapToFilter.GetPixels();
            var chromaStep = 256 / ChromaChannels;
            // Linear stretch that maps the measured extent onto the target range. With an original
            // red range of 20–220 and a target of 0–255, cR = 255 / 200 = 1.275 and subR = (int)(0
            // − 25.5) = −25, so red 220 becomes 255.5 and is clamped to 255. A flat channel uses a
            // factor of 1.
            var cR = redMax0 == redMin0 ? 1 : (float)(redMax - redMin) / (redMax0 - redMin0);
            var cG = greenMax0 == greenMin0 ? 1 : (float)(greenMax - greenMin) / (greenMax0 - greenMin0);
            var cB = blueMax0 == blueMin0 ? 1 : (float)(blueMax - blueMin) / (blueMax0 - blueMin0);

            var subR = (int)(redMin - redMin0 * cR);
            var subG = (int)(greenMin - greenMin0 * cG);
            var subB = (int)(blueMin - blueMin0 * cB);

            byte* firstPixel = (byte*)ptr.ToPointer();

            for (int i = 0; i < bitmapToFilter.Width; i++)
            {
                for (int j = 0; j < bitmapToFilter.Height; j++)
                {
                    float R = *firstPixel++;
                    float G = *firstPixel++;
                    float B = *firstPixel++;

                    AddHue(ref R, ref G, ref B);

                    R = subR + (R * cR);
                    G = subG + (G * cG);
                    B = subB + (B * cB);

                    // Posterises each channel to multiples of 256 / ChromaChannels. With 4 levels
                    // the step is 64: red 100 gives round(1.5625) = 2, so 128; red 250 gives
                    // round(3.906) = 4, so 256, which is clamped to 255.
                    if (ChromaChannels != 256)
                    {
                        R = (float)Math.Round(ChromaChannels * R / 256f) * chromaStep;
                        G = (float)Math.Round(ChromaChannels * G / 256f) * chromaStep;
                        B = (float)Math.Round(ChromaChannels * B / 256f) * chromaStep;
                    }

                    // Clamps each channel to 0–255 before the cast to byte truncates the fraction.
                    byte r = R > 255 ? (byte)255 : R < 0 ? (byte)0 : (byte)R;
                    byte g = G > 255 ? (byte)255 : G < 0 ? (byte)0 : (byte)G;
                    byte b = B > 255 ? (byte)255 : B < 0 ? (byte)0 : (byte)B;

                    // The pointer steps back over the three bytes just read, writes R, G and B,
                    // then skips alpha, so alpha is left as it was.
                    firstPixel -= 3;
                    *firstPixel++ = r;
                    *firstPixel++ = g;
                    *firstPixel++ = b;
                    firstPixel++;
                }
            }

            // Filter can run on the polling thread or in a Task.Run, so the repaint is posted to
            // the main thread.
            MainThread.BeginInvokeOnMainThread(sKCanvasView.InvalidateSurface);
        }
    }
}
