namespace BradeNor.IO.Zip
{
	/// <summary>
	/// The compression method field of a zip header, as numbered by the zip format.
	/// </summary>
	public enum CompressionMethods : short
	{
		Stored = 0,
		Deflated = 8
	}
}
