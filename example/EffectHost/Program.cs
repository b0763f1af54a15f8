// The example host: it does the host program's part for the plugin and no more. It opens the
// plugin's dialog over a PNG and writes the rendered image each time the dialog asks for a render.
using PaintDotNet;
using PaintDotNet.Effects;
using PDNScript;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

namespace EffectHost
{
    internal static class Program
    {
        /// <summary>
        /// Windows Forms dialogs such as the plugin's config dialog need a single-threaded
        /// apartment, so Main must run on an STA thread.
        /// </summary>
        [STAThread]
        private static int Main(string[] args)
        {
            // Exits with code 2 unless exactly an input and an output path are given; otherwise it
            // returns 0 whether the dialog is accepted or cancelled.
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: EffectHost in.png out.png");
                return 2;
            }
            // The host keeps its plugins, and so the plugin its scripts, in Effects beside the exe.
            Directory.CreateDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Effects"));

            var plugin = new PDNScriptPlugin();
            var attribute = (PluginSupportInfoAttribute)Attribute.GetCustomAttribute(typeof(PDNScriptPlugin), typeof(PluginSupportInfoAttribute));
            var info = (IPluginSupportInfo)Activator.CreateInstance(attribute.ProviderType);
            Console.WriteLine(plugin.Name + ", in " + plugin.SubMenuName);
            Console.WriteLine(attribute.DisplayName + " " + info.Version + " by " + info.Author + ", " + info.Copyright + " " + info.WebsiteUri);

            Surface src = Load(args[0]);
            var dst = new Surface(src.Width, src.Height);
            EffectConfigDialog dialog = plugin.CreateConfigDialog();
            // Renders the whole image as one rectangle, then overwrites the output file, so the
            // file always holds the latest render.
            Action render = () =>
            {
                plugin.Render(dialog.EffectToken, new RenderArgs(dst), new RenderArgs(src), new[] { new Rectangle(Point.Empty, src.Size) }, 0, 1);
                Save(dst, args[1]);
                Console.WriteLine("rendered " + args[1]);
            };
            // Each token change in the dialog renders again; OK renders once more with the final
            // token, and Cancel leaves the last preview render in the file.
            dialog.EffectTokenChanged += (sender, e) => render();
            if (dialog.ShowDialog() == DialogResult.OK)
                render();
            return 0;
        }

        /// <summary>
        /// Copies the bitmap pixel by pixel into a Surface, passing Color's components into
        /// ColorBgra in B, G, R, A order.
        /// </summary>
        private static Surface Load(string file)
        {
            using (var bitmap = new Bitmap(file))
            {
                var surface = new Surface(bitmap.Width, bitmap.Height);
                for (int y = 0; y < bitmap.Height; ++y)
                {
                    for (int x = 0; x < bitmap.Width; ++x)
                    {
                        Color c = bitmap.GetPixel(x, y);
                        surface[x, y] = ColorBgra.FromBgra(c.B, c.G, c.R, c.A);
                    }
                }
                return surface;
            }
        }

        private static void Save(Surface surface, string file)
        {
            // 32bpp ARGB keeps the alpha channel, and the image is written as PNG whatever the
            // file's extension.
            using (var bitmap = new Bitmap(surface.Width, surface.Height, PixelFormat.Format32bppArgb))
            {
                for (int y = 0; y < surface.Height; ++y)
                {
                    for (int x = 0; x < surface.Width; ++x)
                    {
                        ColorBgra c = surface[x, y];
                        bitmap.SetPixel(x, y, Color.FromArgb(c.A, c.R, c.G, c.B));
                    }
                }
                bitmap.Save(file, ImageFormat.Png);
            }
        }
    }
}
