namespace BradeNor.IO.Zip
{
	/// <summary>
	/// The record signatures met in a central directory, as little-endian 32-bit values.
	/// </summary>
	public enum ZipSignatures
	{
		CentralDirectoryHeader = ZipConstants.SIGNATURE_CENTRALDIRECTORY_HEADER,
		DigitalSignature = ZipConstants.SIGNATURE_DIGITAL_SIGANTURE,
		EndCentralDirectory = ZipConstants.SIGNATURE_END_CENTRALDIRECTORY
	}
}
