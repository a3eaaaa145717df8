/*
 * Shows a shared bitmap on a canvas so the user can pan and zoom it, and reports the color under
 * the canvas center together with values computed from that color. Touch events and the radius and
 * zoom commands change the bitmap's transform or detection radius, redraw the canvas and set the
 * needFilter flag. A background loop started in the constructor polls that flag every 200 ms,
 * reads the selected pixel's color off the UI thread, then updates NamedColor and FormulaManager
 * on the main thread. The bitmap lives in the session singleton, and the loop runs until
 * BackCommand sets finalThread.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using ColorDetector.Models;
using ColorDetector.Models.Touch;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace ColorDetector.ViewModels
{
    public class FormulaViewModel : BaseViewModel
    {
        /// <summary>
        /// Receives each newly read color through CalculateValues, always on the main thread.
        /// </summary>
        FormulaManager formulaManager = new FormulaManager();
        /// <summary>
        /// Set once by BackCommand; the polling loop checks it at the top of each pass, so it exits
        /// within about one 200 ms sleep.
        /// </summary>
        bool finalThread;
        /// <summary>
        /// Request flag for a color recomputation, read and cleared by the polling loop under
        /// lockneedfilter; any number of sets within one sleep interval lead to a single read.
        /// </summary>
        bool needFilter;

        /// <summary>
        /// Formula Manager Instance
        /// </summary>
        public FormulaManager FormulaManager { 
            get => formulaManager; 
            set => SetProperty(ref formulaManager, value); 
        }

        SKCanvasView SKCanvasView {
            get;
            set;
        }

        /// <summary>
        /// Content of the screen
        /// </summary>
        public Grid CanvasGrid { 
            get;
            set; 
        }


        /// <summary>
        /// Increments the Detection Radius of the Selected Pixel
        /// </summary>
        public ICommand PlusDetectionRadiusCommand
        {
            get;
        }

        /// <summary>
        /// Decrements the Detection Radius of the Selected pixel.
        /// </summary>
        public ICommand MinusDetectionRadiusCommand
        {
            get;
        }

        /// <summary>
        /// Goes to the Formula Distance.
        /// </summary>
        public ICommand FormulaCommand
        {
            get;
        }

        /// <summary>
        /// Zooms In the Image.
        /// </summary>
        public ICommand ZoomInCommand
        {
            get;
        }

        /// <summary>
        /// Zooms Out the Image.
        /// </summary>
        public ICommand ZoomOutCommand
        {
            get;
        }

        /// <summary>
        /// Backs to the Camera Controller.
        /// </summary>
        public ICommand BackCommand
        {
            get;
        }

        /// <summary>
        /// Touch Eventhandler's TouchBitmap.
        /// </summary>
        public TouchManipulationBitmap TouchBitmap { 
            // Reads and writes the session singleton, so the bitmap and its matrix are shared with
            // whatever else uses Session.Instance.
            get => Session.Instance.TouchManipulationBitmap;
            set => Session.Instance.TouchManipulationBitmap = value; 
        }

        /// <summary>
        /// Detection radius of the selected pixel, kept between 1 and 100.
        /// </summary>
        public int DetectionRadius {
            get => detectionRadius;
            // Clamps to 1..100, so setting 0 stores 1 and setting 150 stores 100. It then copies
            // the value into the bitmap, asks the polling loop for a new color and redraws.
            // SKCanvasView must already exist, which the constructor guarantees by calling
            // CreateCanvasGrid first.
            set {
                detectionRadius = value;
                detectionRadius = Math.Max(detectionRadius, 1);
                detectionRadius = Math.Min(detectionRadius, 100);
                OnPropertyChanged(nameof(DetectionRadius));
                if (TouchBitmap != null) {
                    TouchBitmap.detectionRadius = DetectionRadius;
                }
                needFilter = true;
                SKCanvasView.InvalidateSurface();
            }
        }

        /// <summary>
        /// Color of the selected pixel.
        /// </summary>
        public NamedColor NamedColor {
            get => namedColor;
            set => SetProperty(ref namedColor, value);
        }

        /// <summary>
        /// Ids of touches that began with a hit on the bitmap; Moved and Released events for any
        /// other id are ignored.
        /// </summary>
        List<long> touchIds = new List<long>();
        int detectionRadius = 2;
        NamedColor namedColor = new NamedColor(SKColors.DarkSlateGray);
        object lockneedfilter = new object();

        /// <summary>
        /// Initializes a new instance of the <see cref="FormulaViewModel"/> class.
        /// </summary>
        /// <param name="Navigation">Xamarin Form's View.</param>
        public FormulaViewModel(INavigation Navigation) {
            Title = "Formula";
            this.Navigation = Navigation;
            // Must run before any DetectionRadius set, because that setter calls
            // SKCanvasView.InvalidateSurface.
            CreateCanvasGrid();

            // The setter already queues a background read; the color is also read here
            // synchronously, so the shown color changes immediately.
            PlusDetectionRadiusCommand = new Command(() => {
                DetectionRadius+=1;
                if (TouchBitmap != null) {
                    TouchBitmap.detectionRadius = DetectionRadius;
                    NamedColor.Color = TouchBitmap.GetSelectedPixelColor().ToFormsColor();
                    SKCanvasView.InvalidateSurface();
                }
            });

            MinusDetectionRadiusCommand = new Command(() => {
                DetectionRadius-=1;
                if (TouchBitmap != null) {
                    TouchBitmap.detectionRadius = DetectionRadius;
                    NamedColor.Color = TouchBitmap.GetSelectedPixelColor().ToFormsColor();
                    SKCanvasView.InvalidateSurface();
                }
            });


            // Enabled only while a bitmap is loaded; RefreshCanExecute re-evaluates this after the
            // bitmap changes.
            ZoomInCommand = new Command(()=> {
                ZoomIn();
            }, ()=>TouchBitmap != null && TouchBitmap.SKBitmap != null);

            ZoomOutCommand = new Command(()=> {
                ZoomOut();
            }, ()=>TouchBitmap != null && TouchBitmap.SKBitmap != null);


            BackCommand = new Command(()=> {
                // Navigation is ignored while busy, so the loop keeps running until a later back
                // press succeeds.
                if(IsBusy==false) {
                    finalThread = true;
                    Navigation.PopModalAsync();
                }
            });

            // Pushes the default radius of 2 into a bitmap that was loaded before this view model
            // existed.
            if (TouchBitmap != null) {
                TouchBitmap.detectionRadius = DetectionRadius;
            }

            // The pixel is read here under the lock, but the UI objects are touched only through
            // BeginInvokeOnMainThread. An exception from the read is printed and the loop goes on
            // to the next pass.
            Task.Run(()=> {
                while(!finalThread) {
                    lock(lockneedfilter) {
                        if(needFilter) {
                            needFilter = false;
                            try {
                                var color = TouchBitmap.GetSelectedPixelColor();
                                Device.BeginInvokeOnMainThread(() => {
                                    NamedColor.Color = color.ToFormsColor();
                                    FormulaManager.CalculateValues(color);
                                });
                            }
                            catch (Exception e) {
                                System.Console.WriteLine(e);
                            }
                        }
                    }
                    Thread.Sleep(200);
                }
            });
        }

        /// <summary>
        /// Zooms the image out.
        /// </summary>
        void ZoomOut() {
            // Uses the reciprocal of ZoomIn's factor, so one zoom in followed by one zoom out
            // returns the matrix to its previous scale.
            Zoom(1.0f/1.0526316f);
        }    
        /// <summary>
        /// Zooms the image In.
        /// </summary>
        void ZoomIn() {
            Zoom(1.0526316f);
        }

        /// <summary>
        /// Zooms the image.
        /// </summary>
        /// <param name="factor">zoom point relation.</param>
        void Zoom(float factor) {
            // Scales about SelectedPixel, which touch handling and matrix resets keep at the
            // canvas center, so zooming keeps the centered pixel in place.
            SKMatrix zoomMatrix = SKMatrix.CreateScale(factor, factor, TouchBitmap.SelectedPixel.X, TouchBitmap.SelectedPixel.Y);

            SKMatrix matrix = TouchBitmap.Matrix;
            // PostConcat applies the zoom after the current transform, so it works in canvas
            // coordinates.
            matrix = matrix.PostConcat(zoomMatrix);

            // A zoom-out step is dropped once it would push the scale below 60% of the fitted
            // scale. With an initial scale of 0.5, the floor is 0.3, so a result of 0.29 leaves
            // the matrix unchanged.
            if (matrix.ScaleX>=TouchBitmap.initialScaleX*0.6 && matrix.ScaleY>=TouchBitmap.initialScaleY*0.6)
            {
                TouchBitmap.Matrix = matrix;
                SKCanvasView.InvalidateSurface();
            }
        }

        /// <summary>
        /// Refreshes the Inner Command's event.
        /// </summary>
        public override void RefreshCanExecute()
        {
            // Also raises the zoom commands' CanExecuteChanged, since they depend on whether a
            // bitmap is loaded.
            base.RefreshCanExecute();
            (ZoomInCommand as Command).ChangeCanExecute();
            (ZoomOutCommand as Command).ChangeCanExecute();
        }

        /// <summary>
        /// Creates a new Canvas.
        /// </summary>
        void CreateCanvasGrid()
        {
            CanvasGrid = new Grid();
            SKCanvasView = new SKCanvasView();
            SKCanvasView.PaintSurface += OnCanvasPaintSurface; 
            // The canvas fills cell 0,0. The touch effect sits on the grid, so its touch locations
            // are in the same units as SKCanvasView.Width and Height.
            CanvasGrid.Children.Add(SKCanvasView,0,0);

            TouchEffect touchEffect = new TouchEffect();
            touchEffect.Capture = true;
            touchEffect.TouchAction += OnTouchAction;
            CanvasGrid.Effects.Add(touchEffect);

            // Raised by hand because CanvasGrid is an auto-property without change notification.
            OnPropertyChanged("CanvasGrid");

        }


        /// <summary>
        /// Handles the event when the user touchs the screen.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="args">The event argument.</param>
        void OnTouchAction(object sender, TouchActionEventArgs args)
        {
            if(TouchBitmap != null && TouchBitmap.SKBitmap != null) {
                Point p = args.Location;
                // Converts view units to canvas pixels. On a canvas 1080 pixels wide shown 360
                // units wide, a touch at x = 100 becomes x = 300.
                SKPoint convertedTouchPoint = new SKPoint((float)(SKCanvasView.CanvasSize.Width * p.X / SKCanvasView.Width),
                    (float)(SKCanvasView.CanvasSize.Height* p.Y / SKCanvasView.Height));

                switch (args.Type)
                {
                    case TouchActionType.Pressed:
                        // A press that misses the bitmap is never tracked, so its later moves and
                        // releases are ignored as well.
                        if(!TouchBitmap.HitTest(convertedTouchPoint))
                            break;

                        touchIds.Add(args.Id);
                    
                        TouchBitmap.ProcessTouchEvent(args.Id, args.Type, convertedTouchPoint);                    

                        // A single tracked touch pins the selected pixel to the canvas center and
                        // requests a new color. When a second finger is down, only the transform
                        // is updated.
                        if (touchIds.Count==1 && args.Id==touchIds[0]) {
                            SKPoint center = new SKPoint((float)(SKCanvasView.CanvasSize.Width * 0.5),
                            (float)(SKCanvasView.CanvasSize.Height* 0.5));
                            TouchBitmap.SelectedPixel = center;
                            lock(lockneedfilter) {
                                needFilter = true;
                            }
                                
                        }

                        SKCanvasView.InvalidateSurface();

                        break;

                    case TouchActionType.Moved:
                    
                        // Ids not recorded at Pressed are skipped before they reach the bitmap's
                        // touch handling.
                        if(!touchIds.Contains(args.Id))
                            break;

                        TouchBitmap.ProcessTouchEvent(args.Id, args.Type, convertedTouchPoint);
                    
                        if(touchIds.Count==1 && args.Id==touchIds[0]) {
                            SKPoint center = new SKPoint((float)(SKCanvasView.CanvasSize.Width * 0.5),
                            (float)(SKCanvasView.CanvasSize.Height* 0.5));
                            TouchBitmap.SelectedPixel = center;
                            lock(lockneedfilter) {
                                needFilter = true;
                            }
                        }

                        SKCanvasView.InvalidateSurface();
                        break;

                    case TouchActionType.Released:
                    case TouchActionType.Cancelled:
                        // Forwards the release so the bitmap can end that touch, then forgets the
                        // id.
                        if(touchIds.Contains(args.Id)) {
                            TouchBitmap.ProcessTouchEvent(args.Id, args.Type, convertedTouchPoint);
                            touchIds.Remove(args.Id);
                            SKCanvasView.InvalidateSurface();
                        }
                        break;

                    case TouchActionType.Exited:
                        break;
                }
            }

        }

        /// <summary>
        /// Paints the Surface.
        /// </summary>
        /// <param name="sender">The event sender object.</param>
        /// <param name="args">The event argument.</param>
        void OnCanvasPaintSurface(object sender, SKPaintSurfaceEventArgs args)
        {
            SKImageInfo info = args.Info;

            args.Surface.Canvas.Clear();

            if (TouchBitmap != null && TouchBitmap.SKBitmap != null)
            {
                // On a reset, the bitmap is fitted inside the canvas and centered. For a 1080x1920
                // canvas and a 3000x4000 bitmap, the scale is min(0.36, 0.48) = 0.36, so the drawn
                // size is 1080x1440, giving x = 0 and y = (1920 - 1440) / 2 = 240.
                if (TouchBitmap.resetMatrix) {
                    TouchBitmap.resetMatrix = false;
                    float scale = Math.Min((float)info.Width / TouchBitmap.SKBitmap.Width, (float)info.Height/ TouchBitmap.SKBitmap.Height);
                    float x = (info.Width - scale*TouchBitmap.SKBitmap.Width) / 2;
                    float y = (info.Height- scale*TouchBitmap.SKBitmap.Height) / 2;
                    
                    SKMatrix m = SKMatrix.CreateIdentity();

                    // Scale first, then translate, so the offset is in canvas pixels and is not
                    // scaled.
                    m = m.PostConcat(SKMatrix.CreateScale(scale, scale,0,0));
                    m = m.PostConcat(SKMatrix.CreateTranslation(x,y));
                    
                    TouchBitmap.Matrix = m;

                    SKPoint center = new SKPoint((float)(SKCanvasView.CanvasSize.Width * 0.5),
                    (float)(SKCanvasView.CanvasSize.Height* 0.5));
                    TouchBitmap.SelectedPixel = center;
                    // Read synchronously so the first painted frame already shows the center
                    // color, without waiting for the polling loop.
                    NamedColor.Color = TouchBitmap.GetSelectedPixelColor().ToFormsColor();
                }
                // Drawn on every paint with the current NamedColor, including frames painted
                // before a background read finishes.
                TouchBitmap.Paint(args, NamedColor.SKColor, true);
            }
        }

        /// <summary>
        /// Navigation Interface of the form view.
        /// </summary>
        public INavigation Navigation { get; set; }
    }
}
