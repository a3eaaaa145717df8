/*
 * Lets the user paint a grid of square cells, up to 30 by 30, on a SkiaSharp canvas and export it
 * as an image. CreateCanvasGrid builds the canvas and touch effect once; touches map a point to a
 * cell and store the selected color in boxMatrix, and the paint handler redraws every cell from
 * that matrix. The row and column commands resize the grid and trigger a redraw, while
 * ScaledBitmap turns the matrix into a bitmap of about 1000 pixels for saving or setting as
 * wallpaper.
 */
using ColorDetector.Models;
using ColorDetector.Models.Touch;
using ColorDetector.Views;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace ColorDetector.ViewModels
{
    public class WallpapersViewModel : BaseViewModel
    {
        NamedColor selectedColor;

        bool loading;

        int rowValue = 3, columnValue = 2;

        /// <summary>
        /// Indexed [column, row] and sized for the largest grid the commands allow; shrinking the
        /// grid does not clear cells, so their colors return when it grows again.
        /// </summary>
        SKColor[,] boxMatrix = new SKColor[30, 30];

        public WallpapersViewModel(INavigation Navigation)
        {
            Title = "Wallpepers";
            // Must run before RowValue or ColumnValue is set through their setters, which call
            // SKCanvasView.InvalidateSurface; the field initializers avoid the setters here.
            CreateCanvasGrid();
            this.Navigation = Navigation;
            SelectedColor = new NamedColor(RandomColor().ToSKColor());
        }

		void CreateCanvasGrid()
        {
            CanvasGrid = new Grid();
            SKCanvasView = new SKCanvasView();
            SKCanvasView.PaintSurface += OnCanvasPaintSurface;
            CanvasGrid.Children.Add(SKCanvasView, 0, 0);

            var touchEffect = new TouchEffect();
            touchEffect.Capture = true;
            touchEffect.TouchAction += OnTouchAction;
            CanvasGrid.Effects.Add(touchEffect);

            for (int i = 0; i < 30; i++)
                for (int j = 0; j < 30; j++)
                    boxMatrix[i, j] = SKColors.White;

            OnPropertyChanged(nameof(CanvasGrid));
        }

        void OnTouchAction(object sender, TouchActionEventArgs args)
        {

            // Repeats the paint handler's layout: cells are squares sized by the tighter
            // dimension, and the leftover space on the other axis becomes an equal margin on both
            // sides.
            float BoxWidth = SKCanvasView.CanvasSize.Width / ColumnValue;
            float BoxHeight = SKCanvasView.CanvasSize.Height / RowValue;

            float OffsetWidth = 0;
            float OffsetHeight = 0;

            if (BoxWidth > BoxHeight)
            {
                OffsetWidth = (SKCanvasView.CanvasSize.Width - BoxHeight * columnValue) / 2;
                BoxWidth = BoxHeight;
            }
            else
            {
                OffsetHeight = (SKCanvasView.CanvasSize.Height - BoxWidth * rowValue) / 2;
                BoxHeight = BoxWidth;
            }

            var location = args.Location;
            // Location is in view units while CanvasSize is in pixels; scaling by CanvasSize /
            // Width puts the touch in the same space as the drawn cells.
            var point = new SKPoint((float)(SKCanvasView.CanvasSize.Width * location.X / SKCanvasView.Width),
                                   (float)(SKCanvasView.CanvasSize.Height * location.Y / SKCanvasView.Height));

            switch (args.Type)
            {
                // Both press and drag paint, so sliding a finger colors each cell it passes over;
                // other touch types are ignored.
                case TouchActionType.Pressed:
                case TouchActionType.Moved:
                    // Subtracts the margin and scales by the grid's pixel extent; e.g. a 1080x1920
                    // canvas with 2 columns and 3 rows has a 150-pixel top margin, so y = 700
                    // gives (700 - 150) * 3 / 1620 = 1.02, row 1.
                    float x = (point.X- OffsetWidth) * columnValue;
                    int column = (int)(x/ (SKCanvasView.CanvasSize.Width-2 * OffsetWidth));
                    float y = (point.Y - OffsetHeight) * rowValue;
                    int row = (int)(y / (SKCanvasView.CanvasSize.Height - 2 * OffsetHeight));
                    // Points outside the current grid are dropped, which also keeps the index
                    // inside boxMatrix.
                    if (column >= 0 && row >= 0 && column < columnValue && row < rowValue)
                    {
                        boxMatrix[column, row] = SelectedColor.SKColor;
                    }
                    SKCanvasView.InvalidateSurface();
                    break;
            }
        }

		void OnCanvasPaintSurface(object sender, SKPaintSurfaceEventArgs args)
        {
            SKImageInfo info = args.Info;
            SKSurface surface = args.Surface;
            SKCanvas canvas = surface.Canvas;

            canvas.Clear(Color.Black.ToSKColor());

            // For a 1080x1920 canvas, 2 columns and 3 rows give 540 and 640; the else branch keeps
            // 540-pixel squares and centers them with (1920 - 1620) / 2 = 150 pixels above and
            // below.
            float BoxWidth = info.Width / ColumnValue;
            float BoxHeight = info.Height / RowValue;

            float OffsetWidth = 0;
            float OffsetHeight = 0;

            if (BoxWidth > BoxHeight)
            {
                OffsetWidth = (info.Width - BoxHeight * columnValue) / 2;
                BoxWidth = BoxHeight;
            }
            else
            {
                OffsetHeight = (info.Height - BoxWidth * rowValue) / 2;
                BoxHeight = BoxWidth;
            }


                for (int i = 0; i < ColumnValue; i++)
                    for (int j = 0; j < RowValue; j++)
                    {
                        SKPaint paintStroke = new SKPaint
                        {
                            Color = SKColors.Black,
                            Style = SKPaintStyle.Stroke,
                            StrokeWidth = 5
                        };
                        SKPaint paintselected = new SKPaint
                        {
                            Color = boxMatrix[i, j],
                            Style=SKPaintStyle.Fill,
                        };
                        // The stroke is drawn before the fill, so the fill covers the part of the
                        // line inside the cell.
                        canvas.DrawRect(OffsetWidth + i * BoxWidth, OffsetHeight + j * BoxHeight, BoxWidth, BoxHeight, paintStroke);

                        canvas.DrawRect(OffsetWidth + i * BoxWidth, OffsetHeight + j * BoxHeight, BoxWidth, BoxHeight, paintselected);
                        paintStroke.Dispose();
                        paintselected.Dispose();
                    }

		}

        /// <summary>
        /// Each access builds a new Command; the limits 1 and 30 keep the grid within boxMatrix.
        /// </summary>
        public ICommand PlusRowCommand => new Command(() => RowValue = Math.Min(30, RowValue + 1));

        public ICommand MinusRowCommand => new Command(() => RowValue = Math.Max(1, RowValue - 1));

        public ICommand PlusColumnCommand => new Command(() => ColumnValue = Math.Min(30, ColumnValue + 1));

        public ICommand MinusColumnCommand => new Command(() => ColumnValue = Math.Max(1, ColumnValue - 1));

        /// <summary>
        /// Setting this raises no change notification and does not redraw; only later touches use
        /// the new color.
        /// </summary>
        public NamedColor SelectedColor
        {
            get => selectedColor;
            set => selectedColor = value;
        }

        public int RowValue
        {
            get => rowValue;
            set
            {
                rowValue = value;
                OnPropertyChanged(nameof(RowValue));
                SKCanvasView.InvalidateSurface();
            }
        }

        public int ColumnValue
        {
            get => columnValue;
            set
            {
                columnValue = value;
                OnPropertyChanged(nameof(ColumnValue));
                SKCanvasView.InvalidateSurface();
            }
        }

        SKCanvasView SKCanvasView { get; set; }
        public Grid CanvasGrid { get; set; }

        public INavigation Navigation { get; set; }

        public bool Loading
        {
            get => loading;
            set
            {
                loading = value;
                OnPropertyChanged(nameof(Loading));
                // Raising change for the command properties makes bindings read them again and get
                // new Commands whose CanExecute reflects Loading.
                OnPropertyChanged(nameof(SetWallpaperCommand));
                OnPropertyChanged(nameof(SaveImageCommand));
                OnPropertyChanged(nameof(SelectColorCommand));

            }
        }

        public ICommand SaveImageCommand
        {
            get => new Command(SaveBitmap, o => !Loading);
        }

        async void SaveBitmap(object obj)
        {
            // IsBusy is true only while the save is awaited; the analytics call is skipped when
            // the service is null.
            IsBusy = true;
            //Analytics
            Session.Instance.firebaseAnalyticsService?.LogEvent("wallpapersSaveWallpaper");

            await MediaManager.SaveImageAsync(ScaledBitmap);
            IsBusy = false;
        }

        public async void SaveBitmapAsync(string format)
        {
            IsBusy = true;
            await MediaManager.SaveImageAsync(ScaledBitmap);
            IsBusy = false;
        }

        public ICommand SetWallpaperCommand
        {
            get => new Command(SetWallpaper, o => !Loading);
        }

        public ICommand SelectColorCommand
        {
            get => new Command(SelectColor, o => !Loading);

        }

        public async void SelectColor(object obj)
        {
            await Navigation.PushModalAsync(new NavigationPage(new ColorPickerPage(SelectedColor)), true);
        }

        void SetWallpaper(object obj)
        {
            //Analytics
            Session.Instance.firebaseAnalyticsService?.LogEvent("wallpapersSetWallpaper");

            MediaManager.SaveWallpaper(ScaledBitmap);
        }

        /// <summary>
        /// Returns a new bitmap the caller owns; the intermediate one-pixel-per-cell bitmap is
        /// disposed here.
        /// </summary>
        SKBitmap ScaledBitmap
        {
            get
            {
                SKBitmap originalBitmap = new SKBitmap(new SKImageInfo(columnValue, RowValue));
                {
                    for (int i = 0; i < ColumnValue; i++)
                        for (int j = 0; j < RowValue; j++)
                        {
                            originalBitmap.SetPixel(i, j, boxMatrix[i, j]);
                        }
                }
                // Integer division by the larger count, rows when equal, keeps the long side at
                // most 1000 pixels; e.g. 2 columns and 3 rows give scale 333 and a 666x999 bitmap.
                float scale;
                if (columnValue > rowValue)
                   scale =1000 /  columnValue;
                else
                    scale=1000 / rowValue;
                SKBitmap scaledBitmap = new SKBitmap(new SKImageInfo((int)(columnValue * scale), (int)(RowValue * scale)));
                // SKFilterQuality.None scales without smoothing, so each cell stays a solid block
                // of color.
                originalBitmap.ScalePixels(scaledBitmap, SKFilterQuality.None);
                originalBitmap.Dispose();
                return scaledBitmap;
            }
        }

        Color RandomColor()
        {
            // Components come from NextDouble in [0, 1); alpha stays at its opaque default.
            var random = new Random();

            return new Color(random.NextDouble(), random.NextDouble(), random.NextDouble());
        }
    }
}
