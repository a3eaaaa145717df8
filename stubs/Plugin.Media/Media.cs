// Stand-in for Plugin.Media: the phone's gallery and camera. Both hand back the picture file that the
// host was told to use (the PHONE_PICTURE setting, which the host's `picture` command sets), or null
// when none is given, as the real plugin does when the user cancels.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media.Abstractions
{
    public class StoreCameraMediaOptions
    {
        public bool SaveToAlbum { get; set; }
    }

    public class MediaFile : IDisposable
    {
        public MediaFile(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public Stream GetStream() => File.OpenRead(Path);

        public void Dispose()
        {
        }
    }

    public interface IMedia
    {
        bool IsPickPhotoSupported { get; }
        bool IsCameraAvailable { get; }
        bool IsTakePhotoSupported { get; }
        Task<MediaFile> PickPhotoAsync();
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
    }
}

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static IMedia Current { get; } = new PictureFileMedia();

        class PictureFileMedia : IMedia
        {
            public bool IsPickPhotoSupported => true;
            public bool IsCameraAvailable => true;
            public bool IsTakePhotoSupported => true;

            public Task<MediaFile> PickPhotoAsync() => Task.FromResult(Picture());

            public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options) => Task.FromResult(Picture());

            static MediaFile Picture()
            {
                var path = Environment.GetEnvironmentVariable("PHONE_PICTURE");
                return string.IsNullOrEmpty(path) ? null : new MediaFile(path);
            }
        }
    }
}
