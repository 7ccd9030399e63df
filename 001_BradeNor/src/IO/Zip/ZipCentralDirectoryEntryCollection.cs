/*
 * Keys ZIP central directory entries by FileName on top of the shared generic collection base. A
 * null entry gets an empty key.
 */
using System;
using BradeNor.Collections;

namespace BradeNor.IO.Zip
{
	public class ZipCentralDirectoryEntryCollection : GenericCollectionBase<ZipCentralDirectoryEntry>
	{
		public ZipCentralDirectoryEntryCollection() : base()
		{
		}

		protected override String GetKeyForObject(ZipCentralDirectoryEntry itemToGetKeyFor)
		{
			String output = String.Empty;

			if (itemToGetKeyFor != null)
				output = itemToGetKeyFor.FileName;

			return output;
		}
	}
}
