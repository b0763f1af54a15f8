/*
 * Tests the scanner, the parser and the ParseTree, from script text to tree and back. The tree
 * test parses a sample script and checks that the printed tree holds the expected node sequence.
 * The scanner tests start the scanner on one piece of text and read the first token it finds. The
 * remaining tests check where a syntax error is reported, that a tree survives a save and load,
 * and that Load rejects a file whose contents are some other serialized type.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Xunit;

namespace PDNScript.Tests
{
    public class ParserTests
    {
        /// <summary>
        /// Used by two tests; covers a var declaration, a Levels call with a decimal argument, and
        /// a Blend call with a string and a number.
        /// </summary>
        private const string Warm = "function Warm() { var a = source.Levels(0, 200, 0, 255, 1.5); return a.Blend(source, \"Multiply\", 128); }";

        [Fact]
        public void ParsesAScriptIntoItsTree()
        {
            ParseTree tree = new Parser(new Scanner()).Parse(Warm);

            Assert.Empty(tree.Errors);
            // The leading spaces are part of the match: the return statement prints ten spaces
            // deep, and each child level adds two. Contains pins only this fragment, not the whole
            // printout.
            string expected = string.Join(Environment.NewLine,
                "          ReturnStatement",
                "            RETURN 'return'",
                "            Expression",
                "              Variable",
                "                IDENTIFIER 'a'",
                "              DOT '.'",
                "              FunctionCall",
                "                IDENTIFIER 'Blend'");
            Assert.Contains(expected, tree.PrintTree());
        }

        /// <summary>
        /// "return" and "returned" both match IDENTIFIER, but only the longer one stays IDENTIFIER.
        /// "-3.5" keeps its sign, comments and whitespace are passed over, and "@" matches no
        /// token.
        /// </summary>
        [Theory]
        [InlineData("return", TokenType.RETURN)]
        [InlineData("returned", TokenType.IDENTIFIER)]
        [InlineData("false", TokenType.BOOL)]
        [InlineData("0xFF8000", TokenType.HEX)]
        [InlineData("-3.5", TokenType.NUMBER)]
        [InlineData("/* a */ // b\n  source", TokenType.SOURCE)]
        [InlineData("@", TokenType._UNDETERMINED_)]
        public void ScansTheLongestMatchAndOnATieTheTypeDeclaredFirst(string text, TokenType type)
        {
            var scanner = new Scanner();
            scanner.Init(text);

            // The argument is the same in every row, so only the text decides the result.
            Assert.Equal(type, scanner.LookAhead(TokenType.IDENTIFIER).Type);
        }

        [Fact]
        public void ReportsAnUnexpectedTokenWhereItStands()
        {
            // The missing semicolon after source makes the parser stop at return.
            const string script = "function F() { var a = source return a; }";

            ParseTree tree = new Parser(new Scanner()).Parse(script);

            ParseError error = tree.Errors[0];
            Assert.Equal("Unexpected token 'return' found. Expected SEMICOLON", error.Message);
            // Position is a character offset into the script and Length is the token's length, so
            // together they select the offending word.
            Assert.Equal(script.IndexOf("return"), error.Position);
            Assert.Equal("return".Length, error.Length);
        }

        [Fact]
        public void SaveThenLoadGivesTheSameTree()
        {
            ParseTree tree = new Parser(new Scanner()).Parse(Warm);
            string file = Path.GetTempFileName();

            tree.Save(file);
            ParseTree loaded = ParseTree.Load(file);
            File.Delete(file);

            // Printed forms are compared, so node types, nesting and token text must all come back
            // from the file.
            Assert.Equal(tree.PrintTree(), loaded.PrintTree());
        }

        [Fact]
        public void LoadRefusesAFileHoldingOtherTypes()
        {
            string file = Path.GetTempFileName();
            // The file holds valid BinaryFormatter data, but of a Hashtable rather than a tree,
            // and Load must throw on it.
            using (FileStream f = File.Create(file))
                new BinaryFormatter().Serialize(f, new Hashtable());

            Assert.Throws<SerializationException>(() => ParseTree.Load(file));
            File.Delete(file);
        }
    }
}
