using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace PDNScriptHighlighter
{
    /// <summary>
    /// Colours the script in a RichTextBox by token type: keywords, strings and comments each in
    /// a colour of their own, the rest in the box's own colour. The box is coloured again whenever
    /// its text changes.
    /// </summary>
    public class TextHighlighter
    {
        private static readonly Dictionary<TokenType, Color> colours = new Dictionary<TokenType, Color>
        {
            { TokenType.KEYWORD, Color.Blue },
            { TokenType.STRING, Color.DarkRed },
            { TokenType.COMMENTLINE, Color.Green },
            { TokenType.COMMENTBLOCK, Color.Green },
        };

        private readonly RichTextBox textBox;
        private readonly Parser parser;
        private bool highlighting;

        public TextHighlighter(RichTextBox textBox, Scanner scanner, Parser parser)
        {
            this.textBox = textBox;
            this.parser = parser;
            textBox.TextChanged += (sender, e) => HighlightText();
        }

        /// <summary>
        /// Colours the whole text, keeping the caret and selection where they were.
        /// </summary>
        public void HighlightText()
        {
            // Colouring moves the selection, which must not start another colouring.
            if (highlighting)
                return;
            highlighting = true;
            int start = textBox.SelectionStart;
            int length = textBox.SelectionLength;

            ParseTree tree = parser.Parse(textBox.Text);
            textBox.SelectAll();
            textBox.SelectionColor = textBox.ForeColor;
            Colour(tree);

            textBox.Select(start, length);
            highlighting = false;
        }

        private void Colour(ParseNode node)
        {
            foreach (ParseNode child in node.Nodes)
            {
                Color colour;
                if (colours.TryGetValue(child.Token.Type, out colour))
                {
                    textBox.Select(child.Token.StartPos, child.Token.Length);
                    textBox.SelectionColor = colour;
                }
                Colour(child);
            }
        }

        /// <summary>
        /// Clears the box's undo history, so that undo cannot bring back text it held before.
        /// </summary>
        public void ClearUndo()
        {
            textBox.ClearUndo();
        }
    }
}
