// The Android host: a console program that plays the phone. It starts the app's launcher activity as
// Android does (create, then resume), gives each page the phone's screen, renders AdBanners through
// their exported renderers, plays the camera and the touch screen, and lets a user drive the screens
// with typed commands (`help` lists them), from a terminal or piped in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using ColorDetector.CustomViews;
using ColorDetector.Models.Touch;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

[assembly: ResolutionGroupName("XamarinDocs")]
[assembly: ExportEffect(typeof(AndroidHost.TouchScreen), "TouchEffect")]
[assembly: ExportRenderer(typeof(CameraPreview), typeof(AndroidHost.CameraRenderer))]

namespace AndroidHost
{
    /// <summary>The TouchEffect's platform side: raises its TouchAction with the host's touches.</summary>
    public class TouchScreen : PlatformEffect<object, object>
    {
        public static readonly List<TouchScreen> Attached = new List<TouchScreen>();

        protected override void OnAttached() => Attached.Add(this);
        protected override void OnDetached() => Attached.Remove(this);

        /// <summary>
        /// Unlike Android, where a touch goes to the view under the finger, the point is not
        /// hit-tested here. It is sent to this effect's element and to the first TouchEffect on it,
        /// and the finger counts as in contact for every type but Released.
        /// </summary>
        public void Touch(long id, TouchActionType type, Point point) =>
            Element.Effects.OfType<TouchEffect>().First().OnTouchAction(Element, new TouchActionEventArgs(id, type, point, type != TouchActionType.Released));
    }

    /// <summary>The camera's renderer: gives CameraPreview its commands; the host's `frame` feeds its pictures.</summary>
    public class CameraRenderer : ViewRenderer
    {
        public CameraRenderer(Android.Content.Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<View> e)
        {
            if (e.NewElement is CameraPreview camera)
            {
                camera.CameraRun = new Command(() => Console.WriteLine("[camera] running"));
                camera.CameraStop = new Command(() => Console.WriteLine("[camera] stopped"));
                camera.CameraClick = new Command(() => Console.WriteLine("[camera] click"));
            }
        }
    }

    public class Phone : IEffectControlProvider
    {
        /// <summary>
        /// Pages are laid out at 360 by 640 units, which is the Display stub's default of 1080 by
        /// 1920 pixels divided by its density of 3; the two are not tied, so changing one leaves
        /// the other unchanged.
        /// </summary>
        public const double ScreenWidth = 360, ScreenHeight = 640;

        public FormsAppCompatActivity Activity { get; private set; }
        Page shownPage;
        readonly HashSet<Element> rendered = new HashSet<Element>();
        long touchId;

        public static void Main()
        {
            var phone = new Phone();
            phone.Start();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim() == "quit")
                    break;
                Console.WriteLine("> " + line);
                phone.Run(line);
            }
            Environment.Exit(0);
        }

        /// <summary>Finds the activity marked as main launcher and starts it.</summary>
        public void Start()
        {
            var home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            Directory.CreateDirectory(Path.Combine(home, "Documents"));
            Directory.CreateDirectory(Path.Combine(home, "Pictures"));
            var launcher = AppDomain.CurrentDomain.GetAssemblies().Concat(new[] { Assembly.Load("ColorDetector.Droid") })
                .SelectMany(a => a.GetTypes())
                .First(t => t.GetCustomAttribute<Android.App.ActivityAttribute>()?.MainLauncher == true);
            Activity = (FormsAppCompatActivity)Activity_(launcher);
            // Android also runs OnStart between these two calls; here only OnCreate, with a null
            // bundle as on a fresh launch, and OnResume run.
            Activity.PerformCreate(null);
            Activity.PerformResume();
            Settle();
        }

        static object Activity_(Type type) => System.Activator.CreateInstance(type);

        /// <summary>Pool threads at work; a command's background work (as the stats scan) is waited for, 3 s at most
        /// (a page's own loop, as FilterLab's, works as long as the page is open).</summary>
        public static int Busy()
        {
            System.Threading.ThreadPool.GetMaxThreads(out var max, out _);
            System.Threading.ThreadPool.GetAvailableThreads(out var free, out _);
            return max - free;
        }

        /// <summary>Runs the main loop until it is idle and no more pool threads work than before the command,
        /// then lays out and shows the current page.</summary>
        public void Settle(int busy = int.MaxValue, int idle = 150)
        {
            var end = DateTime.UtcNow.AddSeconds(3);
            // At least two passes run, and with the default busy of int.MaxValue that is all.
            // After a command, passes go on while more pool threads work than before it, so a
            // page's own endless loop keeps this going for the full 3 s.
            for (int i = 0; i < 2 || Busy() > busy && DateTime.UtcNow < end; i++)
            {
                MainLoop.Pump(idle);
                var page = CurrentPage;
                if (page != shownPage)
                {
                    shownPage?.SendDisappearing();
                    shownPage = page;
                    page.Layout(new Rectangle(0, 0, ScreenWidth, ScreenHeight));
                    Render(page);
                    page.SendAppearing();
                }
                else
                {
                    page.Layout(new Rectangle(0, 0, ScreenWidth, ScreenHeight));
                    Render(page);
                }
            }
            MainLoop.Pump(idle);
        }

        public Page CurrentPage
        {
            get
            {
                Page page = Application.Current.MainPage;
                var modal = page.Navigation.ModalStack.LastOrDefault();
                page = modal ?? page;
                while (true)
                {
                    if (page is NavigationPage nav)
                        page = nav.CurrentPage;
                    else if (page is Shell shell)
                    {
                        if (shell.Navigation.ModalStack.Count > 0)
                            page = shell.Navigation.ModalStack.Last();
                        else
                            return ((IShellContentController)shell.CurrentItem.CurrentItem.CurrentItem).GetOrCreateContent();
                    }
                    else
                        return page;
                }
            }
        }

        /// <summary>What Android's renderers would do for the app's own views.</summary>
        static readonly PropertyInfo platformEnabled = typeof(VisualElement).GetProperty("IsPlatformEnabled");

        void Render(Element root)
        {
            foreach (var element in Descendants(Application.Current.MainPage).Concat(Descendants(root)).OfType<VisualElement>().ToList())
            {
                if (!rendered.Add(element))
                    continue;
                // Android gives every element a renderer; here each element is handled once per
                // run, and only those whose registered handler is a ViewRenderer get one, so other
                // views have no platform side.
                platformEnabled.SetValue(element, true);
                element.EffectControlProvider = this;
                var handler = Registrar.Registered.GetHandlerType(element.GetType());
                if (handler != null && typeof(ViewRenderer).IsAssignableFrom(handler))
                    ((ViewRenderer)System.Activator.CreateInstance(handler, Activity)).SetElement((View)element);
            }
        }

        void IEffectControlProvider.RegisterEffect(Effect effect)
        {
        }

        public static IEnumerable<Element> Descendants(Element root)
        {
            yield return root;
            IEnumerable<Element> children = ((IElementController)root).LogicalChildren;
            if (root is ContentView cv && cv.Content != null && !children.Contains(cv.Content))
                children = children.Concat(new[] { cv.Content });
            foreach (var child in children)
                foreach (var e in Descendants(child))
                    yield return e;
        }

        static bool Shown(Element e)
        {
            for (; e != null; e = e.Parent)
                if (e is VisualElement v && !v.IsVisible)
                    return false;
            return true;
        }

        IEnumerable<Element> Visible => Descendants(CurrentPage).Where(Shown);

        public void Run(string line)
        {
            var busy = Busy();
            var words = line.Trim().Split(new[] { ' ' }, 2);
            var arg = words.Length > 1 ? words[1].Trim() : "";
            try
            {
                switch (words[0])
                {
                    case "look": Look(); break;
                    case "tap": Tap(arg); break;
                    case "type": Input<Entry>(arg, (e, v) => e.Text = v); break;
                    case "set": Input<View>(arg, Set); break;
                    case "tab": Tab(arg); break;
                    case "back": Back(); break;
                    case "answer": Answer(arg); break;
                    case "picture": Environment.SetEnvironmentVariable("PHONE_PICTURE", arg == "none" ? null : Path.GetFullPath(arg)); break;
                    case "touch": Touch(arg); break;
                    case "frame": Visible.OfType<CameraPreview>().First().PictureTaken(File.ReadAllBytes(arg)); break;
                    case "wait": System.Threading.Thread.Sleep(int.Parse(arg)); break;
                    case "": break;
                    default:
                        Console.WriteLine("commands: look | tap TEXT[#N] | type N TEXT | set N VALUE | tab TITLE | back | answer BUTTON | picture FILE|none | touch press|move|release X Y | frame FILE | wait MS | quit");
                        break;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("[error] " + e.Message);
            }
            Settle(busy);
        }

        void Look()
        {
            var page = CurrentPage;
            Console.WriteLine($"[page] {page.GetType().Name}" + (Application.Current.MainPage is NavigationPage n && n.CurrentPage is Shell s
                ? " tabs: " + string.Join(", ", s.CurrentItem.Items.Select(t => (t == s.CurrentItem.CurrentItem ? "*" : "") + t.Title)) : ""));
            int entry = 0, input = 0;
            foreach (var e in Visible)
            {
                switch (e)
                {
                    case Label l when !string.IsNullOrEmpty(l.Text): Console.WriteLine("  label " + l.Text); break;
                    case Button b: Console.WriteLine($"  button {b.Text}" + (b.IsEnabled ? "" : " (disabled)")); break;
                    case Entry en: Console.WriteLine($"  entry {++entry}: {en.Text}"); break;
                    case Slider sl: Console.WriteLine($"  slider {++input}: {sl.Value}"); break;
                    case Stepper st: Console.WriteLine($"  stepper {++input}: {st.Value}"); break;
                    case BoxView bv: Console.WriteLine($"  colour {Hex(bv.Color == Color.Default ? bv.BackgroundColor : bv.Color)}"); break;
                    case ItemsView iv: ListItems(iv); break;
                }
            }
            if (Dialog.Pending.TryPeek(out var d))
                Console.WriteLine($"[dialog] {d.Title} {d.Message} [{string.Join(" | ", d.Buttons)}]");
        }

        static string Hex(Color c) => $"#{(int)(c.R * 255):X2}{(int)(c.G * 255):X2}{(int)(c.B * 255):X2}";

        static IEnumerable<(object item, string text)> Items(ItemsView view)
        {
            foreach (var item in (view.ItemsSource as IEnumerable)?.Cast<object>().ToList() ?? new List<object>())
            {
                var content = (Element)view.ItemTemplate.CreateContent();
                content.BindingContext = item;
                var texts = Descendants(content).OfType<Label>().Select(l => l.Text)
                    .Concat(Descendants(content).OfType<BoxView>().Select(b => Hex(b.BackgroundColor)));
                yield return (item, string.Join(" ", texts));
            }
        }

        static void ListItems(ItemsView view)
        {
            var items = Items(view).ToList();
            foreach (var (item, text) in items.Take(40))
                Console.WriteLine((view is SelectableItemsView s && s.SelectedItem == item ? "  *item " : "  item ") + text);
            if (items.Count > 40)
                Console.WriteLine($"  ... {items.Count - 40} more items ({items.Count} in all)");
        }

        void Tap(string text)
        {
            int nth = 1;
            var hash = text.LastIndexOf('#');
            if (hash > 0 && int.TryParse(text.Substring(hash + 1), out nth))
                text = text.Substring(0, hash);
            var button = Visible.OfType<Button>().Where(b => string.Equals(b.Text, text, StringComparison.OrdinalIgnoreCase)).Skip(nth - 1).FirstOrDefault();
            if (button != null)
            {
                if (button.IsEnabled)
                    ((IButtonController)button).SendClicked();
                else
                    Console.WriteLine("[error] disabled");
                return;
            }
            foreach (var view in Visible.OfType<SelectableItemsView>())
            {
                var match = Items(view).FirstOrDefault(i => i.text.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0);
                if (match.item != null)
                {
                    view.SelectedItem = match.item;
                    return;
                }
            }
            var tapped = Visible.OfType<View>().SelectMany(v => v.GestureRecognizers.OfType<TapGestureRecognizer>()).FirstOrDefault();
            if (text == "colour" && tapped != null)
                tapped.Command.Execute(tapped.CommandParameter);
            else
                Console.WriteLine("[error] nothing to tap: " + text);
        }

        void Input<T>(string arg, Action<T, string> apply) where T : View
        {
            var parts = arg.Split(new[] { ' ' }, 2);
            var views = Visible.OfType<T>().Where(v => v is Entry || v is Slider || v is Stepper).ToList();
            apply(views[int.Parse(parts[0]) - 1], parts.Length > 1 ? parts[1] : "");
        }

        static void Set(View view, string value)
        {
            var number = double.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
            if (view is Slider s) s.Value = number;
            if (view is Stepper st) st.Value = number;
        }

        void Tab(string title)
        {
            var shell = (Shell)Descendants(Application.Current.MainPage).First(e => e is Shell);
            shell.CurrentItem.CurrentItem = shell.CurrentItem.Items.First(t => string.Equals(t.Title, title, StringComparison.OrdinalIgnoreCase));
        }

        void Back()
        {
            // With no modal page open this does nothing, whereas Android's back key would pop a
            // NavigationPage or leave the app.
            var nav = Application.Current.MainPage.Navigation;
            var shell = Descendants(Application.Current.MainPage).OfType<Shell>().FirstOrDefault();
            if (shell != null && shell.Navigation.ModalStack.Count > 0)
                nav = shell.Navigation;
            // As Android's back key: the top modal page may handle it, else it is closed.
            if (nav.ModalStack.Count > 0 && !nav.ModalStack.Last().SendBackButtonPressed())
                nav.PopModalAsync();
        }

        void Answer(string button)
        {
            // Waits up to 20 pumps of 100 ms, 2 s in all, for the app to open a dialog; a button
            // name that matches none is answered with null.
            for (int i = 0; i < 20 && Dialog.Pending.IsEmpty; i++)
                MainLoop.Pump(100);
            if (!Dialog.Pending.TryDequeue(out var dialog))
            {
                Console.WriteLine("[error] no dialog open");
                return;
            }
            var chosen = dialog.Buttons.FirstOrDefault(b => string.Equals(b, button, StringComparison.OrdinalIgnoreCase));
            dialog.Answer(chosen);
        }

        void Touch(string arg)
        {
            var parts = arg.Split(' ');
            var type = parts[0] == "press" ? TouchActionType.Pressed : parts[0] == "move" ? TouchActionType.Moved : TouchActionType.Released;
            var visible = Visible.ToList();
            var screen = TouchScreen.Attached.First(s => visible.Contains(s.Element));
            if (type == TouchActionType.Pressed)
                touchId++;
            screen.Touch(touchId, type, new Point(double.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture), double.Parse(parts[2], System.Globalization.CultureInfo.InvariantCulture)));
        }
    }
}
