/*
 * Defines a configurable effect with a fixed name and no icon or submenu. Its public Render
 * composites one surface over another using a chosen layer blend mode and opacity. The property
 * collection offers a backdrop surface, a blend-mode choice and an opacity value, but the config
 * UI is built from an empty collection. Because OnRender has an empty body, this class changes
 * pixels only through a direct call to Render.
 */
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;
using PaintDotNet.Rendering;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;
namespace PDNScript
{
    internal class BlendEffect : PropertyBasedEffect
    {
        public static string StaticName
        {
            get
            {
                return "BlendEffect";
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
        internal BlendEffect()
            : base(StaticName,
                   StaticIcon,
                   SubmenuName,
                   EffectFlags.SingleThreaded | EffectFlags.Configurable)
        {
        }

        /// <summary>
        /// Builds one composition op from the mode and alpha, then blends each pixel of top over
        /// btm into dst at the same x, y. The loops run from 0 up to the region bounds' width and
        /// height. The bounds therefore set how many pixels are covered, while all three surfaces
        /// are indexed from their own origin.
        /// </summary>
        public void Render(Surface dst, Surface top, Surface btm, LayerBlendMode mode, byte alpha, PdnRegion rgn)
        {
            var bounds = rgn.GetBoundsInt();
            var op = LayerBlendModeUtil.CreateCompositionOp(mode, alpha);
            for (var y = 0; y < bounds.Height; ++y)
            {
                for (var x = 0; x < bounds.Width; ++x)
                {
                    dst[x, y] = op.Apply(btm[x, y], top[x, y]);
                }
            }
        }
        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {

            // The UI shown is built from an empty property collection, so none of this effect's
            // properties appear as controls.

            return ControlInfo.CreateDefaultConfigUI(new PropertyCollection(new Property[] { }));
        }
        protected override void OnCustomizeConfigUIWindowProperties(PropertyCollection props)
        {


            base.OnCustomizeConfigUIWindowProperties(props);
        }

        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {

            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }

        protected override PropertyCollection OnCreatePropertyCollection()
        {
            List<Property> props = new List<Property>();
            // The backdrop property needs a default value, so a 1x1 surface is created for it.
            Surface b = new Surface(1, 1);
            Property onBackdrop = Property.Create(typeof(Surface), "BackdropImage", b);
            props.Add(onBackdrop);
            List<object> modes = new List<object>();
            var modeNames = Enum.GetNames(typeof(LayerBlendMode));
            foreach (var name in modeNames) modes.Add(name);
            // The choices are the LayerBlendMode names as strings, in the order Enum.GetNames
            // returns them, and index 0 is the default.
            var bm = new StaticListChoiceProperty("BlendMode", modes.ToArray(), 0);
            props.Add(bm);
            // The default of 255, within a range of 0 to 255, matches the byte alpha that Render
            // takes.
            var at = new Int32Property("Transparency", 255, 0, 255);
            props.Add(at);
            return new PropertyCollection(props);
        }



        protected override void OnRender(Rectangle[] renderRects, int startIndex, int length)
        {

        }
    }
}
