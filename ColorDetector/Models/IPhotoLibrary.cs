/*
 * Contract for saving encoded image bytes to a folder and setting a bitmap as wallpaper.
 */
using System.Threading.Tasks;
using SkiaSharp;

namespace ColorDetector.Models
{
	public interface IPhotoLibrary
	{
		Task<bool> SavePhotoAsync(byte[] data, string folder, string filename, string format);
		bool SetWallpaper(SKBitmap bmp, bool lockScreen);
	}
}
