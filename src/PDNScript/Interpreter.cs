using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.PropertySystem;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace PDNScript
{
    /// <summary>
    /// A parse tree that runs the script parsed into it. Eval returns the surface that the
    /// function returns, or null with the reason in Errors.
    /// </summary>
    public class Interpreter : ParseTree
    {
        /// <summary>
        /// The code of errors found while evaluating, the same as InspectScript's own checks.
        /// </summary>
        private const int EvalErrorCode = -2;

        private readonly Dictionary<string, Variable> variables = new Dictionary<string, Variable>();

        public PdnRegion Region { get; set; }
        public Surface Source { get; set; }

        public override ParseNode CreateNode(Token token, string text)
        {
            return new ScriptNode(token, text, this);
        }

        /// <summary>
        /// Empties the tree so that it can be parsed into again, and returns it.
        /// </summary>
        public Interpreter Reset()
        {
            nodes.Clear();
            Errors = new ParseErrors();
            Skipped = new List<Token>();
            variables.Clear();
            return this;
        }

        /// <summary>
        /// Every node of the type, in document order.
        /// </summary>
        public List<ParseNode> FindTokens(TokenType type)
        {
            var found = new List<ParseNode>();
            FindTokens(this, type, found);
            return found;
        }

        private static void FindTokens(ParseNode node, TokenType type, List<ParseNode> found)
        {
            foreach (ParseNode child in node.Nodes)
            {
                if (child.Token.Type == type)
                    found.Add(child);
                FindTokens(child, type, found);
            }
        }

        /// <summary>
        /// The innermost node of the type whose range holds pos, its end included, or null. For
        /// example, with the caret just after "a.Blend(b.Sepia(", the FunctionCall is Sepia's.
        /// </summary>
        public ParseNode FindTokenPos(TokenType type, int pos)
        {
            return FindTokens(type).LastOrDefault(n => n.Token.StartPos <= pos && pos <= n.Token.EndPos);
        }

        /// <summary>
        /// Runs the first function with source set to Source and no other variables. A tree with
        /// errors gives null; so does an error while running, which is added to Errors.
        /// </summary>
        public new object Eval(params object[] paramlist)
        {
            if (Errors.Count > 0 || nodes.Count == 0)
                return null;

            variables.Clear();
            variables["source"] = new Variable("source", typeof(Surface)) { Value = Source };
            try
            {
                return base.Eval(paramlist);
            }
            catch (ScriptException e)
            {
                Errors.Add(new ParseError(e.Message, EvalErrorCode, e.Node));
            }
            catch (Exception e)
            {
                Errors.Add(new ParseError(e.Message, EvalErrorCode, nodes[0]));
            }
            return null;
        }

        /// <summary>
        /// Renders input through the effect into a new surface of the same size, over Region.
        /// </summary>
        private Surface Render(Effect effect, PropertyBasedEffectConfigToken token, Surface input)
        {
            var dst = new Surface(input.Width, input.Height);
            var blend = effect as BlendEffect;
            if (blend != null)
            {
                // Blend puts the image it is called on over BackdropImage.
                var mode = (LayerBlendMode)Enum.Parse(typeof(LayerBlendMode), (string)token.GetProperty<StaticListChoiceProperty>("BlendMode").Value);
                var backdrop = (Surface)token.GetProperty<Property>("BackdropImage").Value;
                blend.Render(dst, input, backdrop, mode, (byte)token.GetProperty<Int32Property>("Transparency").Value, Region);
                return dst;
            }

            var dstArgs = new RenderArgs(dst);
            var srcArgs = new RenderArgs(input);
            effect.SetRenderInfo(token, dstArgs, srcArgs);
            effect.Render(token, dstArgs, srcArgs, new[] { Region.GetBoundsInt() }, 0, 1);
            return dst;
        }

        /// <summary>
        /// Turns a script value into the property's: a number into an int or double, a name into
        /// the choice of that name, [x, y] and [x, y, z] into vectors. Anything else is left as it
        /// is, for the property to take or refuse.
        /// </summary>
        private static object ToPropertyValue(Property p, object value)
        {
            if (p is StaticListChoiceProperty)
                return ((StaticListChoiceProperty)p).ValueChoices.FirstOrDefault(c => c.ToString() == value as string) ?? value;

            var items = value as object[];
            if (items != null && items.All(i => i is double || i is int))
            {
                double[] v = items.Select(i => Convert.ToDouble(i)).ToArray();
                if (p is DoubleVectorProperty && v.Length == 2)
                    return Tuple.Create(v[0], v[1]);
                if (p is DoubleVector3Property && v.Length == 3)
                    return Tuple.Create(v[0], v[1], v[2]);
            }
            if (value is double && p.ValueType == typeof(int) && (double)value == Math.Round((double)value))
                return Convert.ToInt32((double)value);
            if (value is int && p.ValueType == typeof(double))
                return (double)(int)value;
            return value;
        }

        /// <summary>
        /// An error while evaluating, at the node that caused it.
        /// </summary>
        private class ScriptException : Exception
        {
            public ScriptException(string message, ParseNode node)
                : base(message)
            {
                Node = node;
            }

            public ParseNode Node { get; private set; }
        }

        /// <summary>
        /// The node type that the Interpreter's parse builds; it evaluates what the parser made.
        /// </summary>
        private class ScriptNode : ParseNode
        {
            public ScriptNode(Token token, string text, ParseNode parent)
                : base(token, text)
            {
                Parent = parent;
            }

            public override ParseNode CreateNode(Token token, string text)
            {
                return new ScriptNode(token, text, this);
            }

            protected override object EvalStart(ParseTree tree, params object[] paramlist)
            {
                return GetValue(tree, TokenType.Function, 0);
            }

            protected override object EvalFunction(ParseTree tree, params object[] paramlist)
            {
                return GetValue(tree, TokenType.StmtBlock, 0);
            }

            /// <summary>
            /// Runs the statements in order until a return, whose value it gives.
            /// </summary>
            protected override object EvalStmtBlock(ParseTree tree, params object[] paramlist)
            {
                foreach (ParseNode statement in nodes.Where(n => n.Token.Type == TokenType.Statement))
                {
                    object value = statement.Eval(tree);
                    if (statement.Nodes[0].Token.Type == TokenType.ReturnStatement)
                        return value;
                }
                return null;
            }

            protected override object EvalStatement(ParseTree tree, params object[] paramlist)
            {
                return nodes[0].Eval(tree);
            }

            protected override object EvalReturnStatement(ParseTree tree, params object[] paramlist)
            {
                return GetValue(tree, TokenType.Expression, 0);
            }

            protected override object EvalAssignStatement(ParseTree tree, params object[] paramlist)
            {
                string name = nodes.First(n => n.Token.Type == TokenType.Variable).Nodes[0].Token.Text;
                object value = GetValue(tree, TokenType.Expression, 0);
                ((Interpreter)tree).variables[name] = new Variable(name, value.GetType()) { Value = value };
                return value;
            }

            protected override object EvalVariable(ParseTree tree, params object[] paramlist)
            {
                string name = nodes[0].Token.Text;
                Variable variable;
                if (!((Interpreter)tree).variables.TryGetValue(name, out variable))
                    throw new ScriptException(name + " is not assigned a value", this);
                return variable.Value;
            }

            protected override object EvalArray(ParseTree tree, params object[] paramlist)
            {
                return nodes.Where(n => n.Token.Type == TokenType.Expression).Select(n => n.Eval(tree)).ToArray();
            }

            /// <summary>
            /// A literal gives its value: a NUMBER a double, a HEX an int, a STRING its text
            /// without the quotes. A variable gives its value passed through each call after it,
            /// left to right.
            /// </summary>
            protected override object EvalExpression(ParseTree tree, params object[] paramlist)
            {
                ParseNode first = nodes[0];
                string text = first.Token.Text;
                switch (first.Token.Type)
                {
                    case TokenType.NUMBER:
                        return double.Parse(text, CultureInfo.InvariantCulture);
                    case TokenType.HEX:
                        return Convert.ToInt32(text.Substring(2), 16);
                    case TokenType.STRING:
                        return text.Substring(1, text.Length - 2);
                    case TokenType.BOOL:
                        return text == "true";
                    case TokenType.Array:
                        return first.Eval(tree);
                }

                object value = first.Eval(tree);
                foreach (ParseNode call in nodes.Where(n => n.Token.Type == TokenType.FunctionCall))
                    value = call.Eval(tree, value);
                return value;
            }

            /// <summary>
            /// Runs the effect named by the call on the image it is called on, with the arguments
            /// set in order onto a copy of the effect's defaults.
            /// </summary>
            protected override object EvalFunctionCall(ParseTree tree, params object[] paramlist)
            {
                string name = nodes[0].Token.Text;
                var input = paramlist[0] as Surface;
                if (input == null)
                    throw new ScriptException(name + " can only be called on an image", nodes[0]);
                Effect effect = EffectFactory.Create(name);
                if (effect == null)
                    throw new ScriptException(name + " method does not exist", nodes[0]);

                PropertyCollection props = EffectFactory.ScriptEffects.First(se => se.Name == name).Defaults.Clone();
                List<Property> list = props.ToList();
                List<ParseNode> args = nodes.Where(n => n.Token.Type == TokenType.Expression).ToList();
                if (args.Count > list.Count)
                    throw new ScriptException(name + " takes " + list.Count + " arguments at most", args[list.Count]);
                for (int i = 0; i < args.Count; ++i)
                {
                    object value = args[i].Eval(tree);
                    try
                    {
                        list[i].Value = ToPropertyValue(list[i], value);
                    }
                    catch (Exception e)
                    {
                        throw new ScriptException(e.Message, args[i]);
                    }
                }

                try
                {
                    return ((Interpreter)tree).Render(effect, new PropertyBasedEffectConfigToken(props), input);
                }
                catch (Exception e)
                {
                    throw new ScriptException(name + ": " + e.Message, this);
                }
            }
        }
    }
}
