// A stand-in for the host program's plugin API: the layer blend modes and the op that composites
// one pixel over another. The real host is not rebuilt; see README.md.
using System;
using PaintDotNet.Rendering;

namespace PaintDotNet
{
    public enum LayerBlendMode
    {
        Normal,
        Multiply,
        Additive,
        ColorBurn,
        ColorDodge,
        Reflect,
        Glow,
        Overlay,
        Difference,
        Negation,
        Lighten,
        Darken,
        Screen,
        Xor
    }

    public static class LayerBlendModeUtil
    {
        public static CompositionOp CreateCompositionOp(LayerBlendMode mode, byte opacity)
        {
            return new CompositionOp(mode, opacity);
        }
    }
}

namespace PaintDotNet.Rendering
{
    /// <summary>
    /// Blends each colour channel of top onto bottom with the mode's formula, then mixes the
    /// result over bottom by top's alpha scaled by the opacity.
    /// </summary>
    public class CompositionOp
    {
        private readonly LayerBlendMode mode;
        private readonly byte opacity;

        public CompositionOp(LayerBlendMode mode, byte opacity)
        {
            this.mode = mode;
            this.opacity = opacity;
        }

        public ColorBgra Apply(ColorBgra bottom, ColorBgra top)
        {
            int alpha = top.A * opacity / 255;
            return ColorBgra.FromBgra(
                Mix(bottom.B, Blend(bottom.B, top.B), alpha),
                Mix(bottom.G, Blend(bottom.G, top.G), alpha),
                Mix(bottom.R, Blend(bottom.R, top.R), alpha),
                (byte)(bottom.A + (255 - bottom.A) * alpha / 255));
        }

        private static byte Mix(int bottom, int blended, int alpha)
        {
            return (byte)(bottom + (blended - bottom) * alpha / 255);
        }

        private int Blend(int b, int t)
        {
            switch (mode)
            {
                case LayerBlendMode.Multiply: return b * t / 255;
                case LayerBlendMode.Additive: return Math.Min(255, b + t);
                case LayerBlendMode.ColorBurn: return t == 0 ? 0 : Math.Max(0, 255 - (255 - b) * 255 / t);
                case LayerBlendMode.ColorDodge: return t == 255 ? 255 : Math.Min(255, b * 255 / (255 - t));
                case LayerBlendMode.Reflect: return t == 255 ? 255 : Math.Min(255, b * b / (255 - t));
                case LayerBlendMode.Glow: return b == 255 ? 255 : Math.Min(255, t * t / (255 - b));
                case LayerBlendMode.Overlay: return b < 128 ? 2 * b * t / 255 : 255 - 2 * (255 - b) * (255 - t) / 255;
                case LayerBlendMode.Difference: return Math.Abs(b - t);
                case LayerBlendMode.Negation: return 255 - Math.Abs(255 - b - t);
                case LayerBlendMode.Lighten: return Math.Max(b, t);
                case LayerBlendMode.Darken: return Math.Min(b, t);
                case LayerBlendMode.Screen: return 255 - (255 - b) * (255 - t) / 255;
                case LayerBlendMode.Xor: return b ^ t;
                default: return t;
            }
        }
    }
}
