using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace PDNScriptHighlighter
{
    /// <summary>
    /// Token types of the highlighter's grammar. On a match of equal length the type declared
    /// first wins, so KEYWORD beats NONKEYWORD and SYMBOL comes last.
    /// </summary>
    public enum TokenType
    {
        // Text that no terminal matches:
        _UNDETERMINED_,

        // Non terminal tokens:
        Start,
        CodeBlock,

        // Terminal tokens:
        COMMENTLINE,
        COMMENTBLOCK,
        KEYWORD,
        STRING,
        NONKEYWORD,
        SYMBOL,
        EOF,

        // Skipped tokens:
        WHITESPACE
    }

    /// <summary>
    /// Splits the text into tokens for colouring. Every terminal is tried at the current position
    /// and the longest match wins; white space is skipped and kept in Skipped.
    /// </summary>
    public class Scanner
    {
        public string Input;
        public int CurrentPosition;
        public List<Token> Skipped;

        private readonly SortedDictionary<TokenType, Regex> patterns = new SortedDictionary<TokenType, Regex>
        {
            { TokenType.COMMENTLINE, new Regex(@"\G//[^\n]*") },
            // An unfinished block comment runs to the end of the text.
            { TokenType.COMMENTBLOCK, new Regex(@"\G/\*[\s\S]*?(\*/|\z)") },
            { TokenType.KEYWORD, new Regex(@"\G(function|var|return|source|true|false)") },
            { TokenType.STRING, new Regex(@"\G""[^""\n]*""") },
            { TokenType.NONKEYWORD, new Regex(@"\G\w+") },
            { TokenType.SYMBOL, new Regex(@"\G\S") },
            { TokenType.EOF, new Regex(@"\G\z") },
            { TokenType.WHITESPACE, new Regex(@"\G\s+") },
        };

        private Token lookAheadToken;

        public void Init(string input)
        {
            Input = input;
            CurrentPosition = 0;
            Skipped = new List<Token>();
            lookAheadToken = null;
        }

        /// <summary>
        /// An empty token at the current position, for a non-terminal to widen.
        /// </summary>
        public Token GetToken(TokenType type)
        {
            return new Token(CurrentPosition, CurrentPosition) { Type = type };
        }

        /// <summary>
        /// Consumes the next token and returns it, whatever its type.
        /// </summary>
        public Token Scan(params TokenType[] expectedTokens)
        {
            Token token = LookAhead(expectedTokens);
            lookAheadToken = null;
            CurrentPosition = token.EndPos;
            return token;
        }

        /// <summary>
        /// Returns the next token without consuming it.
        /// </summary>
        public Token LookAhead(params TokenType[] expectedTokens)
        {
            int start = CurrentPosition;
            while (lookAheadToken == null)
            {
                int length;
                TokenType type = PDNScript.Scanner.LongestMatch(patterns, Input, start, TokenType._UNDETERMINED_, out length);
                var token = new Token(start, start + length) { Type = type, Text = Input.Substring(start, length) };
                if (type == TokenType.WHITESPACE)
                {
                    Skipped.Add(token);
                    start = token.EndPos;
                }
                else
                    lookAheadToken = token;
            }
            return lookAheadToken;
        }
    }

    public class Token
    {
        public TokenType Type;
        public string Text;
        public int StartPos;
        public int EndPos;

        public Token(int start, int end)
        {
            StartPos = start;
            EndPos = end;
            Text = "";
        }

        public int Length
        {
            get { return EndPos - StartPos; }
        }

        /// <summary>
        /// Widens this token's range so that it covers the given token too.
        /// </summary>
        public void UpdateRange(Token token)
        {
            StartPos = Math.Min(StartPos, token.StartPos);
            EndPos = Math.Max(EndPos, token.EndPos);
        }

        public override string ToString()
        {
            return Type + " '" + Text + "'";
        }
    }
}
