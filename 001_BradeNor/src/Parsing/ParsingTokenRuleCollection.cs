using System;
using BradeNor.Tokenizers;

namespace BradeNor.Parsing
{
	/// <summary>
	/// A keyed collection of parsing token rules, keyed by each rule's Name. A rule matches either
	/// one token (its Token) or a run of tokens (its TokenList); two tokens match when their
	/// values are equal. Where several rules match, the first one added wins.
	/// </summary>
	public sealed class ParsingTokenRuleCollection : GenericCollectionBase<ParsingTokenRule>
	{
		#region Constructors

		public ParsingTokenRuleCollection()
		{
		}

		#endregion

		#region Methods

		protected override string GetKeyForObject(ParsingTokenRule itemToGetKeyFor)
		{
			if (itemToGetKeyFor != null)
				return itemToGetKeyFor.Name;
			return string.Empty;
		}

		/// <summary>
		/// Returns true if a pattern rule starts with the specified token.
		/// </summary>
		public bool IsTokenInRulePatternStart(RawToken token)
		{
			foreach (ParsingTokenRule rule in this)
			{
				if (rule.TokenList.Count > 0 && IsMatch(rule.TokenList[0], token))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Returns true if a single-token rule matches the specified token.
		/// </summary>
		public bool IsRuleForToken(RawToken token)
		{
			return GetRuleForToken(token) != null;
		}

		/// <summary>
		/// Returns the first single-token rule that matches the specified token, or null.
		/// </summary>
		public ParsingTokenRule GetRuleForToken(RawToken token)
		{
			foreach (ParsingTokenRule rule in this)
			{
				if (IsMatch(rule.Token, token))
					return rule;
			}
			return null;
		}

		/// <summary>
		/// Returns true if the tokens in the list make up a whole pattern rule.
		/// </summary>
		public bool PatternMatch(RawTokenCollection list)
		{
			return GetPatternRuleForList(list) != null;
		}

		/// <summary>
		/// Returns the first pattern rule whose tokens are exactly those in the list, or null.
		/// </summary>
		public ParsingTokenRule GetPatternRuleForList(RawTokenCollection list)
		{
			foreach (ParsingTokenRule rule in this)
			{
				if (rule.TokenList.Count == list.Count && StartsWith(rule.TokenList, list))
					return rule;
			}
			return null;
		}

		/// <summary>
		/// Returns true if the tokens in the list begin a pattern rule, so more tokens may complete
		/// it.
		/// </summary>
		public bool IsInPattern(RawTokenCollection list)
		{
			foreach (ParsingTokenRule rule in this)
			{
				if (StartsWith(rule.TokenList, list))
					return true;
			}
			return false;
		}

		private static bool StartsWith(RawTokenCollection pattern, RawTokenCollection list)
		{
			if (list.Count == 0 || pattern.Count < list.Count)
				return false;

			for (int i = 0; i < list.Count; i++)
			{
				if (!IsMatch(pattern[i], list[i]))
					return false;
			}
			return true;
		}

		private static bool IsMatch(RawToken ruleToken, RawToken token)
		{
			return ruleToken != null && token != null
				&& string.Equals(ruleToken.TokenValue, token.TokenValue, StringComparison.Ordinal);
		}

		#endregion
	}
}
