using System;

using BradeNor.Tokenizers;

namespace BradeNor.Parsing;

/// <summary>
/// Provides information about the rule for the detection of a valid token within a tokenizer stream.
/// </summary>
public class ParsingTokenRule : AiObjectBase, ICloneable
{
  /// <summary>
  /// Initializes a new instance of the <see cref="ParsingTokenRule"/> class.
  /// </summary>
  public ParsingTokenRule()
  {
    // RuleName and Name stay unset here, and Order and Level keep their default of -1.
    _tokenList = new RawTokenCollection();
  }

  /// <summary>
  /// Initializes a new instance of the <see cref="ParsingTokenRule"/> class.
  /// </summary>
  public ParsingTokenRule(string name)
  {
    // Name and RuleName start equal but are stored separately, so changing one later does not
    // change the other.
    this.Name = name;
    _ruleName = name;
    _tokenList = new RawTokenCollection();
  }

  /// <summary>
  /// Initializes a new instance of the <see cref="ParsingTokenRule"/> class.
  /// </summary>
  public ParsingTokenRule(string name, string displayText, int order, int level)
  {
    this.Name = name;
    _ruleName = name;
    _tokenList = new RawTokenCollection();
    _display = displayText;
    _order = order;
    _level = level;
  }

  private ParsingTokenRule _supercededBy;
  private RawToken _token;
  private RawTokenCollection _tokenList;
  private string _display = string.Empty;
  private string _ruleName = string.Empty;
  private int _order = -1;
  private int _level = -1;


  /// <summary>
  /// Disposes the parsing token rule.
  /// </summary>
  /// <param name="disposing"></param>
  protected override void Dispose(bool disposing)
  {
    // Only the token list is disposed. SupercededBy and Token are just released because they may
    // be shared, for example by clones.
    if (!Disposed && disposing)
    {
      if (_tokenList != null)
        _tokenList.Dispose();
    }
    _ruleName = null;
    _supercededBy = null;
    _token = null;
    _tokenList = null;
    _display = null;
    base.Dispose(disposing);
  }

  /// <summary>
  /// Gets/sets the display string for this instance.
  /// </summary>
  /// <value>The display.</value>
  public string Display
  {
    get { return _display; }
    set { _display = value; }
  }

  /// <summary>
  /// Gets/sets the name of the parsing entity.
  /// </summary>
  /// <value>The name.</value>
  public string RuleName
  {
    get { return _ruleName; }
    set { _ruleName = value; }
  }

  /// <summary>
  /// Gets/sets the order of this instance.
  /// </summary>
  /// <value>The order.</value>
  public int Order
  {
    get { return _order; }
    set { _order = value; }
  }

  /// <summary>
  /// Gets/sets the parsing level for this instance.
  /// </summary>
  /// <value>The level.</value>
  public int Level
  {
    get { return _level; }
    set { _level = value; }
  }

  /// <summary>
  /// Gets/sets the parsing token rule that this instance supercedes.
  /// </summary>
  /// <value>The superceded by.</value>
  public ParsingTokenRule SupercededBy
  {
    get { return _supercededBy; }
    set { _supercededBy = value; }
  }

  /// <summary>
  /// Gets/sets the token that matches this instance.
  /// </summary>
  /// <value>The token.</value>
  public RawToken Token
  {
    get { return _token; }
    set { _token = value; }
  }

  /// <summary>
  /// Gets a list of child parsing tokens.
  /// </summary>
  /// <value>The token list.</value>
  public RawTokenCollection TokenList
  {
    get { return _tokenList; }
  }


  object ICloneable.Clone()
  {
    // Forwards to the virtual Clone so overrides are used through ICloneable.
    return this.Clone();
  }

  /// <summary>
  /// This is a shallow copy: Token, SupercededBy and every list entry are shared with the source,
  /// and only the TokenList collection is new. It always creates a ParsingTokenRule, so subclasses
  /// must override it to keep their type.
  /// </summary>
  public virtual ParsingTokenRule Clone()
  {
    ParsingTokenRule result = null;

    result = new ParsingTokenRule();
    result.RuleName = this._ruleName;
    result.Display = this._display;
    result.Level = this._level;
    result.Name = this.Name;
    result.Order = this._order;
    result.SupercededBy = this._supercededBy;
    result.Token = this._token;
    foreach (RawToken rawToken in this._tokenList)
      result.TokenList.Add(rawToken);
    return result;
  }
}
