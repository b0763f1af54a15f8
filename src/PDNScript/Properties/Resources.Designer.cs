using System.Drawing;
using System.Globalization;
using System.Resources;

namespace PDNScriptor.Properties
{
    /// <summary>
    /// Strongly typed access to the images in Resources.resx.
    /// </summary>
    internal static class Resources
    {
        private static ResourceManager resourceManager;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceManager == null)
                {
                    resourceManager = new ResourceManager("PDNScriptor.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceManager;
            }
        }

        internal static CultureInfo Culture { get; set; }

        internal static Bitmap PDNScriptor16
        {
            get { return (Bitmap)ResourceManager.GetObject("PDNScriptor16", Culture); }
        }

        internal static Bitmap PDNScriptor16new
        {
            get { return (Bitmap)ResourceManager.GetObject("PDNScriptor16new", Culture); }
        }
    }
}
