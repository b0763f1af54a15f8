/*
 * Registers the scripting effect with the host. Its config dialog is a script editor held in a
 * static field, and rendering runs that editor's script over the whole source image, then copies
 * the result into the destination.
 */
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.PropertySystem;
using PDNScript;
using PDNScriptor.Properties;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
namespace PDNScript
{
    [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName = "Paint.Net Scriptor")]
    public class PDNScriptPlugin : Effect
    {
        /// <summary>
        /// The field is shared by all instances and created lazily by ScriptEditor, so Render uses
        /// whichever editor CreateConfigDialog made last.
        /// </summary>
        private static PDNScriptEditorDialog scriptEditor;

        private PDNScriptEditorDialog ScriptEditor
        {
            get
            {
                if (scriptEditor == null)
                {
                    scriptEditor = new PDNScriptEditorDialog();
                }
                return scriptEditor;
            }
        }
        public static string StaticName
        {
            get
            {
                return "Paint.Net Scriptor";
            }
        }
        public static Image StaticIcon
        {
            get
            {
                return Resources.PDNScriptor16;
            }
        }
        public static string SubmenuName
        {
            get
            {
                return "Advanced";
            }
        }
        public PDNScriptPlugin()
            : base(StaticName, StaticIcon, SubmenuName, EffectFlags.SingleThreaded | EffectFlags.Configurable)
        {
        }

        public override EffectConfigDialog CreateConfigDialog()
        {
            // Clearing the field makes ScriptEditor build a new dialog on each call. That dialog's
            // token carries a single int property named Index.
            scriptEditor = null;
            Property ind = Property.Create(typeof(int), "Index");
            var props = new PropertyCollection(new[] { ind });
            ScriptEditor.EffectToken = new PropertyBasedEffectConfigToken(props);
            return ScriptEditor;
        }

        public override void Render(EffectConfigToken parameters, RenderArgs dstArgs, RenderArgs srcArgs, Rectangle[] rois, int startIndex, int length)
        {
            // The region covers the full source size rather than the given rois, so every call
            // processes the whole image. A null result from the script falls back to the unchanged
            // source.
            var rct = new Rectangle(Point.Empty, srcArgs.Size);
            PdnRegion rgn = new PdnRegion(rct);
            var src = srcArgs.Surface;
            src = ScriptEditor.ExecuteScript(src, rgn);
            if (src == null) src = srcArgs.Surface;
            dstArgs.Surface.CopySurface(src);
        }
    }
}
