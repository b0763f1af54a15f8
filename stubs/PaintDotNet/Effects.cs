// A stand-in for the host program's plugin API: the effect base classes, their config tokens and
// dialogs. The real host is not rebuilt; see README.md.
using System;
using System.Drawing;
using System.Windows.Forms;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;

namespace PaintDotNet.Effects
{
    [Flags]
    public enum EffectFlags
    {
        None = 0,
        Configurable = 1,
        SingleThreaded = 2
    }

    public class EffectConfigToken
    {
    }

    public class PropertyBasedEffectConfigToken : EffectConfigToken
    {
        public PropertyBasedEffectConfigToken(PropertyCollection properties)
        {
            Properties = properties;
        }

        public PropertyCollection Properties { get; private set; }

        public T GetProperty<T>(string name) where T : Property
        {
            return (T)Properties[name];
        }
    }

    /// <summary>
    /// The dialog the host shows to configure an effect; it raises EffectTokenChanged whenever the
    /// host should render again with EffectToken.
    /// </summary>
    public class EffectConfigDialog : Form
    {
        public EffectConfigToken EffectToken { get; set; }

        public event EventHandler EffectTokenChanged;

        protected virtual void OnEffectTokenChanged()
        {
            if (EffectTokenChanged != null)
                EffectTokenChanged(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// The host calls SetRenderInfo once with the token and surfaces, then Render for the
    /// rectangles to draw.
    /// </summary>
    public abstract class Effect
    {
        protected Effect(string name, Image image, string subMenuName, EffectFlags flags)
        {
            Name = name;
            Image = image;
            SubMenuName = subMenuName;
        }

        public string Name { get; private set; }
        public Image Image { get; private set; }
        public string SubMenuName { get; private set; }

        /// <summary>
        /// The example host never cancels a render.
        /// </summary>
        protected bool IsCancelRequested
        {
            get { return false; }
        }

        public virtual EffectConfigDialog CreateConfigDialog()
        {
            return null;
        }

        public void SetRenderInfo(EffectConfigToken parameters, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            OnSetRenderInfo(parameters, dstArgs, srcArgs);
        }

        protected virtual void OnSetRenderInfo(EffectConfigToken parameters, RenderArgs dstArgs, RenderArgs srcArgs)
        {
        }

        public virtual void Render(EffectConfigToken parameters, RenderArgs dstArgs, RenderArgs srcArgs, Rectangle[] rois, int startIndex, int length)
        {
        }
    }

    /// <summary>
    /// An effect whose settings are a PropertyCollection, carried by a PropertyBasedEffectConfigToken.
    /// </summary>
    public abstract class PropertyBasedEffect : Effect
    {
        protected PropertyBasedEffect(string name, Image image, string subMenuName, EffectFlags flags)
            : base(name, image, subMenuName, flags)
        {
        }

        protected RenderArgs DstArgs { get; private set; }
        protected RenderArgs SrcArgs { get; private set; }

        public PropertyCollection CreatePropertyCollection()
        {
            return OnCreatePropertyCollection();
        }

        protected abstract PropertyCollection OnCreatePropertyCollection();

        protected virtual ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            return CreateDefaultConfigUI(props);
        }

        public static ControlInfo CreateDefaultConfigUI(PropertyCollection props)
        {
            return ControlInfo.CreateDefaultConfigUI(props);
        }

        protected virtual void OnCustomizeConfigUIWindowProperties(PropertyCollection props)
        {
        }

        /// <summary>
        /// The dialog's controls come from the effect's OnCreateConfigUI.
        /// </summary>
        public override EffectConfigDialog CreateConfigDialog()
        {
            PropertyCollection props = CreatePropertyCollection();
            OnCreateConfigUI(props);
            return new EffectConfigDialog { EffectToken = new PropertyBasedEffectConfigToken(props) };
        }

        protected sealed override void OnSetRenderInfo(EffectConfigToken parameters, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            DstArgs = dstArgs;
            SrcArgs = srcArgs;
            OnSetRenderInfo((PropertyBasedEffectConfigToken)parameters, dstArgs, srcArgs);
        }

        protected virtual void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
        }

        public override void Render(EffectConfigToken parameters, RenderArgs dstArgs, RenderArgs srcArgs, Rectangle[] rois, int startIndex, int length)
        {
            OnRender(rois, startIndex, length);
        }

        protected abstract void OnRender(Rectangle[] rois, int startIndex, int length);
    }
}
