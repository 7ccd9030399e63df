namespace BradeNor.Collections
{
	/// <summary>
	/// The item type of SmartDateTimeCollection.
	/// </summary>
	public class SmartDateTime
	{
	}
}
