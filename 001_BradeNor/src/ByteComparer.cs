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
		/// <returns>Returns 0 if the arrays are the same instance, -1 if the first sorts first, otherwise 1.</returns>
		public int Compare(byte[] first, byte[] second)
		{
			int returnResult = 0;
			byte[][] items = new byte[2][];

			items[0] = first;
			items[1] = second;
			// Equals on arrays compares references, so two distinct arrays with the same bytes
			// still get a nonzero result.
			if(first.Equals(second))
				returnResult = 0;
			else
			{
				// Sorting the pair decides the order; a null first argument throws before this
				// point.
				Array.Sort(items);
				if(items[0] == first)	returnResult = -1;
				else					returnResult = 1;
			}

			return returnResult;
		}
	}
}
