/*
 * Static helpers that turn gallery picks or camera shots into SKBitmaps and write bitmaps back as
 * photos or wallpaper, reporting results through alerts on the current main page. OpenGallery and
 * TakePhotoAsync both pass the picked file into FileToBitmap. They return null when the device
 * lacks the feature, the user cancels, or decoding fails.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using ColorDetector.Resx;
using Plugin.Media;
using SkiaSharp;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ColorDetector.Models
{
	public class MediaManager
	{
		/// <summary>
		/// Localized labels for the three image source choices, read once when the class is first
		/// used.
		/// </summary>
		public static readonly string takePhotoOption = AppResources.photo;
		public static readonly string openGalleryOption = AppResources.gallery;
		public static readonly string liveCameraOption = AppResources.live;

		internal static async Task<SKBitmap> OpenGallery()
        {
            if (!CrossMedia.Current.IsPickPhotoSupported)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Sorry", "Not supported.", "OK");
                return null;
            }

            var file = await CrossMedia.Current.PickPhotoAsync();

            return FileToBitmap(file);
        }
        internal static async Task<SKBitmap> TakePhotoAsync()
        {
            if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Sorry", "No camera available.", "OK");
                return null;
            }

            var file = await CrossMedia.Current.TakePhotoAsync(new Plugin.Media.Abstractions.StoreCameraMediaOptions
            {
                SaveToAlbum = true,
            });

            return FileToBitmap(file);
        }

        internal static SKBitmap FileToBitmap(Plugin.Media.Abstractions.MediaFile file)
        {
            if (file != null)
            {
                SKBitmap sKBitmap;
                // Passing true lets the Skia stream dispose the file's stream.
                using (var skStream = new SKManagedStream(file.GetStream(), true))
                using (var decoded = SKBitmap.Decode(skStream))
                {
                    // Copying to Rgba8888 fixes the byte order to R, G, B, A, which is what the
                    // histogram scan in BitmapStats reads; a failed decode yields null.
                    sKBitmap = decoded?.Copy(SKColorType.Rgba8888);
                }
                // The media file is disposed here, so callers must not reuse it.
                file.Dispose();
                return sKBitmap;
            }
            return null;
        }


        internal static async Task SaveImageAsync(SKBitmap sKBitmap)
        {
            // Storage permission is requested only when it is not already granted; if it is still
            // refused, the method returns without any alert.
            var status = await Permissions.CheckStatusAsync<Permissions.StorageWrite>();
            if (status != PermissionStatus.Granted)
            {
                status = await Permissions.RequestAsync<Permissions.StorageWrite>();
            }

            if (status == PermissionStatus.Granted)
            {
                bool success = false;
                // JPEG encoding at quality 100 runs off the calling thread, and the result flag is
                // read after the task completes.
                await Task.Run(async () =>
                {
                    using (MemoryStream memStream = new MemoryStream())
                    using (SKManagedWStream wstream = new SKManagedWStream(memStream))
                    {
                        sKBitmap.Encode(wstream, SKEncodedImageFormat.Jpeg, 100);

                        byte[] data = memStream.ToArray();
                        // The UTC tick count gives each save its own file name in the
                        // RGBColorDetector album.
                        success = await DependencyService.Get<IPhotoLibrary>().SavePhotoAsync(data, "RGBColorDetector", "RGB" + DateTime.UtcNow.Ticks.ToString() + ".jpg", ".jpg");
                    }
                });
                if (success)
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("", AppResources.save_image_result, "OK");
                }
                else
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error", "Sorry", "OK");
                }
            }
        }

        internal static void SaveWallpaper(SKBitmap sKBitmap)
        {
            // The alert calls are not awaited, so this method returns without waiting for the
            // alert to close.
            if (DependencyService.Get<IPhotoLibrary>().SetWallpaper(sKBitmap, false))
            {
                Xamarin.Forms.Application.Current.MainPage.DisplayAlert("", AppResources.set_wallpaper_result, "OK");
            }
            else
            {
                Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error", "Sorry :(", "OK");
            }
        }
    }
}
