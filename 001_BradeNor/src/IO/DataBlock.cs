using System;
using System.IO;

namespace BradeNor.IO
{

    /// <summary>
    /// Summary description for DataBlock.
    /// </summary>
    public class DataBlock : DisposableObjectBase
    {
        #region const

        private const int DEF_BLOCK_SIZE = 65536;
        private const string BAD_SIZE_MSG = "Data block sizes must be in 4K sizes (multiples of 4096).";

        #endregion

        private int _sequence = 0;
        private int _dataSize = 0;
        private int _blockSize = DEF_BLOCK_SIZE;
        private byte[] _data;

        /// <summary>
        /// Default Constructor, allocates 64kb of memory
        /// </summary>
        public DataBlock()
        {
            _data = new byte[_blockSize];
            _data.Initialize();
        }

        /// <summary>
        /// Constructor that allows the size of the block
        /// </summary>
        /// <param name="blockSize"></param>
        public DataBlock(int blockSize)
        {
            // Zero and negative multiples of 4096 pass this test; a negative size then fails at
            // the array allocation.
            if (blockSize % 4096 != 0)
                throw new ArgumentOutOfRangeException(BAD_SIZE_MSG);

            this._blockSize = blockSize;

            _data = new byte[_blockSize];
            _data.Initialize();
        }

        /// <summary>
        /// Cleanup junk when we die
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && !Disposed)
            {
                Clear();
            }

            this._data = null;

            base.Dispose (disposing);
        }

        /// <summary>
        /// Get the maximum size of the block
        /// </summary>
        public int BlockSize
        {
            get { return _blockSize; }
        }

        /// <summary>
        /// Get the actual data in the block
        /// </summary>
        public byte[] Data
        {
            get
            {
                // Returns the internal array itself only when the block is full; otherwise it
                // returns a trimmed copy, so changes to it are not seen here.
                if (_data.Length == _dataSize)
                    return _data;
                else
                {
                    byte[] resizedData = new byte[_dataSize];
                    Array.Copy(_data, 0, resizedData, 0, _dataSize);
                    return resizedData;
                }
            }
        }

        /// <summary>
        /// Get/Set the sequence information for this packet
        /// </summary>
        public int Sequence
        {
            get { return _sequence; }
            set { _sequence = value; }
        }

        /// <summary>
        /// Get the amount of data actually contained within this datablock
        ///
        /// Data size must be a direct multiple of the block size
        /// </summary>
        public int DataSize
        {
            get { return _dataSize; }
        }

        /// <summary>
        /// Clear the contents of this DataBlock, stream and variables to their
        /// initial states.
        /// </summary>
        public void Clear()
        {
            _data = new byte[_blockSize];
            _data.Initialize();

            _dataSize = 0;
            _sequence = 0;
        }

        /// <summary>
        /// Pull some data from a stream and return if we have hit the end of the stream
        ///
        /// Note:  Sequence number will help us, assume the sequence is pulled from the current
        /// stream position, thus pinpointing our block number for ToSream()
        ///
        /// Returns T/F if the stream has caught up.
        /// </summary>
        /// <param name="reader"></param>
        /// <returns></returns>
        public bool FromStream(BinaryReader reader)
        {
            byte[] newData = null;
            bool endOfStreamReached = false;

            // The sequence is the block index of the current position; example: position 131072
            // with 65536-byte blocks gives sequence 2.
            _sequence = (int)(reader.BaseStream.Position / _blockSize);

            newData = reader.ReadBytes(_blockSize);
            // Initialize does not clear a byte array, so bytes past a short read keep old data;
            // DataSize limits what is used.
            this._data.Initialize();

            Array.Copy(newData, 0, _data, 0, newData.Length);
            _dataSize = newData.Length;
            newData = null;

            // True when this read reached the end, so the caller can stop looping.
            endOfStreamReached = (reader.BaseStream.Position >= reader.BaseStream.Length);

            return endOfStreamReached;
        }

        /// <summary>
        /// Pushes the block back onto the stream
        /// </summary>
        /// <param name="writer"></param>
        public void ToStream(BinaryWriter writer)
        {
            // Rewrites the block at the offset it was read from; example: sequence 3 with
            // 65536-byte blocks seeks to 196608.
            writer.BaseStream.Seek((long)_sequence * _blockSize, SeekOrigin.Begin);

            writer.Write(_data, 0, _dataSize);
        }
    }
}
