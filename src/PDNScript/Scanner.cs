using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace PDNScript
{
  #region Scanner

  /// <summary>
  /// Splits the input into tokens. At each position every terminal is tried: the longest match
  /// wins, and on equal length the type declared first in TokenType wins, so a keyword beats
  /// IDENTIFIER whatever the parser asks for. White space and comments are skipped and kept in
  /// Skipped.
  /// </summary>
  public class Scanner
  {
    public string Input;
    public int CurrentPosition;
    public List<Token> Skipped;

    /// <summary>Patterns of the terminals, in TokenType's order</summary>
    private readonly SortedDictionary<TokenType, Regex> Patterns;
    private readonly List<TokenType> SkipList;

    /// <summary>The token LookAhead found at CurrentPosition, until Scan consumes it</summary>
    private Token LookAheadToken;

    public Scanner()
    {
      Patterns = new SortedDictionary<TokenType, Regex>();
      SkipList = new List<TokenType> { TokenType.WHITESPACE, TokenType.COMMENTLINE, TokenType.COMMENTBLOCK };

      Patterns.Add(TokenType.FUNCTION, new Regex(@"\Gfunction"));
      Patterns.Add(TokenType.VAR, new Regex(@"\Gvar"));
      Patterns.Add(TokenType.RETURN, new Regex(@"\Greturn"));
      Patterns.Add(TokenType.SOURCE, new Regex(@"\Gsource"));
      Patterns.Add(TokenType.BOOL, new Regex(@"\G(true|false)"));
      Patterns.Add(TokenType.IDENTIFIER, new Regex(@"\G[a-zA-Z_][a-zA-Z0-9_]*"));
      Patterns.Add(TokenType.NUMBER, new Regex(@"\G-?[0-9]+(\.[0-9]+)?"));
      Patterns.Add(TokenType.HEX, new Regex(@"\G0[xX][0-9a-fA-F]+"));
      Patterns.Add(TokenType.STRING, new Regex(@"\G""[^""\r\n]*"""));
      Patterns.Add(TokenType.BROPEN, new Regex(@"\G\("));
      Patterns.Add(TokenType.BRCLOSE, new Regex(@"\G\)"));
      Patterns.Add(TokenType.BRACEOPEN, new Regex(@"\G\{"));
      Patterns.Add(TokenType.BRACECLOSE, new Regex(@"\G\}"));
      Patterns.Add(TokenType.SQBROPEN, new Regex(@"\G\["));
      Patterns.Add(TokenType.SQBRCLOSE, new Regex(@"\G\]"));
      Patterns.Add(TokenType.COMMA, new Regex(@"\G,"));
      Patterns.Add(TokenType.SEMICOLON, new Regex(@"\G;"));
      Patterns.Add(TokenType.ASSIGN, new Regex(@"\G="));
      Patterns.Add(TokenType.DOT, new Regex(@"\G\."));
      Patterns.Add(TokenType.EOF, new Regex(@"\G\z"));
      Patterns.Add(TokenType.WHITESPACE, new Regex(@"\G\s+"));
      Patterns.Add(TokenType.COMMENTLINE, new Regex(@"\G//[^\n]*"));
      Patterns.Add(TokenType.COMMENTBLOCK, new Regex(@"\G/\*[\s\S]*?\*/"));
    }

    public void Init(string input)
    {
      this.Input = input;
      CurrentPosition = 0;
      Skipped = new List<Token>();
      LookAheadToken = null;
    }

    /// <summary>
    /// An empty token of the given type where the next token starts, past any skipped text; the
    /// parser widens it with UpdateRange to cover a non-terminal's children.
    /// </summary>
    public Token GetToken(TokenType type)
    {
      int pos = LookAhead().StartPos;
      Token t = new Token(pos, pos);
      t.Type = type;
      return t;
    }

    /// <summary>
    /// Returns the next token and consumes it, whatever its type, so that the parser can report
    /// an unexpected one.
    /// </summary>
    public Token Scan(params TokenType[] expectedtokens)
    {
      Token tok = LookAhead(expectedtokens);
      LookAheadToken = null;
      CurrentPosition = tok.EndPos;
      return tok;
    }

    /// <summary>
    /// Returns the next token without consuming it. Text that no terminal matches gives a one
    /// character token of type _UNDETERMINED_.
    /// </summary>
    public Token LookAhead(params TokenType[] expectedtokens)
    {
      if (LookAheadToken != null)
        return LookAheadToken;

      int startpos = CurrentPosition;
      while (true)
      {
        int length;
        TokenType type = LongestMatch(Patterns, Input, startpos, TokenType._UNDETERMINED_, out length);
        Token tok = new Token(startpos, startpos + length);
        tok.Type = type;
        tok.Text = Input.Substring(startpos, length);

        if (!SkipList.Contains(type))
        {
          LookAheadToken = tok;
          return tok;
        }
        Skipped.Add(tok);
        startpos = tok.EndPos;
      }
    }

    /// <summary>
    /// The type of the longest of the patterns that match at pos; on equal length the first in
    /// the patterns' order wins. When none matches, the unmatched type for one character. The
    /// highlighter's scanner uses it too.
    /// </summary>
    internal static T LongestMatch<T>(IEnumerable<KeyValuePair<T, Regex>> patterns, string input, int pos, T unmatched, out int length)
    {
      T type = unmatched;
      length = -1;
      foreach (KeyValuePair<T, Regex> pattern in patterns)
      {
        Match m = pattern.Value.Match(input, pos);
        // Strictly longer only, so the type declared first keeps a tie.
        if (m.Success && m.Length > length)
        {
          type = pattern.Key;
          length = m.Length;
        }
      }
      if (length < 0)
        length = Math.Min(1, input.Length - pos);
      return type;
    }
  }

  #endregion

  #region Token

  public enum TokenType
  {
    //Text that no terminal matches:
    _UNDETERMINED_,

    //Non terminal tokens:
    Start,
    Function,
    Variable,
    Array,
    StmtBlock,
    Statement,
    ReturnStatement,
    AssignStatement,
    Expression,
    FunctionCall,

    //Terminal tokens; keywords come before IDENTIFIER so that they win a tie:
    FUNCTION,
    VAR,
    RETURN,
    SOURCE,
    BOOL,
    IDENTIFIER,
    NUMBER,
    HEX,
    STRING,
    BROPEN,
    BRCLOSE,
    BRACEOPEN,
    BRACECLOSE,
    SQBROPEN,
    SQBRCLOSE,
    COMMA,
    SEMICOLON,
    ASSIGN,
    DOT,
    EOF,

    //Skipped tokens:
    WHITESPACE,
    COMMENTLINE,
    COMMENTBLOCK
  }

  [Serializable]
  public class Token
  {
    public TokenType Type;
    public string Text;
    public int StartPos;
    public int EndPos;

    public int Length
    {
      get { return EndPos - StartPos; }
    }

    public Token()
      : this(0, 0)
    {
    }

    public Token(int start, int end)
    {
      Type = TokenType._UNDETERMINED_;
      StartPos = start;
      EndPos = end;
      Text = "";
    }

    /// <summary>
    /// Widens this token's range so that it covers the given token too.
    /// </summary>
    public void UpdateRange(Token token)
    {
      if (token.StartPos < StartPos) StartPos = token.StartPos;
      if (token.EndPos > EndPos) EndPos = token.EndPos;
    }

    public override string ToString()
    {
      if (Text != null)
        return Type.ToString() + " '" + Text + "'";
      else
        return Type.ToString();
    }
  }

  #endregion
}
