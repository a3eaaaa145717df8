/*
 * Shows a photo through a pan-and-zoom matrix and averages the colour inside a circle around a
 * chosen screen point. Touch reports arrive at ProcessTouchEvent and are tracked per finger id in
 * touchDictionary. Manipulate asks TouchManipulationManager for an incremental matrix and
 * post-concatenates it onto Matrix. Paint draws the bitmap through Matrix and draws rings in raw
 * canvas space, and GetSelectedPixelColor maps the same circle back into bitmap space to sample
 * it. The zoom-out floor depends on the scale that Paint records, so until the first Paint the
 * floor is zero and any positive scale is accepted.
 */
using System;
using SkiaSharp;
using System.Collections.Generic;
using SkiaSharp.Views.Forms;
using ColorDetector.Models.Touch;

namespace ColorDetector.Models
{
    public class TouchManipulationBitmap : IDisposable
    {
        /// <summary>
        /// Pristine copy used by ResetBackup; the setter disposes a replaced bitmap, so the
        /// instance owns it.
        /// </summary>
        private SKBitmap sKBitmapBackup;
        public SKBitmap SKBitmapBackup
        {
            get
            {
                return sKBitmapBackup;
            }
            private set
            {
                if (sKBitmapBackup != null && sKBitmapBackup != value)
                {
                    sKBitmapBackup.Dispose();
                }
                sKBitmapBackup = value;
            }
        }
        /// <summary>
        /// Working bitmap that is drawn and sampled; assigning a different bitmap disposes the old
        /// one, so callers must not keep using it afterwards.
        /// </summary>
        private SKBitmap sKBitmap;
        public SKBitmap SKBitmap
        {
            get
            {
                return sKBitmap;
            }
            set
            {
                if (sKBitmap != null && sKBitmap != value)
                {
                    sKBitmap.Dispose();
                }
                sKBitmap = value;
            }
        }

        internal bool resetMatrix = true;

        /// <summary>
        /// When true, the next Paint stores the current matrix scale and translation and the canvas
        /// size as the initial values, then clears the flag.
        /// </summary>
        public bool needResetCanvas = true;
        /// <summary>
        /// Centre of the sampling circle in canvas coordinates, not bitmap coordinates; Paint draws
        /// the rings after Restore and GetSelectedPixelColor undoes Matrix to reach bitmap space.
        /// </summary>
        public SKPoint SelectedPixel;

        /// <summary>
        /// Sampling radius in canvas pixels; the constructor overwrites this default.
        /// </summary>
        public int detectionRadius = 50;

        /// <summary>
        /// initialScaleX and initialScaleY set the 60% zoom-out floor in Manipulate.
        /// </summary>
        public float initialScaleX;
        public float initialScaleY;
        public float initialTransX;
        public float initialTransY;
        public float initialSizeX;
        public float initialSizeY;

        /// <summary>
        /// One entry per finger that is currently down; a repeated Pressed id makes Dictionary.Add
        /// throw, and Moved or Released for an unknown id throws KeyNotFoundException.
        /// </summary>
        private Dictionary<long, TouchManipulationInfo> touchDictionary = new Dictionary<long, TouchManipulationInfo>();

        public TouchManipulationBitmap(SKBitmap sKBitmap, int detectionRadius)
        {
            this.SKBitmap = sKBitmap;
            // The backup is a separate bitmap, so edits or replacement of SKBitmap leave it intact
            // for ResetBackup.
            this.SKBitmapBackup = sKBitmap.Copy();
            this.detectionRadius = detectionRadius;

            this.Matrix = SKMatrix.CreateIdentity();
            this.TouchManager = new TouchManipulationManager();
        }

        public TouchManipulationManager TouchManager { set; get; }

        public SKMatrix Matrix { set; get; }

        /// <summary>
        /// Rings are drawn only when isScooped is set; with detectionRadius 50 they have radii 50, 54 and 62,
        /// and the outer ring is 8 px wide in the sampled colour.
        /// </summary>
        public void Paint(SKPaintSurfaceEventArgs args, SKColor color, bool isScooped = false)
        {
            SKImageInfo info = args.Info;
            SKCanvas canvas = args.Surface.Canvas;

            if (needResetCanvas)
            {
                needResetCanvas = false;
                initialScaleX = Matrix.ScaleX;
                initialScaleY = Matrix.ScaleY;
                initialTransX = Matrix.TransX;
                initialTransY = Matrix.TransY;
                initialSizeX = info.Width;
                initialSizeY = info.Height;
            }

            // Save and Restore confine Matrix to the bitmap draw, so the rings stay at
            // SelectedPixel in screen space whatever the zoom.
            canvas.Save();
            SKMatrix matrix = this.Matrix;
            canvas.Concat(ref matrix);
            if (!sKBitmap.IsEmpty)
                canvas.DrawBitmap(sKBitmap, 0, 0);
            canvas.Restore();
            if (isScooped)
            {
                canvas.DrawCircle(SelectedPixel.X, SelectedPixel.Y, detectionRadius,
                                              new SKPaint
                                              {
                                                  Style = SKPaintStyle.Stroke,
                                                  Color = SKColors.Red,
                                                  StrokeWidth = 2
                                              });
                canvas.DrawCircle(SelectedPixel.X, SelectedPixel.Y, detectionRadius + 4,
                                              new SKPaint
                                              {
                                                  Style = SKPaintStyle.Stroke,
                                                  Color = SKColors.DarkRed,
                                                  StrokeWidth = 2
                                              });

                canvas.DrawCircle(SelectedPixel.X, SelectedPixel.Y, detectionRadius + 12,
                                              new SKPaint
                                              {
                                                  Style = SKPaintStyle.Stroke,
                                                  Color = color,
                                                  StrokeWidth = 8
                                              });
            }
        }

        /// <summary>
        /// Maps the touch point back through the inverse matrix; with scale 2 and translation
        /// (100,0), (300,50) becomes (100,25) and is tested against the bitmap bounds, and a
        /// non-invertible matrix returns false.
        /// </summary>
        public bool HitTest(SKPoint location)
        {
            SKMatrix inverse;
            if (Matrix.TryInvert(out inverse))
            {
                SKPoint mapped = inverse.MapPoint(location);
                SKRect mappedArea = new SKRect(0, 0, sKBitmap.Width, sKBitmap.Height);
                if (mappedArea.Contains(mapped))
                    return true;
            }
            return false;
        }

        public void ProcessTouchEvent(long id, TouchActionType type, SKPoint location)
        {
            switch (type)
            {
                case TouchActionType.Pressed:
                    touchDictionary.Add(id, new TouchManipulationInfo
                    {
                        PreviousPoint = location,
                        NewPoint = location
                    });
                    break;

                case TouchActionType.Moved:
                    TouchManipulationInfo info = touchDictionary[id];
                    // TouchManipulationInfo is a class, so this changes the dictionary entry in
                    // place.
                    info.NewPoint = location;
                    Manipulate();
                    // Adjust the points for the move just on the bitmap
                    info.PreviousPoint = info.NewPoint;
                    break;

                case TouchActionType.Released:
                    // The last movement is applied before the finger is forgotten; Cancelled drops
                    // it without applying anything.
                    touchDictionary[id].NewPoint = location;
                    Manipulate();
                    touchDictionary.Remove(id);
                    break;
                case TouchActionType.Cancelled:
                    touchDictionary.Remove(id);
                    break;
                case TouchActionType.Exited:
                    break;
            }
        }
        /// <summary>
        /// Builds the step from the fingers that are down: one finger gives a translation, and two
        /// or more use only the first two entries in the copied array.
        /// </summary>
        private void Manipulate()
        {
            TouchManipulationInfo[] infos = new TouchManipulationInfo[touchDictionary.Count];
            touchDictionary.Values.CopyTo(infos, 0);

            // find canvas manipulation 

            SKMatrix touchMatrix = SKMatrix.CreateIdentity();

            if (infos.Length == 1)      // One-finger dragging
            {
                SKPoint prevPoint = infos[0].PreviousPoint;
                SKPoint newPoint = infos[0].NewPoint;
                touchMatrix = TouchManager.OneFingerManipulate(prevPoint, newPoint);
            }
            else if (infos.Length >= 2) // Two-finger dragging
            {
                // Copy two points into array
                //if drawn element is not first
                int indexCorrection = infos[0].NewPoint == infos[0].PreviousPoint ? 0 : 1;
                // The finger whose point did not change is the pivot and the other is the moving
                // one; if infos[0] is unchanged, indexCorrection is 0 and infos[1] moves.
                SKPoint pivotPoint = infos[indexCorrection].NewPoint;
                SKPoint prevPivotPoint = infos[indexCorrection].PreviousPoint;
                SKPoint newPoint = infos[1 - indexCorrection].NewPoint;
                SKPoint prevPoint = infos[1 - indexCorrection].PreviousPoint;

                touchMatrix = TouchManager.TwoFingerManipulate(prevPoint, newPoint, pivotPoint, prevPivotPoint);
            }
            // Update accumulated translation and scale values
            SKMatrix matrix = this.Matrix;
            matrix = matrix.PostConcat(touchMatrix);

            // Scale and translation are plain products here because the matrices hold no rotation.
            // If either scale would drop below 60% of the recorded initial scale, the whole step
            // is dropped, pan included; for example, initial 1.0, current 0.62 and a pinch of 0.9
            // give 0.558 and are rejected.
            if (matrix.ScaleX >= (initialScaleX * .6) &&
                matrix.ScaleY >= (initialScaleY * .6))
            this.Matrix = matrix;
        }

        /// <summary>
        /// Returns the average of the bitmap pixels inside the circle, or Transparent when the
        /// bitmap has zero width or no pixel falls inside.
        /// </summary>
        public SKColor GetSelectedPixelColor()
        {
            if (sKBitmap.Width > 0)
            {
                int selectedColorR = 0;
                int selectedColorG = 0;
                int selectedColorB = 0;
                float sampleCount = 0f;

                float selectedPixelMinX = SelectedPixel.X - detectionRadius + 1;
                float selectedPixelMinY = SelectedPixel.Y - detectionRadius + 1;
                float selectedPixelMaxX = SelectedPixel.X + detectionRadius - 1;
                float selectedPixelMaxY = SelectedPixel.Y + detectionRadius - 1;

                // Each bound is moved into bitmap space by removing the translation and dividing
                // by a scale; with SelectedPixel (200,300), detectionRadius 50, no translation and scale 2,
                // x runs from 75 to 124.
                int minX = (int)((-Matrix.TransX + selectedPixelMinX) / Matrix.ScaleX);
                int minY = (int)((-Matrix.TransY + selectedPixelMinY) / Matrix.ScaleX);
                int maxX = (int)((-Matrix.TransX + selectedPixelMaxX) / Matrix.ScaleY);
                int maxY = (int)((-Matrix.TransY + selectedPixelMaxY) / Matrix.ScaleY);

                //only circular area sample
                int xCenter = (int)((maxX + minX) * 0.5);
                int yCenter = (int)((maxY + minY) * 0.5);
                // The radius is converted to bitmap pixels and compared squared, so (50/2)² = 625
                // in the example.
                double sqrRadius = Math.Pow(detectionRadius / Matrix.ScaleX, 2);

                // The pointer walk assumes 4 bytes per pixel and rows exactly 4 × Width bytes
                // long.
                IntPtr pixels = sKBitmap.GetPixels();                    
                unsafe
                {
                    byte* p = (byte*)pixels.ToPointer();

                    // Skips whole rows up to minY; each row then skips minX pixels, walks to maxX
                    // and skips the remainder, so every row advances by exactly 4 × Width bytes.
                    p += 4 * (minY * sKBitmap.Width);
                    for (int y = minY; y <= maxY; ++y)
                    {
                        p += 4 * minX;
                        for (int x = minX; x <= maxX; ++x)
                        {
                            // Pixels outside the bitmap or outside the circle (strict <) still
                            // advance the pointer by 4 bytes but are not added.
                            if (x >= 0 && x < sKBitmap.Width &&
                                y >= 0 && y < sKBitmap.Height &&
                                Math.Pow((x - xCenter), 2) + Math.Pow((y - yCenter), 2) < sqrRadius)
                            {                                
                                
                                // The first three bytes of a pixel are summed as R, G and B in
                                // that order, and the fourth byte is skipped.
                                selectedColorR += *p++;
                                selectedColorG += *p++;
                                selectedColorB += *p++;
                                p++;
                                sampleCount++;                               
                            }
                            else
                            {
                                p++;
                                p++;
                                p++;
                                p++;
                            }
                        }
                        p += 4 * (sKBitmap.Width - maxX - 1);
                    }

                    //get mid color
                    if (sampleCount > 0)
                    {
                        // The quotient is truncated to a byte; samples with R 100 and 201 give 301
                        // / 2 = 150.5, so R is 150.
                        return new SKColor((byte)(selectedColorR / sampleCount),
                                            (byte)(selectedColorG / sampleCount),
                                            (byte)(selectedColorB / sampleCount));
                    }
                }
                
            }
            return SKColors.Transparent;
        }

        public SKColor GetSelectedAreaColor()
        {
            return SKColors.Transparent;
        }

        public void ResetBackup()
        {
            // The working bitmap becomes a fresh copy, so the backup stays pristine for later
            // resets; the setter disposes the old working bitmap.
            this.SKBitmap = this.SKBitmapBackup.Copy();
        }

        public void Dispose()
        {
            if (this.SKBitmap != null)
            {
                this.SKBitmap.Dispose();
            }
            if (this.SKBitmapBackup != null)
            {
                this.SKBitmapBackup.Dispose();
            }
        }
    }

    /// <summary>
    /// A mutable class, so ProcessTouchEvent can update dictionary entries without storing them
    /// again.
    /// </summary>
    class TouchManipulationInfo
    {
        public SKPoint PreviousPoint { set; get; }

        public SKPoint NewPoint { set; get; }
    }
}
