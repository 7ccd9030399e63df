/*
 * Copies each string of a text record into a StringCollection. Offset 24 holds the count, and an
 * array of string pointers starts at offset 28.
 */
using System.ServiceProcess;
using System.Net;
using System.Collections.Specialized;
using System.Management;


namespace Obsaria.Network.Dns
{
	public struct DnsTextRecord
	{
		public StringCollection StringData;

		internal unsafe DnsTextRecord(_DnsRecordW *record)
		{
			int i;
			int stringCount;

			i = 0;
			if (record == null)
			{
				// A null pointer, which the factory passes for other types, leaves StringData null
				// rather than empty.
				StringData = null;
			}
			else
			{
				StringData = new StringCollection();
                stringCount = *(int*)(24 + (int)record);
				for (i = 0; i < stringCount; i++)
				{
                    // The pointers are 4 bytes apart: with a count of 2, they are read from
                    // offsets 28 and 32.
                    StringData.Add(new string(((sbyte*)(*(int*)(28 + (int)record + i * 4)))));
				}
			}
		}
	}
}
