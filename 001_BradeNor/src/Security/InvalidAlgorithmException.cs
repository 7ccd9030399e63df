using System;

namespace BradeNor.Security
{
	/// <summary>
	/// The exception that is thrown when a cryptographic device is 
	/// assigned an operation that it does not support.
	/// </summary>
	public sealed class InvalidAlgorithmException : System.Exception
	{
		private const string MESSAGE = "The algorithm selected for the cryptographic operation cannot be performed by the current object.";

		/// <summary>
		/// Constructs a new instance of the InvalidAlgorithmException class.
		/// </summary>
		public InvalidAlgorithmException() : base(MESSAGE) {}
	}
}
