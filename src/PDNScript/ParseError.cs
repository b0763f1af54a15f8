using System;
using System.Collections.Generic;

namespace PDNScript
{
  /// <summary>
  /// An error found while parsing or running a script, with where it stands in the text.
  /// </summary>
  [Serializable]
  public class ParseError
  {
    public string Message;
    public int Code;
    public int Line;
    public int Column;
    public int Position;
    public int Length;

    /// <summary>
    /// An error that covers the node's token.
    /// </summary>
    public ParseError(string message, int code, ParseNode node)
      : this(message, code, 0, node.Token.StartPos, node.Token.StartPos, node.Token.Length)
    {
    }

    public ParseError(string message, int code, int line, int col, int pos, int length)
    {
      Message = message;
      Code = code;
      Line = line;
      Column = col;
      Position = pos;
      Length = length;
    }
  }

  [Serializable]
  public class ParseErrors : List<ParseError>
  {
  }
}
