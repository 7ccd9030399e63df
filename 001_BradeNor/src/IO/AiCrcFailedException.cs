using System.IO;
namespace BradeNor.IO
{
	/// <summary>
	/// Summary description for AiCrcFailedException.
	/// </summary>
	public class AiCrcFailedException : IOException
	{
		/// <summary>
		/// Deriving from IOException means handlers that catch IOException, such as
		/// ZipHeaderBase.Load, also catch this.
		/// </summary>
		private const string MESSAGE = "CRC-32 value data validation failed.";
		
		public AiCrcFailedException() : base(MESSAGE)
		{
		}
	}
}
