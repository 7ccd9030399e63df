using System;
using System.Security;
using System.Security.Cryptography;
using System.Runtime.Serialization;

namespace BradeNor.IO.Zip
{
	/// <summary>
	/// Defines an exception thrown have a problem parsing a Zip file.
	/// </summary>
	/// <remarks>A class entirely geared toward exceptions or other "unusual" conditions.</remarks>
	public class CrcException : Exception
	{
		public CrcException()
		{
		}

		public CrcException(String message)
			: base(message) { }

		public CrcException(String message, Exception innerException)
			: base(message, innerException) { }

		/// <summary>
		/// Serialization constructor, so the exception can be rebuilt from serialized data, for
		/// example across an application domain boundary.
		/// </summary>
		public CrcException(SerializationInfo info, StreamingContext context)
			: base(info, context) { }
	}
}
