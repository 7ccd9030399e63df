/*
 * Converts between strings, integers, byte arrays and hexadecimal text, and formats values as SQL
 * literal text. Integers are split into little-endian byte arrays, which the BitConverter-based
 * readers decode back on little-endian hosts. The hexadecimal routines are built on those same
 * byte routines, so a number's hex text lists its low byte first. Strings map one char to one byte
 * and back. The field helpers quote and escape values for direct inclusion in SQL command text,
 * writing NULL for null input and, for date strings, for unparsable input.
 */
using System;
using System.Text;
using System.Globalization;

namespace BradeNor
{
	public static class Conversion
	{
		/// <summary>
		/// Returns null for null input and an empty array for an empty string, one byte per char.
		/// </summary>
		public static byte[] ToBytes(string data)
		{
			int i = 0;
			int upper = 0;
			byte[] retValue = null;

			if (data != null)
			{
				upper = data.Length;
				retValue = new byte[upper];
				for (i = 0; i < upper; i++)
				{
					// The byte cast keeps only the low 8 bits of each char, so 'A' (65) becomes
					// 0x41 and chars above 255 lose their high bits.
					retValue[i] = (byte)Math.Abs((int)data[i]);
				}
			}
			return (retValue);
		}
		/// <summary>
		/// Produces little-endian order: 0x1234 gives {0x34, 0x12}.
		/// </summary>
		public static byte[] ToBytes(System.Int16 number)
		{
			byte[] retValue = new byte[2];

			retValue[1] = (byte)(number >> 8);
			// The short is promoted to int, so the shifts restore the value and the byte cast
			// keeps its low 8 bits.
			retValue[0] = (byte)(((number << 8) >> 8));
			return (retValue);
		}
		/// <summary>
		/// Each shift pair isolates one byte and the byte cast drops the sign extension: 0x12345678
		/// gives {0x78, 0x56, 0x34, 0x12}.
		/// </summary>
		public static byte[] ToBytes(System.Int32 number)
		{
			byte[] retValue = new byte[4];

			retValue[3] = (byte)(number >> 24);
			retValue[2] = (byte)(((number << 8) >> 24));
			retValue[1] = (byte)(((number << 16) >> 24));
			retValue[0] = (byte)(((number << 24) >> 24));
			return (retValue);
		}
		public static byte[] ToBytes(System.Int64 number)
		{
			byte[] retValue = new byte[8];

			retValue[7] = (byte)(number >> 56);
			retValue[6] = (byte)(((number << 8) >> 56));
			retValue[5] = (byte)(((number << 16) >> 56));
			retValue[4] = (byte)(((number << 24) >> 56));
			retValue[3] = (byte)(((number << 32) >> 56));
			retValue[2] = (byte)(((number << 40) >> 56));
			retValue[1] = (byte)(((number << 48) >> 56));
			retValue[0] = (byte)(((number << 56) >> 56));
			return (retValue);
		}

		/// <summary>
		/// Inverse of ToBytes(string): each byte becomes the char with the same code; null gives
		/// null.
		/// </summary>
		public static string ToString(byte[] data)
		{
			StringBuilder strBuilder = null;
			string retValue = null;
			int i = 0;
			int upper = 0;

			if (data != null)
			{
				upper = data.Length;
				strBuilder = new StringBuilder();
				for (i = 0; i < upper; i++)
				{
					strBuilder.Append((char)data[i]);
				}
				retValue = strBuilder.ToString();
			}
			strBuilder = null;
			return (retValue);
		}
		/// <summary>
		/// BitConverter reads in the host's byte order and throws on null or on arrays shorter than
		/// the type.
		/// </summary>
		public static Int64 ToInt64(byte[] data)
		{
			return (BitConverter.ToInt64(data, 0));
		}
		public static Int32 ToInt32(byte[] data)
		{
			return (BitConverter.ToInt32(data, 0));
		}
		public static Int16 ToInt16(byte[] data)
		{
			return (BitConverter.ToInt16(data, 0));
		}
		/// <summary>
		/// Picks the width from the array length: 2 bytes read as Int16, 4 as Int32, any other
		/// length as Int64, which needs at least 8 bytes; null input throws at data.Length.
		/// </summary>
		public static Int64 ToInteger(byte[] data)
		{
			Int64 retValue=0;

			if (data.Length == 2)
				retValue=BitConverter.ToInt16(data, 0);
			else if (data.Length == 4)
				retValue=BitConverter.ToInt32(data, 0);
			else
				retValue=BitConverter.ToInt64(data, 0);
			return (retValue);
		}
		public static string ToHexadecimal(byte[] data)
		{
			StringBuilder strBuilder = null;
			string hexVal = null;
			string retValue = null;
			int i = 0;
			int upper=0;

			if (data != null)
			{
				strBuilder = new StringBuilder();
				upper = data.Length;
				for (i = 0; i < data.Length; i++)
				{
					// "X" gives uppercase digits without padding, so a leading zero is added:
					// {0x0A, 0xFF} becomes "0AFF".
					hexVal = data[i].ToString("X");
					if (hexVal.Length == 1)
						strBuilder.Append("0");
					strBuilder.Append(hexVal);
				}
				retValue = strBuilder.ToString();
			}
			strBuilder = null;
			hexVal = null;
			return (retValue);
		}
		/// <summary>
		/// Goes through little-endian bytes, so 0x1234 yields "3412".
		/// </summary>
		public static string ToHexadecimal(Int16 number)
		{
			return (ToHexadecimal(ToBytes(number)));
		}
		public static string ToHexadecimal(Int32 number)
		{
			return (ToHexadecimal(ToBytes(number)));
		}
		public static string ToHexadecimal(Int64 number)
		{
			return (ToHexadecimal(ToBytes(number)));
		}
		public static string ToHexadecimal(string textToConvert)
		{
			return (ToHexadecimal(ToBytes(textToConvert)));
		}
		/// <summary>
		/// Returns null for null or odd-length text, and that null then makes the HexToInt helpers
		/// throw inside BitConverter.
		/// </summary>
		public static byte[] HexToBytes(string hexadecimalData)
		{
			int i = 0;
			int upper = 0;
			byte[] retValue = null;

			if (hexadecimalData != null && hexadecimalData.Length % 2 == 0)
			{
				upper = hexadecimalData.Length;
				retValue = new byte[upper / 2];
				for (i = 0; i < upper; i += 2)
				{
					// Each pair of characters is parsed as base 16; non-hex characters throw
					// FormatException.
					retValue[i / 2] = Convert.ToByte(hexadecimalData.Substring(i, 2), 16);
				}
			}
			return (retValue);
		}
		public static Int16 HexToInt16(string hexadecimalData)
		{
			return (ToInt16(HexToBytes(hexadecimalData)));
		}
		public static Int32 HexToInt32(string hexadecimalData)
		{
			return (ToInt32(HexToBytes(hexadecimalData)));
		}
		public static Int64 HexToInt64(string hexadecimalData)
		{
			return (ToInt64(HexToBytes(hexadecimalData)));
		}

		/// <summary>
		/// Wraps text in single quotes and doubles embedded quotes, so O'Neil becomes 'O''Neil'.
		/// </summary>
		public static string ToFieldString(string originalData)
		{
			StringBuilder buildStr= new StringBuilder();
			if (originalData == null)
				buildStr.Append("NULL");
			else
			{
				buildStr.Append("'");
				buildStr.Append(Convert.ToString(originalData, CultureInfo.InvariantCulture).Replace("'", "''"));
				buildStr.Append("'");
			}
			return (buildStr.ToString());
		}
		/// <summary>
		/// Formats with the invariant culture and then turns any comma into a dot, so a string
		/// "1,5" becomes 1.5.
		/// </summary>
		public static string ToFieldNumber(object originalData)
		{
			string retValue= String.Empty;

			if (originalData == null)
				retValue = "NULL";
			else
				retValue= Convert.ToString(originalData, CultureInfo.InvariantCulture).Replace(",",".");
			return (retValue);
		}
		/// <summary>
		/// Writes the date as quoted eight-digit year, month, day text, ignoring the time part.
		/// </summary>
		public static string ToFieldDate(DateTime originalData)
		{
			StringBuilder buildStr = new StringBuilder();
			buildStr.Append("'");
			buildStr.Append(originalData.ToString("yyyyMMdd", CultureInfo.InvariantCulture));
			buildStr.Append("'");
			return (buildStr.ToString());
		}
		public static string ToFieldDate(string originalData)
		{
			StringBuilder fieldValue = new StringBuilder();
			DateTime datetime = DateTime.MinValue;

			if (originalData == null)
				fieldValue.Append("NULL");
			else
			{
				try
				{
					// Parsing uses the current culture; any parse failure is caught and yields
					// NULL instead of throwing.
					datetime=Convert.ToDateTime(originalData);
					fieldValue.Append("'");
					fieldValue.Append(datetime.ToString("yyyyMMdd", CultureInfo.InvariantCulture));
					fieldValue.Append("'");
				}
				catch
				{
					fieldValue.Append("NULL");
				}
			}
			return (fieldValue.ToString());
		}
	}
}
