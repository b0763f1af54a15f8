using System;
using System.Collections.Generic;

namespace PDNScriptHighlighter
{
    /// <summary>
    /// A node of the highlighter's parse tree; a terminal node holds one scanned token.
    /// </summary>
    public class ParseNode
    {
        public Token Token;
        public List<ParseNode> Nodes { get; private set; }

        protected ParseNode(Token token)
        {
            Token = token;
            Nodes = new List<ParseNode>();
        }

        /// <summary>
        /// A new node for the token; the caller adds it to Nodes. The text is not kept.
        /// </summary>
        public ParseNode CreateNode(Token token, string text)
        {
            return new ParseNode(token);
        }
    }

    /// <summary>
    /// The root of the highlighter's parse tree.
    /// </summary>
    public class ParseTree : ParseNode
    {
        public ParseErrors Errors = new ParseErrors();
        /// <summary>
        /// Parsing stops once there are more errors than this.
        /// </summary>
        public int MaxErrors = 3;
        public List<Token> Skipped;

        public ParseTree()
            : base(new Token(0, 0) { Type = TokenType.Start, Text = "Root" })
        {
        }
    }

    /// <summary>
    /// A parse error of the highlighter's grammar, with the codes its parser gives.
    /// </summary>
    [Serializable]
    public class ParseError : PDNScript.ParseError
    {
        public enum ErrorCodes
        {
            UnexpectedSymbol = 0x1001,
            UnexpectedEOF = 0x1002
        }

        public ParseError(string message, int code, int line, int col, int pos, int length)
            : base(message, code, line, col, pos, length)
        {
        }
    }
}
