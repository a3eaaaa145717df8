/*
 * Saves image bytes into a named folder under the user's pictures folder and tells the media
 * scanner about the file. It also sets a SkiaSharp bitmap, encoded as PNG, as the home or
 * lock-screen wallpaper. Neither method throws: any exception is printed and turned into false.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Android.App;
using Android.Media;
using ColorDetector.Models;
using SkiaSharp;

namespace ColorDetector.Droid
{
    public class PhotoLibrary : IPhotoLibrary
    {
        public async Task<bool> SavePhotoAsync(byte[] data, string folder, string filename, string format)
        {
            try
            {
                var directory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures, Environment.SpecialFolderOption.Create), folder);
                Directory.CreateDirectory(directory);
                var path = Path.Combine(directory, filename);

                // FileMode.Create overwrites any file of the same name in that folder.
                using (var stream = new FileStream(path, FileMode.Create))
                {
                    await stream.WriteAsync(data, 0, data.Length);
                }
                // Runs after the using block has closed the stream, so the scanner sees the whole
                // file.
                MediaScannerConnection.ScanFile(Xamarin.Essentials.Platform.CurrentActivity, new[] { path }, null, null);
                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                return false;
            }
        }

        public bool SetWallpaper(SKBitmap bmp, bool lockScreen)
        {
            try
            {
                using (var data = bmp.Encode(SKEncodedImageFormat.Png, 100))
                using (var stream = data.AsStream())
                {
                    WallpaperManager.GetInstance(Xamarin.Essentials.Platform.CurrentActivity)
                        .SetStream(stream, null, true, lockScreen ? WallpaperManagerFlags.Lock : WallpaperManagerFlags.System);
                }
                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                return false;
            }
        }
    }
}
