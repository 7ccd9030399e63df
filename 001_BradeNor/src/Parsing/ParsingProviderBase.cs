/*
 * Makes every parsing provider supply its token rules, a parser and its own ToString text. Dispose
 * adds no cleanup of its own and forwards to the base class.
 */
namespace BradeNor.Parsing
{
	public abstract class ParsingProviderBase : AiObjectBase, IParsingProvider
	{
		#region IParsingProvider Members

		public abstract ParsingTokenRuleCollection GetRules();

		public abstract IParser GetParser();

		#endregion
		#region Attributes
		public abstract override string ToString();
		#endregion
		protected ParsingProviderBase() { }
		protected override void Dispose(bool disposing)
		{
			if (!this.Disposed && disposing)
			{ }
			base.Dispose(disposing);
		}
	}
}
