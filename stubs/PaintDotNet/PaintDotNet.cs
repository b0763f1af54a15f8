// A stand-in for the host program's plugin API: the pixel, surface and plugin-info types that
// the plugin calls. The real host is not rebuilt; see README.md.
using System;
using System.Drawing;

namespace PaintDotNet
{
    public struct ColorBgra
    {
        public byte B;
        public byte G;
        public byte R;
        public byte A;

        public static ColorBgra FromBgra(byte b, byte g, byte r, byte a)
        {
            return new ColorBgra { B = b, G = g, R = r, A = a };
        }
    }

    /// <summary>
    /// A width by height grid of pixels, stored row by row.
    /// </summary>
    public class Surface
    {
        private readonly ColorBgra[] pixels;

        public Surface(int width, int height)
        {
            Width = width;
            Height = height;
            pixels = new ColorBgra[width * height];
        }

        public int Width { get; private set; }
        public int Height { get; private set; }
        public Size Size { get { return new Size(Width, Height); } }

        public ColorBgra this[int x, int y]
        {
            get { return pixels[Index(x, y)]; }
            set { pixels[Index(x, y)] = value; }
        }

        /// <summary>
        /// Copies the part of source that overlaps this surface, from the top left corner.
        /// </summary>
        public void CopySurface(Surface source)
        {
            for (int y = 0; y < Math.Min(Height, source.Height); ++y)
                for (int x = 0; x < Math.Min(Width, source.Width); ++x)
                    this[x, y] = source[x, y];
        }

        private int Index(int x, int y)
        {
            if (x < 0 || y < 0 || x >= Width || y >= Height)
                throw new IndexOutOfRangeException("(" + x + ", " + y + ") is outside the " + Width + "x" + Height + " surface");
            return y * Width + x;
        }
    }

    public class PdnRegion
    {
        private readonly Rectangle bounds;

        public PdnRegion(Rectangle rect)
        {
            bounds = rect;
        }

        public Rectangle GetBoundsInt()
        {
            return bounds;
        }
    }

    public class RenderArgs
    {
        public RenderArgs(Surface surface)
        {
            Surface = surface;
        }

        public Surface Surface { get; private set; }
        public Size Size { get { return Surface.Size; } }
    }

    public interface IPluginSupportInfo
    {
        string Author { get; }
        string Copyright { get; }
        string DisplayName { get; }
        Version Version { get; }
        Uri WebsiteUri { get; }
    }

    /// <summary>
    /// Names the class that tells the host who made a plugin.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class PluginSupportInfoAttribute : Attribute
    {
        public PluginSupportInfoAttribute(Type providerType)
        {
            ProviderType = providerType;
        }

        public Type ProviderType { get; private set; }
        public string DisplayName { get; set; }
    }
}
