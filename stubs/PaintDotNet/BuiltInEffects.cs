// A stand-in for the host program's own effects that scripts call, each doing its plain work on
// the pixels. The real host is not rebuilt; see README.md.
using System;
using System.Collections.Generic;
using System.Drawing;
using PaintDotNet.PropertySystem;

namespace PaintDotNet.Effects
{
    /// <summary>
    /// Blurs with a Gaussian kernel of the given radius, first along rows, then along columns.
    /// Pixels beyond the edge repeat the edge.
    /// </summary>
    public sealed class GaussianBlurEffect : PropertyBasedEffect
    {
        private int radius;

        public GaussianBlurEffect()
            : base("Gaussian Blur", null, "Blurs", EffectFlags.Configurable)
        {
        }

        protected override PropertyCollection OnCreatePropertyCollection()
        {
            return new PropertyCollection(new List<Property> { new Int32Property("Radius", 2, 0, 200) });
        }

        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            radius = newToken.GetProperty<Int32Property>("Radius").Value;
        }

        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {
            Surface src = SrcArgs.Surface;
            double sigma = Math.Max(radius / 3.0, 0.5);
            var weights = new double[radius + 1];
            for (int k = 0; k <= radius; ++k)
                weights[k] = Math.Exp(-k * k / (2 * sigma * sigma));

            for (int i = startIndex; i < startIndex + length; ++i)
            {
                Rectangle rect = rois[i];
                int top = Math.Max(0, rect.Top - radius);
                int bottom = Math.Min(src.Height, rect.Bottom + radius);
                var rows = new double[bottom - top, rect.Width, 4];
                for (int y = top; y < bottom; ++y)
                    for (int x = rect.Left; x < rect.Right; ++x)
                        Sum(weights, k => src[Clamp(x + k, src.Width), y], rows, y - top, x - rect.Left);

                var columns = new double[rect.Height, rect.Width, 4];
                for (int y = rect.Top; y < rect.Bottom; ++y)
                    for (int x = rect.Left; x < rect.Right; ++x)
                        Sum(weights, k => ToColor(rows, Clamp(y + k, src.Height) - top, x - rect.Left), columns, y - rect.Top, x - rect.Left);

                for (int y = rect.Top; y < rect.Bottom; ++y)
                    for (int x = rect.Left; x < rect.Right; ++x)
                        DstArgs.Surface[x, y] = ToColor(columns, y - rect.Top, x - rect.Left);
            }
        }

        private static int Clamp(int i, int size)
        {
            return Math.Max(0, Math.Min(size - 1, i));
        }

        private static ColorBgra ToColor(double[,,] sums, int y, int x)
        {
            return ColorBgra.FromBgra(Byte(sums[y, x, 0]), Byte(sums[y, x, 1]), Byte(sums[y, x, 2]), Byte(sums[y, x, 3]));
        }

        private static byte Byte(double v)
        {
            return (byte)Math.Max(0, Math.Min(255, Math.Round(v)));
        }

        /// <summary>
        /// Writes the weighted mean of pixel(-radius) .. pixel(radius) into sums[y, x].
        /// </summary>
        private static void Sum(double[] weights, Func<int, ColorBgra> pixel, double[,,] sums, int y, int x)
        {
            double total = 0;
            for (int k = 1 - weights.Length; k < weights.Length; ++k)
            {
                double w = weights[Math.Abs(k)];
                ColorBgra c = pixel(k);
                sums[y, x, 0] += w * c.B;
                sums[y, x, 1] += w * c.G;
                sums[y, x, 2] += w * c.R;
                sums[y, x, 3] += w * c.A;
                total += w;
            }
            for (int ch = 0; ch < 4; ++ch)
                sums[y, x, ch] /= total;
        }
    }

    /// <summary>
    /// Tones the image brown by the usual sepia mix of the red, green and blue channels.
    /// </summary>
    public sealed class SepiaEffect : PropertyBasedEffect
    {
        public SepiaEffect()
            : base("Sepia", null, "Adjustments", EffectFlags.None)
        {
        }

        protected override PropertyCollection OnCreatePropertyCollection()
        {
            return new PropertyCollection(new Property[] { });
        }

        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {
            for (int i = startIndex; i < startIndex + length; ++i)
            {
                for (int y = rois[i].Top; y < rois[i].Bottom; ++y)
                {
                    for (int x = rois[i].Left; x < rois[i].Right; ++x)
                    {
                        ColorBgra c = SrcArgs.Surface[x, y];
                        DstArgs.Surface[x, y] = ColorBgra.FromBgra(
                            Mix(c, 0.272, 0.534, 0.131), Mix(c, 0.349, 0.686, 0.168), Mix(c, 0.393, 0.769, 0.189), c.A);
                    }
                }
            }
        }

        private static byte Mix(ColorBgra c, double r, double g, double b)
        {
            return (byte)Math.Min(255, r * c.R + g * c.G + b * c.B);
        }
    }

    /// <summary>
    /// Turns the image by Angle degrees about its centre moved by Pan (in halves of the image's
    /// size), and scales it by Zoom. Pixels that come from outside the image are transparent.
    /// </summary>
    public sealed class RotateZoomEffect : PropertyBasedEffect
    {
        private double angle;
        private Tuple<double, double> pan;
        private double zoom;

        public RotateZoomEffect()
            : base("Rotate / Zoom", null, "Distort", EffectFlags.Configurable)
        {
        }

        protected override PropertyCollection OnCreatePropertyCollection()
        {
            return new PropertyCollection(new List<Property>
            {
                new DoubleProperty("Angle", 0, -180, 180),
                new DoubleVectorProperty("Pan", Tuple.Create(0.0, 0.0)),
                new DoubleProperty("Zoom", 1, 1.0 / 16, 16),
            });
        }

        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            angle = newToken.GetProperty<DoubleProperty>("Angle").Value * Math.PI / 180;
            pan = newToken.GetProperty<DoubleVectorProperty>("Pan").Value;
            zoom = newToken.GetProperty<DoubleProperty>("Zoom").Value;
        }

        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {
            Surface src = SrcArgs.Surface;
            double cx = src.Width / 2.0, cy = src.Height / 2.0;
            double px = cx + pan.Item1 * cx, py = cy + pan.Item2 * cy;
            double cos = Math.Cos(angle), sin = Math.Sin(angle);
            for (int i = startIndex; i < startIndex + length; ++i)
            {
                for (int y = rois[i].Top; y < rois[i].Bottom; ++y)
                {
                    for (int x = rois[i].Left; x < rois[i].Right; ++x)
                    {
                        double dx = (x + 0.5 - px) / zoom, dy = (y + 0.5 - py) / zoom;
                        int sx = (int)Math.Floor(cx + dx * cos + dy * sin);
                        int sy = (int)Math.Floor(cy - dx * sin + dy * cos);
                        bool inside = sx >= 0 && sy >= 0 && sx < src.Width && sy < src.Height;
                        DstArgs.Surface[x, y] = inside ? src[sx, sy] : default(ColorBgra);
                    }
                }
            }
        }
    }
}
