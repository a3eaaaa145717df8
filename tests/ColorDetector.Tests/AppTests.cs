using System;
using System.IO;
using System.Linq;
using AndroidHost;
using ColorDetector.Models;
using SkiaSharp;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Internals;
using Xunit;

namespace ColorDetector.Tests
{
    public class AppTests
    {
        [Fact]
        public void NearestColourNameAndRalName()
        {
            var red = new NamedColor(new SKColor(254, 1, 1));
            Assert.Equal("Red", red.Name);
            Assert.StartsWith("RAL 30", red.RalName);
        }
    }
}
