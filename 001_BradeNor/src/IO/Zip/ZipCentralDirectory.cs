using System;
using System.IO;

namespace BradeNor.IO.Zip
{
	/// <summary>
	/// Contains Central Directory Entries.
	/// </summary>
	public sealed class ZipCentralDirectory : AiObjectBase, IStorable
	{
		#region Private Members
		private ZipCentralDirectoryEntryCollection _entryList;

		private ZipDigitalSignature _digitalSignature;

		private ZipCentralDirectoryEndRecord _lastRecord;
		#endregion

		#region Constructors/Destructors
		/// <summary>
		/// Initializes a new instance of the ZipCentralDirectory object.
		/// </summary>
		public ZipCentralDirectory() : base()
		{
			// The end record is created once and reused by Load and Save; Clear only resets it.
			_entryList = new ZipCentralDirectoryEntryCollection();
			_lastRecord = new ZipCentralDirectoryEndRecord();
		}

		/// <summary>
		/// Called when the object is being disposed or finalized.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (!Disposed)
			{
				if (disposing)
				{
					// Clean out all properties
					Clear();
					
					// Call dispose on any managed objects
					if (_entryList != null)
						_entryList.ClearAndDispose();

					if (_lastRecord != null)
						_lastRecord.Dispose();

					if (_digitalSignature != null)
						_digitalSignature.Dispose();
				}
			}

			// Clean up all references to child objects.
			_lastRecord = null;
			_entryList = null;
			_digitalSignature = null;

			base.Dispose (disposing);
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// Gets the list of central directory entries.
		/// </summary>
		public ZipCentralDirectoryEntryCollection EntryList
		{
			get {return _entryList;}
		}

		/// <summary>
		/// Gets this signature object.
		/// </summary>
		public ZipDigitalSignature DigitalSignature
		{
			get {return _digitalSignature;}
		}

		/// <summary>
		/// Gets the last record object.
		/// </summary>
		public ZipCentralDirectoryEndRecord LastRecord
		{
			get {return _lastRecord;}
		}
		#endregion

		#region Methods
		/// <summary>
		/// Clears all internal object references.
		/// </summary>
		public override void Clear()
		{
			// Entries and the signature are disposed, and the signature is dropped. The end record
			// is cleared in place because Load writes into the existing instance.
			if (_entryList != null)
				_entryList.ClearAndDispose();

			if (_digitalSignature != null)
			{
				_digitalSignature.Dispose();
				_digitalSignature = null;
			}

			if (_lastRecord != null)
				_lastRecord.Clear();

			base.Clear();
		}

		/// <summary>
		/// Loads the central directory into memory.
		/// </summary>
		/// <param name="reader"></param>
		/// <returns></returns>
		public bool Load(BinaryReader reader)
		{
			bool bResult = false;
			int signature = 0;
			ZipCentralDirectoryEntry entry = null;
			bool endReached = false;

			// Clearing first keeps a reused instance from mixing entries from two loads.
			Clear();

			try
			{
				do
				{
					// Read in (SEEK NEXT) the signature
					signature = reader.ReadInt32();

					// The 4-byte signature is only peeked at. Rewinding lets each record's own
					// Load read from its start, including its signature.
					reader.BaseStream.Seek(-4, SeekOrigin.Current);
					
					switch ((ZipSignatures)signature)				
					{
						case ZipSignatures.CentralDirectoryHeader:
							entry = new ZipCentralDirectoryEntry();
							entry.Load(reader);
							_entryList.Add(entry);
							break;

						case ZipSignatures.DigitalSignature:
							_digitalSignature = new ZipDigitalSignature();
							_digitalSignature.Load(reader);
							break;

						case ZipSignatures.EndCentralDirectory:
							_lastRecord.Load(reader);
							endReached = true;
							break;

						default:
							// This plain Exception is not caught by the IOException handler below,
							// so an unknown signature reaches the caller.
							throw new Exception("Invalid file format.");
					}
				} while (!endReached && reader.BaseStream.Position < reader.BaseStream.Length);
				bResult = true;

			}
			catch (IOException)
			{
				// Eat exception!
			}

			return bResult;
		}

		/// <summary>
		/// Saves the central directory to a binary writer object.
		/// </summary>
		/// <param name="writer"></param>
		/// <returns></returns>
		public bool Save(BinaryWriter writer)
		{
			bool bResult = false;
			long start = 0;
			long end = 0;

			// The position before the first entry becomes the directory offset recorded in the end
			// record.
			start = writer.BaseStream.Position;

			try	
			{
				_entryList.MoveFirst();
				
				while (!_entryList.Eof)
				{
					_entryList.Value.Save(writer);
					_entryList.MoveNext();
				}

				if (_digitalSignature != null)
					_digitalSignature.Save(writer);

				end = writer.BaseStream.Position;

				// Save the end record.
				_lastRecord.DirectoryOffset = Convert.ToInt32(start);
				// The size covers the entries and the signature but not the end record. Example:
				// start 1000, end 1460 gives offset 1000 and size 460. Positions above
				// Int32.MaxValue throw OverflowException, which is not caught here.
				_lastRecord.DirectorySize = Convert.ToInt32(end) - Convert.ToInt32(start);
				// The archive is always written as a single disk.
				_lastRecord.DiskNumber = 0;
				_lastRecord.DiskNumberStart = 0;
				// Convert.ToInt16 throws OverflowException for more than 32767 entries; this is
				// not caught here.
				_lastRecord.TotalEntries = Convert.ToInt16(_entryList.Count);
				_lastRecord.TotalEntriesOnDisk = Convert.ToInt16(_entryList.Count);
				_lastRecord.Save(writer);

				writer.Flush();

				bResult = true;
			}
			catch (IOException)
			{
				// Eat exception!
			}

			return bResult;
		}
		#endregion
	}
}
