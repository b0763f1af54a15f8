using PaintDotNet;
using Xunit;

// The editor and its forms share static state and one script file, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PDNScript.Tests
{
    internal static class Images
    {
        public static Surface Pixel(byte b, byte g, byte r, byte a)
        {
            var surface = new Surface(1, 1);
            surface[0, 0] = ColorBgra.FromBgra(b, g, r, a);
            return surface;
        }

        public static string Bgra(ColorBgra c)
        {
            return c.B + "," + c.G + "," + c.R + "," + c.A;
        }
    }
}
