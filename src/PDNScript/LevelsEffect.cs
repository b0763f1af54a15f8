/*
 * Applies a levels adjustment to the red, green and blue channels and leaves alpha unchanged.
 * OnSetRenderInfo copies the five settings from the config token into fields. OnRender then walks
 * the requested rectangles and maps every channel through Balance. Balance clamps the value to the
 * input range, applies a gamma curve and rescales the result to the output range. The settings
 * must be read before rendering, because until then the fields keep their initial values.
 */
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Reflection;
using System.Windows.Forms;
namespace PDNScript
{
    internal class LevelsEffect : PropertyBasedEffect
    {
        public static string StaticName
        {
            get
            {
                return "LevelsEffect";
            }
        }
        public static Image StaticIcon
        {
            get
            {
                return null;
            }
        }
        public static string SubmenuName
        {
            get
            {
                return null;
            }
        }
        /// <summary>
        /// These fields are filled from the token in OnSetRenderInfo and read by every Balance call
        /// during rendering.
        /// </summary>
        private int inLowLevel;
        private int inHighLevel = 255;
        private int outLowLevel;
        private int outHighLevel = 255;
        double gamma;
        internal LevelsEffect()
            : base(StaticName,
                   StaticIcon,
                   SubmenuName,
                   EffectFlags.SingleThreaded | EffectFlags.Configurable)
        {

        }

        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            return CreateDefaultConfigUI(props);
        }

        protected override PropertyCollection OnCreatePropertyCollection()
        {
            // Gamma is limited to 0.001 through 1000, so computing 1/gamma in Balance never
            // divides by zero.
            return new PropertyCollection(new List<Property>
            {
                new Int32Property("InLow",0, 0, 255),
                new Int32Property("InHigh",255, 0, 255),
                new Int32Property("OutLow",0, 0, 255),
                new Int32Property("OutHigh",255, 0, 255),
                new DoubleProperty("Gamma",1, 0.001, 1000),
            });
        }

        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            inLowLevel = newToken.GetProperty<Int32Property>("InLow").Value;
            inHighLevel = newToken.GetProperty<Int32Property>("InHigh").Value;
            outLowLevel = newToken.GetProperty<Int32Property>("OutLow").Value;
            outHighLevel = newToken.GetProperty<Int32Property>("OutHigh").Value;
            gamma = newToken.GetProperty<DoubleProperty>("Gamma").Value;
            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }


        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {
            if (length == 0)
            {
                return;
            }

            // Renders only the slice of rectangles that starts at startIndex and runs for length
            // entries.
            for (int ii = startIndex; ii < startIndex + length; ++ii)
            {
                Render(DstArgs.Surface, SrcArgs.Surface, rois[ii]);
            }
        }

        /// <summary>
        /// A value at or below inLow gives outLow, and a value at or above inHigh gives outHigh.
        /// The division is therefore reached only when inLow &lt; i &lt; inHigh, where inRange is
        /// positive, so equal limits never divide by zero. Example with inputs and outputs of 0 to
        /// 255 and gamma 2: i = 64 gives 64/255 ≈ 0.251, its square root ≈ 0.501 scales to ≈ 127.7,
        /// and the cast truncates that to 127.
        /// </summary>
        private static byte Balance(byte i, int inLow, int inHigh, int outLow, int outHigh, double gamma)
        {
            if (i <= inLow)
            {
                return (byte)outLow;
            }
            if (i >= inHigh)
            {
                return (byte)outHigh;
            }
            var inRange = inHigh - inLow;
            var zeroTo1 = (i - inLow) * 1.0 / inRange;
            var f = Math.Pow(zeroTo1, (1 / gamma));
            return (byte)((outHigh - outLow) * f + outLow);
        }

        private void Render(Surface dst, Surface src, Rectangle rect)
        {

            for (var y = rect.Top; y < rect.Bottom; ++y)
            {
                // Cancellation is checked once per row, so a cancelled render leaves the rest of
                // the rectangle unwritten.
                if (IsCancelRequested) return;
                for (var x = rect.Left; x < rect.Right; ++x)
                {
                    ColorBgra color = src[x, y];
                    byte r = Balance(color.R, inLowLevel, inHighLevel, outLowLevel, outHighLevel, gamma);
                    byte g = Balance(color.G, inLowLevel, inHighLevel, outLowLevel, outHighLevel, gamma);
                    byte b = Balance(color.B, inLowLevel, inHighLevel, outLowLevel, outHighLevel, gamma);
                    dst[x, y] = ColorBgra.FromBgra(b, g, r, color.A);
                }
            }
        }
    }
}
