namespace BradeNor.IO.Zip
{
	/// <summary>
	/// The deflate option held in bits 1 and 2 of a zip header's flag word.
	/// </summary>
	public enum DeflateCompressionMethods
	{
		Normal,
		Maximum,
		Fast,
		SuperFast
	}
}
