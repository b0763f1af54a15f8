/*
 * Checks two editor features on a real RichTextBox placed on a shown form. The first attaches a
 * TextHighlighter and reads back each token's colour by selecting that token. The second drives
 * AutoComplete by raising key events through Press.
 */
using PDNScriptHighlighter;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace PDNScript.Tests
{
    public class EditorTests
    {
        /// <summary>
        /// Each test puts its box on a form and shows it, so the box is tested as a live control;
        /// disposing the form disposes the box with it.
        /// </summary>
        private static RichTextBox ShowBox(Form form)
        {
            var box = new RichTextBox();
            form.Controls.Add(box);
            form.Show();
            return box;
        }

        /// <summary>
        /// Selects the first occurrence of text and returns its colour as ARGB, so it can be
        /// compared with Color values.
        /// </summary>
        private static int ColourAt(RichTextBox box, string text)
        {
            box.Select(box.Text.IndexOf(text), text.Length);
            return box.SelectionColor.ToArgb();
        }

        [Fact]
        public void ColoursKeywordsStringsAndCommentsWheneverTheTextChanges()
        {
            using (var form = new Form())
            {
                RichTextBox box = ShowBox(form);
                var scanner = new PDNScriptHighlighter.Scanner();
                // The highlighter is kept alive by the TextChanged handler it adds to the box, so
                // it needs no variable.
                new TextHighlighter(box, scanner, new PDNScriptHighlighter.Parser(scanner));

                // Setting Text raises TextChanged, which colours the box before the asserts run.
                box.Text = "var shade = \"Darken\"; // warm";

                Assert.Equal(Color.Blue.ToArgb(), ColourAt(box, "var"));
                Assert.Equal(Color.DarkRed.ToArgb(), ColourAt(box, "\"Darken\""));
                Assert.Equal(Color.Green.ToArgb(), ColourAt(box, "// warm"));
                // "shade" is an identifier, which has no colour of its own, so it keeps the box's
                // ForeColor.
                Assert.Equal(box.ForeColor.ToArgb(), ColourAt(box, "shade"));
            }
        }

        [Fact]
        public void EnterPutsTheChosenWordInAtTheCaret()
        {
            using (var form = new Form())
            {
                RichTextBox box = ShowBox(form);
                var complete = new AutoComplete(box);
                complete.WordList.Items.AddRange(new object[] { "GaussianBlur", "Sepia" });
                box.Text = "var a = source.;";
                box.Select("var a = source.".Length, 0);

                complete.Display();
                // The test expects one Down followed by Enter to choose "Sepia", the second word.
                Press(box, Keys.Down);
                Press(box, Keys.Enter);

                // The chosen word goes in at the caret, just before the ';'.
                Assert.Equal("var a = source.Sepia;", box.Text);
                Assert.False(complete.WordList.Visible);
            }
        }

        /// <summary>
        /// Raises the box's KeyDown as a key press in it would.
        /// </summary>
        private static void Press(Control control, Keys key)
        {
            // OnKeyDown is protected, so it is called through reflection; this raises KeyDown
            // without a real key message.
            typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { new KeyEventArgs(key) });
        }
    }
}
