/*
 * Turns source text into a ParseTree by recursive descent, one private method per grammar rule,
 * each appending a rule node under its parent and then leaf nodes for the terminals it consumes.
 * Every rule asks the scanner for lookahead token types to choose an alternative or decide whether
 * to loop, calls Scan for each expected terminal, and widens the rule token's range with
 * UpdateRange as children are added. Errors are recorded in the shared tree rather than thrown: a
 * wrong terminal adds an error and ends the current rule, while its callers carry on, and no rule
 * starts once the error count passes the tree's MaxErrors. Parse sets the tree field before the
 * rules run, because they read it rather than a parameter, so one Parser instance handles one
 * parse at a time.
 */
using System;
using System.Xml.Serialization;

namespace PDNScript
{
  /// <summary>
  ///   <para>Parser for the PDNScript language</para>
  /// </summary>
  public class Parser
  {
    #region Members, Constructors & Properties

    /// <summary>
    /// Kept for the parser's lifetime and re-initialized with the new input on each Parse call.
    /// </summary>
    private Scanner scanner;
    /// <summary>
    /// The tree being built; every rule reads Errors and MaxErrors from it.
    /// </summary>
    private ParseTree tree;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="scanner">Scanner to use with the parser</param>
    public Parser(Scanner scanner)
    {
      this.scanner = scanner;
    }

    #endregion

    #region Parse Methods

    /// <summary>
    /// Parsing method; return parse tree for grammar top node
    /// </summary>
    /// <param name="input">Input to parse with grammar's scanner</param>
    /// <returns>Parse root node (grammar's top node)</returns>
    public ParseTree Parse(string input)
    {
      // Each call without a tree starts from a fresh root, so results of earlier calls are left
      // untouched.
      tree = new ParseTree();
      return Parse(input, tree);
    }

    /// <summary>
    /// Parsing method; return parse tree for grammar top node
    /// </summary>
    /// <param name="input">Input to parse with grammar's scanner</param>
    /// <param name="tree">Use a existent parse tree</param>
    /// <returns>Parse root node (grammar's top node)</returns>
    public ParseTree Parse(string input, ParseTree tree)
    {
      // Initialize scanner
      scanner.Init(input);
      // Assigned before ParseStart because the rule methods consult this field, not their parent
      // argument, for the error list and cap.
      this.tree = tree;

      // Parse start symbol
      ParseStart(tree);

      // Read after parsing so the list covers the whole input as scanned.
      tree.Skipped = scanner.Skipped;

      return tree;
    }

    #endregion

    #region Parse EBNF methods

    /// <summary>
    /// Start: any number of Function rules, each recognized by a leading FUNCTION token, followed
    /// by EOF. Its node is the root's first child, the one ParseTree.Eval evaluates.
    /// </summary>
    private void ParseStart(ParseNode parent)
    {
      // Each rule and each repetition loop repeats this guard, so once the cap is passed no new
      // rule node is started, though a rule already running can still record errors.
      if (tree.Errors.Count > tree.MaxErrors)
        return;

      Token token;
      ParseNode node;

      // The rule node's token comes from GetToken with the rule's type; ParseNode.Eval later
      // dispatches on that type, and UpdateRange grows its span as children are consumed.
      ParseNode nodeP = parent.CreateNode(scanner.GetToken(TokenType.Start), "Start");
      parent.Nodes.Add(nodeP);

      token = scanner.LookAhead(TokenType.FUNCTION);
      // LookAhead only decides here; ParseFunction scans the FUNCTION token itself, so each pass
      // that matches consumes at least that keyword.
      while (token.Type == TokenType.FUNCTION)
      {
        if (tree.Errors.Count > tree.MaxErrors)
          return;

        this.ParseFunction(nodeP);
        token = scanner.LookAhead(TokenType.FUNCTION);
      }

      token = scanner.Scan(TokenType.EOF);
      // The scanned token becomes a leaf even when it has the wrong type, so the tree keeps what
      // was actually found at that point.
      node = nodeP.CreateNode(token, token.ToString());
      nodeP.Token.UpdateRange(token);
      nodeP.Nodes.Add(node);
      if (token.Type != TokenType.EOF)
      {
        // Every expected-terminal mismatch in this class uses code 0x1001 and reports the token's
        // start position and length; newlines are removed from the quoted text so the message
        // stays on one line.
        tree.Errors.Add(new ParseError("Unexpected token '" + token.Text.Replace("\n", "") + "' found. Expected " + TokenType.EOF.ToString(), 0x1001, 0, token.StartPos, token.StartPos, token.Length));
        return;
      }

      // Reached only when EOF was found, because of the return above, so the root's range is
      // widened only then.
      parent.Token.UpdateRange(nodeP.Token);
    }

    /// <summary>
    /// Function: FUNCTION, a Variable as the name, BROPEN and BRCLOSE with nothing between them,
    /// then a StmtBlock.
    /// </summary>
    private void ParseFunction(ParseNode parent)
    {
      if (tree.Errors.Count > tree.MaxErrors)
        return;

      Token token;
      ParseNode node;

      ParseNode nodeP = parent.CreateNode(scanner.GetToken(TokenType.Function), "Function");
      parent.Nodes.Add(nodeP);

      token = scanner.Scan(TokenType.FUNCTION);
      node = nodeP.CreateNode(token, token.ToString());
      nodeP.Token.UpdateRange(token);
      nodeP.Nodes.Add(node);
      if (token.Type != TokenType.FUNCTION)
      {
        tree.Errors.Add(new ParseError("Unexpected token '" + token.Text.Replace("\n", "") + "' found. Expected " + TokenType.FUNCTION.ToString(), 0x1001, 0, token.StartPos, token.StartPos, token.Length));
        return;
      }

      // ParseVariable reports no result, so this rule goes on to scan BROPEN even if the name
      // failed, and may add a second error at the same spot.
      ParseVariable(nodeP);

      token = scanner.Scan(TokenType.BROPEN);
      node = nodeP.CreateNode(token, token.ToString());
      nodeP.Token.UpdateRange(token);
      nodeP.Nodes.Add(node);
      if (token.Type != TokenType.BROPEN)
      {
        tree.Errors.Add(new ParseError("Unexpected token '" + token.Text.Replace("\n", "") + "' found. Expected " + TokenType.BROPEN.ToString(), 0x1001, 0, token.StartPos, token.StartPos, token.Length));
        return;
      }

      token = scanner.Scan(TokenType.BRCLOSE);
      node = nodeP.CreateNode(token, token.ToString());
      nodeP.Token.UpdateRange(token);
      nodeP.Nodes.Add(node);
      if (token.Type != TokenType.BRCLOSE)
      {
        tree.Errors.Add(new ParseError("Unexpected token '" + token.Text.Replace("\n", "") + "' found. Expected " + TokenType.BRCLOSE.ToString(), 0x1001, 0, token.StartPos, token.StartPos, token.Length));
        return;
      }

      // As with ParseVariable above, a failing block does not stop the range update below.
      this.ParseStmtBlock(nodeP);
      parent.Token.UpdateRange(nodeP.Token);
    }

    /// <summary>
    /// Variable: a single SOURCE or IDENTIFIER token.
    /// </summary>
    private void ParseVariable(ParseNode parent)
    {
      if (tree.Errors.Count > tree.MaxErrors)
        return;

      Token token;
      ParseNode node;

      ParseNode nodeP = parent.CreateNode(scanner.GetToken(TokenType.Variable), "Variable");
      parent.Nodes.Add(nodeP);

      // The switch picks between the two alternatives the lookahead was asked for; anything else
      // falls to the default case.
      token = scanner.LookAhead(TokenType.SOURCE, TokenType.IDENTIFIER);
      switch (token.Type)
      {
        case TokenType.SOURCE:
          token = scanner.Scan(TokenType.SOURCE);
          node = nodeP.CreateNode(token, token.ToString());
          nodeP.Token.UpdateRange(token);
          nodeP.Nodes.Add(node);
          if (token.Type != TokenType.SOURCE)
          {
            tree.Errors.Add(new ParseError("Unexpected token '" + token.Text.Replace("\n", "") + "' found. Expected " + TokenType.SOURCE.ToString(), 0x1001, 0, token.StartPos, token.StartPos, token.Length));
            return;
          }
          break;

        case TokenType.IDENTIFIER:
          token = scanner.Scan(TokenType.IDENTIFIER);
          node = nodeP.CreateNode(token, token.ToString());
          nodeP.Token.UpdateRange(token);
          nodeP.Nodes.Add(node);
          if (token.Type != TokenType.IDENTIFIER)
          {
            tree.Errors.Add(new ParseError("Unexpected token '" + token.Text.Replace("\n", "") + "' found. Expected " + TokenType.IDENTIFIER.ToString(), 0x1001, 0, token.StartPos, token.StartPos, token.Length));
            return;
          }
          break;

        default:
          // Code 2 marks that no alternative matched; no token is consumed and the method still
          // falls through to the range update, so the caller next sees the same token.
          tree.Errors.Add(new ParseError("Unexpected token '" + token.Text.Replace("\n", "") + "' found.", 2, 0, token.StartPos, token.StartPos, token.Length));
          break;
      }

      parent.Token.UpdateRange(nodeP.Token);
    }

    /// <summary>
    /// Array: SQBROPEN, an optional comma-separated list of Expressions, then SQBRCLOSE; an empty
    /// pair of brackets is accepted.
    /// </summary>
    private void ParseArray(ParseNode parent)
    {
      if (tree.Errors.Count > tree.MaxErrors)
        return;

      Token token;
      ParseNode node;

      ParseNode nodeP = parent.CreateNode(scanner.GetToken(TokenType.Array), "Array");
      parent.Nodes.Add(nodeP);

      token = scanner.Scan(TokenType.SQBROPEN);
      node = nodeP.CreateNode(token, token.ToString());
      nodeP.Token.UpdateRange(token);
      nodeP.Nodes.Add(node);
      if (token.Type != TokenType.SQBROPEN)
      {
        tree.Errors.Add(new ParseError("Unexpected token '" + token.Text.Replace("\n", "") + "' found. Expected " + TokenType.SQBROPEN.ToString(), 0x1001, 0, token.StartPos, token.StartPos, token.Length));
        return;
      }

      // These seven types are exactly the cases ParseExpression switches on, so the list is
      // entered only when an element can start; both lists have to change together.
      token = scanner.LookAhead(TokenType.SOURCE, TokenType.IDENTIFIER, TokenType.NUMBER, TokenType.STRING, TokenType.BOOL, TokenType.HEX, TokenType.SQBROPEN);
      if ((token.Type == TokenType.SOURCE) || (token.Type == TokenType.IDENTIFIER) || (token.Type == TokenType.NUMBER) || (token.Type == TokenType.STRING) || (token.Type == TokenType.BOOL) || (token.Type == TokenType.HEX) || (token.Type == TokenType.SQBROPEN))
      {
        this.ParseExpression(nodeP);
        // Each COMMA must be followed by another Expression, so a trailing comma before SQBRCLOSE
        // reaches ParseExpression's default case and records a code 2 error.
        token = scanner.LookAhead(TokenType.COMMA);
        while (token.Type == TokenType.COMMA)
        {
          if (tree.Errors.Count > tree.MaxErrors)
            return;

          token = scanner.Scan(TokenType.COMMA);
          node = nodeP.CreateNode(token, token.ToString());
          nodeP.Token.UpdateRange(token);
          nodeP.Nodes.Add(node);
          if (token.Type != TokenType.COMMA)
          {
            tree.Errors.Add(new ParseError("Unexpected token '" + token.Text.Replace("\n", "") + "' found. Expected " + TokenType.COMMA.ToString(), 0x1001, 0, token.StartPos, token.StartPos, token.Length));
            return;
          }

          this.ParseExpression(nodeP);
          token = scanner.LookAhead(TokenType.COMMA);
        }
      }

      // Scanned whether or not any elements were parsed.
      token = scanner.Scan(TokenType.SQBRCLOSE);
      node = nodeP.CreateNode(token, token.ToString());
      nodeP.Token.UpdateRange(token);
      nodeP.Nodes.Add(node);
      if (token.Type != TokenType.SQBRCLOSE)
      {
        tree.Errors.Add(new ParseError("Unexpected token '" + token.Text.Replace("\n", "") + "' found. Expected " + TokenType.SQBRCLOSE.ToString(), 0x1001, 0, token.StartPos, token.StartPos, token.Length));
        return;
      }

      parent.Token.UpdateRange(nodeP.Token);
    }

    /// <summary>
    /// StmtBlock: BRACEOPEN, zero or more Statements, BRACECLOSE.
    /// </summary>
    private void ParseStmtBlock(ParseNode parent)
    {
      if (tree.Errors.Count > tree.MaxErrors)
        return;

      Token token;
      ParseNode node;

      ParseNode nodeP = parent.CreateNode(scanner.GetToken(TokenType.StmtBlock), "StmtBlock");
      parent.Nodes.Add(nodeP);

      token = scanner.Scan(TokenType.BRACEOPEN);
      node = nodeP.CreateNode(token, token.ToString());
      nodeP.Token.UpdateRange(token);
      nodeP.Nodes.Add(node);
      if (token.Type != TokenType.BRACEOPEN)
      {
        tree.Errors.Add(new ParseError("Unexpected token '" + token.Text.Replace("\n", "") + "' found. Expected " + TokenType.BRACEOPEN.ToString(), 0x1001, 0, token.StartPos, token.StartPos, token.Length));
        return;
      }

      // VAR, SOURCE, IDENTIFIER and RETURN are the starts of the two Statement alternatives and
      // match the cases in ParseStatement's switch.
      token = scanner.LookAhead(TokenType.VAR, TokenType.SOURCE, TokenType.IDENTIFIER, TokenType.RETURN);
      while ((token.Type == TokenType.VAR) || (token.Type == TokenType.SOURCE) || (token.Type == TokenType.IDENTIFIER) || (token.Type == TokenType.RETURN))
      {
        if (tree.Errors.Count > tree.MaxErrors)
          return;

        this.ParseStatement(nodeP);
        token = scanner.LookAhead(TokenType.VAR, TokenType.SOURCE, TokenType.IDENTIFIER, TokenType.RETURN);
      }

      token = scanner.Scan(TokenType.BRACECLOSE);
      node = nodeP.CreateNode(token, token.ToString());
      nodeP.Token.UpdateRange(token);
      nodeP.Nodes.Add(node);
      if (token.Type != TokenType.BRACECLOSE)
      {
        tree.Errors.Add(new ParseError("Unexpected token '" + token.Text.Replace("\n", "") + "' found. Expected " + TokenType.BRACECLOSE.ToString(), 0x1001, 0, token.StartPos, token.StartPos, token.Length));
        return;
      }
      parent.Token.UpdateRange(nodeP.Token);
    }

    /// <summary>
    /// Statement: an AssignStatement or a ReturnStatement, closed by SEMICOLON at this level rather
    /// than inside the sub-rule.
    /// </summary>
    private void ParseStatement(ParseNode parent)
    {
      if (tree.Errors.Count > tree.MaxErrors)
        return;

      Token token;
      ParseNode node;

      ParseNode nodeP = parent.CreateNode(scanner.GetToken(TokenType.Statement), "Statement");
      parent.Nodes.Add(nodeP);

      token = scanner.LookAhead(TokenType.VAR, TokenType.SOURCE, TokenType.IDENTIFIER, TokenType.RETURN);
      switch (token.Type)
      {
        case TokenType.VAR:
        case TokenType.SOURCE:
        case TokenType.IDENTIFIER:
          this.ParseAssignStatement(nodeP);
          break;

        case TokenType.RETURN:
          this.ParseReturnStatement(nodeP);
          break;

        default:
          tree.Errors.Add(new ParseError("Unexpected token '" + token.Text.Replace("\n", "") + "' found.", 2, 0, token.StartPos, token.StartPos, token.Length));
          break;
      }

      // The semicolon is scanned even after an alternative failed, which may add a second error
      // for the same statement.
      token = scanner.Scan(TokenType.SEMICOLON);
      node = nodeP.CreateNode(token, token.ToString());
      nodeP.Token.UpdateRange(token);
      nodeP.Nodes.Add(node);
      if (token.Type != TokenType.SEMICOLON)
      {
        tree.Errors.Add(new ParseError("Unexpected token '" + token.Text.Replace("\n", "") + "' found. Expected " + TokenType.SEMICOLON.ToString(), 0x1001, 0, token.StartPos, token.StartPos, token.Length));
        return;
      }

      parent.Token.UpdateRange(nodeP.Token);
    }

    /// <summary>
    /// ReturnStatement: RETURN with an optional Expression, so a bare RETURN followed by the
    /// statement's SEMICOLON is accepted.
    /// </summary>
    private void ParseReturnStatement(ParseNode parent)
    {
      if (tree.Errors.Count > tree.MaxErrors)
        return;

      Token token;
      ParseNode node;

      ParseNode nodeP = parent.CreateNode(scanner.GetToken(TokenType.ReturnStatement), "ReturnStatement");
      parent.Nodes.Add(nodeP);

      token = scanner.Scan(TokenType.RETURN);
      node = nodeP.CreateNode(token, token.ToString());
      nodeP.Token.UpdateRange(token);
      nodeP.Nodes.Add(node);
      if (token.Type != TokenType.RETURN)
      {
        tree.Errors.Add(new ParseError("Unexpected token '" + token.Text.Replace("\n", "") + "' found. Expected " + TokenType.RETURN.ToString(), 0x1001, 0, token.StartPos, token.StartPos, token.Length));
        return;
      }

      // Same Expression start set as in ParseArray; any other token leaves the expression out
      // without an error.
      token = scanner.LookAhead(TokenType.SOURCE, TokenType.IDENTIFIER, TokenType.NUMBER, TokenType.STRING, TokenType.BOOL, TokenType.HEX, TokenType.SQBROPEN);
      if ((token.Type == TokenType.SOURCE) || (token.Type == TokenType.IDENTIFIER) || (token.Type == TokenType.NUMBER) || (token.Type == TokenType.STRING) || (token.Type == TokenType.BOOL) || (token.Type == TokenType.HEX) || (token.Type == TokenType.SQBROPEN))
      {
        this.ParseExpression(nodeP);
      }
      parent.Token.UpdateRange(nodeP.Token);
    }

    /// <summary>
    /// AssignStatement: optional VAR, a Variable, ASSIGN, then an Expression; with or without VAR
    /// the node shape is the same apart from the VAR leaf.
    /// </summary>
    private void ParseAssignStatement(ParseNode parent)
    {
      if (tree.Errors.Count > tree.MaxErrors)
        return;

      Token token;
      ParseNode node;

      ParseNode nodeP = parent.CreateNode(scanner.GetToken(TokenType.AssignStatement), "AssignStatement");
      parent.Nodes.Add(nodeP);

      token = scanner.LookAhead(TokenType.VAR);
      if (token.Type == TokenType.VAR)
      {
        token = scanner.Scan(TokenType.VAR);
        node = nodeP.CreateNode(token, token.ToString());
        nodeP.Token.UpdateRange(token);
        nodeP.Nodes.Add(node);
        if (token.Type != TokenType.VAR)
        {
          tree.Errors.Add(new ParseError("Unexpected token '" + token.Text.Replace("\n", "") + "' found. Expected " + TokenType.VAR.ToString(), 0x1001, 0, token.StartPos, token.StartPos, token.Length));
          return;
        }
      }

      // Errors inside the variable do not stop the ASSIGN scan that follows.
      this.ParseVariable(nodeP);

      token = scanner.Scan(TokenType.ASSIGN);
      node = nodeP.CreateNode(token, token.ToString());
      nodeP.Token.UpdateRange(token);
      nodeP.Nodes.Add(node);
      if (token.Type != TokenType.ASSIGN)
      {
        tree.Errors.Add(new ParseError("Unexpected token '" + token.Text.Replace("\n", "") + "' found. Expected " + TokenType.ASSIGN.ToString(), 0x1001, 0, token.StartPos, token.StartPos, token.Length));
        return;
      }

      // The right-hand side is a full Expression, so literals, arrays and call chains can all be
      // assigned.
      this.ParseExpression(nodeP);

      parent.Token.UpdateRange(nodeP.Token);
    }

    /// <summary>
    /// Expression: a Variable with an optional chain of calls, a NUMBER, STRING, BOOL or HEX
    /// literal, or an Array.
    /// </summary>
    private void ParseExpression(ParseNode parent)
    {
      if (tree.Errors.Count > tree.MaxErrors)
        return;

      Token token;
      ParseNode node;

      ParseNode nodeP = parent.CreateNode(scanner.GetToken(TokenType.Expression), "Expression");
      parent.Nodes.Add(nodeP);

      token = scanner.LookAhead(TokenType.SOURCE, TokenType.IDENTIFIER, TokenType.NUMBER, TokenType.STRING, TokenType.BOOL, TokenType.HEX, TokenType.SQBROPEN);
      switch (token.Type)
      {
        case TokenType.SOURCE:
        case TokenType.IDENTIFIER:
          // Calls chain flat under this node: IDENTIFIER DOT IDENTIFIER BROPEN BRCLOSE DOT
          // IDENTIFIER BROPEN NUMBER BRCLOSE gives children Variable, DOT, FunctionCall, DOT,
          // FunctionCall.
          this.ParseVariable(nodeP);
          token = scanner.LookAhead(TokenType.DOT);
          while (token.Type == TokenType.DOT)
          {
            if (tree.Errors.Count > tree.MaxErrors)
              return;

            token = scanner.Scan(TokenType.DOT);
            node = nodeP.CreateNode(token, token.ToString());
            nodeP.Token.UpdateRange(token);
            nodeP.Nodes.Add(node);
            if (token.Type != TokenType.DOT)
            {
              tree.Errors.Add(new ParseError("Unexpected token '" + token.Text.Replace("\n", "") + "' found. Expected " + TokenType.DOT.ToString(), 0x1001, 0, token.StartPos, token.StartPos, token.Length));
              return;
            }

            this.ParseFunctionCall(nodeP);
            token = scanner.LookAhead(TokenType.DOT);
          }
          break;

        case TokenType.NUMBER:
          token = scanner.Scan(TokenType.NUMBER);
          node = nodeP.CreateNode(token, token.ToString());
          nodeP.Token.UpdateRange(token);
          nodeP.Nodes.Add(node);
          if (token.Type != TokenType.NUMBER)
          {
            tree.Errors.Add(new ParseError("Unexpected token '" + token.Text.Replace("\n", "") + "' found. Expected " + TokenType.NUMBER.ToString(), 0x1001, 0, token.StartPos, token.StartPos, token.Length));
            return;
          }
          break;

        case TokenType.STRING:
          token = scanner.Scan(TokenType.STRING);
          node = nodeP.CreateNode(token, token.ToString());
          nodeP.Token.UpdateRange(token);
          nodeP.Nodes.Add(node);
          if (token.Type != TokenType.STRING)
          {
            tree.Errors.Add(new ParseError("Unexpected token '" + token.Text.Replace("\n", "") + "' found. Expected " + TokenType.STRING.ToString(), 0x1001, 0, token.StartPos, token.StartPos, token.Length));
            return;
          }
          break;

        case TokenType.BOOL:
          token = scanner.Scan(TokenType.BOOL);
          node = nodeP.CreateNode(token, token.ToString());
          nodeP.Token.UpdateRange(token);
          nodeP.Nodes.Add(node);
          if (token.Type != TokenType.BOOL)
          {
            tree.Errors.Add(new ParseError("Unexpected token '" + token.Text.Replace("\n", "") + "' found. Expected " + TokenType.BOOL.ToString(), 0x1001, 0, token.StartPos, token.StartPos, token.Length));
            return;
          }
          break;

        case TokenType.HEX:
          token = scanner.Scan(TokenType.HEX);
          node = nodeP.CreateNode(token, token.ToString());
          nodeP.Token.UpdateRange(token);
          nodeP.Nodes.Add(node);
          if (token.Type != TokenType.HEX)
          {
            tree.Errors.Add(new ParseError("Unexpected token '" + token.Text.Replace("\n", "") + "' found. Expected " + TokenType.HEX.ToString(), 0x1001, 0, token.StartPos, token.StartPos, token.Length));
            return;
          }
          break;

        // Arrays can nest, since ParseArray's elements come back through this method.
        case TokenType.SQBROPEN:
          this.ParseArray(nodeP);
          break;

        default:
          // Code 2 with no token consumed, as in ParseVariable.
          tree.Errors.Add(new ParseError("Unexpected token '" + token.Text.Replace("\n", "") + "' found.", 2, 0, token.StartPos, token.StartPos, token.Length));
          break;
      }

      parent.Token.UpdateRange(nodeP.Token);
    }

    /// <summary>
    /// FunctionCall: IDENTIFIER, BROPEN, an optional comma-separated list of Expression arguments,
    /// BRCLOSE; it is reached only after a DOT in ParseExpression.
    /// </summary>
    private void ParseFunctionCall(ParseNode parent)
    {
      if (tree.Errors.Count > tree.MaxErrors)
        return;

      Token token;
      ParseNode node;

      ParseNode nodeP = parent.CreateNode(scanner.GetToken(TokenType.FunctionCall), "FunctionCall");
      parent.Nodes.Add(nodeP);

      // The called name must be IDENTIFIER; unlike Variable, SOURCE is not accepted here.
      token = scanner.Scan(TokenType.IDENTIFIER);
      node = nodeP.CreateNode(token, token.ToString());
      nodeP.Token.UpdateRange(token);
      nodeP.Nodes.Add(node);
      if (token.Type != TokenType.IDENTIFIER)
      {
        tree.Errors.Add(new ParseError("Unexpected token '" + token.Text.Replace("\n", "") + "' found. Expected " + TokenType.IDENTIFIER.ToString(), 0x1001, 0, token.StartPos, token.StartPos, token.Length));
        return;
      }

      token = scanner.Scan(TokenType.BROPEN);
      node = nodeP.CreateNode(token, token.ToString());
      nodeP.Token.UpdateRange(token);
      nodeP.Nodes.Add(node);
      if (token.Type != TokenType.BROPEN)
      {
        tree.Errors.Add(new ParseError("Unexpected token '" + token.Text.Replace("\n", "") + "' found. Expected " + TokenType.BROPEN.ToString(), 0x1001, 0, token.StartPos, token.StartPos, token.Length));
        return;
      }

      token = scanner.LookAhead(TokenType.SOURCE, TokenType.IDENTIFIER, TokenType.NUMBER, TokenType.STRING, TokenType.BOOL, TokenType.HEX, TokenType.SQBROPEN);
      if ((token.Type == TokenType.SOURCE) || (token.Type == TokenType.IDENTIFIER) || (token.Type == TokenType.NUMBER) || (token.Type == TokenType.STRING) || (token.Type == TokenType.BOOL) || (token.Type == TokenType.HEX) || (token.Type == TokenType.SQBROPEN))
      {
        this.ParseExpression(nodeP);
        // Arguments and their COMMA leaves sit directly under this node, e.g. three arguments give
        // Expression, COMMA, Expression, COMMA, Expression between the bracket leaves.
        token = scanner.LookAhead(TokenType.COMMA);
        while (token.Type == TokenType.COMMA)
        {
          if (tree.Errors.Count > tree.MaxErrors)
            return;

          token = scanner.Scan(TokenType.COMMA);
          node = nodeP.CreateNode(token, token.ToString());
          nodeP.Token.UpdateRange(token);
          nodeP.Nodes.Add(node);
          if (token.Type != TokenType.COMMA)
          {
            tree.Errors.Add(new ParseError("Unexpected token '" + token.Text.Replace("\n", "") + "' found. Expected " + TokenType.COMMA.ToString(), 0x1001, 0, token.StartPos, token.StartPos, token.Length));
            return;
          }

          this.ParseExpression(nodeP);
          token = scanner.LookAhead(TokenType.COMMA);
        }
      }

      token = scanner.Scan(TokenType.BRCLOSE);
      node = nodeP.CreateNode(token, token.ToString());
      nodeP.Token.UpdateRange(token);
      nodeP.Nodes.Add(node);
      if (token.Type != TokenType.BRCLOSE)
      {
        tree.Errors.Add(new ParseError("Unexpected token '" + token.Text.Replace("\n", "") + "' found. Expected " + TokenType.BRCLOSE.ToString(), 0x1001, 0, token.StartPos, token.StartPos, token.Length));
        return;
      }

      // Each rule ends by widening its parent's range with its own; an early return on a mismatch
      // skips this, so the failing rule's span is not merged into the parent's.
      parent.Token.UpdateRange(nodeP.Token);
    }

    #endregion
  }
}
