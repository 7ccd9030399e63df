#region Using Directives

using System;
using Obsaria.Win32;

#endregion

namespace BradeNor.IO.Zip
{
	/// <summary>
	/// This class represents azip file entry.
	/// </summary>
	/// <remarks>This entry should contain all the information of a single zip
	/// file.  Each zip entry contains a local file header, compressed
	/// data and can contain a data descriptor.
	/// <para>More information can be found on zip file header formatting 
	/// at <see href="http://www.pkware.com">http://www.pkware.com</see>
	/// </para></remarks>
	/// <seealso cref="ZipLocalFileHeader"/>
	/// <seealso cref="ZipDataDescriptor"/>
	/// <seealso cref="ZipArchive"/>
	/// <seealso cref="ZipArchiveDirectoryEntry"/>
	public sealed class ZipEntry : AiObjectBase, IStorable
	{
		// Instance Variables
		private ZipLocalFileHeader _localHeader = null;
		/// <summary>
		/// Raw deflate bytes without any zlib wrapper, the form DeflateStream reads and writes (the
		/// data itself for a stored entry).
		/// Null until Compress, a Load with loadData, or the CompressedData setter fills it.
		/// </summary>
		private byte[] _compressedData = null;
		private ZipDataDescriptor _dataDescriptor = null;

		// ********************************************************************
		//  Public Constructor
		// ********************************************************************

		/// <summary>
		/// Default constructor for the ZipEntry class.
		/// </summary>
		public ZipEntry()
		{
			// Created here so Name, LocalHeader and Load can use the header before anything is
			// loaded.
			_localHeader = new ZipLocalFileHeader();
		}

		/// <summary>
		/// Disposes all resources held within the object.
		/// </summary>
		/// <param name="disposing">
		/// Indicates whether to actually dispaose of the object or not.
		/// </param>
		/// <remarks>
		/// This method is called by the base <c>Dispose()</c> method and
		/// is associated with the destructor only when there are unmanaged
		/// resources held in the object and are ready for collection.  It is
		/// not called on a depth-first basis through the implementation tree,
		/// so if there are other class members that are also not undeterministicly
		/// collected they should be terminated within their classes as well.
		/// </remarks>
		protected override void Dispose(bool disposing)
		{
			// Child objects are disposed only on the first explicit dispose. The fields are
			// dropped on every call, including the finalizer path.
			if (!this.Disposed && disposing)        
			{
				UnloadData();
				if (_localHeader != null)
					_localHeader.Dispose();
				if (_dataDescriptor != null)
					_dataDescriptor.Dispose();
			}
			_localHeader = null;
			_compressedData = null;
			_dataDescriptor = null;
			base.Dispose (disposing);
		}

        // ********************************************************************
        //  Public Properties
        // ********************************************************************

		/// <summary>
		/// Gets/Sets the name of the entry.
		/// </summary>
        public override string Name
		{
            get { return _localHeader.FileName; }
            set { _localHeader.FileName = value; }
		}

		/// <summary>
		/// Returns the local header of the entry.
		/// </summary>
		public ZipLocalFileHeader LocalHeader
		{
			get { return _localHeader;	}
		}
		
		/// <summary>
		/// Use this to initialize and read the compressed file data.
		/// </summary>
		public byte[] CompressedData
		{
			set 
			{
				// The old buffer is zeroed before it is replaced, and the caller's array is
				// copied, so later changes to that array do not reach this entry. A null value
				// throws at value.Length after the old data has already been cleared.
				UnloadData();
				_compressedData = new byte[value.Length];
				Array.Copy(value, _compressedData, value.Length);
			}
			get { return _compressedData; }
		}

		/// <summary>
		/// Returns the data descriptor for this entry.
		/// </summary>
		/// <remarks>
		/// If no data descriptor exists, a <c>null</c> value is returned.
		/// </remarks>
		public ZipDataDescriptor DataDescriptor
		{
			get { return _dataDescriptor; }
		}
		
		/// <summary>
		/// Decompresses the compressed data stream and returns the orignal data.
		/// </summary>
		/// <returns>The byte array of the original file.</returns>
		public byte[] Decompress()
		{
			System.IO.MemoryStream stream = null;
			System.IO.BinaryReader reader = null;
			System.IO.Compression.DeflateStream defstream = null;
			byte[] decompressedData = null;
			
			// Needs data from Compress, Load or the setter. A null _compressedData makes the
			// MemoryStream constructor throw.
			stream = new System.IO.MemoryStream(_compressedData);
			defstream = new System.IO.Compression.DeflateStream(stream, 
				System.IO.Compression.CompressionMode.Decompress);
			// A stored entry (method 0) holds the data as it is, so only other methods are inflated.
			reader = new System.IO.BinaryReader(_localHeader.CompressionMethod == CompressionMethods.Stored ?
				(System.IO.Stream)stream : defstream);
			// Reads at most UncompressedSize bytes. If the deflate stream ends sooner, the array
			// is shorter and no error is raised.
			decompressedData = reader.ReadBytes(_localHeader.UncompressedSize);
			reader.Close();
			defstream.Close();
			stream.Close();

			return decompressedData;
		}
		
		/// <summary>
		/// Compresses the passed in file data to the zip file compressed format.
		/// </summary>
		/// <param name="originalData">The original file data to be compressed.</param>
		public void Compress(byte[] originalData)
		{
			System.IO.MemoryStream stream = null;
			System.IO.Compression.DeflateStream defstream = null;
			Crc32 crc32 = null;
			
			stream = new System.IO.MemoryStream();
			// leaveOpen is true so closing the deflate stream does not close the MemoryStream that
			// still holds the output.
			defstream = new System.IO.Compression.DeflateStream(stream,
											System.IO.Compression.CompressionMode.Compress, true);

			defstream.Write(originalData, 0, originalData.Length);
			// Closing writes the final deflate block, so it must come before ToArray below or that
			// block would be missing.
			defstream.Close();
			
			// Do some calculations to check the data
			// Unfortantly these have to be done after we have all the compressed data
			_localHeader.UncompressedSize = originalData.Length;
			_localHeader.CompressionMethod = CompressionMethods.Deflated; 
			
			// Use the Kernel32 MS-DOS Date converter class to convert the date
			MsDosDate msdd = (MsDosDate)Obsaria.Win32.Kernel32.FileTimeToDosDate(DateTime.Now.ToFileTime());  
			_localHeader.LastModifiedDate = msdd.Date;
			_localHeader.LastModifiedTime = msdd.Time;			

			_compressedData = stream.ToArray();
			// DeflateStream writes nothing for empty input; an empty deflate stream is the final
			// empty block 03 00.
			if (_compressedData.Length == 0)
				_compressedData = new byte[] {3, 0};
			// The size comes from the finished output, so it matches exactly what Save writes.
			_localHeader.CompressedSize = _compressedData.Length;
			// 20 is zip version 2.0, the minimum a reader needs for deflate.
			_localHeader.VersionNeeded.Value = 20;
			
			// Calculate the crc32 value
			crc32 = new Crc32();
			crc32.Reset();
			crc32.Update(originalData);
			// The CRC covers the uncompressed bytes, which is what zip readers check after
			// inflating.
			_localHeader.Crc32 = Convert.ToUInt32(crc32.Value);
			crc32 = null;
			defstream.Close();
			stream.Close();
		}

        #region IStorable Implementation And Overloaded Methods
		
		/// <summary>
		/// Load this file entry from a specified binary reader.
		/// </summary>
		/// <param name="reader">The binary reader to use as the source.</param>
		/// <returns>True if successfull, otherwise false.</returns>
		/// <remarks>This will exclude the compressed data</remarks>
		public bool Load(System.IO.BinaryReader reader)
		{
			// The default load skips the data and passes 0, so a header with CompressedSize 0
			// skips nothing.
			return Load(reader, false, 0);
		}
		
		/// <summary>
		/// Load this file entry from a specified binary reader.
		/// </summary>
		/// <param name="reader">The binary reader to use as the source.</param>
		/// <param name="loadData">True to load the compressed data.</param>
		/// <param name="compressedSize">The compressed size from the directory.</param>
		/// <returns>True if successfull, otherwise false.</returns>
		public bool Load(System.IO.BinaryReader reader, bool loadData, 
			int compressedSize)
		{
			bool status = false;
			int next = 0;
			
			status = _localHeader.Load(reader);
			// This runs before the status check. A zero size in the local header, as when sizes
			// follow in a data descriptor, is replaced by the directory's value so the data can be
			// read or skipped.
			if (_localHeader.CompressedSize == 0)
				_localHeader.CompressedSize = compressedSize;
			if (status)
			{
				// load the compressed filedata
				if (loadData)
				{
					try
					{
						_compressedData = reader.ReadBytes(_localHeader.CompressedSize);
					}
					catch (System.IO.IOException)
					{
						status = false;
					}
				}
				else
				{
					// Skipping leaves the reader just after the data, where a descriptor or the
					// next header starts.
					reader.BaseStream.Seek(_localHeader.CompressedSize,
						System.IO.SeekOrigin.Current);
				}
				
				// Peek only when bytes remain. At end of stream, next stays 0.
				if (reader.BaseStream.Position < reader.BaseStream.Length)
				{
					next = reader.ReadInt32();
					// Rewinds the four peeked bytes so the descriptor or next header load starts
					// at its signature.
					reader.BaseStream.Seek(-4, System.IO.SeekOrigin.Current);
				}
				
				// The value is the zip data-descriptor signature. A descriptor is read if the
				// header flag says so, or if one follows anyway.
				if ((_localHeader.BitFlags.HasDataDescriptor) || (next == ZipConstants.SIGNATURE_DATA_DESCRIPTOR))
				{
					_dataDescriptor = new ZipDataDescriptor();
					_dataDescriptor.Load(reader);
					// A local header that left the size 0 (bit 3) takes it from the descriptor.
					if (_localHeader.UncompressedSize == 0)
						_localHeader.UncompressedSize = _dataDescriptor.UncompressedSize;
				}
			}

			return status;
		}

		/// <summary>
		/// Save this file entry to a binary writer.
		/// </summary>
		/// <param name="writer">The binary writer to use as the destination.</param>
		/// <returns>True if successfull, otherwise false.</returns>
		/// <remarks>This will exclude the compressed data.</remarks>
		public bool Save(System.IO.BinaryWriter writer)
		{
			return Save(writer, false);
		}

		/// <summary>
		/// Save this file entry to a binary writer.
		/// </summary>
		/// <param name="writer">The binary writer to use as the destination.</param>
		/// <param name="saveData">True to save the compressed file data.</param>
		/// <returns>True if successfull, otherwise false.</returns>
		public bool Save(System.IO.BinaryWriter writer, bool saveData)
		{
			bool status = false;
			
			status = _localHeader.Save(writer);
			if (status)
			{
				// save the compressed filedata
				if ((saveData) && 
					(_compressedData != null) && (_compressedData.Length > 0))
				{
					try
					{
						writer.Write(_compressedData);
						writer.Flush();
					}
					catch (System.IO.IOException)
					{
						status = false;
					}
				}
				else
				{
					// Without data, the writer seeks past CompressedSize bytes so the descriptor
					// and later entries land at the same offsets as in a full save. The stream
					// must be seekable.
					writer.BaseStream.Seek(_localHeader.CompressedSize,
										System.IO.SeekOrigin.Current);
				}

				if (_dataDescriptor != null)
					_dataDescriptor.Save(writer);
			}
			writer.Flush();
			return status;
		}
		#endregion
		
		// ********************************************************************
		//  Private Methods
		// ********************************************************************
		
		/// <summary>
		/// Clear and resize the data stream's memory allocations.
		/// </summary>
		private void UnloadData()
		{
			// Zeroes the old bytes before releasing them and leaves an empty array, not null.
			if (_compressedData != null)
			{
				Array.Clear(_compressedData, 0, _compressedData.Length);
				_compressedData = null;
				_compressedData = new byte[0];
				// Forces a full collection on every unload that finds data.
				System.GC.Collect();
			}
		}
	}
}
