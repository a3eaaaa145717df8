/*
 * Turns finger movement between two touch samples into an incremental SKMatrix that the caller
 * appends to its accumulated matrix. One finger gives a pure translation by its change in
 * position. Two fingers give a uniform scale, found from how far the moving finger is from the
 * pivot before and after, followed by a translation that follows the midpoint of the two fingers.
 * The class holds no state between calls.
 */
using System;
using SkiaSharp;

namespace ColorDetector.Models
{
    public class TouchManipulationManager
    {     
        /// <summary>
        /// For prev (10,10) and new (15,7), the result is a translation of (5,-3).
        /// </summary>
        public SKMatrix OneFingerManipulate(SKPoint prevPoint, SKPoint newPoint)
        {
            // Single-finger drag
            SKMatrix touchMatrix = SKMatrix.CreateIdentity();

            SKPoint point = newPoint - prevPoint;
            touchMatrix = touchMatrix.PostConcat(SKMatrix.CreateTranslation(point.X, point.Y));

            return touchMatrix;
        }

        public SKMatrix TwoFingerManipulate(SKPoint prevPoint, SKPoint newPoint, SKPoint pivotPoint, SKPoint prevPivotPoint)
        {
            SKMatrix touchMatrix = SKMatrix.CreateIdentity();

            // Copy two points into array
            SKPoint[] points = new SKPoint[2] { prevPoint, newPoint };

            // Find (X, Y) for original points minus pivot points
            SKPoint[] offsetPoints = new SKPoint[2];

            // Each position of the moving finger is measured from the pivot's position at the same sample.
            offsetPoints[0] = points[0] - prevPivotPoint;
            offsetPoints[1] = points[1] - pivotPoint;
            // Determine if zooming

            float scale = Magnitude(offsetPoints[1]) / Magnitude(offsetPoints[0]);

            // A zero previous offset makes scale infinite or NaN (0/0); the scale step is then
            // skipped and only the translation applies. For example, pivot (0,0), prev (100,0) and
            // new (150,0) give 1.5.
            if (!float.IsNaN(scale) && !float.IsInfinity(scale))
            {
                SKMatrix scaleMatrix = SKMatrix.CreateScale(scale, scale, 0.5f * (prevPoint.X + prevPivotPoint.X),
                                                                                    0.5f * (prevPoint.Y + prevPivotPoint.Y));
                touchMatrix = touchMatrix.PostConcat(scaleMatrix);

            }

            // Find the (X, Y) distance moved by pivot point
            SKPoint point = points[1] + pivotPoint - (prevPoint + prevPivotPoint);
            // Half the summed displacement is the movement of the fingers' midpoint; if the moving
            // finger travels (50,0) and the pivot stays still, the translation is (25,0).
            touchMatrix = touchMatrix.PostConcat(SKMatrix.CreateTranslation(0.5f * point.X, 0.5f * point.Y));

            return touchMatrix;
        }

        private float Magnitude(SKPoint point)
        {
            return (float)Math.Sqrt(Math.Pow(point.X, 2) + Math.Pow(point.Y, 2));
        }
    }
}
