using System;

namespace BradeNor.Security
{
	/// <summary>
	/// The exception that is thrown when a cryptographic device is 
	/// assigned an operation that it does not support.
	/// </summary>
	public sealed class InvalidAlgorithmException : System.Exception
	{
		/// <summary>
		/// The constructor passes its own copy of the same text to the base class.
		/// </summary>
		private const string MESSAGE = "The algorithm selected for the cryptographic operation cannot be performed by the current object.";

		/// <summary>
		/// Constructs a new instance of the InvalidAlgorithmException class.
		/// </summary>
		public InvalidAlgorithmException() : base(
			"The algorithm selected for the cryptographic operation cannot be performed "
			+ "by the current object.") {}
	}
}
