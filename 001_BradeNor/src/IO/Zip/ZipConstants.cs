/*
 * Holds the 32-bit signature values that begin each ZIP record type, each named for the record it
 * marks. The class has only constants and, with no modifier, is internal to the assembly.
 */
using System;

namespace BradeNor.IO.Zip
{
	class ZipConstants
	{
		public const Int32 SIGNATURE_LOCALFILE_HEADER = 0x04034b50;
		public const Int32 SIGNATURE_ARCHIVE_EXTRA_DATA  = 0x08064b50;
		public const Int32 SIGNATURE_DATA_DESCRIPTOR = 0x08074b50;
		public const Int32 SIGNATURE_CENTRALDIRECTORY_HEADER = 0x02014b50;
		public const Int32 SIGNATURE_DIGITAL_SIGANTURE = 0x05054b50;
		public const Int32 SIGNATURE_ZIP64_END_CENTRALDIRECTORY = 0x06064b50;
		public const Int32 SIGNATURE_ZIP64_END_CENTRALDIRECTORY_LOCATOR = 0x07064b50;
		public const Int32 SIGNATURE_END_CENTRALDIRECTORY = 0x06054b50;

		public ZipConstants()
		{
		}
	}
}
