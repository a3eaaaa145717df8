/*
 * Builds per-channel histograms of a bitmap. ScanBitmap walks the raw pixel buffer four bytes per
 * pixel, counts the first three bytes into r, g and b, and skips the fourth. It clears and rescans
 * only when handed a different bitmap instance.
 */
using System;
using SkiaSharp;

namespace ColorDetector.Models
{
	public class BitmapStats
	{
		public SKBitmap skBitmap;

		public int[] r = new int[256];
		public int[] g = new int[256];
		public int[] b = new int[256];
		private void ResetData()
		{
			for (int i = 0; i < 256; i++)
			{
				r[i] = 0;
				g[i] = 0;
				b[i] = 0;
			}
		}

		public unsafe void ScanBitmap(SKBitmap newSkBitmap)
		{
			if (skBitmap != newSkBitmap)
			{
				skBitmap = newSkBitmap;

				ResetData();

				IntPtr pixelsAddr = skBitmap.GetPixels();
				byte* pixels = (byte*)pixelsAddr.ToPointer();

				for (int j = 0; j < skBitmap.Width; ++j)
				{
					for (int i = 0; i < skBitmap.Height; ++i)
					{
						r[*pixels++]++;
						g[*pixels++]++;
						b[*pixels++]++;
						pixels++;
					}
				}
			}
		}
	}
}
