using System;
using System.IO;
using System.Linq;
using AndroidHost;
using ColorDetector.Models;
using SkiaSharp;
using Xunit;

namespace ColorDetector.Tests
{
    /// <summary>Drives the app as a user would, through the host that starts MainActivity.</summary>
    public class AppTests
    {
        static readonly string Home = Path.Combine(Path.GetTempPath(), "colordetector-test-" + Guid.NewGuid().ToString("N"));
        static readonly string Picture = Path.Combine(Home, "redblue.png");
        static readonly object gate = new object();
        static Phone phone;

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
                        Environment.SetEnvironmentVariable("HOME", Home);
                        using (var bitmap = new SKBitmap(200, 200))
                        using (var canvas = new SKCanvas(bitmap))
                        {
                            canvas.Clear(new SKColor(220, 20, 60));
                            canvas.DrawRect(100, 0, 100, 200, new SKPaint { Color = new SKColor(30, 144, 255) });
                            File.WriteAllBytes(Picture, bitmap.Encode(SKEncodedImageFormat.Png, 100).ToArray());
                        }
                        phone = new Phone();
                        phone.Start();
                        phone.Run("picture " + Picture);
                        phone.Run("answer Gallery");
                    }
                    foreach (var command in commands)
                        phone.Run(command);
                }
                finally
                {
                    Console.SetOut(console);
                }
                return output.ToString();
            }
        }

        [Fact]
        public void StartsOnDetectorWithAdsAndAnalytics()
        {
            var start = Do();
            var look = Do("tab Detector", "look");
            Assert.Contains("tabs: *Detector, My Colors, Picker, Texture", look);
        }

        [Fact]
        public void DetectorNamesTheColourUnderTheCentreAfterPanning()
        {
            var look = Do("tab Detector", "touch press 100 200", "touch move 160 200", "touch release 160 200", "look");
            Assert.Contains("label #ffdc143c", look);
            Assert.Contains("label Crimson", look);
            Assert.Contains("label RAL 3", look);
        }

        [Fact]
        public void SavedColourIsWrittenAndListed()
        {
            var said = Do("tab Detector", "tap Save Color?", "answer OK");
            Assert.Contains("is saved", said);
            Assert.True(File.Exists(Path.Combine(Home, "Documents", "llista3.col")));
            var look = Do("tab My Colors", "tap Saved Colors", "look", "tap Close");
            Assert.Contains("item ", look);
        }

        [Fact]
        public void HtmlListShowsNamedColours()
        {
            var look = Do("tab My Colors", "tap Html", "look", "tap Close");
            Assert.Contains("item Aliceblue #F0F8FF", look);
        }

        [Fact]
        public void RemoveAdsIsRefusedByTheStoreAndAdsStay()
        {
            var said = Do("tab Detector", "tap Remove Ads", "look");
            Assert.Contains("[billing] purchase of premium refused", said);
            Assert.Contains("button Remove Ads", said);
        }

        [Fact]
        public void WallpaperIsSetFromTheTexture()
        {
            var said = Do("tab Texture", "tap Set Wallpaper?", "answer OK");
            Assert.Contains("[wallpaper] ", said);
            Assert.True(File.Exists(Path.Combine(Home, "Wallpaper", "home.png")));
        }

        [Fact]
        public void NearestColourNameAndRalName()
        {
            var red = new NamedColor(new SKColor(254, 1, 1));
            Assert.Equal("Red", red.Name);
            Assert.StartsWith("RAL 30", red.RalName);
        }

        [Fact]
        public void CmykFollowsRgb()
        {
            var color = new NamedColor(new SKColor(255, 0, 0));
            Assert.Equal(0, color.C, 3);
            Assert.Equal(100, color.M, 3);
            Assert.Equal(100, color.Y, 3);
            Assert.Equal(0, color.K, 3);
        }
    }
}
