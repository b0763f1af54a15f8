/*
 * Parses source text for highlighting into a tree with a Start root, CodeBlock children and a
 * final EOF node. Parse initialises the scanner with the input. ParseStart then calls
 * ParseCodeBlock while the next token is a comment, keyword, string, non-keyword or symbol, and
 * afterwards expects end of input. Each node's range is widened to cover the tokens beneath it,
 * and errors are collected on the tree instead of being thrown. Parsing stops once the error count
 * exceeds the tree's MaxErrors, and the scanner's skipped tokens are copied onto the tree at the
 * end.
 */
using System;
using System.Collections.Generic;

namespace PDNScriptHighlighter
{
    public class Parser
    {
        /// <summary>
        /// Set by each Parse call and read by every parse method for its error list. The scanner is
        /// re-initialised on each call, so one Parser can handle many inputs in turn.
        /// </summary>
        Scanner scanner;
        ParseTree tree;

        public Parser(Scanner scanner)
        {
            this.scanner = scanner;
        }

        /// <summary>
        /// Starts from a new, empty tree each time, so earlier results are left untouched.
        /// </summary>
        public ParseTree Parse(string input)
        {
            tree = new ParseTree();
            return Parse(input, tree);
        }

        /// <summary>
        /// Nodes are added after the given tree's existing ones, so passing a used tree appends
        /// another Start node and more errors to it.
        /// </summary>
        public ParseTree Parse(string input, ParseTree tree)
        {
            scanner.Init(input);

            this.tree = tree;

            ParseStart(tree);
            tree.Skipped = scanner.Skipped;
            return tree;
        }

        void ParseStart(ParseNode parent)
        {
            // Errors are compared with MaxErrors on entry and before each block, so a run with
            // many errors stops adding nodes early.
            if (tree.Errors.Count > tree.MaxErrors)
                return;

            Token token;
            ParseNode child;

            // Nodes are attached to their parent before their children are parsed, so an early
            // return still leaves a partial subtree in place.
            ParseNode node = parent.CreateNode(scanner.GetToken(TokenType.Start), "Start");
            parent.Nodes.Add(node);

            token = scanner.LookAhead(TokenType.COMMENTLINE, TokenType.COMMENTBLOCK, TokenType.KEYWORD, TokenType.STRING, TokenType.NONKEYWORD, TokenType.SYMBOL);

            while (token.Type == TokenType.COMMENTLINE || token.Type == TokenType.COMMENTBLOCK || token.Type == TokenType.KEYWORD || token.Type == TokenType.STRING || token.Type == TokenType.NONKEYWORD || token.Type == TokenType.SYMBOL)
            {
                if (tree.Errors.Count > tree.MaxErrors)
                    return;

                // When ParseCodeBlock returns without adding an error, it has already consumed
                // every token of these six types, so the loop ends. The loop only goes round again
                // after an early return.
                ParseCodeBlock(node);

                token = scanner.LookAhead(TokenType.COMMENTLINE, TokenType.COMMENTBLOCK, TokenType.KEYWORD, TokenType.STRING, TokenType.NONKEYWORD, TokenType.SYMBOL);
            }

            // Anything other than end of input here is reported as an unexpected symbol. Newlines
            // are removed from the quoted text so the message stays on one line.
            token = scanner.Scan(TokenType.EOF);
            child = node.CreateNode(token, token.ToString());
            node.Token.UpdateRange(token);
            node.Nodes.Add(child);

            if (token.Type != TokenType.EOF)
            {
                tree.Errors.Add(new ParseError("Unexpected token '" + token.Text.Replace("\n", "") + "' found. Expected " + TokenType.EOF.ToString(),
                    (int)ParseError.ErrorCodes.UnexpectedSymbol,
                    0, token.StartPos, token.StartPos, token.Length));
                // Returning here skips widening the parent's range, so after this error the root
                // does not cover the Start node.
                return;
            }

            parent.Token.UpdateRange(node.Token);
        }
        
        void ParseCodeBlock(ParseNode parent)
        {
            if (tree.Errors.Count > tree.MaxErrors)
                return;

            Token token;
            ParseNode child;

            // Each call creates one CodeBlock node that gathers a flat run of tokens as direct
            // children, with no nesting.
            ParseNode node = parent.CreateNode(scanner.GetToken(TokenType.CodeBlock), "CodeBlock");
            parent.Nodes.Add(node);

            token = scanner.LookAhead(TokenType.COMMENTLINE, TokenType.COMMENTBLOCK, TokenType.KEYWORD, TokenType.STRING, TokenType.NONKEYWORD, TokenType.SYMBOL);

            while (token.Type == TokenType.COMMENTLINE || token.Type == TokenType.COMMENTBLOCK || token.Type == TokenType.KEYWORD || token.Type == TokenType.STRING || token.Type == TokenType.NONKEYWORD || token.Type == TokenType.SYMBOL)
            {
                if (tree.Errors.Count > tree.MaxErrors)
                    return;

                // The lookahead is taken again at the top of each pass, and the switch consumes
                // exactly one token of the type it reports.
                token = scanner.LookAhead(TokenType.COMMENTLINE, TokenType.COMMENTBLOCK, TokenType.KEYWORD, TokenType.STRING, TokenType.NONKEYWORD, TokenType.SYMBOL);

                switch (token.Type)
                {
                    case TokenType.COMMENTLINE:
                        // Scan is given the expected type. If the returned token has another type,
                        // it is still added as a child, and the check below then ends the block.
                        token = scanner.Scan(TokenType.COMMENTLINE);
                        child = node.CreateNode(token, token.ToString());
                        node.Token.UpdateRange(token);
                        node.Nodes.Add(child);

                        if (token.Type != TokenType.COMMENTLINE)
                        {
                            tree.Errors.Add(new ParseError("Unexpected token '" + token.Text.Replace("\n", "") + "' found. Expected " + TokenType.COMMENTLINE.ToString(),
                                (int)ParseError.ErrorCodes.UnexpectedSymbol,
                                0, token.StartPos, token.StartPos, token.Length));
                            return;
                        }
                        break;
                    case TokenType.COMMENTBLOCK:
                        token = scanner.Scan(TokenType.COMMENTBLOCK);
                        child = node.CreateNode(token, token.ToString());
                        node.Token.UpdateRange(token);
                        node.Nodes.Add(child);

                        if (token.Type != TokenType.COMMENTBLOCK)
                        {
                            tree.Errors.Add(new ParseError("Unexpected token '" + token.Text.Replace("\n", "") + "' found. Expected " + TokenType.COMMENTBLOCK.ToString(),
                                (int)ParseError.ErrorCodes.UnexpectedSymbol,
                                0, token.StartPos, token.StartPos, token.Length));
                            return;
                        }
                        break;
                    case TokenType.KEYWORD:
                        token = scanner.Scan(TokenType.KEYWORD);
                        child = node.CreateNode(token, token.ToString());
                        node.Token.UpdateRange(token);
                        node.Nodes.Add(child);

                        if (token.Type != TokenType.KEYWORD)
                        {
                            tree.Errors.Add(new ParseError("Unexpected token '" + token.Text.Replace("\n", "") + "' found. Expected " + TokenType.KEYWORD.ToString(),
                                (int)ParseError.ErrorCodes.UnexpectedSymbol,
                                0, token.StartPos, token.StartPos, token.Length));
                            return;
                        }
                        break;
                    case TokenType.STRING:
                        token = scanner.Scan(TokenType.STRING);
                        child = node.CreateNode(token, token.ToString());
                        node.Token.UpdateRange(token);
                        node.Nodes.Add(child);

                        if (token.Type != TokenType.STRING)
                        {
                            tree.Errors.Add(new ParseError("Unexpected token '" + token.Text.Replace("\n", "") + "' found. Expected " + TokenType.STRING.ToString(),
                                (int)ParseError.ErrorCodes.UnexpectedSymbol,
                                0, token.StartPos, token.StartPos, token.Length));
                            return;
                        }
                        break;
                    case TokenType.NONKEYWORD:
                        token = scanner.Scan(TokenType.NONKEYWORD);
                        child = node.CreateNode(token, token.ToString());
                        node.Token.UpdateRange(token);
                        node.Nodes.Add(child);

                        if (token.Type != TokenType.NONKEYWORD)
                        {
                            tree.Errors.Add(new ParseError("Unexpected token '" + token.Text.Replace("\n", "") + "' found. Expected " + TokenType.NONKEYWORD.ToString(),
                                (int)ParseError.ErrorCodes.UnexpectedSymbol,
                                0, token.StartPos, token.StartPos, token.Length));
                            return;
                        }
                        break;
                    case TokenType.SYMBOL:
                        token = scanner.Scan(TokenType.SYMBOL);
                        child = node.CreateNode(token, token.ToString());
                        node.Token.UpdateRange(token);
                        node.Nodes.Add(child);

                        if (token.Type != TokenType.SYMBOL)
                        {
                            tree.Errors.Add(new ParseError("Unexpected token '" + token.Text.Replace("\n", "") + "' found. Expected " + TokenType.SYMBOL.ToString(),
                                (int)ParseError.ErrorCodes.UnexpectedSymbol,
                                0, token.StartPos, token.StartPos, token.Length));
                            return;
                        }
                        break;
                    default:
                        // This case adds an error but, unlike the other cases, does not return,
                        // and it tags the error with the UnexpectedEOF code.
                        tree.Errors.Add(new ParseError("Unexpected token '" + token.Text.Replace("\n", "") + "' found.",
                            (int)ParseError.ErrorCodes.UnexpectedEOF,
                            0, token.StartPos, token.StartPos, token.Length));
                        break;
                }

                token = scanner.LookAhead(TokenType.COMMENTLINE, TokenType.COMMENTBLOCK, TokenType.KEYWORD, TokenType.STRING, TokenType.NONKEYWORD, TokenType.SYMBOL);
            }

            // The block's range, widened by each consumed token, is merged into the parent so that
            // Start covers all of its blocks.
            parent.Token.UpdateRange(node.Token);
        }
    }

    /// <summary>
    /// Only gives a serializable name to a list of ParseError; it defines nothing beyond an empty
    /// constructor.
    /// </summary>
    [Serializable]
    public class ParseErrors : List<ParseError>
    {
        public ParseErrors()
        {
        }
    }
}
