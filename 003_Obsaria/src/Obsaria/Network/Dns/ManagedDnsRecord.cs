/*
 * Turns one native DNS record into a managed object. The constructor copies the common header into
 * fields, then builds every typed view from the same pointer through DnsRecordFactory and stores
 * each boxed as ValueType. The header holds the name pointer at 4, type at 8, data length at 10,
 * flags at 12, TTL at 16 and reserved word at 20. The pointer is read only during construction;
 * PerformDnsQuery frees the native list right after building its array. Each typed property
 * unboxes one view, and DataRecord picks a view from the record type. Dispose clears the views.
 */
using System;
using System.ServiceProcess;
using System.Net;
using System.Management;
using System.Runtime.InteropServices;


namespace Obsaria.Network.Dns
{
	public class ManagedDnsRecord : IDisposable
	{
		/// <summary>
		/// Null only when built from a null pointer or by the parameterless constructor.
		/// </summary>
		private string _name;
		private DnsQueryType _recordType;
		private short _dataLength;
		/// <summary>
		/// Flags, TTL and the reserved value are raw 32-bit words from offsets 12, 16 and 20, kept
		/// uninterpreted.
		/// </summary>
		private int _recordFlags;
		private int _ttl;
		private int _reservedValue;
		/// <summary>
		/// These hold boxed views and are null only after the parameterless constructor or Cleanup.
		/// Otherwise each holds a struct, at its defaults when the record is of another type.
		/// </summary>
		private ValueType _addressRecord;
		private ValueType _soaRecord;
		private ValueType _pointerRecord;
		private ValueType _mailInfoRecord;
		private ValueType _mailExchangeRecord;
		private ValueType _textRecord;
		private ValueType _nullRecord;
		private ValueType _wksRecord;
		private ValueType _ip6Record;
		private ValueType _keyRecord;
		private ValueType _signatureRecord;
		private ValueType _aTMAddressRecord;
		private ValueType _nextRecord;
		private ValueType _srvRecord;
		private ValueType _tKeyRecord;
		private ValueType _tSignatureRecord;
		private ValueType _winSRecord;
		private ValueType _winSRRecord;

		/// <summary>
		/// Every typed view is built from the same pointer, whatever the record's type. Views of
		/// another type than the record's stay at their defaults, because the factory hands the
		/// views without a type check of their own only records of their type. Read the view that
		/// matches RecordType, or use DataRecord.
		/// </summary>
		public unsafe ManagedDnsRecord(_DnsRecordW *recordPointer)
		{
			// A null pointer still runs every factory call below. Each shown view then takes its
			// null branch, and RecordType reads as Address.
			if (recordPointer == null)
			{
				_name = null;
				_recordType = DnsQueryType.Address;
				_dataLength = 0;
				_recordFlags = 0;
				_ttl = 0;
				_reservedValue = 0;
			}
			else
			{
				// The name is copied from the null-terminated byte string whose pointer is at
				// offset 4, so it outlives the freed native list.
				_name = new string(((sbyte *) (*(int*)(4 + (int)recordPointer))));
                // The 16-bit type is cast through short, so codes above 32767 become negative enum
                // values.
                _recordType = (DnsQueryType)((short)(*(ushort*)(8 + (int)recordPointer)));
                _dataLength = (short)((*(ushort*)(10 + (int)recordPointer)));
                _recordFlags = *(int*)(12 + (int)recordPointer);
                _ttl = *(int*)(16 + (int)recordPointer);
                _reservedValue = *(int*)(20 + (int)recordPointer);
			}
			_addressRecord = DnsRecordFactory.CreateDnsAddressRecord(recordPointer);
			// The factory filters this view and the six other OfType views, so each receives null
			// unless the record matches its type.
			_soaRecord = DnsRecordFactory.CreateDnsStartOfAuthorityRecord(recordPointer);
			_pointerRecord = DnsRecordFactory.CreateDnsPointerRecord(recordPointer);
			_mailInfoRecord = DnsRecordFactory.CreateDnsMailInformationRecord(recordPointer);
			_mailExchangeRecord = DnsRecordFactory.CreateDnsMailExchangeRecord(recordPointer);
			_textRecord = DnsRecordFactory.CreateDnsTextRecord(recordPointer);
			_nullRecord = DnsRecordFactory.CreateDnsNullRecord(recordPointer);
			_wksRecord = DnsRecordFactory.CreateDnsWellKnownServiceRecord(recordPointer);
			_ip6Record = DnsRecordFactory.CreateDnsIp6AddressRecord(recordPointer);
			_keyRecord = DnsRecordFactory.CreateDnsKeyRecord(recordPointer);
			_signatureRecord = DnsRecordFactory.CreateDnsSignatureRecord(recordPointer);
			_aTMAddressRecord = DnsRecordFactory.CreateDnsATMAddressRecord(recordPointer);
			_nextRecord = DnsRecordFactory.CreateDnsNextRecord(recordPointer);
			_srvRecord = DnsRecordFactory.CreateDnsServiceRecord(recordPointer);
			_tKeyRecord = DnsRecordFactory.CreateDnsTKeyRecord(recordPointer);
			_tSignatureRecord = DnsRecordFactory.CreateDnsTSignatureRecord(recordPointer);
            _winSRecord = DnsRecordFactory.CreateDnsWINSRecord(recordPointer);
			_winSRRecord = DnsRecordFactory.CreateDnsWINSReverseLookupRecord(recordPointer);
		}

		/// <summary>
		/// Leaves every view null. The typed properties then throw NullReferenceException on
		/// unboxing, and DataRecord returns null.
		/// </summary>
		public ManagedDnsRecord()
		{
			_name = null;
			_recordType = DnsQueryType.Address;
			_dataLength = 0;
			_recordFlags = 0;
			_ttl = 0;
			_reservedValue = 0;
			_addressRecord = null;
			_soaRecord = null;
			_pointerRecord = null;
			_mailInfoRecord = null;
			_mailExchangeRecord = null;
			_textRecord = null;
			_nullRecord = null;
			_wksRecord = null;
			_ip6Record = null;
			_keyRecord = null;
			_signatureRecord = null;
			_aTMAddressRecord = null;
			_nextRecord = null;
			_srvRecord = null;
			_tKeyRecord = null;
			_tSignatureRecord = null;
			_winSRecord = null;
			_winSRRecord = null;
		}

		/// <summary>
		/// Disposes each boxed view whose runtime type implements IDisposable, then nulls all
		/// eighteen view fields. Header fields such as Name and Ttl keep their values.
		/// </summary>
		private void Cleanup()
		{
			IDisposable addressRecord = _addressRecord as IDisposable;
			if (addressRecord != null)
			{
				addressRecord.Dispose();
			}
			IDisposable soaRecord = _soaRecord as IDisposable;
			if (soaRecord != null)
			{
				soaRecord.Dispose();
			}
			IDisposable pointerRecord = _pointerRecord as IDisposable;
			if (pointerRecord != null)
			{
				pointerRecord.Dispose();
			}
			IDisposable mailInfoRecord = _mailInfoRecord as IDisposable;
			if (mailInfoRecord != null)
			{
				mailInfoRecord.Dispose();
			}
			IDisposable mailExchangeRecord = _mailExchangeRecord as IDisposable;
			if (mailExchangeRecord != null)
			{
				mailExchangeRecord.Dispose();
			}
			IDisposable textRecord = _textRecord as IDisposable;
			if (textRecord != null)
			{
				textRecord.Dispose();
			}
			IDisposable nullRecord = _nullRecord as IDisposable;
			if (nullRecord != null)
			{
				nullRecord.Dispose();
			}
			IDisposable wksRecord = _wksRecord as IDisposable;
			if (wksRecord != null)
			{
				wksRecord.Dispose();
			}
			IDisposable ip6Record = _ip6Record as IDisposable;
			if (ip6Record != null)
			{
				ip6Record.Dispose();
			}
			IDisposable keyRecord = _keyRecord as IDisposable;
			if (keyRecord != null)
			{
				keyRecord.Dispose();
			}
			IDisposable signatureRecord = _signatureRecord as IDisposable;
			if (signatureRecord != null)
			{
				signatureRecord.Dispose();
			}
			IDisposable aTMAddressRecord = _aTMAddressRecord as IDisposable;
			if (aTMAddressRecord != null)
			{
				aTMAddressRecord.Dispose();
			}
			IDisposable nextRecord = _nextRecord as IDisposable;
			if (nextRecord != null)
			{
				nextRecord.Dispose();
			}
			IDisposable srvRecord = _srvRecord as IDisposable;
			if (srvRecord != null)
			{
				srvRecord.Dispose();
			}
			IDisposable tKeyRecord = _tKeyRecord as IDisposable;
			if (tKeyRecord != null)
			{
				tKeyRecord.Dispose();
			}
			IDisposable tSignatureRecord = _tSignatureRecord as IDisposable;
			if (tSignatureRecord != null)
			{
				tSignatureRecord.Dispose();
			}
			IDisposable winSRecord = _winSRecord as IDisposable;
			if (winSRecord != null)
			{
				winSRecord.Dispose();
			}
			IDisposable winSRRecord = _winSRRecord as IDisposable;
			if (winSRRecord != null)
			{
				winSRRecord.Dispose();
			}
			// Once these fields are null, a second Cleanup disposes nothing, and the typed
			// properties throw on unboxing.
			_addressRecord = null;
			_soaRecord = null;
			_pointerRecord = null;
			_mailInfoRecord = null;
			_mailExchangeRecord = null;
			_textRecord = null;
			_nullRecord = null;
			_wksRecord = null;
			_ip6Record = null;
			_keyRecord = null;
			_signatureRecord = null;
			_aTMAddressRecord = null;
			_nextRecord = null;
			_srvRecord = null;
			_tKeyRecord = null;
			_tSignatureRecord = null;
			_winSRecord = null;
			_winSRRecord = null;
		}

		public string Name
		{
			get
			{
				return _name;
			}
		}

		public DnsQueryType RecordType
		{
			get
			{
				return _recordType;
			}
		}

		public short DataLength
		{
			get
			{
				return _dataLength;
			}
		}

		public int RecordFlags
		{
			get
			{
				return _recordFlags;
			}
		}

		public int Ttl
		{
			get
			{
				return _ttl;
			}
		}

		public int ReservedValue
		{
			get
			{
				return _reservedValue;
			}
		}

		/// <summary>
		/// Each typed property unboxes a copy of its view, so changing the returned struct does not
		/// change this object.
		/// </summary>
		public DnsAddressRecord AddressRecord
		{
			get
			{
				return (DnsAddressRecord) _addressRecord;
			}
		}

		public DnsStartOfAuthorityRecord SoaRecord
		{
			get
			{
				return (DnsStartOfAuthorityRecord) _soaRecord;
			}
		}

		public DnsPointerRecord PointerRecord
		{
			get
			{
				return (DnsPointerRecord) _pointerRecord;
			}
		}

		public DnsMailInformationRecord MailInfoRecord
		{
			get
			{
				return (DnsMailInformationRecord) _mailInfoRecord;
			}
		}

		public DnsMailExchangeRecord MailExchangeRecord
		{
			get
			{
				return (DnsMailExchangeRecord) _mailExchangeRecord;
			}
		}

		public DnsTextRecord TextRecord
		{
			get
			{
				return (DnsTextRecord) _textRecord;
			}
		}

		public DnsNullRecord NullRecord
		{
			get
			{
				return (DnsNullRecord) _nullRecord;
			}
		}

		public DnsWellKnownServiceRecord WksRecord
		{
			get
			{
				return (DnsWellKnownServiceRecord) _wksRecord;
			}
		}

		public DnsIp6AddressRecord Ip6Record
		{
			get
			{
				return (DnsIp6AddressRecord) _ip6Record;
			}
		}

		public DnsKeyRecord KeyRecord
		{
			get
			{
				return (DnsKeyRecord) _keyRecord;
			}
		}

		public DnsSignatureRecord SignatureRecord
		{
			get
			{
				return (DnsSignatureRecord) _signatureRecord;
			}
		}

		public DnsATMAddressRecord ATMAddressRecord
		{
			get
			{
				return (DnsATMAddressRecord) _aTMAddressRecord;
			}
		}

		public DnsNextRecord NextRecord
		{
			get
			{
				return (DnsNextRecord) _nextRecord;
			}
		}

		public DnsServiceRecord SrvRecord
		{
			get
			{
				return (DnsServiceRecord) _srvRecord;
			}
		}

		public DnsTKeyRecord TKeyRecord
		{
			get
			{
				return (DnsTKeyRecord) _tKeyRecord;
			}
		}

		public DnsTSignatureRecord TSignatureRecord
		{
			get
			{
				return (DnsTSignatureRecord) _tSignatureRecord;
			}
		}

		public DnsWINSRecord WinSRecord
		{
			get
			{
				return (DnsWINSRecord) _winSRecord;
			}
		}

		public DnsWINSReverseLookupRecord WinSRRecord
		{
			get
			{
				return (DnsWINSReverseLookupRecord) _winSRRecord;
			}
		}

		/// <summary>
		/// Maps the record type to at most one view. Type 1 gives the address view, 6 the
		/// start-of-authority view and 14 the mail-information view. The eight types the pointer
		/// view accepts give that view, and any other type gives null.
		/// </summary>
		public object DataRecord
		{
			get
			{
				object view;
				view = null;
				// Subtracting 1 makes type 1 case 0. For example, type 12 becomes case 11 and
				// returns the pointer view, while type 16 becomes 15 and falls to default.
				switch (((short) _recordType - 1))
				{
					// Also reached for a record built from a null pointer, whose type defaults to
					// Address.
					case 0:
						view = _addressRecord;
						break;

					case 1:
					// Cases 1, 2, 3, 4, 6, 7, 8 and 11 are types 2, 3, 4, 5, 7, 8, 9 and 12. These
					// are all types the pointer view accepts.
					case 2:
					case 3:
					case 4:
					case 6:
					case 7:
					case 8:
					case 11:
						view = _pointerRecord;
						break;

					case 5:
						view = _soaRecord;
						break;

					case 13:
						view = _mailInfoRecord;
						break;

					default:
						view = null;
						break;
				}
				return view;
			}
		}

		/// <summary>
		/// Only a managed dispose cleans up. The class has no finalizer, so false does nothing here.
		/// </summary>
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				Cleanup();
			}
		}

		/// <summary>
		/// A repeated call finds the views already null and disposes nothing.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			// Stops any finalizer a derived class adds from running after an explicit dispose.
			GC.SuppressFinalize(this);
		}
	}
}
