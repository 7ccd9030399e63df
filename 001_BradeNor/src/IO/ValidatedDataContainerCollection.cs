/*
 * Keeps ValidatedDataContainer items keyed by ID, each with Index set to its position when added.
 * LoadFromStream clears the collection, then reads containers serialized in the stream, one
 * ValidatedDataContainer(reader) call each, until the stream's end. CreateFromStream instead cuts
 * raw bytes into DataBlockSize pieces and wraps each one. It doesn't clear first, so it appends.
 * Constructors given a block size use CreateFromStream; the others use LoadFromStream.
 */
using System;
using System.IO;
using BradeNor.Collections;

namespace BradeNor.IO
{
	public class ValidatedDataContainerCollection : GenericCollectionBase<ValidatedDataContainer>
	{
		private Int32 _dataBlockSize = DEF_BLOCK_SIZE;
		/// <summary>
		/// 65536 bytes. A stream's last block is shorter when its length isn't a multiple of this.
		/// </summary>
		const Int32 DEF_BLOCK_SIZE = 1024 * 64; // 64KB

		#region Construction / Finalization logic

		public ValidatedDataContainerCollection() : base()
		{
		}

		public ValidatedDataContainerCollection(Stream sourceData) : base()
		{
			LoadFromStream(sourceData);
		}

		public ValidatedDataContainerCollection(BinaryReader reader) : base()
		{
			LoadFromStream(reader);
		}

		public ValidatedDataContainerCollection(Stream sourceData, Int32 dataBlockSize) : base()
		{
			_dataBlockSize = dataBlockSize;
			CreateFromStream(sourceData);
		}

		public ValidatedDataContainerCollection(BinaryReader reader, Int32 dataBlockSize) : base()
		{
			_dataBlockSize = dataBlockSize;
			CreateFromStream(reader);
		}

		#endregion

		#region Property access methods

		/// <summary>
		/// Read only by CreateFromStream, so a change affects later calls and not containers
		/// already built.
		/// </summary>
		public Int32 DataBlockSize
		{
			get { return _dataBlockSize; }
			set { _dataBlockSize = value; }
		}

		#endregion

        #region Utility members

        protected override String GetKeyForObject(ValidatedDataContainer itemToGetKeyFor)
        {
            if (itemToGetKeyFor != null)
                return itemToGetKeyFor.ID;
            else
                return String.Empty;
        }

        public void LoadFromStream( Stream sourceData )
		{
			BinaryReader reader = null;

			if (sourceData == null) throw new ArgumentNullException();

			// The BinaryReader is dropped rather than disposed, which leaves sourceData open for
			// the caller.
			reader = new BinaryReader(sourceData);
			LoadFromStream(reader);
			reader = null;
		}

		public void LoadFromStream(BinaryReader reader)
		{
			ValidatedDataContainer container = null;

			if (reader == null) throw new ArgumentNullException();
			this.Clear();

			// Needs a seekable stream for Length and Position. Each container constructor must
			// consume its bytes, or the position never reaches the end.
			while (reader.BaseStream.Position < reader.BaseStream.Length)
			{
				container = new ValidatedDataContainer(reader);
				// Count before Add is the zero-based position, so the first container gets Index
				// 0.
				container.Index = this.Count;
				this.Add(container);
			}
		}

		public void CreateFromStream( Stream sourceData )
		{
			BinaryReader reader = null;

			if (sourceData == null) throw new ArgumentNullException();

			reader = new BinaryReader(sourceData);
			CreateFromStream(reader);
			reader = null;
		}

		public void CreateFromStream(BinaryReader reader)
		{
			ValidatedDataContainer container = null;
			Byte[] segment = null;

			if (reader == null) throw new ArgumentNullException();

			while (reader.BaseStream.Position < reader.BaseStream.Length)
			{
				// DataBlockSize must be positive. With 0, ReadBytes returns an empty segment
				// without moving the position, so the loop doesn't end; a negative size throws.
				// Example: a 150 KB stream with the default size yields pieces of 64, 64 and 22
				// KB, with Index 0, 1 and 2 on an empty collection.
				segment = reader.ReadBytes(_dataBlockSize);
				if (segment != null && segment.Length > 0)
				{
					container = new ValidatedDataContainer(segment);
					container.Index = this.Count;
					this.Add(container);
				}
			}
		}

		public void SaveToStream( Stream sourceStream)
		{
			BinaryWriter writer = null;

			if (sourceStream == null) throw new ArgumentNullException();

			writer = new BinaryWriter(sourceStream);
			SaveToStream(writer);
			writer = null;
		}

		/// <summary>
		/// Writes containers in enumeration order, one WriteToStream call each, with no header or
		/// count before them.
		/// </summary>
		public void SaveToStream(BinaryWriter writer)
		{
			if (writer == null) throw new ArgumentNullException();

			foreach (ValidatedDataContainer container in this)
			{
				container.WriteToStream(writer);
			}
		}

		#endregion
	}
}
