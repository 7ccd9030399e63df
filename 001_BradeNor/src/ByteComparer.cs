using System;
using System.Collections.Generic;

namespace BradeNor
{
	/// <summary>
	/// Compares two byte arrays.
	/// </summary>
	public class ByteComparer<T> : IComparer<byte[]>
	{
		/// <summary>
		/// Creates a new instance of the ByteComparer class.
		/// </summary>
		public ByteComparer()
		{
		}

		/// <summary>
		/// Compares two byte arrays.
		/// </summary>
		/// <param name="first">The first array to compare.</param>
		/// <param name="second">The second array to compare.</param>
		/// <returns>Returns 0 if the arrays hold the same bytes, -1 if the first sorts first, otherwise 1.</returns>
		public int Compare(byte[] first, byte[] second)
		{
			int returnResult = 0;

			// The arrays are ordered by their bytes, then by their length; a null argument
			// throws.
			for(int index = 0; returnResult == 0 && index < Math.Min(first.Length, second.Length); index++)
				returnResult = first[index].CompareTo(second[index]);
			if(returnResult == 0)
				returnResult = first.Length.CompareTo(second.Length);

			return Math.Sign(returnResult);
		}
	}
}
