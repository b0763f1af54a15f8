/*
 * Represents a parse tree as linked nodes and evaluates it by dispatching on each node's token
 * type. Each node holds a token, display text, a parent link and an ordered child list. The parser
 * grows the tree by calling CreateNode on a parent and then adding the result to that parent's
 * Nodes list. Eval maps rule token types to virtual hooks that a derived node class overrides;
 * here EvalStart returns a message, the other hooks throw NotImplementedException, and any other
 * type evaluates to the node's own token. ParseTree is the root: it carries the errors, the error
 * cap and skipped tokens, prints an indented outline, and saves or loads itself with
 * BinaryFormatter, where loading accepts only this assembly's types, primitives, strings, and
 * lists and arrays of those.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace PDNScript
{
  /// <summary>
  /// Class ParseNode; represent a node in the parse tree. Any terminal or
  /// non-terminal node is a ParseNode.
  /// </summary>
  [Serializable, XmlInclude(typeof(ParseTree))]
  public class ParseNode
  {
    #region Property Value

    /// <summary>Value of the node</summary>
    protected string text;

    /// <summary>Getter; content of the value</summary>
    [XmlIgnore]
    public string Text
    {
      get { return text; }
      set { text = value; }
    }

    #endregion

    #region Members and Properties

    /// <summary>Parent node</summary>
    [XmlIgnore]
    public ParseNode Parent;

    /// <summary>The token of the node</summary>
    public Token Token;

    /// <summary>Property Nodes; return all sub nodes</summary>
    public List<ParseNode> Nodes
    {
      // Returns the list object itself, not a copy, so the parser appends children through this
      // property.
      get { return nodes; }
    }

    /// <summary>List of all sub nodes</summary>
    protected List<ParseNode> nodes;
    #endregion

    #region Constructor and Node factory

    /// <summary>
    /// Create additional ParseNode(s); can be overridden for more specific node
    /// </summary>
    /// <param name="token">Token associated with the new node</param>
    /// <param name="text">Text for special output</param>
    /// <returns>The new node, with this node as its parent</returns>
    public virtual ParseNode CreateNode(Token token, string text)
    {
      // Sets Parent only; the new node is not added to Nodes, so every caller must add it to the
      // list itself, as each Parser rule does right after this call.
      ParseNode ret = new ParseNode(token, text);
      ret.Parent = this;
      return ret;
    }

    /// <summary>
    /// Protected constructor; can be used by derived classes to provide
    /// required behavior.
    /// </summary>
    /// <param name="token">Token associated with this node</param>
    /// <param name="text">Text for special output</param>
    protected ParseNode(Token token, string text)
    {
      this.Token = token;
      this.text = text;
      // The child list is created here for every node, including the ParseTree root that chains to
      // this constructor, so Nodes is never null.
      nodes = new List<ParseNode>();
    }

    #endregion

    #region Get helper methods

    protected object GetValue(ParseTree tree, TokenType type, int index)
    {
      // Passes a copy of index, so the caller's variable is not changed by the countdown.
      return GetValue(tree, type, ref index);
    }

    /// <summary>
    /// index is the zero-based position among the children whose token type equals type; each match
    /// decrements it and the match that takes it below zero is evaluated. With children typed A, B,
    /// A, type A and index 1, the first A leaves 0 and the second leaves -1 and is evaluated.
    /// Without enough matches the result is null and index ends reduced by the number of matches,
    /// e.g. 5 with two matches ends at 3. A negative index returns null at once.
    /// </summary>
    protected object GetValue(ParseTree tree, TokenType type, ref int index)
    {
      object val = null;

      if (index < 0)
        return val;

      foreach (ParseNode item in nodes)
      {
        if (item.Token.Type == type)
        {
          index--;
          if (index < 0)
          {
            val = item.Eval(tree);
            break;
          }
        }
      }

      return val;
    }
    #endregion

    #region Eval methods
    /// <summary>
    /// Evaluate the current node.
    /// </summary>
    /// <param name="paramlist">Optional list of arguments.</param>
    /// <returns>Result of the evaluation</returns>
    internal object Eval(ParseTree tree, params object[] paramlist)
    {
      object val = null;

      // Nodes built by the parser carry their rule's token type, which selects the hook here;
      // terminal leaves fall to the default and evaluate to their Token object.
      switch (this.Token.Type)
      {
        case TokenType.Start:
          val = EvalStart(tree, paramlist);
          break;

        case TokenType.Function:
          val = EvalFunction(tree, paramlist);
          break;

        case TokenType.Variable:
          val = EvalVariable(tree, paramlist);
          break;

        case TokenType.Array:
          val = EvalArray(tree, paramlist);
          break;

        case TokenType.StmtBlock:
          val = EvalStmtBlock(tree, paramlist);
          break;

        case TokenType.Statement:
          val = EvalStatement(tree, paramlist);
          break;

        case TokenType.ReturnStatement:
          val = EvalReturnStatement(tree, paramlist);
          break;

        case TokenType.AssignStatement:
          val = EvalAssignStatement(tree, paramlist);
          break;

        case TokenType.Expression:
          val = EvalExpression(tree, paramlist);
          break;

        case TokenType.FunctionCall:
          val = EvalFunctionCall(tree, paramlist);
          break;

        default:
          val = this.Token; // return token
          break;
      }

      return val;
    }

    protected virtual object EvalStart(ParseTree tree, params object[] paramlist)
    {
      // The only hook that does not throw, so evaluating a parsed tree with no overrides yields
      // this message.
      return "Could not interpret input; no semantics implemented.";
    }

    protected virtual object EvalFunction(ParseTree tree, params object[] paramlist)
    {
      throw new NotImplementedException();
    }

    protected virtual object EvalVariable(ParseTree tree, params object[] paramlist)
    {
      throw new NotImplementedException();
    }

    protected virtual object EvalArray(ParseTree tree, params object[] paramlist)
    {
      throw new NotImplementedException();
    }

    protected virtual object EvalStmtBlock(ParseTree tree, params object[] paramlist)
    {
      throw new NotImplementedException();
    }

    protected virtual object EvalStatement(ParseTree tree, params object[] paramlist)
    {
      throw new NotImplementedException();
    }

    protected virtual object EvalReturnStatement(ParseTree tree, params object[] paramlist)
    {
      throw new NotImplementedException();
    }

    protected virtual object EvalAssignStatement(ParseTree tree, params object[] paramlist)
    {
      throw new NotImplementedException();
    }

    protected virtual object EvalExpression(ParseTree tree, params object[] paramlist)
    {
      throw new NotImplementedException();
    }

    protected virtual object EvalFunctionCall(ParseTree tree, params object[] paramlist)
    {
      throw new NotImplementedException();
    }
    #endregion
  }

  /// <summary>Class ParseTree; 'root' of the parse tree.</summary>
  [Serializable]
  public class ParseTree : ParseNode
  {
    public ParseErrors Errors;
    /// <summary>
    /// Parser rules return early once Errors.Count is greater than this, so with the default of 3
    /// no new rule starts after a fourth error.
    /// </summary>
    public int MaxErrors = 3;
    public List<Token> Skipped;

    public ParseTree() : base(new Token(), "ParseTree")
    {
      // The root shares the Start type with the Start node the parser adds as its first child;
      // evaluation goes through that child, not the root.
      this.Token.Type = TokenType.Start;
      this.Token.Text = "Root";
      this.Errors = new ParseErrors();
    }

    public string PrintTree()
    {
      StringBuilder sb = new StringBuilder();

      PrintNode(sb, this, 0);
      return sb.ToString();
    }

    private void PrintNode(StringBuilder sb, ParseNode node, int indent)
    {
      // Each level adds two spaces: the root at 0, the parser's Start node at 2, a Function node
      // at 4.
      string ind = "".PadLeft(indent, ' ');
      sb.Append(ind);
      // Rule nodes print their rule name and leaves print token.ToString(), as the parser sets
      // them.
      sb.AppendLine(node.Text);

      foreach (ParseNode child in node.Nodes)
      {
        PrintNode(sb, child, indent + 2);
      }
    }


    #region Serialization

    public void Save(string file)
    {
      FileStream f = File.Create(file);
      BinaryFormatter b = new BinaryFormatter();

      b.Serialize(f, this);
      f.Close();
    }

    public static ParseTree Load(string file)
    {
      using (FileStream f = File.OpenRead(file))
      {
        BinaryFormatter b = new BinaryFormatter();
        b.Binder = new ParseTreeBinder();

        return (ParseTree)b.Deserialize(f);
      }
    }

    /// <summary>
    /// Only lets the parse tree's own types, lists and arrays of them be read from a file.
    /// </summary>
    private sealed class ParseTreeBinder : SerializationBinder
    {
      public override Type BindToType(string assemblyName, string typeName)
      {
        Assembly own = typeof(ParseTree).Assembly;
        // Names from this assembly resolve to the already loaded assembly, others go through
        // Assembly.Load; with throwOnError false an unresolved name yields null, which is rejected
        // below.
        Type type = Type.GetType(typeName + ", " + assemblyName,
          name => name.Name == own.GetName().Name ? own : Assembly.Load(name), null, false);
        if (type == null || !IsAllowed(type))
          throw new SerializationException("Type '" + typeName + "' is not allowed in a parse tree file.");
        return type;
      }

      private static bool IsAllowed(Type type)
      {
        // Arrays are judged by element type and generics must be List<> of allowed types, so
        // List<ParseNode> passes while a Dictionary of strings is rejected.
        if (type.IsArray)
          return IsAllowed(type.GetElementType());
        if (type.IsGenericType)
          return type.GetGenericTypeDefinition() == typeof(List<>) && type.GetGenericArguments().All(IsAllowed);
        return type.IsPrimitive || type == typeof(string) || type.Assembly == typeof(ParseTree).Assembly;
      }
    }

    #endregion

    public object Eval(params object[] paramlist)
    {
      // Evaluates the first child, which Parser.ParseStart adds as the Start node; a tree with no
      // children throws ArgumentOutOfRangeException from the list indexer.
      ParseNode node = nodes[0];
      return node.Eval(this, paramlist);
    }
  }
}
