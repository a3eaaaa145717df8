using System;
using ColorDetector.Models;

namespace ColorDetector.ViewModels
{

    /// <summary>
    /// Global bitmap singleton class.
    /// </summary>
    public class GlobalBitmap
    {
        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <value>The instance.</value>
        public static GlobalBitmap Instance { get { return lazy.Value; } }

        private GlobalBitmap()
        {
        }

        /// <summary>
        /// Gets or sets the touch manipulation bitmap.
        /// </summary>
        /// <value>The touch manipulation bitmap.</value>
        public TouchManipulationBitmap TouchManipulationBitmap { get; set; }

        private static readonly Lazy<GlobalBitmap> lazy = new Lazy<GlobalBitmap>(() => new GlobalBitmap());
    }
}
