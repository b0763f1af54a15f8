/*
 * Drives PDNScriptPlugin the way the host does. Each test writes or leaves out the script file in
 * the Effects folder and opens the config dialog. It then either reads the dialog's controls or
 * renders with the dialog's effect token. The constructor creates the folder and deletes the file,
 * and Dispose deletes it again, so every test starts with no script file. All tests share that
 * file, which is why the test assembly runs them one at a time. Controls are found by type, and
 * clicks and keystrokes reach them as window messages through Send.
 */
using PaintDotNet;
using PaintDotNet.Effects;
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace PDNScript.Tests
{
    /// <summary>
    /// The plugin as the host drives it: its dialog over the scripts in the Effects folder, then
    /// Render.
    /// </summary>
    public class PluginTests : IDisposable
    {
        // The plugin's own path to its scripts. Under Mono with MONO_IOMAP=all, as the README
        // runs it, the backslash separates folders.
        private static readonly string effectsFolder = AppDomain.CurrentDomain.BaseDirectory + "Effects";
        /// <summary>
        /// The file the plugin reads scripts from and saves them to.
        /// </summary>
        private static readonly string scriptFile = effectsFolder + "\\PDNScriptor.txt";

        /// <summary>
        /// xUnit builds a new instance for each test, so this constructor and Dispose run around
        /// every test.
        /// </summary>
        public PluginTests()
        {
            Directory.CreateDirectory(effectsFolder);
            // File.Delete does not throw when the file is absent, so this works on a first run
            // too.
            File.Delete(scriptFile);
        }

        public void Dispose()
        {
            File.Delete(scriptFile);
        }

        private static Surface Render(PDNScriptPlugin plugin, EffectConfigDialog dialog, Surface source)
        {
            var dst = new Surface(source.Width, source.Height);
            // The effect token comes from the dialog, so whatever script the dialog applied is
            // what gets rendered. One rectangle covers the whole image; 0 and 1 are the start
            // index and count into that array.
            plugin.Render(dialog.EffectToken, new RenderArgs(dst), new RenderArgs(source), new[] { new Rectangle(Point.Empty, source.Size) }, 0, 1);
            return dst;
        }

        private static EffectConfigDialog Open(PDNScriptPlugin plugin)
        {
            EffectConfigDialog dialog = plugin.CreateConfigDialog();
            // Show returns at once, unlike ShowDialog, so the test keeps control while the dialog
            // is open; every caller closes it afterwards.
            dialog.Show();
            return dialog;
        }

        [Fact]
        public void RenderCopiesTheSourceWhileNoScriptIsApplied()
        {
            var plugin = new PDNScriptPlugin();
            Surface source = Images.Pixel(1, 2, 3, 4);

            // The dialog is never shown and there is no script file, so the token carries no
            // script.
            Surface result = Render(plugin, plugin.CreateConfigDialog(), source);

            Assert.Equal("1,2,3,4", Images.Bgra(result[0, 0]));
        }

        [Fact]
        public void RenderDrawsWhatTheAppliedScriptReturns()
        {
            // Written before the dialog opens, so the dialog reads this script when it loads.
            File.WriteAllText(scriptFile, "function Warm() { var a = source.Levels(0, 200, 0, 255, 1); return a.Blend(source, \"Multiply\", 128); }");
            var plugin = new PDNScriptPlugin();
            Surface source = Images.Pixel(100, 150, 220, 255);

            EffectConfigDialog dialog = Open(plugin);
            Surface result = Render(plugin, dialog, source);
            dialog.Close();

            // Levels(0, 200) takes 100 to 127 and 150 to 191; 220 is past 200, so 255.
            ColorBgra levels = ColorBgra.FromBgra(127, 191, 255, 255);
            // The script calls Blend on the Levels result with source as the backdrop, so source
            // is passed first and the Levels colour second, at opacity 128.
            ColorBgra expected = LayerBlendModeUtil.CreateCompositionOp(LayerBlendMode.Multiply, 128).Apply(source[0, 0], levels);
            Assert.Equal(Images.Bgra(expected), Images.Bgra(result[0, 0]));
        }

        [Fact]
        public void ReturningAnUnassignedVariableIsReported()
        {
            File.WriteAllText(scriptFile, "function Shade() { return y; }");

            EffectConfigDialog dialog = Open(new PDNScriptPlugin());
            // Single requires the dialog to hold exactly one Label, the status line. Opening the
            // dialog evaluates the script and writes the error there.
            string status = dialog.Controls.OfType<Label>().Single().Text;
            dialog.Close();

            Assert.Equal("Error: y is not assigned a value", status);
        }

        [Fact]
        public void WithNoScriptFileTheFunctionListSelectsTheFunctionShown()
        {
            EffectConfigDialog dialog = Open(new PDNScriptPlugin());
            // The function list is the one combo box in the menu strip, and its items are Function
            // objects.
            var selected = (Function)dialog.Controls.OfType<MenuStrip>().Single().Items.OfType<ToolStripComboBox>().Single().SelectedItem;
            string text = dialog.Controls.OfType<RichTextBox>().Single().Text;
            dialog.Close();

            Assert.NotNull(selected);
            // The editor must show the selected function, starting with that function's header.
            Assert.StartsWith("function " + selected.Name + "()", text);
        }

        [Fact]
        public void TextTypedAtTheEndOfAColouredLineGoesInWhereTheCaretIs()
        {
            EffectConfigDialog dialog = Open(new PDNScriptPlugin());
            RichTextBox box = dialog.Controls.OfType<RichTextBox>().Single();
            string line = box.Lines[0];

            // A click past the end of the first line, then X and Y typed there.
            int point = (box.Font.Height / 2 << 16) | (box.ClientSize.Width - 20);
            // lParam packs y into the high 16 bits and x into the low 16. The point is half a font
            // height down, so on the first line, and 20 pixels from the right edge, past that
            // line's text. A wParam of 1 marks the left button as down.
            Send(box, ButtonDown, 1, point);
            Send(box, ButtonUp, 0, point);
            // For a character message, the character code goes in wParam.
            Send(box, Character, 'X', 0);
            Send(box, Character, 'Y', 0);
            string text = box.Text;
            dialog.Close();

            // The RichTextBox separates lines with \n, so the typed letters must come right before
            // the first line break.
            Assert.StartsWith(line + "XY\n", text);
        }

        /// <summary>
        /// Win32 message numbers: mouse move, left button down, left button up, and character.
        /// </summary>
        private const int MouseMove = 0x200, ButtonDown = 0x201, ButtonUp = 0x202, Character = 0x102;

        /// <summary>
        /// Hands the control a window message, as the system does for a click or a typed key.
        /// </summary>
        private static void Send(Control control, int message, int wParam, int lParam)
        {
            // Reading Handle creates the window if it does not exist yet.
            var args = new object[] { Message.Create(control.Handle, message, (IntPtr)wParam, (IntPtr)lParam) };
            // WndProc is protected, so it is reached through reflection. The message is handled
            // before Send returns, without going through the message queue.
            control.GetType().GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, args);
        }

        [Fact]
        public void EachFunctionInTheFileIsReadWhole()
        {
            // The brace inside the // comment and the nested block mean the function's end cannot
            // be found by the first closing brace; the assertion below requires the whole function
            // text.
            const string function = "function Frame()\n{\n\t{ var a = source.Sepia(); } // }\n\treturn a;\n}";
            File.WriteAllText(scriptFile, function + "\n\nfunction G() { return source.GaussianBlur(2); }");

            EffectConfigDialog dialog = Open(new PDNScriptPlugin());
            string text = dialog.Controls.OfType<RichTextBox>().Single().Text;
            // The function names come from the combo box items, in list order.
            var names = dialog.Controls.OfType<MenuStrip>().Single().Items.OfType<ToolStripComboBox>().Single().Items.Cast<Function>().Select(f => f.Name);
            dialog.Close();

            // Trim drops surrounding whitespace, so only the function text itself has to match.
            Assert.Equal(function, text.Trim());
            // A one-letter name is a name too.
            Assert.Equal(new[] { "Frame", "G" }, names);
        }

        [Fact]
        public void AddingAFunctionKeepsTheEditsOfTheOneShown()
        {
            const string function = "function Cool() { return source.Sepia(); }";

            EffectConfigDialog dialog = Open(new PDNScriptPlugin());
            dialog.Controls.OfType<RichTextBox>().Single().Text = function;
            MenuStrip menu = dialog.Controls.OfType<MenuStrip>().Single();
            // The Add button is found by its tooltip, and the click goes to its centre point.
            Rectangle add = menu.Items.OfType<ToolStripMenuItem>().Single(i => i.ToolTipText == "Add new function").Bounds;
            int point = (add.Top + add.Height / 2 << 16) | (add.Left + add.Width / 2);
            // The move comes before the press, so the strip sees the pointer over the item first,
            // as in a real click.
            Send(menu, MouseMove, 0, point);
            Send(menu, ButtonDown, 1, point);
            Send(menu, ButtonUp, 0, point);
            var functions = menu.Items.OfType<ToolStripComboBox>().Single().Items.Cast<Function>().ToList();
            dialog.Close();

            // The function shown at the start plus the newly added one.
            Assert.Equal(2, functions.Count);
            // The text typed into the editor must have been stored in one of the functions, not
            // lost when the new one was added.
            Assert.Contains(functions, f => f.Script == function);
        }

        [Fact]
        public void ANewScriptIsSavedOnOkAndReadBack()
        {
            const string function = "function Cool() { return source.Sepia(); }";

            EffectConfigDialog dialog = Open(new PDNScriptPlugin());
            dialog.Controls.OfType<RichTextBox>().Single().Text = function;
            // Clicking OK saves the functions to the script file, which the reopened dialog then
            // reads back.
            dialog.Controls.OfType<Button>().Single(b => b.Text == "OK").PerformClick();
            EffectConfigDialog reopened = Open(new PDNScriptPlugin());
            string text = reopened.Controls.OfType<RichTextBox>().Single().Text;
            reopened.Close();

            // The saved file holds the function followed by two newlines, so a blank line follows
            // it.
            Assert.Equal(function + Environment.NewLine + Environment.NewLine, File.ReadAllText(scriptFile));
            Assert.Equal(function, text.Trim());
        }
    }
}
