// Stand-in for Xamarin.Essentials, whose netstandard build throws on every call. Here the calls do
// their work on this machine: permissions are granted, the main thread is the host's UI loop, the
// cache is a real folder, and a share is written to a folder (PHONE_SHARE_DIR, else ~/Shared) and
// its path printed.
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum PermissionStatus
    {
        Unknown,
        Denied,
        Disabled,
        Granted,
        Restricted
    }

    public static class Permissions
    {
        public abstract class BasePermission
        {
        }

        public class Camera : BasePermission
        {
        }

        public class StorageWrite : BasePermission
        {
        }

        public static Task<PermissionStatus> CheckStatusAsync<T>() where T : BasePermission, new() => Task.FromResult(PermissionStatus.Granted);

        public static Task<PermissionStatus> RequestAsync<T>() where T : BasePermission, new() => Task.FromResult(PermissionStatus.Granted);
    }

    public static class Platform
    {
        public static Android.App.Activity CurrentActivity { get; private set; }

        public static void Init(Android.App.Activity activity, Android.OS.Bundle bundle)
        {
            CurrentActivity = activity;
        }

        internal static void OnMainThread(Action action)
        {
            var mainThread = Android.App.Application.SynchronizationContext;
            // Unlike Xamarin.Essentials, which runs the action at once when called on the main
            // thread, this posts it whenever a main-thread context exists, even from that thread;
            // with no context it runs at once on the caller's thread.
            if (mainThread == null)
                action();
            else
                mainThread.Post(_ => action(), null);
        }
    }

    public static class MainThread
    {
        public static void BeginInvokeOnMainThread(Action action) => Platform.OnMainThread(action);
    }

    public static class FileSystem
    {
        public static string CacheDirectory
        {
            get
            {
                var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "cache");
                Directory.CreateDirectory(path);
                return path;
            }
        }
    }

    public class ShareFile
    {
        public ShareFile(string fullPath)
        {
            FullPath = fullPath;
        }

        public string FullPath { get; }
    }

    public class ShareTextRequest
    {
        public string Text { get; set; }
        public string Title { get; set; }
    }

    public class ShareFileRequest
    {
        public string Title { get; set; }
        public ShareFile File { get; set; }
    }

    public static class Share
    {
        static string Folder
        {
            get
            {
                var folder = Environment.GetEnvironmentVariable("PHONE_SHARE_DIR")
                    ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Shared");
                Directory.CreateDirectory(folder);
                return folder;
            }
        }

        public static Task RequestAsync(ShareTextRequest request)
        {
            var path = Path.Combine(Folder, "text.txt");
            // Each text share overwrites the same text.txt, so only the last one is kept.
            File.WriteAllText(path, request.Text);
            Console.WriteLine($"[share] {request.Title}: text {path}");
            return Task.CompletedTask;
        }

        public static Task RequestAsync(ShareFileRequest request)
        {
            var path = Path.Combine(Folder, Path.GetFileName(request.File.FullPath));
            File.Copy(request.File.FullPath, path, true);
            Console.WriteLine($"[share] {request.Title}: file {path}");
            return Task.CompletedTask;
        }
    }
}
