using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace PDNScriptHighlighter
{
    /// <summary>
    /// Colours the script in a RichTextBox by token type: keywords, strings and comments each in
    /// a colour of their own, the rest in the box's own colour. The box is coloured again whenever
    /// its text changes. The coloured text is set at once through the box's Rtf: colouring run by
    /// run through the selection leaves Mono's RichTextBox with empty runs at the ends of lines,
    /// after which text typed at the end of a line goes in after its line break.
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

        // The Rtf's colour table; \cf0 is the box's own colour, \cfN the table's Nth colour.
        private static readonly List<Color> table = colours.Values.Distinct().ToList();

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
            // Setting the Rtf and the selection back must not start another colouring.
            if (highlighting)
                return;
            highlighting = true;
            int start = textBox.SelectionStart;
            int length = textBox.SelectionLength;

            string text = textBox.Text;
            int[] colourAt = new int[text.Length];
            Colour(parser.Parse(text), colourAt);

            var rtf = new StringBuilder(@"{\rtf1\ansi{\fonttbl{\f0 " + textBox.Font.Name + @";}}{\colortbl ;");
            foreach (Color colour in table)
                rtf.Append(@"\red" + colour.R + @"\green" + colour.G + @"\blue" + colour.B + ";");
            rtf.Append(@"}\f0\fs" + (int)(textBox.Font.SizeInPoints * 2));
            for (int i = 0; i < text.Length; i++)
            {
                if (i == 0 || colourAt[i] != colourAt[i - 1])
                    rtf.Append(@"\cf" + colourAt[i] + " ");
                char c = text[i];
                if (c == '\n')
                    rtf.Append(@"\par ");
                else if (c == '\t')
                    rtf.Append(@"\tab ");
                else if (c == '\\' || c == '{' || c == '}')
                    rtf.Append('\\').Append(c);
                else if (c > 127)
                    rtf.Append(@"\u" + (short)c + "?");
                else if (c != '\r') // the coloured box ends each line with '\n' alone
                    rtf.Append(c);
            }
            textBox.Rtf = rtf.Append('}').ToString();

            textBox.Select(start, length);
            highlighting = false;
        }

        /// <summary>
        /// Marks each character of a token that has a colour with that colour's place in the table.
        /// </summary>
        private void Colour(ParseNode node, int[] colourAt)
        {
            foreach (ParseNode child in node.Nodes)
            {
                Color colour;
                if (colours.TryGetValue(child.Token.Type, out colour))
                {
                    int place = table.IndexOf(colour) + 1;
                    for (int i = child.Token.StartPos; i < child.Token.EndPos; i++)
                        colourAt[i] = place;
                }
                Colour(child, colourAt);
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
