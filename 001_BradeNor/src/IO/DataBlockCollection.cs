/*
 * Splits a stream into fixed-size DataBlock items, 64K by default, and rebuilds a stream from
 * them. The constructors read the whole input from its start, adding blocks in order, and the
 * blocks are keyed by their Sequence value. ToStream and ToLargeStream write every block back, in
 * collection order, into a new memory-backed stream.
 */
using System;
using System.IO;

namespace BradeNor.IO
{
	public class DataBlockCollection : GenericCollectionBase<DataBlock>
	{
		private const int DEF_BLOCK_SIZE=65536;				// 64K
		private const string BAD_SIZE_MSG="Data block sizes must be in 4K sizes (multiples of 4096).";

		/// <summary>
		/// Passed to each new DataBlock; only the sized constructors change it.
		/// </summary>
		private int _blockSize=DEF_BLOCK_SIZE;

		public DataBlockCollection()
			: base()
		{ }
		public DataBlockCollection(Stream stream) : this() 
		{
			ReadDataBlocks(stream);
		}
		public DataBlockCollection(System.IO.BinaryReader reader) : this()
		{
			ReadDataBlocks(reader);
		}
		public DataBlockCollection(Stream stream, int blockSize)
		{
			// Any multiple of 4096 passes, including 0 and negative multiples.
			if (blockSize % 4096 != 0)
				throw new ArgumentOutOfRangeException(BAD_SIZE_MSG);
			_blockSize =blockSize;
			ReadDataBlocks(stream);
		}
		public DataBlockCollection(System.IO.BinaryReader reader, int blockSize) : this()
		{
			if (blockSize % 4096 != 0)
				throw new ArgumentOutOfRangeException(BAD_SIZE_MSG);
			_blockSize = blockSize;
			ReadDataBlocks(reader);
		}

		protected override string GetKeyForObject(DataBlock itemToGetKeyFor)
		{
			if (itemToGetKeyFor == null)
				return (string.Empty);
			return (itemToGetKeyFor.Sequence.ToString());
		}

		/// <summary>
		/// The writer is left undisposed because disposing it would close the returned stream; the
		/// stream's position is at its end, so callers seek to 0 before reading.
		/// </summary>
		public MemoryStream ToStream()
		{
			MemoryStream retValue = null;
			BinaryWriter writer=null;

			retValue = new MemoryStream();
			writer = new BinaryWriter(retValue);
			CopyToStream(writer);
			writer = null;
			return (retValue);
		}
		public VirtualMemoryStream ToLargeStream()
		{
			VirtualMemoryStream retValue = null;
			BinaryWriter writer = null;

			retValue = new VirtualMemoryStream();
			writer = new BinaryWriter(retValue);
			CopyToStream(writer);
			writer = null;
			return (retValue);
		}
		/// <summary>
		/// Moves the collection's shared cursor from the first block to the end, so it is left at
		/// Eof afterwards.
		/// </summary>
		public void CopyToStream(BinaryWriter writer)
		{
			MoveFirst();
			while (!Eof)
			{
				this.Value.ToStream(writer);
				MoveNext();
			}
			writer.Flush();
		}
		private void ReadDataBlocks(Stream stream)
		{
			BinaryReader reader = null;
			// Null or empty streams add no blocks; the reader is not disposed, so the caller's
			// stream stays open.
			if (stream != null && stream.Length > 0)
			{
				reader = new BinaryReader(stream);
				ReadDataBlocks(reader);
				reader = null;
			}
		}
		private void ReadDataBlocks(BinaryReader reader)
		{
			DataBlock newBlock = null;
			bool done = false;

			if (reader!=null && reader.BaseStream.Length>0)
			{
				// Reading always restarts at offset 0, whatever the current position, so the
				// stream must be seekable.
				reader.BaseStream.Seek(0, SeekOrigin.Begin);
				do
				{
					newBlock = new DataBlock(_blockSize);
					done=newBlock.FromStream(reader);
					// The block that reports completion is still added, so the final block is
					// kept.
					Add(newBlock);
				} while (!done);
			}
		}
	}
}
