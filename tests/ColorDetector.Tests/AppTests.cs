/*
 * The tests start one shared phone on first use and drive it with text commands, capturing
 * everything printed to the console. Before the phone starts, HOME is pointed at a fresh temp
 * folder that holds two generated pictures: a red/blue split and a plain green. Tests read that
 * printed output (look dumps and ad, analytics, billing and dialog lines), the files written under
 * Home, and the threads on which view-model events fire. The phone and its state carry over
 * between tests, so tests that change the picture or the detector settings begin with Reload or
 * restore the picture afterwards. The last few tests call model classes directly without the
 * phone.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Threading;
using AndroidHost;
using ColorDetector.Models;
using ColorDetector.Models.Touch;
using ColorDetector.ViewModels;
using SkiaSharp;
using Xunit;

namespace ColorDetector.Tests
{
    /// <summary>Drives the app as a user would, through the host that starts MainActivity.</summary>
    public class AppTests
    {
        /// <summary>
        /// A new GUID per run keeps files from earlier runs out of the folder counts and file reads
        /// below.
        /// </summary>
        static readonly string Home = Path.Combine(Path.GetTempPath(), "colordetector-test-" + Guid.NewGuid().ToString("N"));
        static readonly string Picture = Path.Combine(Home, "redblue.png");
        static readonly string Green = Path.Combine(Home, "green.png");
        /// <summary>
        /// Serialises every use of the shared phone and of the process-wide Console.Out swap in Do.
        /// </summary>
        static readonly object gate = new object();
        static Phone phone;
        /// <summary>
        /// Startup output is captured only once, during the first Do call of the run, so tests
        /// check it here rather than in their own output.
        /// </summary>
        static string started;

        /// <summary>The picture again from the gallery, with the detection radius back at 2.</summary>
        static readonly string[] Reload = { "tab Detector", "tap Change Image", "answer Gallery", "set 1 2" };

        /// <summary>
        /// Runs the commands on the shared phone and returns what they printed; on the very first
        /// call the text also includes startup.
        /// </summary>
        static string Do(params string[] commands)
        {
            lock (gate)
            {
                var output = new StringWriter();
                var console = Console.Out;
                Console.SetOut(output);
                try
                {
                    if (phone == null)
                    {
                        Directory.CreateDirectory(Home);
                        // Set before the phone starts, so the folders the tests read later
                        // (Pictures, Wallpaper, Shared) are under Home.
                        Environment.SetEnvironmentVariable("HOME", Home);
                        using (var bitmap = new SKBitmap(200, 200))
                        using (var canvas = new SKCanvas(bitmap))
                        {
                            // Fills with crimson (220,20,60); the rectangle at x 100 with width
                            // 100 then covers the right half with (30,144,255).
                            canvas.Clear(new SKColor(220, 20, 60));
                            canvas.DrawRect(100, 0, 100, 200, new SKPaint { Color = new SKColor(30, 144, 255) });
                            File.WriteAllBytes(Picture, bitmap.Encode(SKEncodedImageFormat.Png, 100).ToArray());
                            // Reuses the same 200×200 bitmap for an all-green (34,139,34) picture,
                            // which is #ff228b22 as a hex label.
                            bitmap.Erase(new SKColor(34, 139, 34));
                            File.WriteAllBytes(Green, bitmap.Encode(SKEncodedImageFormat.Png, 100).ToArray());
                        }
                        phone = new Phone();
                        phone.Start();
                        // The picture is given first, so the Gallery answer that follows opens it.
                        phone.Run("picture " + Picture);
                        phone.Run("answer Gallery");
                        started = output.ToString();
                    }
                    foreach (var command in commands)
                        phone.Run(command);
                }
                finally
                {
                    // Restored in finally so a failing command doesn't leave the console captured
                    // for later tests.
                    Console.SetOut(console);
                }
                return output.ToString();
            }
        }

        /// <summary>
        /// Puts a fixed sequence such as Reload before the test's own commands.
        /// </summary>
        static string Do(string[] first, params string[] commands) => Do(first.Concat(commands).ToArray());

        /// <summary>The hex label of the colour shown.</summary>
        static string Hex(string look) => Regex.Matches(look, @"label (#ff[0-9a-f]{6})").Last().Groups[1].Value;

        /// <summary>
        /// Returns an empty array while the folder doesn't exist yet, so a count taken before the
        /// first save is 0.
        /// </summary>
        static string[] Files(string folder) =>
            Directory.Exists(Path.Combine(Home, folder)) ? Directory.GetFiles(Path.Combine(Home, folder)) : new string[0];

        [Fact]
        public void StartsOnDetectorWithAdsAndAnalytics()
        {
            var look = Do("tab Detector", "look");
            Assert.Contains("tabs: *Detector, My Colors, Picker, Texture", look);
            Assert.Contains("[ad] app-open", started);
            Assert.Contains("shown", started);
            Assert.Contains("[ad] banner", started);
            Assert.Contains("[analytics] DetectorPage", started);
        }

        [Fact]
        public void DetectorNamesTheColourUnderTheCentreAfterPanning()
        {
            Do(Reload);
            // The view model is taken from the page on screen, so events can be watched directly.
            var detector = (ColorDetectorViewModel)phone.CurrentPage.BindingContext;
            var threads = new List<Thread>();
            PropertyChangedEventHandler changed = (s, e) => threads.Add(Thread.CurrentThread);
            detector.NamedColor.PropertyChanged += changed;
            // Dragging 60 to the right brings the crimson half under the point being read.
            var look = Do("touch press 100 200", "touch move 160 200", "touch release 160 200", "look");
            detector.NamedColor.PropertyChanged -= changed;
            Assert.NotEmpty(threads);
            // Every PropertyChanged must arrive on the thread running the commands, not on a timer
            // or worker thread.
            Assert.All(threads, t => Assert.Same(Thread.CurrentThread, t));
            Assert.Contains("label #ffdc143c", look);
            Assert.Contains("label Crimson", look);
            Assert.Contains("label RAL 3", look);
        }

        [Fact]
        public void DetectorRadiusAndZoomChangeTheColourAndCancelKeepsIt()
        {
            // After a 10-pixel pan the point read is near the red/blue boundary, so setting
            // control 1 to 40 and then pressing the second + button changes the averaged colour,
            // and + zooms and changes it again.
            var small = Hex(Do(Reload, "touch press 100 200", "touch move 110 200", "touch release 110 200", "set 1 40", "look"));
            var larger = Hex(Do("tap +#2", "look"));
            Assert.NotEqual(small, larger);
            var zoomed = Hex(Do("tap +", "look"));
            Assert.NotEqual(larger, zoomed);
            // picture none makes the gallery return nothing, as a cancelled pick does; the colour
            // must stay, and the red/blue picture is given back for later tests.
            var cancelled = Hex(Do("picture none", "tap Change Image", "answer Gallery", "look", "picture " + Picture));
            Assert.Equal(zoomed, cancelled);
        }

        [Fact]
        public void LiveCameraFramesSetTheColour()
        {
            var look = Do("tab Detector", "tap Change Image", "answer Live", "frame " + Green, "look");
            // Reloads straight away so later tests don't run on the live camera.
            Do(Reload);
            Assert.Contains("[camera] running", look);
            Assert.Contains("label #ff228b22", look);
            Assert.Contains("label Forestgreen", look);
        }

        [Fact]
        public void SavedColourIsWrittenAndListedAfterARestart()
        {
            var said = Do("tab Detector", "tap Save Color?", "answer OK");
            var saved = Session.Instance.SavedColorsManagement.ColorsList[0];
            Assert.Contains(saved.Name + " is saved.", said);
            // A new SavedColorsManagement stands for the restart; it must find the same colour.
            Assert.Equal(saved.Hex, new SavedColorsManagement().ColorsList[0].Hex);
            var look = Do("tab My Colors", "tap Saved Colors", "look", "tap Close");
            Assert.Contains("item " + saved.Name, look);
        }

        [Fact]
        public void FilterLabAppliesToTheDetectorsPictureAndCancelLeavesIt()
        {
            var cancelled = Do(Reload, "tap ...", "answer Edit Image", "set 8 120", "tap Random", "look", "tap Cancel", "tap ...", "answer Stats", "look", "back");
            // Random must have moved at least one of the hue, saturation and brightness controls
            // away from 0, while Cancel leaves the stats untouched.
            Assert.DoesNotContain("Hue: 000\n  stepper 1: 0\n  slider 2: 0\n  label Saturation: 000\n  stepper 3: 0\n  slider 4: 0\n  label Brightness: 000", cancelled);
            Assert.Contains("Max: 220", cancelled);
            // Red 30..220 mapped onto 30..120: 220 → 119, 30 → 28 after the hue round trip.
            var applied = Do("tap ...", "answer Edit Image", "set 8 120", "tap Apply", "tap ...", "answer Stats", "look", "back");
            Assert.Contains("Max: 119", applied);
            Assert.DoesNotContain("Max: 220", applied);
            // The back key cancels: the page closes and its loop ends.
            var busy = Phone.Busy();
            Assert.Contains("[page] ColorDetectorPage", Do(Reload, "tap ...", "answer Edit Image", "back", "look"));
            Assert.True(SpinWait.SpinUntil(() => Phone.Busy() <= busy, 3000));
            // A picture of one colour keeps its colour.
            var uniform = Do("picture " + Green, "tap Change Image", "answer Gallery", "tap ...", "answer Edit Image", "tap Apply",
                "tap ...", "answer Stats", "look", "back", "picture " + Picture);
            Do(Reload);
            Assert.Contains("Max: 139", uniform);
        }

        [Fact]
        public void FormulaPageHasItsOwnRadiusAndGoesBack()
        {
            var busy = Phone.Busy();
            // Control 3 of the formula page gets radius 30, so the second + button must change
            // C(R) without touching the detector.
            var before = Do(Reload, "tap ...", "answer Formula", "set 3 30", "look");
            var after = Do("tap +#2", "look");
            Assert.Contains("[page] FormulaPage", after);
            Assert.NotEqual(Regex.Match(before, @"label C\(R\): \S+").Value, Regex.Match(after, @"label C\(R\): \S+").Value);
            Assert.Contains("[page] ColorDetectorPage", Do("tap Back", "look"));
            Assert.True(SpinWait.SpinUntil(() => Phone.Busy() <= busy, 3000));
            // The phone's back key closes it too, and its loop ends as well.
            Assert.Contains("[page] ColorDetectorPage", Do("tap ...", "answer Formula", "back", "look"));
            Assert.True(SpinWait.SpinUntil(() => Phone.Busy() <= busy, 3000));
        }

        [Fact]
        public void StatsPageCountsThePicture()
        {
            var look = Do(Reload, "tap ...", "answer Stats", "look", "back");
            // Red channel: half 220 and half 30 gives mean 125; green (20+144)/2 = 82; blue
            // (60+255)/2 = 157.5.
            Assert.Contains("Mean: 125.0\n  label Max: 220\n  label Min: 30", look);
            Assert.Contains("Mean: 82.0\n  label Max: 144\n  label Min: 20", look);
            Assert.Contains("Mean: 157.5\n  label Max: 255\n  label Min: 60", look);
        }

        [Fact]
        public void MoreMenuSavesTheImageAndSetsTheWallpaper()
        {
            // Counted before saving, so exactly one new file is expected whatever earlier tests
            // left.
            var before = Files(Path.Combine("Pictures", "RGBColorDetector")).Length;
            var said = Do("tab Detector", "tap ...", "answer Save Image?", "answer OK", "tap ...", "answer Set Wallpaper?", "answer OK");
            Assert.Contains("Image Saved.", said);
            Assert.Contains("Wallpaper is set.", said);
            Assert.Equal(before + 1, Files(Path.Combine("Pictures", "RGBColorDetector")).Length);
            // The wallpaper keeps the 200-pixel width of the detector's picture.
            Assert.Equal(200, SKBitmap.Decode(Path.Combine(Home, "Wallpaper", "home.png")).Width);
        }

        [Fact]
        public void RemoveAdsIsRefusedByTheStoreAndAdsStay()
        {
            var said = Do("tab Detector", "tap Remove Ads", "look");
            // The store refuses, so the Remove Ads button must still be shown.
            Assert.Contains("[billing] purchase of premium refused", said);
            Assert.Contains("button Remove Ads", said);
        }

        [Fact]
        public void ListsShowNamedColours()
        {
            Do("tab My Colors");
            var lists = (SavedColorsViewModel)phone.CurrentPage.BindingContext;
            var threads = new List<Thread>();
            NotifyCollectionChangedEventHandler changed = (s, e) => threads.Add(Thread.CurrentThread);
            lists.ColorsList.CollectionChanged += changed;
            // The four lists are opened in turn, and each is closed before the next one opens.
            var look = Do("tap Html", "look", "tap Close", "tap RAL", "look", "tap Close",
                "tap Flat UI", "look", "tap Close", "tap All Colors", "look", "tap Close");
            lists.ColorsList.CollectionChanged -= changed;
            // CollectionChanged is checked the same way as PropertyChanged above: only on the
            // command thread.
            Assert.All(threads, t => Assert.Same(Thread.CurrentThread, t));
            Assert.Contains("item Aliceblue #F0F8FF", look);
            Assert.Contains("item Green beige #CDBA88", look);
            Assert.Contains("item Turquoise #1ABC9C", look);
            Assert.Contains("item Black #000000", look);
        }

        [Fact]
        public void MyColorsSavesFromAListExportsAndRemoves()
        {
            var saved = Do("tab My Colors", "tap Html", "tap Aqua", "tap Save Color?", "answer OK", "tap Close", "tap Saved Colors", "look");
            Assert.Contains("Aqua is saved.", saved);
            Assert.Contains("item Aqua #00FFFF", saved);
            var exported = Do("tap Export", "answer CSV File");
            Assert.Contains("[share]", exported);
            // Aqua is written as its red, green and blue values, 0, 255 and 255.
            Assert.Contains("0 , 255 , 255", File.ReadAllText(Path.Combine(Home, "Shared", "colors.csv")));
            var removed = Do("tap Aqua", "tap Remove", "look", "tap Close");
            Assert.DoesNotContain("item Aqua", removed);
        }

        [Fact]
        public void PickerKeepsItsValuesInStep()
        {
            string look = Do("tab Picker", "look"), hex = Hex(look);
            // Reads n from "R: n /".
            int Red(string text) => int.Parse(Regex.Match(text, @"label R: (\d+) /").Groups[1].Value);
            var red = Do("tap +", "look");
            Assert.Equal(Red(look) + 1, Red(red));
            // After "#ff", characters 3 and 4 are the red byte, so a red of 220 must show "dc".
            Assert.Equal(Red(red).ToString("x2"), Hex(red).Substring(3, 2));
            // The 4th, 6th and 12th + buttons must each change the hex, and red must stay in step
            // with it.
            foreach (var button in new[] { "+#4", "+#6", "+#12" })
            {
                var changed = Do("tap " + button, "look");
                Assert.NotEqual(hex, Hex(changed));
                Assert.Equal(Red(changed).ToString("x2"), Hex(changed).Substring(3, 2));
                hex = Hex(changed);
            }
            var random = Do("tap Random", "look", "tap Save Color?", "answer OK");
            Assert.NotEqual(hex, Hex(random));
            Assert.Contains("is saved.", random);
        }

        [Fact]
        public void TextureGridIsPaintedAndSetAsWallpaper()
        {
            var look = Do("tab Texture", "tap +", "tap +#2", "tap Picker", "tap Random", "tap Close", "look");
            // Rows reads 4 and Column reads 3 after the two + presses.
            Assert.Contains("label Rows\n  label 4", look);
            Assert.Contains("label Column\n  label 3", look);
            // The random colour chosen in the picker, as printed by look.
            var chosen = SKColor.Parse(Regex.Match(look, @"colour (#\w+)").Groups[1].Value);
            // A tap at (60,60) paints the top-left cell with the chosen colour before saving and
            // setting it as the wallpaper.
            var said = Do("touch press 60 60", "touch release 60 60", "tap Save Image?", "answer OK", "tap Set Wallpaper?", "answer OK");
            Assert.Contains("Image Saved.", said);
            Assert.Contains("[wallpaper] ", said);
            using (var wallpaper = SKBitmap.Decode(Path.Combine(Home, "Wallpaper", "home.png")))
            {
                Assert.Equal((750, 1000), (wallpaper.Width, wallpaper.Height));
                // Pixel (125,125) lies in the painted cell, and (375,125) lies in a cell that is
                // still white.
                Assert.Equal(chosen, wallpaper.GetPixel(125, 125));
                Assert.Equal(SKColors.White, wallpaper.GetPixel(375, 125));
            }
        }

        [Fact]
        public void TwoFingersZoomAboutTheirMidpointAndPanWithoutZoom()
        {
            var manager = new TouchManipulationManager();
            // The moving finger goes from 100 to 200 with the pivot at 0: twice the size, midpoint 50 → 100.
            var pinch = manager.TwoFingerManipulate(new SKPoint(100, 0), new SKPoint(200, 0), new SKPoint(0, 0), new SKPoint(0, 0));
            Assert.Equal(2, pinch.ScaleX);
            Assert.Equal(new SKPoint(100, 0), pinch.MapPoint(new SKPoint(50, 0)));
            // Both fingers 10 to the right: a pan alone.
            var pan = manager.TwoFingerManipulate(new SKPoint(100, 0), new SKPoint(110, 0), new SKPoint(10, 0), new SKPoint(0, 0));
            Assert.Equal(1, pan.ScaleX);
            Assert.Equal(new SKPoint(10, 0), pan.MapPoint(new SKPoint(0, 0)));
        }

        [Fact]
        public void NearestColourNameAndRalName()
        {
            var red = new NamedColor(new SKColor(254, 1, 1));
            // (254,1,1) is nearest to pure red among the named colours.
            Assert.Equal("Red", red.Name);
            Assert.StartsWith("RAL 30", red.RalName);
        }

        [Fact]
        public void ColourSpacesFollowEachOther()
        {
            var color = new NamedColor(new SKColor(255, 0, 0));
            // Pure red gives CMYK 0/100/100/0, and in HSL a saturation of 100 and a lightness of
            // 50.
            Assert.Equal((0, 100, 100, 0), ((int)color.C, (int)color.M, (int)color.Y, (int)color.K));
            Assert.Equal((100, 50), ((int)color.Sat, (int)color.Lum));
            // Each setter changes the hex: hue 120 gives green, lightness 25 gives 0x7f (127), K
            // 75 leaves 25% of 255, which is 0x3f (63), and a value of 50 brings back 0x7f.
            color.Hue = 120;
            Assert.Equal("#ff00ff00", color.Hex);
            color.Lum = 25;
            Assert.Equal("#ff007f00", color.Hex);
            color.K = 75;
            Assert.Equal("#ff003f00", color.Hex);
            color.Val = 50;
            Assert.Equal("#ff007f00", color.Hex);
        }
    }
}
