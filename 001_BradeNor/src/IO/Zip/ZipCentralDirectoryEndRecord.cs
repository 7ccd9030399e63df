namespace BradeNor.IO.Zip {
	using System;
	using System.IO;
	using System.Text;

	using BradeNor;

	/// <summary>
	/// EventArguments for raising events when IO related exceptions occur
	/// </summary>
	public class IoExceptionEventArgs : ExceptionEventArgs {
		#region "Private Fields"
		/// <summary>
		/// The two flags are always set as opposites by the constructors and setters, except with
		/// the constructors that take no flag, where both stay false.
		/// </summary>
		private bool _memoryStreamError;
		private bool _diskError;
		#endregion

		#region "Constructors"
		/// <summary>
		/// Parameterless constructor
		/// </summary>
		public IoExceptionEventArgs() {}

		/// <summary>
		/// Constructor that takes just an exception
		/// </summary>
		/// <param name="exceptionCaught"></param>
		public IoExceptionEventArgs(Exception exceptionCaught) :base(exceptionCaught) {}

		/// <summary>
		/// Constructor that takes just a string name of what raised the exception
		/// </summary>
		/// <param name="source"></param>
		public IoExceptionEventArgs(string source) : base(source) {}

		/// <summary>
		/// Constructor that takes the name of what raised the exception, with the exception information itself
		/// </summary>
		/// <param name="source"></param>
		/// <param name="exceptionCaught"></param>
		public IoExceptionEventArgs(string source, Exception exceptionCaught) : base(source, exceptionCaught) {}

		/// <summary>
		/// Constructor that takes the exception that was raised, with an indicator of the type of stream affected
		/// </summary>
		/// <param name="exceptionCaught"></param>
		/// <param name="diskError"></param>
		public IoExceptionEventArgs(Exception exceptionCaught, bool diskError) : base(exceptionCaught) {
			this._memoryStreamError = !diskError;
			this._diskError = diskError;
		}

		/// <summary>
		/// Constructor that takes the source of the exception, with an indicator of the type of stream affected
		/// </summary>
		/// <param name="source"></param>
		/// <param name="diskError"></param>
		public IoExceptionEventArgs(string source, bool diskError) : base(source) {
			this._memoryStreamError = !diskError;
			this._diskError = diskError;
		}

		/// <summary>
		/// Constructor that takes the source of the exception, as well as the exception itself, with an indicator of the type of stream affected
		/// </summary>
		/// <param name="source"></param>
		/// <param name="exceptionCaught"></param>
		/// <param name="diskError"></param>
		public IoExceptionEventArgs(string source, Exception exceptionCaught, bool diskError) : base(source, exceptionCaught) {
			this._memoryStreamError = !diskError;
			this._diskError = diskError;
		}
		#endregion

		#region "Public Properties"
		/// <summary>
		/// Returns boolean true/false if the exception pertains to an error dealing with the on-disk stream
		/// </summary>
		public bool DiskError {
			get { return this._diskError; }
			set {
				this._diskError = value;
				// Setting either flag forces the other to its inverse.
				this._memoryStreamError = !value;
			}
		}

		/// <summary>
		/// Returns boolean true/false if the exception pertains to an error dealing with the in-memory stream
		/// </summary>
		public bool MemoryError {
			get { return this._memoryStreamError; }
			set {
				this._memoryStreamError = value;
				this._diskError = !value;
			}
		}
		#endregion
	}

	/// <summary>
	/// Zip Central Directory End Record object wrapper
	/// </summary>
	/// <remarks>
	/// The Central Directory End Record follows the database of all the archived files in the ZIP file and
	/// contains the signature "PK56"
	/// </remarks>
	public sealed class ZipCentralDirectoryEndRecord : ZipIoBase {
		#region "Private Fields"
		private short _diskNumber;
		private short _diskNumberStart;
		private short _totalEntriesOnDisk;
		private short _totalEntries;
		private int _directorySize;
		private int _directoryOffset;
		private short _zipFileCommentLength;
		/// <summary>
		/// These are the signature bytes for this record type. Clear restores them.
		/// </summary>
		private byte[] _signature = new byte[] {80,75,5,6};
		private string _zipFileComment = string.Empty;
		#endregion

		/// <summary>
		/// Parameterless constructor
		/// </summary>
		public ZipCentralDirectoryEndRecord() {}

		/// <summary>
		/// Standard Dispose method
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing) {
			this._signature = null;
			this._zipFileComment = null;
			base.Dispose(disposing);
		}

		#region "Public Properties"
		/// <summary>
		/// Get/Set the disk number where the Central Directory resides
		/// </summary>
		public short DiskNumber {
			get { return this._diskNumber;}
			set { this._diskNumber = value;}
		}

		/// <summary>
		/// Get/Set the disk number where the Central Directory starts
		/// </summary>
		public short DiskNumberStart {
			get { return this._diskNumberStart;}
			set { this._diskNumberStart = value;}
		}

		/// <summary>
		/// Get/Set the total entries found on the indicated disk
		/// </summary>
		public short TotalEntriesOnDisk {
			get { return this._totalEntriesOnDisk;}
			set { this._totalEntriesOnDisk = value;}
		}

		/// <summary>
		/// Get/Set the total entries archived in the file
		/// </summary>
		public short TotalEntries {
			get { return this._totalEntries;}
			set { this._totalEntries = value;}
		}

		/// <summary>
		/// Get/Set the size of the Central Directory
		/// </summary>
		public int DirectorySize {
			get { return this._directorySize;}
			set { this._directorySize = value;}
		}

		/// <summary>
		/// Get/Set the offset to the start of the Central Directory
		/// </summary>
		public int DirectoryOffset {
			get { return this._directoryOffset;}
			set { this._directoryOffset = value;}
		}

		/// <summary>
		/// Get the length of the Zip File Comment
		/// </summary>
		public short ZipFileCommentLength {
			get {return this._zipFileCommentLength;}
		}

		/// <summary>
		/// Get/Set the Zip File Comment
		/// </summary>
		public string ZipFileComment {
			get {return this._zipFileComment;}
			set {
				if (string.IsNullOrEmpty(value)) {
					this._zipFileCommentLength = 0;
					this._zipFileComment = string.Empty;
				} else {
					this._zipFileComment = value;
					// Counts characters, not bytes. Save writes ASCII, one byte per character, so
					// the two agree, though non-ASCII characters become '?'. Convert.ToInt16
					// throws OverflowException above 32767 characters.
					this._zipFileCommentLength = Convert.ToInt16(value.Length);
				}
			}
		}
		#endregion

		/// <summary>
		/// Clear the contents of the class and all data
		/// </summary>
		public override void Clear()
		{
			this._signature = new byte[] {80,75,5,6};
			this._diskNumber = 0;
			this._diskNumberStart = 0;
			this._totalEntriesOnDisk = 0;
			this._totalEntries = 0;
			this._directorySize = 0;
			this._directoryOffset = 0;
			this._zipFileCommentLength = 0;
			this._zipFileComment = string.Empty;
			base.Clear();
		}

		/// <summary>
		/// Load the Central Directory End Record from the supplied reader
		/// </summary>
		/// <param name="reader"></param>
		/// <returns>true/false indicating success</returns>
		public override bool Load(BinaryReader reader)
		{
			bool retVal = false;

			try	{
				// The signature is stored as read and is never checked against the expected bytes.
				this._signature = reader.ReadBytes(4);
				this._diskNumber = reader.ReadInt16();
				this._diskNumberStart = reader.ReadInt16();
				this._totalEntriesOnDisk = reader.ReadInt16();
				this._totalEntries = reader.ReadInt16();
				this._directorySize = reader.ReadInt32();
				this._directoryOffset = reader.ReadInt32();
				this._zipFileCommentLength = reader.ReadInt16();
				// Rejects a negative length, or one longer than what remains in a seekable stream,
				// before allocating. For example, a length of 100 with 20 bytes left returns
				// false, and the comment stays as it was.
				if (IsAvailable(reader, this._zipFileCommentLength)) {
					this._zipFileComment = Encoding.ASCII.GetString(reader.ReadBytes(this._zipFileCommentLength));
					retVal = true;
				}
			}
			catch (IOException) {}

			return retVal;
		}

		private static bool IsAvailable(BinaryReader reader, long length) {
			Stream source = reader.BaseStream;
			if (length < 0) return false;
			// For a stream that cannot seek, the remaining length is unknown, so any non-negative
			// length passes.
			return !source.CanSeek || length <= source.Length - source.Position;
		}

		/// <summary>
		/// Save the Central Directory End Record to the supplied writer
		/// </summary>
		/// <param name="writer"></param>
		/// <returns>true/false indicating success</returns>
		public override bool Save(BinaryWriter writer)
		{
			bool retVal = false;

			try	{
				writer.Write(this._signature);
				writer.Write(this._diskNumber);
				writer.Write(this._diskNumberStart);
				writer.Write(this._totalEntriesOnDisk);
				writer.Write(this._totalEntries);
				writer.Write(this._directorySize);
				writer.Write(this._directoryOffset);
				// The length is written from the stored field, which must match the byte count of
				// the comment written next.
				writer.Write(this._zipFileCommentLength);
				writer.Write(Encoding.ASCII.GetBytes(this._zipFileComment));
				writer.Flush();
				retVal = true;
			}
			catch (IOException) {}

			return retVal;
		}
	}

	#region "Archive Extra Data Record"
	/// <summary>
	/// Stores the Archive Extra Data Record information
	/// </summary>
	/// <remarks>The Extra Data Record stores any additional data if any was provided</remarks>
	public sealed class ZipArchiveExtraDataRecord : AiObjectBase, IStorable {
		#region "Private Fields"
		private int _extraFieldLength;
		private byte[] _extraFieldData;
		private byte[] _signature = new byte[] {80,75,6,8};
		#endregion

		#region "Constructors"
		/// <summary>
		/// Parameterless constructor
		/// </summary>
		public ZipArchiveExtraDataRecord() {}

		/// <summary>
		/// Specific source constructor
		/// </summary>
		/// <param name="extraDataContent">bytes to be included in the object</param>
		public ZipArchiveExtraDataRecord(byte[] extraDataContent) {
			// Copies the data, so later changes to the caller's array do not affect the record. A
			// null argument throws.
			this._extraFieldLength = extraDataContent.Length;
			this._extraFieldData = new byte[this._extraFieldLength];
			Array.Copy(extraDataContent, this._extraFieldData, this._extraFieldLength);
		}
		#endregion

		/// <summary>
		/// Standard Dispose method
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing) {
			if (!base.Disposed && disposing) {
				if (this._extraFieldData != null) this._extraFieldData = null;
			}
			this._extraFieldData = null;
			this._signature = null;
			base.Dispose(disposing);
		}

		#region "Public Properties"
		/// <summary>
		/// Get the size of the data assigned to the Extra Field Data property
		/// </summary>
		public int ExtraFieldLength
		{
			get {return this._extraFieldLength;}
		}

		/// <summary>
		/// Gets/Sets the Extra Field Data
		/// </summary>
		public byte[] ExtraFieldData
		{
			// Returns the internal array itself, not a copy. It may be null until it is set or
			// loaded.
			get {return this._extraFieldData;}
			set {
				if (value != null) {
					this._extraFieldLength = value.Length;
					this._extraFieldData = new byte[this._extraFieldLength];
					Array.Copy(value, this._extraFieldData, this._extraFieldLength);
				} else {
					this._extraFieldLength = 0;
					// A null value is stored as an empty array with length 0.
					this._extraFieldData = new byte[0];
				}
			}
		}
		#endregion

		/// <summary>
		/// Load the Archive Extra Data Record fromt he supplied BinaryReader
		/// </summary>
		/// <param name="reader"></param>
		/// <returns>true/false indicating success</returns>
		public bool Load(BinaryReader reader) {
			bool retVal = false;

			try	{
				this._signature = reader.ReadBytes(4);
				// The length is a 4-byte Int32, unlike the 2-byte lengths used in the end record.
				int fieldLength = reader.ReadInt32();
				if (IsAvailable(reader, fieldLength)) {
					this._extraFieldLength = fieldLength;
					this._extraFieldData = reader.ReadBytes(this._extraFieldLength);
					retVal = true;
				}
			}
			catch {}

			return retVal;
		}

		private static bool IsAvailable(BinaryReader reader, long length) {
			Stream source = reader.BaseStream;
			if (length < 0) return false;
			return !source.CanSeek || length <= source.Length - source.Position;
		}

		/// <summary>
		/// Save the Archive Extra Data Record to the supplied BinaryWriter
		/// </summary>
		/// <param name="writer"></param>
		/// <returns>true/false indicating success</returns>
		public bool Save(BinaryWriter writer) {
			bool retVal = false;

			try	{
				writer.Write(this._signature);
				if (this._extraFieldLength > 0) {
					writer.Write(this._extraFieldLength);
					writer.Write(this._extraFieldData);
				}
				else writer.Write(0);
				writer.Flush();
				retVal = true;
			}
			catch {}

			return retVal;
		}
	}
	#endregion
}
