using System.Drawing;
using System.Windows.Forms;

namespace PDNScript
{
    /// <summary>
    /// A list of words shown at the caret of a RichTextBox. While it shows, Up and Down move
    /// through it, Enter or a double click puts the chosen word in at the caret and hides it,
    /// Escape hides it, and any other key hides it and goes on to the box.
    /// </summary>
    public class AutoComplete
    {
        private readonly RichTextBox textBox;

        public AutoComplete(RichTextBox textBox)
        {
            this.textBox = textBox;
            WordList = new ListBox { Visible = false, Width = 160, Height = 100 };
            WordList.DoubleClick += (sender, e) => Choose();
            textBox.Controls.Add(WordList);
            textBox.KeyDown += textBox_KeyDown;
        }

        public ListBox WordList { get; private set; }

        /// <summary>
        /// Shows the list just below the caret with its first word selected.
        /// </summary>
        public void Display()
        {
            if (WordList.Items.Count == 0)
                return;
            Point caret = textBox.GetPositionFromCharIndex(textBox.SelectionStart);
            WordList.Location = new Point(caret.X, caret.Y + textBox.Font.Height);
            WordList.SelectedIndex = 0;
            WordList.Visible = true;
            WordList.BringToFront();
        }

        private void textBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (!WordList.Visible)
                return;
            switch (e.KeyCode)
            {
                case Keys.Up:
                    WordList.SelectedIndex = System.Math.Max(0, WordList.SelectedIndex - 1);
                    break;
                case Keys.Down:
                    WordList.SelectedIndex = System.Math.Min(WordList.Items.Count - 1, WordList.SelectedIndex + 1);
                    break;
                case Keys.Enter:
                    Choose();
                    break;
                case Keys.Escape:
                    WordList.Visible = false;
                    break;
                default:
                    WordList.Visible = false;
                    return;
            }
            e.Handled = true;
            e.SuppressKeyPress = true;
        }

        private void Choose()
        {
            textBox.SelectedText = WordList.SelectedItem.ToString();
            WordList.Visible = false;
            textBox.Focus();
        }
    }
}
