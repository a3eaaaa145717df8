// Stand-in for Xamarin.Forms.Platform.Android: no Android renderer exists here, so Forms runs headless.
// Forms.Init gives Forms its platform services on the host's main loop, and turns DisplayAlert and
// DisplayActionSheet into dialogs that wait for the host user's answer. Renderers are looked up by
// ExportRenderer as on Android; the host hands their elements to them.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Xamarin.Forms.Internals;

[assembly: Xamarin.Forms.Dependency(typeof(Xamarin.Forms.Platform.Android.SystemResources))]

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }

    public static class Forms
    {
        public static void Init(Context activity, Android.OS.Bundle bundle)
        {
            Platform.Android.MainLoop.Install();
            Device.PlatformServices = new Platform.Android.PlatformServices();
            Device.Info = new Platform.Android.HostDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            MessagingCenter.Subscribe<Page, AlertArguments>(activity, Page.AlertSignalName, (page, alert) =>
                Platform.Android.Dialog.Open(alert.Title, alert.Message, new[] { alert.Accept, alert.Cancel }.Where(b => b != null),
                    answer => alert.SetResult(answer == alert.Accept && alert.Accept != null)));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(activity, Page.ActionSheetSignalName, (page, sheet) =>
                Platform.Android.Dialog.Open(sheet.Title, null, sheet.Buttons.Concat(new[] { sheet.Destruction, sheet.Cancel }).Where(b => b != null),
                    answer => sheet.SetResult(answer)));
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        /// <summary>The application this activity shows; the host reads it.</summary>
        public Application Application { get; private set; }

        /// <summary>
        /// Only stores the application; Xamarin.Forms' own LoadApplication also makes it the
        /// current application and puts its main page on screen.
        /// </summary>
        protected void LoadApplication(Application application)
        {
            Application = application;
        }
    }

    public static class ContextExtensions
    {
        /// <summary>
        /// Only a direct cast, so a context that wraps an activity gives null here; Xamarin.Forms
        /// unwraps ContextWrapper base contexts to find the activity.
        /// </summary>
        public static global::Android.App.Activity GetActivity(this Context context) => context as global::Android.App.Activity;
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public class ViewRenderer
    {
        public ViewRenderer(Context context)
        {
            Context = context;
        }

        public Context Context { get; }
        public View Element { get; private set; }
        public global::Android.Views.View Control { get; private set; }

        public void SetElement(View element)
        {
            var old = Element;
            Element = element;
            OnElementChanged(new ElementChangedEventArgs<View>(old, element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<View> e)
        {
        }

        /// <summary>
        /// Only records the view; the Xamarin.Forms renderer also adds the control to its own
        /// native view.
        /// </summary>
        protected void SetNativeControl(global::Android.Views.View control)
        {
            Control = control;
        }
    }

    /// <summary>An open alert or action sheet, waiting for the host user's choice.</summary>
    public class Dialog
    {
        public static readonly ConcurrentQueue<Dialog> Pending = new ConcurrentQueue<Dialog>();

        public string Title { get; private set; }
        public string Message { get; private set; }
        public IList<string> Buttons { get; private set; }
        Action<string> answer;

        internal static void Open(string title, string message, IEnumerable<string> buttons, Action<string> answer)
        {
            var dialog = new Dialog { Title = title, Message = message, Buttons = buttons.ToList(), answer = answer };
            Console.WriteLine($"[dialog] {title}{(string.IsNullOrEmpty(message) ? "" : ": " + message)} [{string.Join(" | ", dialog.Buttons)}]");
            Pending.Enqueue(dialog);
        }

        public void Answer(string button) => answer(button);
    }

    /// <summary>The phone's main thread: a queue of work that the host pumps on its own thread.</summary>
    public class MainLoop : SynchronizationContext
    {
        static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        public static Thread Thread { get; private set; }

        internal static void Install()
        {
            Thread = Thread.CurrentThread;
            SetSynchronizationContext(global::Android.App.Application.SynchronizationContext = new MainLoop());
        }

        public override void Post(SendOrPostCallback d, object state) => queue.Add(() => d(state));

        public static void Invoke(Action action) => queue.Add(action);

        /// <summary>Runs queued work until none has come for the given time, or for a second at most.</summary>
        public static void Pump(int idleMilliseconds)
        {
            var end = DateTime.UtcNow.AddSeconds(1);
            while (DateTime.UtcNow < end && queue.TryTake(out var action, idleMilliseconds))
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
            }
        }
    }

    class PlatformServices : IPlatformServices
    {
        public bool IsInvokeRequired => Thread.CurrentThread != MainLoop.Thread;
        public string RuntimePlatform => Device.Android;
        /// <summary>
        /// Fixed at Light; on Android, Xamarin.Forms reads the device's night-mode setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => MainLoop.Invoke(action);
        public Ticker CreateTicker() => new HostTicker();
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 12;
                case NamedSize.Large: return 22;
                case NamedSize.Title: return 24;
                default: return 16;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;
        /// <summary>
        /// Always throws here, where Xamarin.Forms downloads the URI over HTTP.
        /// </summary>
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException("no network");
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
        public void OpenUriAction(Uri uri) => Console.WriteLine("[open] " + uri);
        public void QuitApplication() => Environment.Exit(0);

        /// <summary>What a native view would ask for: a line of text for texts, a 40 dp touch target for controls.</summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            string text = (view as Label)?.Text ?? (view as Button)?.Text ?? (view as Entry)?.Text;
            double width = Math.Min(widthConstraint, text == null ? 40 : 8 * text.Length + 16);
            return new SizeRequest(new Size(double.IsInfinity(width) ? 40 : width, view is Label ? 20 : 40));
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => MainLoop.Invoke(() =>
            {
                if (!callback())
                    timer.Dispose();
            }), null, interval, interval);
        }
    }

    class HostTicker : Ticker
    {
        Timer timer;

        protected override void EnableTimer() =>
            timer = new Timer(_ => MainLoop.Invoke(() => SendSignals()), null, 16, 16);

        protected override void DisableTimer() => timer?.Dispose();
    }

    class HostDeviceInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(global::Android.Views.Display.WidthPixels, global::Android.Views.Display.HeightPixels);
        public override Size ScaledScreenSize => new Size(PixelScreenSize.Width / ScalingFactor, PixelScreenSize.Height / ScalingFactor);
        public override double ScalingFactor => global::Android.Views.Display.Density;
    }

    public class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}
