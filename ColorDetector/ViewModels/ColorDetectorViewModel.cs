/*
 * Runs the color detector screen. It builds a SkiaSharp canvas in a Grid with a touch effect, lets
 * the user pan and zoom a loaded photo or switch to a live camera feed, and shows the color under
 * the canvas center as NamedColor. Touch handlers change the shared TouchBitmap and set
 * needFilter. A background loop started in the constructor wakes every 200 ms and either reads the
 * selected pixel or averages a disc of pixels around the center of the latest camera frame. It
 * then posts the color and a repaint to the main thread. IsBusy makes any modal action started
 * while another is running return early.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using ColorDetector.CustomViews;
using ColorDetector.Models;
using ColorDetector.Models.Touch;
using ColorDetector.Resx;
using ColorDetector.Views;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ColorDetector.ViewModels
{
    public class ColorDetectorViewModel : BaseViewModel
    {
        /// <summary>
        /// Reused for every stats request; ScanBitmap refills it before each StatsPage is shown.
        /// </summary>
        private BitmapStats bitmapStats = new BitmapStats();
        /// <summary>
        /// Ids of fingers whose press landed on the bitmap, in press order. Only these ids get
        /// Moved, Released and Cancelled events forwarded.
        /// </summary>
        private List<long> touchIds = new List<long>();

        private NamedColor namedColor = new NamedColor(SKColors.White);

        /// <summary>
        /// Created in CreateCanvasGrid during construction; the DetectionRadius setter and the
        /// background loop both dereference it.
        /// </summary>
        private SKCanvasView SKCanvasView { get; set; }
        public Grid CanvasGrid { get; set; }

        int detectionRadius = 2;

        public ICommand PlusDetectionRadiusCommand { get; }
        public ICommand MinusDetectionRadiusCommand { get; }
        public ICommand AddImageCommand { get; }
        public ICommand SaveColorCommand { get; }
        public ICommand FormulaCommand { get; }
        public ICommand StatsCommand { get; }
        public ICommand ZoomInCommand { get; }
        public ICommand ZoomOutCommand { get; }
        public ICommand MoreCommand { get; }
        public ICommand RemoveAdsCommand { get; }

        public TouchManipulationBitmap TouchBitmap
        {
            // Stored on Session.Instance rather than in this view model, so it is the same object
            // wherever Session.Instance is read.
            get { return Session.Instance.TouchManipulationBitmap; }
            set { Session.Instance.TouchManipulationBitmap = value; }
        }

        public NamedColor NamedColor
        {
            get => namedColor; set => SetProperty(ref namedColor, value);
        }

        public int DetectionRadius
        {
            get => detectionRadius;
            // Clamps to 1..100 and raises PropertyChanged even at a limit. For example, Minus at 1
            // gives 0, which is clamped back to 1. The value is copied into TouchBitmap and
            // needFilter is set, so the background loop re-reads the color before the repaint.
            set
            {
                detectionRadius = value;
                detectionRadius = Math.Max(detectionRadius, 1);
                detectionRadius = Math.Min(detectionRadius, 100);
                OnPropertyChanged();

                if (TouchBitmap != null)
                {
                    TouchBitmap.detectionRadius = DetectionRadius;
                }
                needFilter = true;
                SKCanvasView.InvalidateSurface();
            }
        }

        bool isLiveDetectionModeOn = false;

        public bool IsLiveDetectionModeOn
        {
            get { return isLiveDetectionModeOn; }
            // Starts or stops the camera preview on every assignment, with no equality check, so
            // setting false twice sends CameraStop twice.
            set
            {
                isLiveDetectionModeOn = value;
                if (value)
                {
                    CameraPreview.CameraRun.Execute(null);
                }
                else
                {
                    CameraPreview.CameraStop.Execute(null);
                }
                OnPropertyChanged();
            }
        }

        public CameraPreview CameraPreview;
        /// <summary>
        /// Latest encoded frame from PictureFinished, replaced on each frame and decoded by
        /// UpdateTask on its background thread.
        /// </summary>
        private byte[] cameraBuffer;

        public INavigation Navigation
        {
            get; set;
        }

        /// <summary>
        /// The canvas is created before Task.Run, because every loop iteration in UpdateTask
        /// invalidates SKCanvasView.
        /// </summary>
        public ColorDetectorViewModel(INavigation Navigation, CameraPreview cameraPreview)
        {
	        Title = "Detector";
            this.Navigation = Navigation;

            CameraPreview = cameraPreview;
            CameraPreview.PictureFinished += OnPictureFinished;
          
            CreateCanvasGrid();

            PlusDetectionRadiusCommand = new Command(() => DetectionRadius++);
            MinusDetectionRadiusCommand = new Command(() => DetectionRadius--);
            AddImageCommand = new Command(() => OpenImageSourceSelector());
            SaveColorCommand = new Command(() => SaveColor());
            ZoomInCommand = new Command(() => ZoomIn());
            ZoomOutCommand = new Command(() => ZoomOut());
            // Only this command has a CanExecute predicate; it is enabled once a bitmap is loaded
            // and re-checked in RefreshCanExecute.
            MoreCommand = new Command(async () => await DisplayMoreAsync(), () => TouchBitmap != null && TouchBitmap.SKBitmap != null);
            RemoveAdsCommand = new Command( async () =>
            {
                Session.Instance.firebaseAnalyticsService?.LogEvent("removeAds");
                PremiumPurchased = await Session.Instance.InAppBillingManager.MakePurchase();
            });

            Task.Run(UpdateTask);
        }

        /// <summary>
        /// UpdateTask keeps looping while this stays false.
        /// </summary>
        bool finalThread = false;
        void OnPictureFinished(object sender, byte[] e)
        {
            cameraBuffer = e;
        }

        bool needFilter = false;
        /// <summary>
        /// Guards needFilter between the touch handler and UpdateTask, which holds it for a whole
        /// iteration, live averaging included.
        /// </summary>
        object lockneedfilter = new object();

        /// <summary>
        /// Dereferences TouchBitmap.SKBitmap directly, so it relies on MoreCommand's predicate
        /// having ensured a bitmap exists. The page receives a callback that can set IsBusy itself,
        /// and it repaints the canvas whenever the page reports not busy.
        /// </summary>
        async Task OpenEditImageAsync()
        {
            if (IsBusy || TouchBitmap.SKBitmap == null)
                return;

            IsBusy = true;

            var modalPager = new NavigationPage(new FilterLabPage((x) =>
            {
                IsBusy = x;
                if (!x)
                    SKCanvasView.InvalidateSurface();
            }));

            await Navigation.PushModalAsync(modalPager, true);

            IsBusy = false;
        }

        async Task DisplayMoreAsync()
        {
            string EditImageMsg = AppResources.edit_image;
            string FormulaMsg = AppResources.formula;
            string StatsMsg = AppResources.stats;
            string SaveMsg = AppResources.save_image;
            string WallpaperMsg = AppResources.set_wallpaper;

            // The chosen label comes back as a string and is compared with the localized texts;
            // cancel or any other result matches no branch and does nothing.
            var action = await Application.Current.MainPage.DisplayActionSheet("", AppResources.cancel, null,
                new string[] { EditImageMsg, SaveMsg, WallpaperMsg, FormulaMsg, StatsMsg });

            if (action == EditImageMsg)
            {
                Session.Instance.firebaseAnalyticsService?.LogEvent("moreFilterLabPage");
                await OpenEditImageAsync();
                    
            }
            else if (action == FormulaMsg)
            {
                Session.Instance.firebaseAnalyticsService?.LogEvent("moreFormulaPage");
                await OpenFormulaAsync();
            }
            else if (action == StatsMsg)
            {
                Session.Instance.firebaseAnalyticsService?.LogEvent("moreStatsPage");
                await OpenStatsAsync();
            }
            else if (action == SaveMsg)
            {
                Session.Instance.firebaseAnalyticsService?.LogEvent("moreSaveImage");
                await SaveImageAsync();
            }
            else if (action == WallpaperMsg)
            {
                Session.Instance.firebaseAnalyticsService?.LogEvent("moreSetWalpaper");
                await SetWallpaperAsync();
            }
        }

        async Task OpenFormulaAsync()
        {
            if (IsBusy)
                return;
            IsBusy = true;

            if (TouchBitmap != null && TouchBitmap.SKBitmap != null)
            {
                await Navigation.PushModalAsync(new FormulaPage(), true);
            }
            IsBusy = false;
        }

        void ZoomOut()
        {
            // 0.95 is the reciprocal of the ZoomIn factor 1.0526316, so one zoom in followed by
            // one zoom out gives back the same scale.
            Zoom(0.95f);
        }

        void ZoomIn()
        {
            Zoom(1.0526316f);
        }

        void Zoom(float factor)
        {
            // The scale is centered on SelectedPixel, so the point under the crosshair stays fixed
            // while the image grows or shrinks.
            if (TouchBitmap != null && TouchBitmap.SKBitmap != null)
            {
                var zoomMatrix = SKMatrix.CreateScale(factor, factor, TouchBitmap.SelectedPixel.X, TouchBitmap.SelectedPixel.Y);
                var m = TouchBitmap.Matrix;
                m = m.PostConcat(zoomMatrix);

                // Rejects a step that would take either scale below 60% of the initial fit scale.
                // For example, with an initial scale of 0.5 the floor is 0.3, so zooming out from
                // 0.31 to 0.2945 is refused.
                if (m.ScaleX >= TouchBitmap.initialScaleX * .6 && m.ScaleY >= TouchBitmap.initialScaleY * .6)
                {
                    TouchBitmap.Matrix = m;
                    // On an accepted zoom the color is read here directly on the UI thread instead
                    // of through needFilter.
                    NamedColor.Color = TouchBitmap.GetSelectedPixelColor().ToFormsColor();
                    SKCanvasView.InvalidateSurface();
                }
            }
        }

        public override void RefreshCanExecute()
        {
            // Among these commands only MoreCommand has a predicate, so its enabled state is the
            // one that can change here.
            base.RefreshCanExecute();
            (AddImageCommand as Command).ChangeCanExecute();
            (SaveColorCommand as Command).ChangeCanExecute();
            (ZoomInCommand as Command).ChangeCanExecute();
            (ZoomOutCommand as Command).ChangeCanExecute();
            (MoreCommand as Command).ChangeCanExecute();
            (RemoveAdsCommand as Command).ChangeCanExecute();
        }

        async Task OpenStatsAsync()
        {
            if (IsBusy)
                return;
            IsBusy = true;

            if (TouchBitmap != null && TouchBitmap.SKBitmap != null)
            {
                // The scan runs on the thread pool; the page is pushed only after the scan
                // completes.
                await Task.Run(() => { bitmapStats.ScanBitmap(TouchBitmap.SKBitmap); });
                await Navigation.PushModalAsync(new NavigationPage(new StatsPage(bitmapStats)), true);
            }
            IsBusy = false;
        }

        async Task SaveImageAsync()
        {
            if (IsBusy) return;
            IsBusy = true;

            if (TouchBitmap != null && TouchBitmap.SKBitmap != null)
            {
                await MediaManager.SaveImageAsync(TouchBitmap.SKBitmap);
            }
            IsBusy = false;
        }

        async Task SetWallpaperAsync()
        {
            if (IsBusy)
                return;
            IsBusy = true;

            if (TouchBitmap != null && TouchBitmap.SKBitmap != null)
            {
                // BeginInvokeOnMainThread only queues SaveWallpaper, so the awaited task finishes
                // once the call is queued and IsBusy can clear before the wallpaper is written.
                await Task.Run(() =>
               {
                   MainThread.BeginInvokeOnMainThread(() =>
                   {
                       MediaManager.SaveWallpaper(TouchBitmap.SKBitmap);
                   });
               }
               );
            }

            IsBusy = false;
        }

        void SaveColor()
        {
            if (IsBusy) return;
            Session.Instance.firebaseAnalyticsService?.LogEvent("detectorSaveColor");
            // Puts a clone of the current color at the front of the saved list, then persists the
            // list.
            Session.Instance.SavedColorsManagement.ColorsList.Insert(0, NamedColor.Clone());
            Session.Instance.SavedColorsManagement.SaveData();
            // The alert is not awaited, so SaveColor returns while the alert is still shown.
            Application.Current.MainPage.DisplayAlert("", string.Format(AppResources.save_color_result, NamedColor.Name), "OK");
        }

        /// <summary>
        /// async void so the touch handler and AddImageCommand can call it directly. The finally
        /// clears IsBusy and refreshes the commands even if the sheet is cancelled or a step
        /// throws.
        /// </summary>
        public async void OpenImageSourceSelector()
        {
            if (IsBusy) return;
            IsBusy = true;
            try
            {
                var action = await Application.Current.MainPage.DisplayActionSheet(AppResources.detector, AppResources.cancel, null,
                    new string[] { MediaManager.takePhotoOption, MediaManager.openGalleryOption, MediaManager.liveCameraOption });
                SKBitmap bitmap = null;

                if (action == MediaManager.takePhotoOption)
                {
                    Session.Instance.firebaseAnalyticsService?.LogEvent("takePhotoOption");
                    try
                    {
                        // Live mode is turned off before capture, so UpdateTask goes back to
                        // reading the selected pixel.
                        IsLiveDetectionModeOn = false;
                        bitmap = await MediaManager.TakePhotoAsync();
                    }
                    catch (Exception e)
                    {
                        // A failed capture is logged and leaves bitmap null, so the current image
                        // stays.
                        Console.WriteLine(e);
                    }
                }
                else if (action == MediaManager.openGalleryOption)
                {
                    Session.Instance.firebaseAnalyticsService?.LogEvent("openGalleryOption");
                    try
                    {
                        IsLiveDetectionModeOn = false;
                        bitmap = await MediaManager.OpenGallery();
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e);
                    }
                }
                else if (action == MediaManager.liveCameraOption)
                {
                    Session.Instance.firebaseAnalyticsService?.LogEvent("liveCameraOption");
                    var status = await Permissions.CheckStatusAsync<Permissions.Camera>();
                    if (status != PermissionStatus.Granted)
                    {
                        status = await Permissions.RequestAsync<Permissions.Camera>();
                    }

                    if (status == PermissionStatus.Granted)
                    {
                        IsLiveDetectionModeOn = true;
                        if (TouchBitmap != null)
                            TouchBitmap.Dispose();
                        // Live mode installs an empty placeholder bitmap; the live loop samples
                        // cameraBuffer but reads detectionRadius from this object.
                        TouchBitmap = new TouchManipulationBitmap(new SKBitmap(), DetectionRadius);
                        SKCanvasView.InvalidateSurface();
                    }
                }
                // A null bitmap or one of zero width keeps the old image; otherwise the old
                // TouchBitmap is disposed before it is replaced.
                if (bitmap != null && bitmap.Width > 0)
                {
                    if (TouchBitmap != null)
                        TouchBitmap.Dispose();

                    TouchBitmap = new TouchManipulationBitmap(bitmap, DetectionRadius);
                    SKCanvasView.InvalidateSurface();
                }
            }
            finally
            {
                IsBusy = false;
                RefreshCanExecute();
            }

        }

        void CreateCanvasGrid()
        {
            CanvasGrid = new Grid();

            SKCanvasView = new SKCanvasView();
            SKCanvasView.PaintSurface += OnCanvasPaintSurface;
            CanvasGrid.Children.Add(SKCanvasView, 0, 0);

            TouchEffect touchEffect = new TouchEffect();
            touchEffect.Capture = true;
            touchEffect.TouchAction += OnTouchAction;
            CanvasGrid.Effects.Add(touchEffect);

            // CanvasGrid is assigned after construction starts, so bindings are notified once the
            // grid exists.
            OnPropertyChanged(nameof(CanvasGrid));
        }

        void OnTouchAction(object sender, TouchActionEventArgs args)
        {
            // Any touch while there is no image, or while busy, opens the source selector instead
            // of panning.
            if (TouchBitmap == null || TouchBitmap.SKBitmap == null || IsBusy)
            {
                OpenImageSourceSelector();
            }
            else
            {
                Point pt = args.Location;
                // Converts view units to canvas pixels. For example, with a view width of 360, a
                // canvas width of 1080 and a touch at x 100, x becomes 300.
                SKPoint convertedTouchPoint = new SKPoint((float)(SKCanvasView.CanvasSize.Width * pt.X / SKCanvasView.Width),
                                                          (float)(SKCanvasView.CanvasSize.Height * pt.Y / SKCanvasView.Height));

                switch (args.Type)
                {
                    case TouchActionType.Pressed:

                        // A press that misses the bitmap is not tracked, so its later Moved and
                        // Released events are ignored.
                        if (TouchBitmap.HitTest(convertedTouchPoint))
                        {
                            touchIds.Add(args.Id);

                            TouchBitmap.ProcessTouchEvent(args.Id, args.Type, convertedTouchPoint);

                            // With exactly one tracked finger, the selected pixel is reset to the
                            // canvas center after each pan step. For example, a 1080x1920 canvas
                            // gives (540, 960). needFilter is then set so the loop reads the color
                            // now under the center.
                            if (touchIds.Count == 1 && args.Id == touchIds[0])
                            {
                                SKPoint center = new SKPoint((float)(SKCanvasView.CanvasSize.Width * .5), (float)(SKCanvasView.CanvasSize.Height * .5));
                                TouchBitmap.SelectedPixel = center;
                                lock (lockneedfilter)
                                    needFilter = true;
                            }
                            SKCanvasView.InvalidateSurface();
                            break;
                        }
                        else
                        {
                            break;
                        }

                    case TouchActionType.Moved:

                        if (touchIds.Contains(args.Id))
                        {
                            TouchBitmap.ProcessTouchEvent(args.Id, args.Type, convertedTouchPoint);

                            if (touchIds.Count == 1 && args.Id == touchIds[0])
                            {
                                SKPoint center = new SKPoint((float)(SKCanvasView.CanvasSize.Width * .5), (float)(SKCanvasView.CanvasSize.Height * .5));
                                TouchBitmap.SelectedPixel = center;
                                lock (lockneedfilter)
                                    needFilter = true;
                            }

                            SKCanvasView.InvalidateSurface();
                        }
                        break;

                    case TouchActionType.Released:
                    case TouchActionType.Cancelled:

                        if (touchIds.Contains(args.Id))
                        {
                            TouchBitmap.ProcessTouchEvent(args.Id, args.Type, convertedTouchPoint);
                            // Removing the id ends tracking; a second finger pressed earlier
                            // becomes touchIds[0] and can then drive the center reselection.
                            touchIds.Remove(args.Id);

                            SKCanvasView.InvalidateSurface();
                        }
                        break;
                }
            }
        }

        void OnCanvasPaintSurface(object sender, SKPaintSurfaceEventArgs args)
        {
            SKImageInfo info = args.Info;
            SKSurface surface = args.Surface;
            SKCanvas canvas = surface.Canvas;

            canvas.Clear();

            if (TouchBitmap != null && TouchBitmap.SKBitmap != null)
            {
                // Fits the bitmap inside the canvas, keeping its aspect ratio, and centers it. For
                // example, a 1080x1920 canvas and a 4000x3000 bitmap give a scale of min(0.27,
                // 0.64) = 0.27, so the image is drawn 1080x810 with tX 0 and tY 555.
                if (TouchBitmap.resetMatrix)
                {
                    TouchBitmap.resetMatrix = false;
                    float scale = Math.Min((float)info.Width / TouchBitmap.SKBitmap.Width,
                                           (float)info.Height / TouchBitmap.SKBitmap.Height);
                    float tX = (info.Width - scale * TouchBitmap.SKBitmap.Width) / 2;
                    float tY = (info.Height - scale * TouchBitmap.SKBitmap.Height) / 2;
                    var m = SKMatrix.CreateIdentity();
                    m = m.PostConcat(SKMatrix.CreateScale(scale, scale, 0, 0)); //Scale
                    m = m.PostConcat(SKMatrix.CreateTranslation(tX, tY));
                    TouchBitmap.Matrix = m;

                    SKPoint center = new SKPoint((float)(SKCanvasView.CanvasSize.Width * .5), (float)(SKCanvasView.CanvasSize.Height * .5));
                    TouchBitmap.SelectedPixel = center;
                    // After a reset the color is read synchronously, so the first frame already
                    // shows the right color.
                    NamedColor.Color = TouchBitmap.GetSelectedPixelColor().ToFormsColor();
                }
                TouchBitmap.Paint(args, NamedColor.SKColor, true);
            }
        }

        void UpdateTask()
        {

            // Each pass holds lockneedfilter, then posts a repaint and sleeps 200 ms, so the
            // canvas refreshes at most about five times a second.
            while (!finalThread)
            {
                lock (lockneedfilter)
                {
                    if (!IsLiveDetectionModeOn)
                    {
                        // In photo mode the color is read only when a touch or radius change set
                        // needFilter, and the flag is cleared first.
                        if (needFilter)
                        {
                            needFilter = false;
                            try
                            {
                                var color = TouchBitmap.GetSelectedPixelColor().ToFormsColor();
                                MainThread.BeginInvokeOnMainThread(() => NamedColor.Color = color);
                            }
                            catch (Exception e)
                            {
                                // Errors, such as TouchBitmap being null, are logged and the loop
                                // keeps running.
                                Console.WriteLine(e);
                            }
                        }
                    }
                    else
                    {
                        // Live mode ignores the flag and re-averages the newest frame on every
                        // pass, even if it has not changed.
                        needFilter = false;
                        try
                        {
                            if (cameraBuffer != null && cameraBuffer.Length > 0)
                            {
                                int WindowSize = TouchBitmap.detectionRadius;

                                SKBitmap capbitmap;

                                using (SKMemoryStream s = new SKMemoryStream(cameraBuffer))
                                using (SKBitmap decoded = SKBitmap.Decode(s))
                                {
                                    // Copying to Rgba8888 fixes the byte order at R, G, B, A with
                                    // 4 bytes per pixel, which the pointer walk below relies on.
                                    capbitmap = decoded.Copy(SKColorType.Rgba8888);
                                }

                                float rSum, gSum, bSum, countColor;
                                rSum = 0.0f;
                                gSum = 0.0f;
                                bSum = 0.0f;
                                countColor = 0.0f;

                                // The window runs from center - WindowSize + 1 to center +
                                // WindowSize - 1. For example, a 640 px width and radius 2 give
                                // columns 319..321, with CenterX 320.
                                float x1 = (capbitmap.Width / 2) - WindowSize + 1;
                                float y1 = (capbitmap.Height / 2) - WindowSize + 1;
                                float x2 = (capbitmap.Width / 2) + WindowSize - 1;
                                float y2 = (capbitmap.Height / 2) + WindowSize - 1;

                                int x1Begin = (int)x1;
                                int y1Begin = (int)y1;
                                int x2Begin = (int)x2;
                                int y2Begin = (int)y2;

                                int CenterX = (int)((x2Begin + x1Begin) * .5);
                                int CenterY = (int)((y2Begin + y1Begin) * .5);

                                IntPtr ptr = capbitmap.GetPixels();

                                unsafe
                                {
                                    byte* ptrpixel = (byte*)ptr.ToPointer();
                                    // The walk treats each row as exactly 4 * Width bytes. This
                                    // line jumps to the first row of the window.
                                    ptrpixel += 4 * (y1Begin * capbitmap.Width);
                                    for (int j = y1Begin; j <= y2Begin; j++)
                                    {
                                        // Skips the x1Begin pixels to the left of the window.
                                        // Together with the window itself and the skip at the
                                        // row's end, this advances exactly one row, Width pixels.
                                        ptrpixel += 4 * x1Begin;
                                        for (int i = x1Begin; i <= x2Begin; i++)
                                        {

                                            //if coordinates of pixel inside circle
                                            if (Math.Pow((i - CenterX), 2) + Math.Pow((j - CenterY), 2) < WindowSize * WindowSize)
                                            {
                                                rSum += *ptrpixel++;
                                                gSum += *ptrpixel++;
                                                bSum += *ptrpixel++;
                                                ptrpixel++;
                                                countColor++;
                                            }
                                            else
                                            {
                                                ptrpixel++; ptrpixel++; ptrpixel++; ptrpixel++;
                                            }
                                        }
                                        ptrpixel += 4 * (capbitmap.Width - x2Begin - 1);
                                    }

                                    if (countColor > 0)
                                    {
                                        // Each channel mean is truncated to a byte; the
                                        // three-argument SKColor is fully opaque.
                                        var color = new SKColor((byte)(rSum / countColor), (byte)(gSum / countColor), (byte)(bSum / countColor)).ToFormsColor();
                                        MainThread.BeginInvokeOnMainThread(() => NamedColor.Color = color);
                                    }
                                }
                                capbitmap.Dispose();
                            }
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine(e);
                        }
                    }
                }
                MainThread.BeginInvokeOnMainThread(SKCanvasView.InvalidateSurface);
                Thread.Sleep(200);
            }
        }
    }
}
