using System;

namespace Obsaria.Win32
{
	/// <summary>
	/// The MS-DOS date conversions of Kernel32, written as plain bit packing so that they run on
	/// every platform. MS-DOS dates hold local time; file times are UTC.
	/// </summary>
	public sealed partial class Kernel32
	{
		/// <summary>
		/// Converts a UTC file time into a boxed MsDosDate of the same local time, to the even
		/// second below.
		/// </summary>
		public static ValueType FileTimeToDosDate ( long fileTime )
		{
			DateTime local = DateTime.FromFileTime ( fileTime ) ;
			MsDosDate dosDate = new MsDosDate () ;

			dosDate.Date = (ushort) ( ( ( local.Year - 1980 ) << 9 ) | ( local.Month << 5 ) | local.Day ) ;
			dosDate.Time = (ushort) ( ( local.Hour << 11 ) | ( local.Minute << 5 ) | ( local.Second / 2 ) ) ;
			return dosDate ;
		}

		/// <summary>
		/// Converts an MsDosDate, read as local time, into a UTC file time.
		/// </summary>
		public static long DosDateToFileTime ( MsDosDate dosDate )
		{
			DateTime local = new DateTime (
				1980 + ( dosDate.Date >> 9 ), ( dosDate.Date >> 5 ) & 0x0F, dosDate.Date & 0x1F,
				dosDate.Time >> 11, ( dosDate.Time >> 5 ) & 0x3F, ( dosDate.Time & 0x1F ) * 2,
				DateTimeKind.Local ) ;

			return local.ToFileTime () ;
		}
	}
}
