using System.Collections.Generic;
using BradeNor;
using BradeNor.Tokenizers;

namespace BradeNor.Parsing
{
	public abstract class ParserBase<T> : AiObjectBase, IParser<T>
	{
		#region Fields

		private ParsingTokenRuleCollection _rules;

		#endregion

		#region Constructors

		/// <summary>
		/// The rule collection is created before InitializeRules runs, so overrides can fill it.
		/// </summary>
		protected ParserBase()
		{
			_rules = new ParsingTokenRuleCollection();
			// This virtual call runs before the derived constructor body, so derived fields are
			// not yet set here.
			InitializeRules();
		}

		#endregion

		#region Dispose Methods

		protected override void Dispose(bool disposing)
		{
			if(!(Disposed) && disposing)
			{
				// The rules are disposed only on an explicit Dispose, but the reference is dropped
				// on both paths.
				if(_rules != null)
				{
					_rules.Dispose();
				}
			}

			_rules = null;

			base.Dispose (disposing);
		}

		#endregion

		#region Properties

		/// <summary>
		/// Returns null once the parser has been disposed.
		/// </summary>
		public virtual ParsingTokenRuleCollection Rules
		{
			get
			{
				return _rules;
			}
		}

		#endregion

		#region Methods

		protected virtual void OnParsingException(ExceptionEventArgs e)
		{
			if(ParsingException != null)
			{
				ParsingException(this, e);
			}
		}

		/// <summary>
		/// Parses all tokens in the specified RawTokenCollection and returns
		/// a value of type T.
		/// </summary>
		/// <param name="tokenList">
		/// The RawTokenCollection containing a sequential list
		/// of tokens that should be parsed into a T.
		/// </param>
		public virtual T Parse(RawTokenCollection tokenList)
		{
			// Holds the tokens seen so far that may still grow into a rule pattern.
			RawTokenCollection patternTokens = null;
			RawToken token = null;

			//The result object that we will
			//end up returning
			T resultContainer = default(T);
			
			//The index marker pointing to the item
			//in the collection that we are currently
			//applying a rule to
			int i = 0;

			//The total number of tokens that are to be
			//parsed
			int totalTokens = 0;

			//Create an instance of the result container
			resultContainer = InstantiateNewItem();

			//Get the total number of tokens that are to be parsed
			totalTokens = tokenList.Count;

			//Initalize the token collection used to analyze
			//tokens that are in the beginning of a rule pattern
			patternTokens = new RawTokenCollection();

			// This guard is needed because the do-while would otherwise read tokenList[0] from an
			// empty list. An empty list returns the fresh, unfilled result.
			if(totalTokens > 0)
			{
				// Each Apply method returns an index, and the loop then adds one. Returning
				// currentIndex moves on to the next token. Returning currentIndex + 2 after
				// consuming two extra tokens skips both.
				do
				{
					//Get the current token that we are examining
					token = tokenList[i];

					//If we don't have any tokens in the token pattern
					//list, then we need to determine if the current
					//token is in a rule pattern.
					if(patternTokens.Count == 0)
					{
						//Determine if the token in the starting position
						//of the rule pattern (the last token can only be
						//handed on, as below)
						if(_rules.IsTokenInRulePatternStart(token) && i + 1 < totalTokens)
						{
							//Add the token to the temp list for further analysis
							patternTokens.Add(token);
						}
						else
						{
							//Determine if the token is in a rule
							if(_rules.IsRuleForToken(token))
							{
								//Process the token as a rule
								i = ApplyRuleForToken(resultContainer, tokenList, i, token, _rules.GetRuleForToken(token));
							}
							else
							{
								//Otherwise, allow the derived classes
								//to determine what to do w/the token
								i =	ApplyTokenAsData(resultContainer, 
									tokenList, 
									i, 
									token);
							}
						}
					}
					else
					{
						//Add the token being examined to the list
						patternTokens.Add(token);

						//Analyze the complete collection of token in
						//the temporary token list and determine if
						//the list of tokens match one of the patterns
						if(_rules.PatternMatch(patternTokens))
						{
							//Yes, process the rule for that pattern
							i =	ApplyPatternRuleForToken(
								resultContainer, //new result object,
								tokenList, //source list
								i, //index in source list
								patternTokens,  //new list of tokens for pattern
								_rules.GetPatternRuleForList(patternTokens));

							//Reset the temp list
							patternTokens.Clear();
						}
						else
						{
							//No pattern found, or none can be finished
							//since the input ends here
							if(!_rules.IsInPattern(patternTokens) || i + 1 == totalTokens)
							{
								//No, then we need to analyze each
								//of the tokens currently in patternTokens
								//as to whether or not there is a rule
								//for them
								foreach(RawToken t in patternTokens)
								{
									//Determine if there is a rule for the token
									if(_rules.IsRuleForToken(t))
										i = ApplyRuleForToken(resultContainer, tokenList, i, t, _rules.GetRuleForToken(t));
									else //No, simply add the token as data
										i = ApplyTokenAsData(resultContainer, tokenList, i, t);
								}
								//Reset the list of tokens for next analysis
								patternTokens.Clear();
							}
							//Else, leave it alone, continue
						}
					}
				
					//Continue on w/the next token in the list
					++i;

				}while(i<totalTokens);
			}

			return resultContainer;
		}

		/// <summary>
		/// Parses the specified list of token list and returns a list of
		/// T
		/// </summary>
		public virtual List<T> Parse(List<RawTokenCollection> listOfTokenLists)
		{
			List<T> resultList = null;
			// Gives one result per token list, in input order. Each list gets its own new result
			// object.
			resultList = new List<T>();

			//For each token list
			foreach(RawTokenCollection tokenList in listOfTokenLists)
			{
				//Add the parsed token list to the result list
				resultList.Add(Parse(tokenList));
			}
			return resultList;
		}

		#endregion

		#region Events

		public event ExceptionEventHandler ParsingException;

		#endregion

		#region Abstract Methods

		protected abstract int ApplyRuleForToken(T resultContainer, 
			RawTokenCollection sourceList, 
			int currentIndex, 
			RawToken token, 
			ParsingTokenRule rule);

		protected abstract int ApplyTokenAsData(T resultContainer,
			RawTokenCollection sourceList,
			int currentIndex,
			RawToken token);

		protected abstract int ApplyPatternRuleForToken(T resultContainer,
			RawTokenCollection sourceList,
			int currentIndex,
			RawTokenCollection list,
			ParsingTokenRule rule);

		protected abstract void InitializeRules();

		protected abstract T InstantiateNewItem();
		
		#endregion
	}
}
