// Stand-in for the Android types (Mono.Android) that ColorDetector.Droid calls. No Android exists
// on this machine: an activity is a plain object that the host creates, the display has the size the
// host gives it, and the wallpaper is written as a PNG file into a folder on this machine.
using System;
using System.Collections.Generic;
using System.IO;

namespace Android.Content
{
    public class Context
    {
    }
}

namespace Android.OS
{
    public class Bundle
    {
        readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public void PutString(string key, string value) => values[key] = value;

        public string GetString(string key) => values.TryGetValue(key, out var value) ? value : null;

        public ICollection<string> KeySet() => values.Keys;
    }
}

namespace Android.Util
{
    public class DisplayMetrics
    {
        public int WidthPixels { get; set; }
        public int HeightPixels { get; set; }
        public float Density { get; set; }
    }
}

namespace Android.Views
{
    public class View
    {
        public View(Android.Content.Context context)
        {
            Context = context;
        }

        public Android.Content.Context Context { get; }
    }

    public class Display
    {
        /// <summary>The phone's screen in pixels and its density; the host sets them.</summary>
        public static int WidthPixels = 1080, HeightPixels = 1920;
        public static float Density = 3f;

        public void GetMetrics(Android.Util.DisplayMetrics outMetrics)
        {
            outMetrics.WidthPixels = WidthPixels;
            outMetrics.HeightPixels = HeightPixels;
            outMetrics.Density = Density;
        }
    }

    public interface IWindowManager
    {
        Display DefaultDisplay { get; }
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
    }

    public class Activity : Android.Content.Context, Android.Views.IWindowManager
    {
        public Android.Views.IWindowManager WindowManager => this;

        public Android.Views.Display DefaultDisplay { get; } = new Android.Views.Display();

        protected virtual void OnCreate(Android.OS.Bundle savedInstanceState)
        {
        }

        protected virtual void OnResume()
        {
        }

        /// <summary>What Android does to start an activity: create it, then resume it.</summary>
        public void PerformCreate(Android.OS.Bundle savedInstanceState) => OnCreate(savedInstanceState);

        public void PerformResume() => OnResume();
    }

    public class Application
    {
        /// <summary>The main thread's context; the host's main loop sets it.</summary>
        public static System.Threading.SynchronizationContext SynchronizationContext { get; set; }
    }

    [Flags]
    public enum WallpaperManagerFlags
    {
        System = 1,
        Lock = 2
    }

    public class WallpaperManager
    {
        /// <summary>The folder that plays the phone's wallpaper: PHONE_WALLPAPER_DIR, else ~/Wallpaper.</summary>
        public static string Folder => Environment.GetEnvironmentVariable("PHONE_WALLPAPER_DIR")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Wallpaper");

        public static WallpaperManager GetInstance(Android.Content.Context context) => new WallpaperManager();

        public int SetStream(Stream png, object visibleCropHint, bool allowBackup, WallpaperManagerFlags which)
        {
            Directory.CreateDirectory(Folder);
            var path = Path.Combine(Folder, (which == WallpaperManagerFlags.Lock ? "lock" : "home") + ".png");
            using (var file = File.Create(path))
            {
                png.CopyTo(file);
            }
            Console.WriteLine("[wallpaper] " + path);
            return 1;
        }
    }
}

namespace Android.Media
{
    public static class MediaScannerConnection
    {
        /// <summary>Tells the gallery of new files; here it prints their paths.</summary>
        public static void ScanFile(Android.Content.Context context, string[] paths, string[] mimeTypes, object callback)
        {
            foreach (var path in paths)
            {
                Console.WriteLine("[gallery] " + path);
            }
        }
    }
}
