/*
 * IOException subtype whose parameterless constructor always supplies a fixed hash-failure
 * message.
 */
using System.IO;


namespace BradeNor.IO
{
	public class AiHashCodeFailedException : System.IO.IOException
	{
		private const string MESSAGE = "Hash code validation failed.";

		public AiHashCodeFailedException() : base(MESSAGE)
		{
		}
	}
}
