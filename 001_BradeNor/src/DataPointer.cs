using System;
using System.IO;

namespace BradeNor
{
    /// <summary>
    /// Manages the interaction between a given byte array and location within
    /// that array in terms of reading.
    /// </summary>
    public class DataPointer : DisposableObjectBase
    {

        #region Private Data

        private byte[] _dataContent = null; 
        /// <summary>
        /// Position is -1 while there is no buffer; otherwise it stays within 0..Length, where
        /// Length means every byte has been read.
        /// </summary>
        private int _currentPosition = -1; 

        #endregion

     

        #region Constructor

        /// <summary>
        /// Default constructor
        /// </summary>
        public DataPointer()
        {

        }
        /// <summary>
        /// Allocates a buffer of the given size
        /// </summary>
        public DataPointer(int memorySizeToAllocate)
        {
            _dataContent = new byte[memorySizeToAllocate];
            _dataContent.Initialize();
            // A zero size gives an empty buffer, which CanRead rejects even though the position is
            // 0.
            _currentPosition = 0; 
        }

        /// <summary>
        /// Create a new object using the backing store
        /// </summary>
        public DataPointer(byte[] dataContent)
        {
            // The caller's array is copied, so later changes to it do not reach this pointer.
            _dataContent = new byte[dataContent.Length];
            Array.Copy(dataContent, 0, _dataContent, 0, dataContent.Length);
            _currentPosition = 0; 
        }

        /// <summary>
        /// Create a new object using the backing store, starting at 
        /// the given index, and reading the requested length
        /// </summary>
        public DataPointer(byte[] dataContent, int startIndex , int length)
        {
            _dataContent = new byte[length];
            // Only length bytes from startIndex are kept; Array.Copy throws if that range runs
            // past the end of the source.
            Array.Copy(dataContent, startIndex , _dataContent, 0, length);
            _currentPosition = 0; 
        }
        #endregion

        #region Protected Framework Methods

        /// <summary>
        /// Override Dispose and add local cleanup
        /// </summary>
        /// <remarks>This does not imploy the disposable pattern on the internal object
        /// as it is a reference type</remarks>
        protected override void Dispose(bool disposing)
        {
            // The bytes are zeroed only on an explicit dispose and only once; the reference is
            // dropped on every path.
            if (disposing == true && this.Disposed == false )
            {
                if (_dataContent != null)
                {
                    Array.Clear(_dataContent, 0, _dataContent.Length); 
                }
            }
            _dataContent = null; 
            base.Dispose(disposing);
            GC.SuppressFinalize(this); 
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Sees if we can read from the stream
        /// </summary>
        public bool CanRead
        {
            get
            {
                bool canRead = false;

                // Reading needs a non-empty buffer and a position below Length; Position == Length
                // marks the end of the data.
                if (_dataContent != null &&
                    _dataContent.Length > 0 && 
                    _currentPosition >= 0 && _currentPosition < _dataContent.Length)
                {
                    canRead = true; 
                }

                return canRead; 
            }
        }

        /// <summary>
        /// Length of the data
        /// </summary>
        public int Length
        {
            get 
            {
                int length = 0;

                // With no buffer the length reads as 0, which lets Concat start from the empty
                // state.
                if (_dataContent != null)
                {
                    length = _dataContent.Length; 
                }

                return length; 
            }
        }

        public int Position
        {
            get { return _currentPosition ; }
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Clear the content in this pointer
        /// </summary>
        public void Clear()
        {
            if (_dataContent != null)
            {
                // The bytes are zeroed before the reference is dropped, and the pointer returns to
                // the no-buffer state of -1.
                Array.Clear(_dataContent, 0 , _dataContent.Length); 
            }
            _dataContent = null;
            _currentPosition = -1; 
        }

        /// <summary>
        /// Creates a copy
        /// </summary>
        public virtual DataPointer Copy()
        {
            // The copy gets its own buffer starting at position 0; the current position is not
            // carried over.
            return (_dataContent == null) ? new DataPointer() : new DataPointer(_dataContent);
        }

        /// <summary>
        /// Move the pointer to the specific location
        /// </summary>
        public void MoveTo(int position)
        {
            if (_dataContent == null)
            {
                _currentPosition = -1;
            }
            else if (position >= 0 && position <= _dataContent.Length)
            {
                _currentPosition = position;
            }
            else
            {
                _currentPosition = 0;
            }
        }


        /// <summary>
        /// Move to first position
        /// </summary>
        public void MoveFirst()
        {
            // An empty or missing buffer has no first byte, so the position becomes -1.
            if (_dataContent != null && _dataContent.Length > 0)
            {
                _currentPosition = 0; 
            }
            else
            {
                _currentPosition = -1; 
            }
        }

        /// <summary>
        /// Move to the last position
        /// </summary>
        public void MoveLast()
        {
            if (_dataContent != null && _dataContent.Length > 0)
            {
                // This is the final byte, Length - 1, not the end position Length.
                _currentPosition = _dataContent.Length - 1;
            }
            else
            {
                _currentPosition = -1;
            }
        }

        /// <summary>
        /// Move to the next position
        /// </summary>
        public void MoveNext()
        {
            if (_dataContent != null && _dataContent.Length > 0)
            {
                ++_currentPosition;
                // Stepping may reach Length but never pass it: with Length 4, position 3 moves to
                // 4, and a further step stays at 4.
                if (_currentPosition > _dataContent.Length)
                {
                    _currentPosition = _dataContent.Length; 
                }
            }
            else
            {
                _currentPosition = -1;
            }
        }

        /// <summary>
        /// Move to the previous position
        /// </summary>
        public void MovePrevious()
        {
            if (_dataContent != null && _dataContent.Length > 0)
            {
                --_currentPosition;
                // Stepping back from 0 leaves the position at 0.
                if (_currentPosition < 0)
                {
                    _currentPosition = 0;
                }
            }
            else
            {
                _currentPosition = -1;
            }
        }

        /// <summary>
        /// Move the next 
        /// </summary>
        public void MoveNext(int bytesToMove)
        {
            if (_dataContent != null && _dataContent.Length > 0)
            {
                _currentPosition += bytesToMove;
                // Large moves clamp to the end: with Length 10, position 8 moved by 5 gives 10.
                if (_currentPosition > _dataContent.Length)
                {
                    _currentPosition = _dataContent.Length;
                }
            }
            else
            {
                _currentPosition = -1;
            }
        }
        /// <summary>
        /// Move to a previous position
        /// </summary>
        public void MovePrevious(int bytesToMove)
        {
            if (_dataContent != null && _dataContent.Length > 0)
            {
                _currentPosition -= bytesToMove ;
                // Clamps at the start: position 3 moved back by 5 gives 0.
                if (_currentPosition < 0)
                {
                    _currentPosition = 0;
                }
            }
            else
            {
                _currentPosition = -1;
            }
        }

        /// <summary>
        /// Convert this to a memory stream
        /// </summary>
        public MemoryStream ToStream()
        {
            MemoryStream ms = null;

            if (_dataContent != null && _dataContent.Length > 0)
            {
                // The stream wraps this buffer rather than a copy, so it cannot grow, and writes
                // through it change this pointer's data. Null is returned when there are no bytes.
                ms = new MemoryStream(_dataContent);
            }

            return ms;
        }

        /// <summary>
        /// Converts the raw data represented by this object to an array
        /// </summary>
        public byte[] ToArray()
        {
          // The internal buffer is returned, so changes to it show up here; the result is null
          // when there is no buffer.
          return  _dataContent; 
        }

        /// <summary>
        /// Returns the value of current position without moving the pointer
        /// to the next position
        /// </summary>
        public byte Peek()
        {
            // A stored zero and an unreadable position both return 0, so callers need CanRead to
            // tell them apart.
            if (CanRead)
            {
                return _dataContent[_currentPosition] ; 
            }
            else
            {
                return default(byte); 
            }
        }

        /// <summary>
        /// Read a single byte
        /// </summary>
        public byte ReadByte()
        {
            byte value = 0;

            // Past the end nothing moves and 0 is returned.
            if (CanRead)
            {
                value = _dataContent[_currentPosition];
                _currentPosition++;

                // Keeps the position within 0..Length after the step.
                CorrectPosition();
            }

            return value;
        }

        /// <summary>
        /// Read a two byte int
        /// </summary>
        public short ReadInt16()
        {
            short value = 0;
            byte byte1 = 0;
            byte byte2 = 0; 

            // Bytes missing past the end read as 0, so a short buffer still yields a value.
            if (_dataContent != null && _dataContent.Length > 0)
            {
                byte1 = ReadByte();
                byte2 = ReadByte();

                // The first byte is the low byte: 0x34 followed by 0x12 gives 0x1234.
                value = (short)((byte2<<8)| byte1);
            }

            return value;
        }

        /// <summary>
        /// Read a 4 byte integer
        /// </summary>
        public int ReadInt32()
        {
            int value = 0;
            byte[] bytes;

            if (_dataContent != null && _dataContent.Length > 0)
            {
                bytes = new byte[4];
                // The first byte read goes into bytes[3], the lowest byte below, so the order is
                // little-endian: 78 56 34 12 reads as 0x12345678.
                bytes[3] = ReadByte();
                bytes[2] = ReadByte();
                bytes[1] = ReadByte();
                bytes[0] = ReadByte();

                value = ((int)bytes[0] << 24) | ((int)bytes[1] << 16) | ((int)bytes[2] << 8) | bytes[3];
            }

            bytes = null; 

            return value;
        }

        /// <summary>
        /// Read an 8 byte integer
        /// </summary>
        public long ReadInt64()
        {
            long value = 0;

            if (_dataContent != null && _dataContent.Length > 0)
            {
                // The cast through UInt32 stops the low word from sign-extending. Without it, a
                // low word of 0xFFFFFFFF would set every bit of the high half. The low word comes
                // first in the data.
                long low = (UInt32)ReadInt32();
                long high = ReadInt32();
                value = (high << 32) | low;
            }

            return value;
        }

        /// <summary>
        /// Read a character
        /// </summary>
        public char ReadChar()
        {
            // One byte maps to one char, so 0x80..0xFF become the same code points.
            return ((char)ReadByte());
        }

        /// <summary>
        /// Read an arbitrary number of bytes
        /// </summary>
        public byte[] ReadBytes(int numberOfBytes)
        {
            byte[] bytes = null;
            int cnt = 0;

            // Returns null rather than a short array when fewer than numberOfBytes remain. A count
            // of 0 gives an empty array.
            if (_dataContent != null && _dataContent.Length - Math.Max(_currentPosition, 0) >= numberOfBytes)
            {
                bytes = new byte[numberOfBytes];
                for (cnt = 0; cnt < numberOfBytes; cnt++)
                {
                    bytes[cnt] = ReadByte();
                }
            }

            return bytes;
        }

        /// <summary>
        /// ReDim preserve with a new array size
        /// </summary>
        public void ReDimPreserve(int newArraySize)
        {
            byte[] tempContainer = null; 

            // Move the data around
            if ( _dataContent != null )
            {
                // The old bytes are staged and wiped so that only the new buffer keeps them.
                tempContainer = new byte[_dataContent.Length];  
                Array.Copy(_dataContent , 0 , tempContainer , 0 , _dataContent.Length); 
                Array.Clear(_dataContent , 0 , _dataContent.Length); 
            }
            _dataContent = new byte[newArraySize];
            _dataContent.Initialize();

            if (tempContainer != null )
            {
                // The first min(old, new) bytes are kept and the rest are zero. Six bytes resized
                // to 4 keep bytes 0..3; resized to 8 they gain two zeros.
                if (_dataContent.Length < tempContainer.Length )
                {
                    Array.Copy(tempContainer, 0, _dataContent, 0, _dataContent.Length);
                }
                else
                {
                    Array.Copy(tempContainer, 0, _dataContent, 0, tempContainer.Length);
                }
                Array.Clear(tempContainer, 0, tempContainer.Length);
            }
            tempContainer = null;

            // When the buffer shrinks below the position, the position is pulled back to the new
            // Length. From the no-buffer state it becomes 0.
            CorrectPosition();
        }

        /// <summary>
        /// Append a set of data
        /// </summary>
        public void Concat(byte[] dataToAdd)
        {
            int orignalMemoryArrayLength = 0; 
            orignalMemoryArrayLength = Length; 
            // The new bytes go after the existing ones, and the read position is unchanged. A null
            // dataToAdd throws before anything is resized.
            ReDimPreserve(orignalMemoryArrayLength + dataToAdd.Length );
            Array.Copy(dataToAdd, 0, _dataContent, orignalMemoryArrayLength, dataToAdd.Length ); 

        }
        #endregion

        #region Operator Overloads

        /// <summary>
        /// Operator overload
        /// </summary>
        public static DataPointer operator +(DataPointer original, DataPointer newItem)
        {
            // The left operand is changed and returned, so a + b alters a instead of making a new
            // pointer. An empty right side adds nothing.
            if (newItem.Length > 0)
            {
                original.Concat(newItem.ToArray());
            }

            return original;
        }

        /// <summary>
        /// Operator overload
        /// </summary>
        public static DataPointer operator +(DataPointer original, byte[] newItem)
        {
            original.Concat(newItem);
            return original;
        }


        /// <summary>
        /// Operator overload
        /// </summary>
        public static DataPointer operator +(DataPointer original, byte newItem)
        {
            // A single byte is appended as a one-element array.
            original.Concat(new byte[] { newItem });
            return original;
        }


        #endregion

        #region Private Methods

        /// <summary>
        /// Moves the position pointer to valid values
        /// </summary>
        private void CorrectPosition()
        {
            // This keeps the rule that the position is -1 without data and otherwise within
            // 0..Length.
            if ( _dataContent == null || _dataContent.Length == 0 )
            {
                _currentPosition = -1;
            }
            else if (_currentPosition > _dataContent.Length)
            {
                _currentPosition = _dataContent.Length;
            }
            else if (_currentPosition < 0)
            {
                _currentPosition = 0; 
            }
        }
        #endregion
    }
}
