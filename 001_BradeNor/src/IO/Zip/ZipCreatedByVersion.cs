/*
 * Models two-byte ZIP version fields. ZipVersionBase stores a high and a low byte and converts
 * them to and from a single Int16 Value. ZipCreatedByVersion reads the high byte as a
 * ZipOriginationType and the low byte as a version number. ZipRequiredVersion keeps the high byte
 * at 0 and stores major times ten plus minor in the low byte.
 */
using System;
using BradeNor;

namespace BradeNor.IO.Zip
{
	/// <summary>
	/// Pkziip 2.0 Comp #:
	/// 0:1.0
	/// 1:1.1
	/// 2:2.0
	/// 3:2.1
	/// 4:2.3
	/// 5:2.5
	/// 6:2.7
	/// 10:3.0
	/// 11:3.15
	/// 12:3.2
	/// 20:4.5
	/// 21:4.6
	/// 63:
	/// 
	/// 0=old  version vfat
	/// 1=OS/2 1.3X FS-HPFS
	/// 2=Macintosh
	/// 3=cp/m
	/// 4=Encryption
	/// 5=Nova 3
	/// 6=Windows NT TAPE
	/// 7=Mac ATTR
	/// 8=VM/CMS
	/// 9=MVS
	/// 10=FS-HPFS
	/// 11=THEOS
	/// 12=THEOS
	/// 13=THEOS
	/// 14=WIN 95 
	/// 15=WIN NT/2000
	/// </summary>
	public enum ZipOriginationType
	{
		/// <summary>
		/// O and MSDos share 0, so the value 0 converts to a member that may show either name.
		/// </summary>
		O = 0,
		MSDos = 0,
		OS2 = 1,
		MacIntosh = 2,
		CPM = 3,
		Encryption = 4,
		Nova = 5,
		WindowsNTTape = 6,
		MacATTR = 7,
		VM = 8,
		MVS = 9,
		Fs = 10,
		Theos1 = 11,
		Theos2 = 12,
		Theos3 = 13,
		Windows95 = 14,
		WindowsNT2K = 15,
		NotCompatible = 16
	}

	public abstract class ZipVersionBase : AiObjectBase
	{
		Byte _highByte;
		Byte _lowByte;

		protected ZipVersionBase() : base()
		{
		}

		protected ZipVersionBase(Byte highOrderByte, Byte lowOrderByte) : base()
		{
			_highByte = highOrderByte;
			_lowByte = lowOrderByte;
		}

		protected ZipVersionBase(Int16 value) : base()
		{
			_highByte = (Byte)(value >> 8);
			// Keeps the low eight bits: 0x0314 gives high 0x03 and low 0x14.
			_lowByte = (Byte)((value << 8) >> 8);
		}
		
		protected Byte HighByte
		{
			get { return _highByte; }
			set { _highByte = value; }
		}

		protected Byte LowByte
		{
			get { return _lowByte; }
			set { _lowByte = value; }
		}

		public Int16 Value
		{
			// Rebuilds high * 256 + low. Convert.ToInt16 throws OverflowException once the high
			// byte is 128 or more, because the sum then passes 32767.
			get { return Convert.ToInt16(((Int16)_highByte << 8) + _lowByte); }
			set
			{
				_highByte = (Byte)(value >> 8);
				_lowByte = (Byte)((value << 8) >> 8);
			}
		}
	}

	/// <summary>
	/// The version a reader needs, held in the low byte as in ZipCreatedByVersion: 20 means 2.0.
	/// </summary>
	public sealed class ZipRequiredVersion : ZipVersionBase
	{
		public ZipRequiredVersion()
			: base()
		{
		}

		public ZipRequiredVersion(Byte majorVersion, Byte minorVersion)
			: base(0, (Byte)(majorVersion * 10 + minorVersion))
		{
		}

		public ZipRequiredVersion(Int16 value)
			: base(value)
		{
		}

		public Byte MajorVersion
		{
			get { return (Byte)(LowByte / 10); }
			// Replaces the tens and keeps the units: a low byte of 20 with major set to 4 becomes
			// 40. Majors above 25 no longer fit in a byte.
			set { LowByte = (Byte)(value * 10 + LowByte % 10); }
		}

		public Byte MinorVersion
		{
			get { return (Byte)(LowByte % 10); }
			// Replaces the units: a low byte of 20 with minor set to 5 becomes 25. Minors of 10 or
			// more carry into the major digit.
			set { LowByte = (Byte)(LowByte - LowByte % 10 + value); }
		}
	}

	public sealed class ZipCreatedByVersion : ZipVersionBase
	{

		public ZipCreatedByVersion()
			: base()
		{
		}

		public ZipCreatedByVersion(Byte originType, Byte versionNumber)
			: base(originType, versionNumber)
		{
		}

		public ZipCreatedByVersion(ZipOriginationType originType, Byte versionNumber)
			: base((Byte)originType, versionNumber)
		{
		}

		public ZipCreatedByVersion(Int16 value)
			: base(value)
		{
		}

		public ZipOriginationType OriginationType
		{
			// Any byte casts straight through, so a high byte with no named member comes back as a
			// bare numeric enum value.
			get { return (ZipOriginationType)HighByte; }
			set { HighByte = (Byte)value; }
		}

		public Byte VersionNumber
		{
			get { return LowByte; }
			set { LowByte = value; }
		}

		public Int32 MajorVersion
		{
			get { return Convert.ToInt32(LowByte / 10); }
		}

		public Int32 MinorVersion
		{
			// Same units digit as in ZipRequiredVersion.MinorVersion: version number 46 gives
			// major 4 and minor 6.
			get { return Convert.ToInt32((Double)LowByte % 10); }
		}
	}
}
