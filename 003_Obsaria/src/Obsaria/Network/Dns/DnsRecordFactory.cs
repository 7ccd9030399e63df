/*
 * Builds the typed views that ManagedDnsRecord stores, one Create method per view, each boxing its
 * struct as ValueType. ManagedDnsRecord passes the same record pointer to every method, whatever
 * the record's type. Seven of the methods first filter the pointer through OfType:
 * start-of-authority, text, well-known service, signature, transaction signature and both WINS
 * views. For a record of another type, those views receive null and take their all-default branch.
 * The remaining methods pass the raw pointer on, so any type check is left to the view's own
 * constructor.
 */
using System;
using System.ServiceProcess;
using System.Net;
using System.Management;


namespace Obsaria.Network.Dns
{
	public sealed class DnsRecordFactory
	{
		private DnsRecordFactory()
		{
		}

		/// <summary>
		/// Gives the record when it is of the type given, else null; the views that do not check the
		/// type themselves get only records of their own type, so they never read another type's
		/// data as pointers.
		/// </summary>
		private static unsafe _DnsRecordW* OfType(_DnsRecordW* record, DnsQueryType recordType)
		{
			// Offset 8 holds the record's 16-bit type, and the enum value is narrowed to ushort
			// for the comparison. A null record or a mismatch yields null.
			if ((record != null) && (*(ushort*)(8 + (int)record)) == (ushort)recordType)
			{
				return record;
			}
			return null;
		}

		internal static unsafe ValueType CreateDnsAddressRecord(_DnsRecordW* record)
		{
			return new DnsAddressRecord(record);
		}

		internal static unsafe ValueType CreateDnsStartOfAuthorityRecord(_DnsRecordW* record)
		{
			return new DnsStartOfAuthorityRecord(OfType(record, DnsQueryType.StartOfAuthority));
		}

		internal static unsafe ValueType CreateDnsPointerRecord(_DnsRecordW* record)
		{
			// The pointer view gets the raw record and checks the type itself, accepting eight
			// type codes.
			return new DnsPointerRecord(record);
		}

		internal static unsafe ValueType CreateDnsMailInformationRecord(_DnsRecordW* record)
		{
			return new DnsMailInformationRecord(record);
		}

		internal static unsafe ValueType CreateDnsMailExchangeRecord(_DnsRecordW* record)
		{
			return new DnsMailExchangeRecord(record);
		}

		internal static unsafe ValueType CreateDnsTextRecord(_DnsRecordW* record)
		{
			return new DnsTextRecord(OfType(record, DnsQueryType.Text));
		}

		internal static unsafe ValueType CreateDnsNullRecord(_DnsRecordW* record)
		{
			return new DnsNullRecord(record);
		}

		internal static unsafe ValueType CreateDnsWellKnownServiceRecord(_DnsRecordW* record)
		{
			return new DnsWellKnownServiceRecord(OfType(record, DnsQueryType.WellKnownService));
		}

		internal static unsafe ValueType CreateDnsIp6AddressRecord(_DnsRecordW* record)
		{
			return new DnsIp6AddressRecord(record);
		}

		internal static unsafe ValueType CreateDnsKeyRecord(_DnsRecordW* record)
		{
			return new DnsKeyRecord(record);
		}

		internal static unsafe ValueType CreateDnsSignatureRecord(_DnsRecordW* record)
		{
			return new DnsSignatureRecord(OfType(record, DnsQueryType.Signature));
		}

		internal static unsafe ValueType CreateDnsATMAddressRecord(_DnsRecordW* record)
		{
			return new DnsATMAddressRecord(record);
		}

		internal static unsafe ValueType CreateDnsNextRecord(_DnsRecordW* record)
		{
			return new DnsNextRecord(record);
		}

		internal static unsafe ValueType CreateDnsServiceRecord(_DnsRecordW* record)
		{
			// The service view gets the raw record and accepts only type code 33 itself.
			return new DnsServiceRecord(record);
		}

		internal static unsafe ValueType CreateDnsTKeyRecord(_DnsRecordW* record)
		{
			// The key-exchange view gets the raw record and accepts only type code 0xf9 itself.
			return new DnsTKeyRecord(record);
		}

		internal static unsafe ValueType CreateDnsTSignatureRecord(_DnsRecordW* record)
		{
			return new DnsTSignatureRecord(OfType(record, DnsQueryType.TSignature));
		}

		internal static unsafe ValueType CreateDnsWINSRecord(_DnsRecordW* record)
		{
			return new DnsWINSRecord(OfType(record, DnsQueryType.WINS));
		}

		internal static unsafe ValueType CreateDnsWINSReverseLookupRecord(_DnsRecordW* record)
		{
			return new DnsWINSReverseLookupRecord(OfType(record, DnsQueryType.WINSReverseLookup));
		}
	}
}
