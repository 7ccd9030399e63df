#region using directives

using System;
using System.IO;
using System.Threading;
using BradeNor;

#endregion

namespace BradeNor.IO
{
    /// <summary>
    /// Summary description for VirtualMemoryStream.
    /// </summary>
    public class VirtualMemoryStream : System.IO.Stream
    {
        #region CONST

        /// <summary>
        /// Returned by ToString when there is no active stream, so a closed instance still reports
        /// a name.
        /// </summary>
        private const string CLASS_NAME = "VirtualMemoryStream";

        /// <summary>
        /// Default maximum size when detection fails or is disabled
        /// </summary>
        private const int DEF_MAX_MEMORY = 268435455;		// 256MB

        /// <summary>
        /// Default buffer size when reading and writing to/from files
        /// </summary>
        private const int DEF_BLOCK_SIZE = 524288;		// 1/2 MB

        /// <summary>
        /// Default buffer size when copying a virtual stream (for transfers/new streams)
        /// </summary>
        private const int COPY_BLOCK_SIZE = 524288;		// 1/2 MB

        private const int MEMORYSIZE_256MB = 268435456;
        private const int MEMORYSIZE_512MB = 536870912;
        private const int MEMORYSIZE_1024MB = 1073741824;
        /// <summary>
        /// This is int.MaxValue, one byte short of 2 GB, because MemoryStream capacity is an int
        /// and cannot hold 2147483648.
        /// </summary>
        private const int MEMORYSIZE_2048MB = 2147483647;

        #endregion

        #region properties

        /// <summary>
        /// Internal base stream pointer
        /// </summary>
        private Stream _streamPointer = null;

        /// <summary>
        /// In-Memory data store
        /// </summary>
        private MemoryStream _memoryStream = null;

        /// <summary>
        /// Virtual file store
        /// </summary>
        private FileStream _fileStream = null;

        /// <summary>
        /// BinaryReader (used for reading packed informaiton)
        /// </summary>
        private BinaryReader _reader = null;

        /// <summary>
        /// BinaryWriter (used for writing packed data)
        /// </summary>
        private BinaryWriter _writer = null;

        /// <summary>
        /// File path & Name for virtual file store
        /// </summary>
        private string _tempFileName = string.Empty;

        /// <summary>
        /// Set to a new instance only during a transfer and cleared afterward; CheckSize spins
        /// while it is non-null.
        /// </summary>
        private ReaderWriterLock _lock = null;
        /// <summary>
        /// Length seen at the previous CheckSize, used to work out how much the stream grew or
        /// shrank since then.
        /// </summary>
        private long _lastSize = 0;

        #endregion

        #region Events

        private EventHandler StreamClosedEvent;
        private EventHandler MaxMemoryReachedEvent;
        private EventHandler PageOutEvent;
        private EventHandler PageInEvent;
        private EventHandler PageCompleteEvent;
        private ExceptionEventHandler StreamExceptionEvent;

        /// <summary>
        /// Handle the closing of this class
        /// </summary>
        public event EventHandler StreamClosed
        {
            add
            {
                StreamClosedEvent = (EventHandler)System.Delegate.Combine(StreamClosedEvent, value);
            }
            remove
            {
                StreamClosedEvent = (EventHandler)System.Delegate.Remove(StreamClosedEvent, value);
            }
        }

        /// <summary>
        /// Notify the owner that we have routed virutal memory stream to disk.
        /// 
        /// At the time of the event's fireing, the stream is still in memory
        /// but the position is in the position to page to disk.
        /// 
        /// That is, the disk pointer is at the same sequence as the data would be if the
        /// sequence were to okay to allocate memory again and repossess the data.
        /// 
        /// Once this function returns, "the page out" to disk will occur.
        /// /// </summary>
        public event EventHandler MaxMemoryReached
        {
            add
            {
                MaxMemoryReachedEvent = (EventHandler)System.Delegate.Combine(MaxMemoryReachedEvent, value);
            }
            remove
            {
                MaxMemoryReachedEvent = (EventHandler)System.Delegate.Remove(MaxMemoryReachedEvent, value);
            }
        }

        /// <summary>
        /// Notify the owner that the stream is going to transfer from memory to disk (or from disk to memory)
        /// and to be on hold when reading or writing.
        /// </summary>
        public event EventHandler PageOut
        {
            add
            {
                PageOutEvent = (EventHandler)System.Delegate.Combine(PageOutEvent, value);
            }
            remove
            {
                PageOutEvent = (EventHandler)System.Delegate.Remove(PageOutEvent, value);
            }
        }

        /// <summary>
        /// Notify the owner that the stream is going to transfer from disk to memory (or from memory to disk)
        /// and to be on hold when reading or writing.
        /// </summary>
        public event EventHandler PageIn
        {
            add
            {
                PageInEvent = (EventHandler)System.Delegate.Combine(PageInEvent, value);
            }
            remove
            {
                PageInEvent = (EventHandler)System.Delegate.Remove(PageInEvent, value);
            }
        }

        /// <summary>
        /// Notify the owner that the transfer/page In or page Out has completed.
        /// </summary>
        public event EventHandler PageComplete
        {
            add
            {
                PageCompleteEvent = (EventHandler)System.Delegate.Combine(PageCompleteEvent, value);
            }
            remove
            {
                PageCompleteEvent = (EventHandler)System.Delegate.Remove(PageCompleteEvent, value);
            }
        }

        /// <summary>
        /// Notify the owner that something has failed in one of the file/stream operations.
        /// </summary>
        public event ExceptionEventHandler StreamException
        {
            add
            {
                StreamExceptionEvent = (ExceptionEventHandler)System.Delegate.Combine(StreamExceptionEvent, value);
            }
            remove
            {
                StreamExceptionEvent = (ExceptionEventHandler)System.Delegate.Remove(StreamExceptionEvent, value);
            }
        }

        #endregion

        /// <summary>
        /// Length threshold between memory and temp file; it is replaced by the probed value when
        /// detectMaxMemory is true.
        /// </summary>
        private long _memoryBoundary = (long)DEF_MAX_MEMORY;

        #region	Constructor and Initializers

        /// <summary>
        /// Default constructor, uses 256MB as maximum memory size.
        /// </summary>
        public VirtualMemoryStream()
        {
            _memoryBoundary = (long)DEF_MAX_MEMORY;
            InitializeMemoryStream();
        }

        /// <summary>
        /// Create an instance of our class
        /// </summary>
        /// <param name="detectMaxMemory">Perform a test on the maximum allowable memory</param>
        public VirtualMemoryStream(bool detectMaxMemory)
        {
            // When detection is requested, this runs the full allocation probe in
            // FindMaximumMemoryBoundary, which can take a long time and strain the process.
            if (detectMaxMemory == true)
                _memoryBoundary = FindMaximumMemoryBoundary();

            InitializeMemoryStream();
        }

        /// <summary>
        /// Create a new instance with a specific initial size
        /// </summary>
        /// <param name="capacity"></param>
        public VirtualMemoryStream(int capacity)
        {
            _memoryBoundary = (long)DEF_MAX_MEMORY;
            // A capacity above the boundary starts out as a temp file sized to capacity, so Length
            // equals capacity at once, not zero.
            if (capacity <= _memoryBoundary)
                InitializeMemoryStream(capacity);
            else
                InitializeFileStream(capacity);
        }

        /// <summary>
        /// Create an instance of our class with a specified capacity
        /// </summary>
        /// <param name="capacity"></param>
        /// <param name="detectMaxMemory">Perform a test on the maximum allowable memory</param>
        public VirtualMemoryStream(int capacity, bool detectMaxMemory)
        {
            if (detectMaxMemory == true)
                _memoryBoundary = FindMaximumMemoryBoundary();

            if (capacity <= _memoryBoundary)
                InitializeMemoryStream(capacity);
            else
                InitializeFileStream(capacity);
        }

        /// <summary>
        /// Create a new instance with a specific initial size
        /// </summary>
        /// <param name="capacity"></param>
        public VirtualMemoryStream(long capacity)
        {
            _memoryBoundary = (long)DEF_MAX_MEMORY;
            if (capacity <= _memoryBoundary)
                InitializeMemoryStream(capacity);
            else
                InitializeFileStream(capacity);
        }

        /// <summary>
        /// Create an instance of our class with a specified capacity
        /// </summary>
        /// <param name="capacity"></param>
        /// <param name="detectMaxMemory">Perform a test on the maximum allowable memory</param>
        public VirtualMemoryStream(long capacity, bool detectMaxMemory)
        {
            if (detectMaxMemory == true)
                _memoryBoundary = FindMaximumMemoryBoundary();

            if (capacity <= _memoryBoundary)
                InitializeMemoryStream(capacity);
            else
                InitializeFileStream(capacity);
        }

        /// <summary>
        /// Create an instance with an initial content
        /// </summary>
        /// <param name="content"></param>
        public VirtualMemoryStream(byte[] content)
        {
            _memoryBoundary = (long)DEF_MAX_MEMORY;
            // Throws NullReferenceException on a null content array before any stream exists.
            if (content.Length <= _memoryBoundary)
                InitializeMemoryStream(content);
            else
                InitializeFileStream(content);
        }

        /// <summary>
        /// Create an instance with an initial content
        /// </summary>
        /// <param name="content"></param>
        /// <param name="detectMaxMemory">Perform a test on the maximum allowable memory</param>
        public VirtualMemoryStream(byte[] content, bool detectMaxMemory)
        {
            if (detectMaxMemory == true)
                _memoryBoundary = FindMaximumMemoryBoundary();

            if (content.Length <= _memoryBoundary)
                InitializeMemoryStream(content);
            else
                InitializeFileStream(content);
        }

        /// <summary>
        /// Clean up all the various objects in use by this class
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Close already releases the readers, writers, streams and temp file; the null
                // assignments below also run on the finalizer path.
                Close();
            }

            this._reader = null;
            this._writer = null;
            this._streamPointer = null;
            this._fileStream = null;
            this._memoryStream = null;
            this._tempFileName = null;

            base.Dispose(disposing);
        }

        #endregion


        #region	Stream property overrides

        /// <summary>
        /// The base stream that we are using to perform our virtual stream
        /// trick
        /// </summary>
        public Stream BaseStream
        {
            get { return this._streamPointer; }
        }

        /// <summary>
        /// Overrides the Stream.CanRead property
        /// </summary>
        public override bool CanRead
        {
            get { return (_streamPointer != null && _streamPointer.CanRead); }
        }

        /// <summary>
        /// Overrides the Stream.CanWrite property
        /// </summary>
        public override bool CanWrite
        {
            get { return (_streamPointer != null && _streamPointer.CanWrite); }
        }

        /// <summary>
        /// Overrides the Stream.CanSeek property
        /// </summary>
        public override bool CanSeek
        {
            get { return (_streamPointer != null && _streamPointer.CanSeek); }
        }

        /// <summary>
        /// Overrides the Stream.CanTimeout property
        /// </summary>
        public override bool CanTimeout
        {
            get { return false; }
        }

        /// <summary>
        /// Overrides the Stream.Lenght property
        /// </summary>
        public override long Length
        {
            get
            {
                // Returns 0 and not ObjectDisposedException once closed, unlike a normal Stream.
                if (_streamPointer == null) return 0;
                return _streamPointer.Length;
            }
        }

        /// <summary>
        /// Overrides the Stream.Position property
        /// </summary>
        public override long Position
        {
            get
            {
                if (_streamPointer == null) return 0;
                return _streamPointer.Position;
            }
            set
            {
                // Setting Position after Close is silently ignored.
                if (_streamPointer != null)
                    _streamPointer.Position = value;
            }
        }

        /// <summary>
        /// Overrides the Stream.ReadTimeout property
        /// </summary>
        public override int ReadTimeout
        {
            get { return 0; }
            set { }
        }

        /// <summary>
        /// Overrides the Stream.WriteTimeout property
        /// </summary>
        public override int WriteTimeout
        {
            get { return 0; }
            set { }
        }

        #endregion

        #region	Events

        /// <summary>
        /// Fires events
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnStreamClosed(EventArgs e)
        {
            if (StreamClosedEvent != null)
                StreamClosedEvent(this, e);
        }

        /// <summary>
        /// Fires events
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnMaxMemoryReached(EventArgs e)
        {
            if (MaxMemoryReachedEvent != null)
                MaxMemoryReachedEvent(this, e);
        }

        /// <summary>
        /// Fires events
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnPageOut(EventArgs e)
        {
            if (PageOutEvent != null)
                PageOutEvent(this, e);
        }

        /// <summary>
        /// Fires events
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnPageIn(EventArgs e)
        {
            if (PageInEvent != null)
                PageInEvent(this, e);
        }

        /// <summary>
        /// Fires events
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnPageComplete(EventArgs e)
        {
            if (PageCompleteEvent != null)
                PageCompleteEvent(this, e);
        }

        /// <summary>
        /// Fires events
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnStreamException(ExceptionEventArgs e)
        {
            if (StreamExceptionEvent != null)
                StreamExceptionEvent(this, e);
        }

        #endregion

        #region Overridable base methods

        /// <summary>
        /// We are overriding the default Close method and NOT calling the
        /// base close function intentionally.
        /// 
        /// We must be able to close the BaseStream or _memoryStream or _fileStream, but
        /// not all three!  Many of the DLLs pass this stream around which closes the memory/base stream, but
        /// not our virtual pointers, causing death and destruction.
        /// 
        /// We will always close the stream we are pointing to.
        /// </summary>
        public override void Close()
        {
            // Guarded by _streamPointer, so a second Close, or a Dispose after Close, does nothing
            // and StreamClosed fires only once.
            if (_streamPointer != null)
            {
                // Closing the reader and writer also closes the stream under them; the explicit
                // closes below then act as repeats.
                if (_reader != null) _reader.Close();
                if (_writer != null) _writer.Close();

                if (_memoryStream != null)
                {
                    _memoryStream.Close();
                    _memoryStream.Dispose();
                }


                if (_fileStream != null)
                {
                    _fileStream.Close();
                    _fileStream.Dispose();
                    // The temp file is deleted only after its handle is closed; FileShare.None
                    // would block the delete while it was open.
                    SafeDeleteTempFile();
                }

                this._reader = null;
                this._writer = null;
                this._fileStream = null;
                this._memoryStream = null;
                this._streamPointer = null;
                this._tempFileName = string.Empty;
                // A full collection runs so a large buffer that has just been dropped is reclaimed
                // at once.
                GC.Collect();

                OnStreamClosed(System.EventArgs.Empty);
            }
        }

        /// <summary>
        /// Copy what we have cached to a new stream
        /// 
        /// Uses a default buffer size of 1/2 MB.
        /// </summary>
        /// <param name="newStream"></param>
        public virtual void CopyTo(Stream newStream)
        {
            // The writer is not closed, because closing it would also close newStream, which
            // belongs to the caller.
            BinaryWriter destWriter = null;

            destWriter = new BinaryWriter(newStream);

            // Copies from the start of this stream and puts this stream's position back afterward;
            // newStream is written from its own current position.
            CopyFileData(destWriter);
            destWriter.Flush();
            destWriter = null;
        }

        /// <summary>
        /// Clone this virtual memory stream and return a VirtualMemoryStream
        /// of equal size, the same memory state, and with the location
        /// of the pointer in the same place.
        /// </summary>
        /// <returns></returns>
        public VirtualMemoryStream Clone()
        {
            VirtualMemoryStream newStream = null;

            _streamPointer.Flush();

            newStream = new VirtualMemoryStream();
            CopyTo(newStream);
            newStream.Position = _streamPointer.Position;

            return newStream;
        }

        /// <summary>
        /// If you have any buffered information pending write, it will be written
        /// out to the base stream.
        /// 
        /// If you are not saving your data, it will not be written.
        /// </summary>
        public override void Flush()
        {
            try
            {
                if (_writer != null) _writer.Flush();
                if (_streamPointer != null) _streamPointer.Flush();
            }
            catch (System.IO.IOException e)
            {
                OnStreamException(new ExceptionEventArgs(e));
            }

            // Flush can also trigger a page in or page out, so it may swap the base stream.
            if (CheckSize() == true) PerformPageOperation();
        }

        /// <summary>
        /// Return a hash code for this stream.  The hash is
        /// for the entire stream and data contained in the
        /// stream.
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            if (_streamPointer != null)
                return _streamPointer.GetHashCode();
            else
                return base.GetHashCode();
        }

        /// <summary>
        /// Return the life time service indicator.
        /// 
        /// Returns NULL if there is no base stream set.
        /// </summary>
        /// <returns></returns>
        public override object InitializeLifetimeService()
        {
            if (_streamPointer != null)
                return this._streamPointer.InitializeLifetimeService();
            else
                return null;
        }

        /// <summary>
        /// The default read function of any stream, but uses our pointer.
        /// 
        /// This is analagous to System.IO.Stream.Read
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="offset"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public override int Read(byte[] buffer, int offset, int count)
        {
            int bytesRead = 0;

            // Invalid input is reported through the StreamException event and not thrown; the
            // caller sees only 0 bytes read.
            if (buffer == null)
            {
                OnStreamException(new ExceptionEventArgs(new ArgumentNullException("buffer")));
                bytesRead = 0;
            }
            else
            {
                if (_streamPointer != null)
                {
                    try
                    {
                        // Only IOException is caught; argument errors from the base stream still
                        // throw.
                        bytesRead = _streamPointer.Read(buffer, offset, count);
                    }
                    catch (System.IO.IOException e)
                    {
                        OnStreamException(new ExceptionEventArgs(e));
                        bytesRead = 0;
                    }
                }
            }
            return bytesRead;
        }

        /// <summary>
        /// Read a byte from the stream and advance the seek position.
        /// 
        /// Returns -1 if at the end of the stream.
        /// </summary>
        /// <returns></returns>
        public override int ReadByte()
        {
            int value = -1;

            if (_streamPointer != null)
            {
                try
                {
                    value = _streamPointer.ReadByte();
                }
                catch (System.IO.IOException e)
                {
                    OnStreamException(new ExceptionEventArgs(e));
                    value = -1;
                }
            }
            return value;
        }

        /// <summary>
        /// Read a boolean value from a BinaryReader if we are using one.
        /// </summary>
        /// <returns></returns>
        public bool ReadBoolean()
        {
            bool boolValue = false;

            if (_reader != null)
            {
                try
                {
                    // The typed reads return a default value when there is no reader or on
                    // IOException; EndOfStreamException derives from IOException, so reading past
                    // the end also gives the default value.
                    boolValue = _reader.ReadBoolean();
                }
                catch (System.IO.IOException e)
                {
                    OnStreamException(new ExceptionEventArgs(e));
                    boolValue = false;
                }
            }
            return boolValue;
        }

        /// <summary>
        /// Read a byte value from a BinaryReader if we are using one.
        /// </summary>
        /// <returns></returns>
        public byte ReadAByte()
        {
            byte byteValue = 0;

            if (_reader != null)
            {
                try
                {
                    byteValue = _reader.ReadByte();
                }
                catch (System.IO.IOException e)
                {
                    OnStreamException(new ExceptionEventArgs(e));
                    byteValue = 0;
                }
            }
            return byteValue;
        }

        /// <summary>
        /// Read a short value from a BinaryReader if we are using one.
        /// </summary>
        /// <returns></returns>
        public short ReadInt16()
        {
            short shortValue = 0;

            if (_reader != null)
            {
                try
                {
                    shortValue = _reader.ReadInt16();
                }
                catch (System.IO.IOException e)
                {
                    OnStreamException(new ExceptionEventArgs(e));
                    shortValue = 0;
                }
            }
            return shortValue;
        }

        /// <summary>
        /// Read a int value from a BinaryReader if we are using one.
        /// </summary>
        /// <returns></returns>
        public int ReadInt32()
        {
            int intValue = 0;

            if (_reader != null)
            {
                try
                {
                    intValue = _reader.ReadInt32();
                }
                catch (System.IO.IOException e)
                {
                    OnStreamException(new ExceptionEventArgs(e));
                    intValue = 0;
                }
            }
            return intValue;
        }

        /// <summary>
        /// Read a long value from a BinaryReader if we are using one.
        /// </summary>
        /// <returns></returns>
        public long ReadInt64()
        {
            long longValue = 0;

            if (_reader != null)
            {
                try
                {
                    longValue = _reader.ReadInt64();
                }
                catch (System.IO.IOException e)
                {
                    OnStreamException(new ExceptionEventArgs(e));
                    longValue = 0;
                }
            }
            return longValue;
        }

        /// <summary>
        /// Read a float value from a BinaryReader if we are using one.
        /// </summary>
        /// <returns></returns>
        public float ReadSingle()
        {
            float floatValue = 0f;

            if (_reader != null)
            {
                try
                {
                    floatValue = _reader.ReadSingle();
                }
                catch (System.IO.IOException e)
                {
                    OnStreamException(new ExceptionEventArgs(e));
                    floatValue = 0;
                }
            }
            return floatValue;
        }

        /// <summary>
        /// Read a decimal value from a BinaryReader if we are using one.
        /// </summary>
        /// <returns></returns>
        public decimal ReadDecimal()
        {
            decimal decimalValue = 0;

            if (_reader != null)
            {
                try
                {
                    decimalValue = _reader.ReadDecimal();
                }
                catch (System.IO.IOException e)
                {
                    OnStreamException(new ExceptionEventArgs(e));
                    decimalValue = 0;
                }
            }
            return decimalValue;
        }

        /// <summary>
        /// Read a double value from a BinaryReader if we are using one.
        /// </summary>
        /// <returns></returns>
        public double ReadDouble()
        {
            double doubleValue = 0;

            if (_reader != null)
            {
                try
                {
                    doubleValue = _reader.ReadDouble();
                }
                catch (System.IO.IOException e)
                {
                    OnStreamException(new ExceptionEventArgs(e));
                    doubleValue = 0;
                }
            }
            return doubleValue;
        }

        /// <summary>
        /// Read a string value from a BinaryReader if we are using one.
        /// </summary>
        /// <returns></returns>
        public string ReadString()
        {
            string strValue = null;

            if (_reader != null)
            {
                try
                {
                    strValue = _reader.ReadString();
                }
                catch (System.IO.IOException e)
                {
                    OnStreamException(new ExceptionEventArgs(e));
                    strValue = null;
                }
            }
            return strValue;
        }

        /// <summary>
        /// Save the data in this virtual stream to a file defined by 
        /// the user.
        /// </summary>
        /// <param name="newFileName"></param>
        /// <returns></returns>
        public bool Save(string newFileName)
        {
            FileStream destFileStream = null;
            BinaryWriter destWriter = null;
            bool completedSuccessfully = false;

            // CreateFile replaces an existing newFileName; Save returns false, reporting through
            // StreamException, if the file cannot be created.
            destFileStream = CreateFile(newFileName);

            if (destFileStream != null)
            {
                destWriter = new BinaryWriter(destFileStream);
                if (CopyFileData(destWriter))
                {
                    destWriter.Flush();
                    completedSuccessfully = true;
                }
                // The destination is closed even when the copy failed, leaving a partly written
                // file on disk.
                destWriter.Close();
                destFileStream.Close();
                destFileStream.Dispose();
            }

            return completedSuccessfully;
        }

        /// <summary>
        /// Seek to an area in the file
        /// </summary>
        /// <param name="offset"></param>
        /// <param name="origin"></param>
        /// <returns></returns>
        public override long Seek(long offset, System.IO.SeekOrigin origin)
        {
            if (_streamPointer != null)
                return _streamPointer.Seek(offset, origin);
            else
                return 0;
        }

        /// <summary>
        /// Set the length of the stream
        /// </summary>
        /// <param name="value"></param>
        public override void SetLength(long value)
        {
            // Choosing the resize path by the new length keeps the in-memory vs temp-file rule in
            // step with _memoryBoundary.
            if (_memoryStream != null)
            {
                if (value <= _memoryBoundary)
                    _memoryStream.SetLength(value);
                else
                {
                    // The data moves to disk first so that the memory buffer never grows past the
                    // boundary.
                    TransferToFileStream();
                    _streamPointer.SetLength(value);
                }
            }
            else
            {
                if (value > _memoryBoundary)
                    _streamPointer.SetLength(value);
                else
                {
                    // Length is at most the boundary here, so the int cast holds for the default
                    // boundary; ReadBytes then loads only the first value bytes.
                    TransferToMemoryStream((int)value);
                    _memoryStream.SetLength(value);
                }
            }
        }

        /// <summary>
        /// Return this classes type (in namespace style) and file used.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            if (_streamPointer != null)
                return _streamPointer.ToString();
            else
                return CLASS_NAME;
        }

        /// <summary>
        /// Default Overridable Write() function of the base stream
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="offset"></param>
        /// <param name="count"></param>
        public override void Write(byte[] buffer, int offset, int count)
        {
            if (_streamPointer != null)
            {
                // CheckSize runs after the write, so a single large write can push the memory
                // buffer well past the boundary before it is paged out.
                _streamPointer.Write(buffer, offset, count);
                if (CheckSize() == true)
                    PerformPageOperation();
            }
        }

        /// <summary>
        /// Default Overridable Write() function of the base stream
        /// </summary>
        /// <param name="value"></param>
        public override void WriteByte(byte value)
        {
            if (_streamPointer != null)
            {
                _streamPointer.WriteByte(value);
                // HOTSPOT: If the data has exceeded the max memory boundary, we might allocate upwards of 512MB
                if (CheckSize() == true)
                    PerformPageOperation();
            }
        }

        /// <summary>
        /// Write a byte of data to this stream
        /// </summary>
        /// <param name="data"></param>
        public void Write(byte data)
        {
            if (_writer != null)
            {
                try
                {
                    // The typed writes go through _writer, which is rebuilt on each transfer, so
                    // they always target the current base stream.
                    _writer.Write(data);
                    // HOTSPOT: If the data has exceeded the max memory boundary, we might allocate upwards of 512MB
                    if (CheckSize() == true)
                        PerformPageOperation();
                }
                catch (System.IO.IOException e)
                {
                    OnStreamException(new ExceptionEventArgs(e));
                }
            }
        }

        /// <summary>
        /// Write a boolean data to this stream
        /// </summary>
        /// <param name="data"></param>
        public void Write(bool data)
        {
            if (_writer != null)
            {
                try
                {
                    _writer.Write(data);
                    // HOTSPOT: If the data has exceeded the max memory boundary, we might allocate upwards of 512MB
                    if (CheckSize() == true)
                        PerformPageOperation();
                }
                catch (System.IO.IOException e)
                {
                    OnStreamException(new ExceptionEventArgs(e));
                }
            }
        }

        /// <summary>
        /// Write a short data type to this stream
        /// </summary>
        /// <param name="data"></param>
        public void Write(short data)
        {
            if (_writer != null)
            {
                try
                {
                    _writer.Write(data);
                    // HOTSPOT: If the data has exceeded the max memory boundary, we might allocate upwards of 512MB
                    if (CheckSize() == true)
                        PerformPageOperation();
                }
                catch (System.IO.IOException e)
                {
                    OnStreamException(new ExceptionEventArgs(e));
                }
            }
        }

        /// <summary>
        /// Write an integer data type to this stream
        /// </summary>
        /// <param name="data"></param>
        public void Write(int data)
        {
            if (_writer != null)
            {
                try
                {
                    _writer.Write(data);
                    // HOTSPOT: If the data has exceeded the max memory boundary, we might allocate upwards of 512MB
                    if (CheckSize() == true)
                        PerformPageOperation();
                }
                catch (System.IO.IOException e)
                {
                    OnStreamException(new ExceptionEventArgs(e));
                }
            }
        }

        /// <summary>
        /// Write a long data type to this stream
        /// </summary>
        /// <param name="data"></param>
        public void Write(long data)
        {
            if (_writer != null)
            {
                try
                {
                    _writer.Write(data);
                    // HOTSPOT: If the data has exceeded the max memory boundary, we might allocate upwards of 512MB
                    if (CheckSize() == true)
                        PerformPageOperation();
                }
                catch (System.IO.IOException e)
                {
                    OnStreamException(new ExceptionEventArgs(e));
                }
            }
        }

        /// <summary>
        /// Write a float data type to this stream
        /// </summary>
        /// <param name="data"></param>
        public void Write(float data)
        {
            if (_writer != null)
            {
                try
                {
                    _writer.Write(data);
                    // HOTSPOT: If the data has exceeded the max memory boundary, we might allocate upwards of 512MB
                    if (CheckSize() == true)
                        PerformPageOperation();
                }
                catch (System.IO.IOException e)
                {
                    OnStreamException(new ExceptionEventArgs(e));
                }
            }
        }

        /// <summary>
        /// Write a decimal data type to this stream
        /// </summary>
        /// <param name="data"></param>
        public void Write(decimal data)
        {
            if (_writer != null)
            {
                try
                {
                    _writer.Write(data);
                    // HOTSPOT: If the data has exceeded the max memory boundary, we might allocate upwards of 512MB
                    if (CheckSize() == true)
                        PerformPageOperation();
                }
                catch (System.IO.IOException e)
                {
                    OnStreamException(new ExceptionEventArgs(e));
                }
            }
        }

        /// <summary>
        /// Write a double data type to this stream
        /// </summary>
        /// <param name="data"></param>
        public void Write(double data)
        {
            if (_writer != null)
            {
                try
                {
                    _writer.Write(data);
                    // HOTSPOT: If the data has exceeded the max memory boundary, we might allocate upwards of 512MB
                    if (CheckSize() == true)
                        PerformPageOperation();
                }
                catch (System.IO.IOException e)
                {
                    OnStreamException(new ExceptionEventArgs(e));
                }
            }
        }

        /// <summary>
        /// Write a string data type to this stream
        /// </summary>
        /// <param name="data"></param>
        public void Write(string data)
        {
            if (_writer != null)
            {
                try
                {
                    _writer.Write(data);
                    // HOTSPOT: If the data has exceeded the max memory boundary, we might allocate upwards of 512MB
                    if (CheckSize() == true)
                        PerformPageOperation();
                }
                catch (System.IO.IOException e)
                {
                    OnStreamException(new ExceptionEventArgs(e));
                }
            }
        }

        #endregion

        #region Test for failure

        /// <summary>
        /// Find the maximum amount of memory this stream can allocate
        /// 
        /// This will always return an amount that is 1 byte lower than
        /// the bytes we can store.
        /// </summary>
        /// <returns></returns>
        public static long FindMaximumMemoryBoundary()
        {
            MemoryStream ms = null;
            BinaryWriter writer = null;
            byte[] blankBuff = null;
            bool failed = false;
            long outWriteSize = 0;

            // Collect before and after probing so earlier garbage does not lower the measured
            // limit and the probe buffer is freed at once.
            GC.Collect(2);

            ms = new MemoryStream();
            writer = new BinaryWriter(ms);

            blankBuff = new byte[DEF_BLOCK_SIZE];
            blankBuff.Initialize();

            do
            {
                try
                {
                    // Appends until MemoryStream growth fails; each capacity doubling needs old
                    // and new buffers at once, so the failure comes before true memory is used up.
                    writer.Write(blankBuff);
                    outWriteSize += DEF_BLOCK_SIZE;
                }
                catch (System.Exception)
                {
                    failed = true;
                }
            }
            while (failed == false);

            writer.Close();
            ms.Close();
            ms.Dispose();

            GC.Collect(2);

            // Example: failing on the 5th 512 KB block gives 2621440, less 524288 is 2097152,
            // halved is 1048576, less one is 1048575 bytes.
            outWriteSize -= (long)DEF_BLOCK_SIZE;	// Adjust back to valid amount

            outWriteSize /= 2;						// We are running out of memory, adjust to something viable
            outWriteSize--;							// Adjust down to something usable

            return outWriteSize;
        }

        /// <summary>
        /// Find the maximum allowable memory size to allocate when testing
        /// the end of the machines memory.
        /// 
        /// Returns 2147483647 if the machine passes all known tests.
        /// </summary>
        /// <returns></returns>
        public static long FindMaximumAllocationSize()
        {
            long size = (long)0;

            // Each size is tried only if the smaller one worked; the result is the largest step
            // that passed, or 0 if 256 MB fails.
            if (TestSize(MEMORYSIZE_256MB) == true)
            {
                size = (long)MEMORYSIZE_256MB;

                if (TestSize(MEMORYSIZE_512MB) == true)
                {
                    size = (long)MEMORYSIZE_512MB;

                    if (TestSize(MEMORYSIZE_1024MB) == true)
                    {
                        size = (long)MEMORYSIZE_1024MB;

                        if (TestSize(MEMORYSIZE_2048MB) == true)
                        {
                            size = (long)MEMORYSIZE_2048MB;
                        }
                    }
                }
            }
            return size;
        }

        /// <summary>
        /// This function will allocate the amount of memory passed in the
        /// memorySize, test if it succeeds, deallocate if it passes, and return
        /// true.
        /// 
        /// Returns false if the allocation fails.
        /// </summary>
        /// <param name="memorySize"></param>
        /// <returns></returns>
        public static bool TestSize(int memorySize)
        {
            MemoryStream ms = null;
            bool allocatedSuccessfuly = false;

            GC.Collect();

            try
            {
                // The constructor allocates the full byte array at once, so success shows a
                // contiguous block of that size could be had right now.
                ms = new MemoryStream(memorySize);
                allocatedSuccessfuly = true;
                ms.Close();
                ms.Dispose();
            }
            catch
            {
                ms = null;
            }

            return allocatedSuccessfuly;
        }

        #endregion		

        #region helper methods

        /// <summary>
        /// Create a new file for writing
        /// </summary>
        /// <param name="newFileToCreate"></param>
        /// <returns></returns>
        private FileStream CreateFile(string newFileToCreate)
        {
            FileStream tempFile = null;
            bool fileExists = false;

            try
            {
                // An existing file at newFileToCreate is deleted, so Save replaces it.
                fileExists = System.IO.File.Exists(newFileToCreate);
            }
            catch (System.Exception e)
            {
                OnStreamException(new ExceptionEventArgs(e));
                fileExists = false;
            }

            if (fileExists == true)
            {
                try
                {
                    System.IO.File.Delete(newFileToCreate);
                }
                catch (System.Exception e)
                {
                    OnStreamException(new ExceptionEventArgs(e));
                }
            }

            try
            {
                // CreateNew refuses to overwrite, so a target file that could not be removed above
                // is reported as an IOException and gives null.
                tempFile = new FileStream(newFileToCreate, FileMode.CreateNew, FileAccess.Write, FileShare.None);
            }
            catch (System.IO.IOException e)
            {
                OnStreamException(new ExceptionEventArgs(e));
                tempFile = null;
            }

            return tempFile;
        }

        /// <summary>
        /// Copies data from the current reader file to a destination file.
        /// </summary>
        /// <param name="destWriter"></param>
        /// <returns></returns>
        private bool CopyFileData(BinaryWriter destWriter)
        {
            bool completedRight = false;
            long sourceOldPosition = 0;
            bool earlyEnd = false;

            // The source position is saved and put back, so copying does not disturb the caller's
            // place in the stream.
            sourceOldPosition = _streamPointer.Position;	// Save old location
            _streamPointer.Seek(0, System.IO.SeekOrigin.Begin);

            do
            {
                try
                {
                    // _reader shares the base stream's position, so each ReadBytes moves the
                    // position that the loop test checks; an empty stream still writes one empty
                    // block.
                    destWriter.Write(_reader.ReadBytes(COPY_BLOCK_SIZE));
                    destWriter.Flush();
                }
                catch (System.IO.IOException e)
                {
                    OnStreamException(new ExceptionEventArgs(e));
                    earlyEnd = true;
                }
            }
            while (earlyEnd == false && _streamPointer.Position < _streamPointer.Length);

            if (earlyEnd == false)
            {
                completedRight = true;
                destWriter.Flush();
            }

            _streamPointer.Seek(sourceOldPosition, System.IO.SeekOrigin.Begin);

            return completedRight;
        }

        /* STREAM INITIALIZATION */

        private void InitializeMemoryStream()
        {
            // Each initializer does nothing if a memory stream already exists, so a transfer must
            // null _memoryStream before it can build a new one.
            if (_memoryStream == null)
            {
                _memoryStream = new MemoryStream();
                _reader = new BinaryReader(_memoryStream);
                _writer = new BinaryWriter(_memoryStream);
                _tempFileName = string.Empty;
                _fileStream = null;
                _streamPointer = _memoryStream;
            }
            return;
        }

        private void InitializeMemoryStream(int capacity)
        {
            if (_memoryStream == null)
            {
                _memoryStream = new MemoryStream(capacity);
                _reader = new BinaryReader(_memoryStream);
                _writer = new BinaryWriter(_memoryStream);
                _tempFileName = string.Empty;
                _fileStream = null;
                _streamPointer = _memoryStream;
            }
        }

        private void InitializeMemoryStream(long capacity)
        {
            if (_memoryStream == null)
            {
                _memoryStream = new MemoryStream((int)capacity);
                _reader = new BinaryReader(_memoryStream);
                _writer = new BinaryWriter(_memoryStream);
                _tempFileName = string.Empty;
                _fileStream = null;
                _streamPointer = _memoryStream;
            }
        }

        private void InitializeMemoryStream(byte[] content)
        {
            if (_memoryStream == null)
            {
                // The content is copied into a stream that can grow, so writes may pass its end.
                _memoryStream = new MemoryStream(content.Length);
                _memoryStream.Write(content, 0, content.Length);
                _memoryStream.Position = 0;
                _reader = new BinaryReader(_memoryStream);
                _writer = new BinaryWriter(_memoryStream);
                _tempFileName = string.Empty;
                _fileStream = null;
                _streamPointer = _memoryStream;
            }
        }

        private void InitializeFileStream()
        {
            _fileStream = CreateTempFile();
            if (_fileStream != null)
            {
                _reader = new BinaryReader(_fileStream);
                _writer = new BinaryWriter(_fileStream);
                _streamPointer = _fileStream;
            }
            return;
        }

        private void InitializeFileStream(int capacity)
        {
            InitializeFileStream();
            // If the temp file could not be made, the Seek that follows throws
            // NullReferenceException.
            if (_fileStream != null)
                _fileStream.SetLength((long)capacity);
            _fileStream.Seek(0, System.IO.SeekOrigin.Begin);
        }

        private void InitializeFileStream(long capacity)
        {
            InitializeFileStream();
            if (_fileStream != null)
                _fileStream.SetLength(capacity);
            _fileStream.Seek(0, System.IO.SeekOrigin.Begin);
        }

        private void InitializeFileStream(byte[] content)
        {
            InitializeFileStream();
            if (_fileStream != null)
            {
                // The initial content is written out through the new writer, then the position
                // goes back to the start.
                _writer.Write(content);
                _writer.Flush();
                _fileStream.Seek(0, System.IO.SeekOrigin.Begin);
            }
        }

        /// <summary>
        /// Create a temp file in the operating system temp path and then
        /// remove it (if we fail too).
        /// 
        /// We pass back a FileStream to the calling method for information.
        /// 
        /// Picks the default path.
        /// </summary>
        /// <returns></returns>
        private FileStream CreateTempFile()
        {
            FileStream tempFile = null;

            try
            {
                // GetTempFileName creates an empty file; it is deleted so the CreateNew open below
                // can claim the unique name for itself.
                this._tempFileName = System.IO.Path.GetTempFileName();
                SafeDeleteTempFile();
                tempFile = new FileStream(_tempFileName, FileMode.CreateNew, FileAccess.ReadWrite, FileShare.None);
                tempFile.Seek(0, System.IO.SeekOrigin.Begin);
            }
            catch (System.Exception e)
            {
                tempFile = null;
                _tempFileName = string.Empty;
                OnStreamException(new ExceptionEventArgs(e));
            }

            return tempFile;
        }

        /// <summary>
        /// Deletes the temp file (if we can)
        /// </summary>
        private void SafeDeleteTempFile()
        {
            bool fileExists = false;

            try
            {
                fileExists = System.IO.File.Exists(_tempFileName);
            }
            catch (System.Exception e)
            {
                OnStreamException(new ExceptionEventArgs(e));
                fileExists = false;
            }

            if (fileExists == true)
            {
                try
                {
                    System.IO.File.Delete(_tempFileName);
                }
                catch (System.Exception e)
                {
                    OnStreamException(new ExceptionEventArgs(e));
                }
            }

            return;
        }

        /// <summary>
        /// Check the stream to determine if it needs to "repage" itself
        /// </summary>
        private bool CheckSize()
        {
            bool repageStream = false;

            // Waits while a transfer is in progress on another thread; the wait has no timeout.
            while (_lock != null)
                System.Threading.Thread.Sleep(10);

            // New size is greater or less...
            repageStream = CalculateDelta();

            // Recorded whether or not a repage happens, so the next delta is measured from this
            // call.
            _lastSize = _streamPointer.Length;

            return repageStream;
        }

        /// <summary>
        /// Calculate the difference in size and if this stream needs to be re-allocated.
        /// 
        /// Basically it resets the base stream if we have changed boundaries
        /// </summary>
        /// <returns></returns>
        private bool CalculateDelta()
        {
            long sizeDiff = 0;
            long boundaryDiff = 0;
            long streamLength = 0;
            bool repageStream = false;

            if (_streamPointer != null)
            {
                streamLength = _streamPointer.Length;

                // Example: a last size of 100 bytes and a new length of 600000 give a sizeDiff of
                // 599900, which is at least 524288, so a repage check follows.
                sizeDiff = Math.Abs(_lastSize - streamLength);
                boundaryDiff = Math.Abs(streamLength - _memoryBoundary);

                // Account for when we have fallen into the boundary and it has changed (like now)
                if ((_memoryStream != null && _streamPointer.Length <= _memoryBoundary) ||
                    (_memoryStream == null && _streamPointer.Length > _memoryBoundary))
                {
                    boundaryDiff = 0;		// Don't let the other condition fire
                }

                // A true result only asks for a check; PerformPageOperation decides whether a
                // transfer really happens.
                repageStream = ((sizeDiff >= DEF_BLOCK_SIZE) || (boundaryDiff >= DEF_BLOCK_SIZE));
            }

            return repageStream;
        }

        /// <summary>
        /// Perform a page in/out operation (this manages the occurance)
        /// </summary>
        private void PerformPageOperation()
        {
            lock (this)
            {
                // Check to see if we are at the maximum boundary and should be using a filestream
                if (_streamPointer.Length >= _memoryBoundary && _memoryStream != null)
                {
                    // MaxMemoryReached fires before the copy, while the data is still in memory.
                    OnMaxMemoryReached(EventArgs.Empty);
                    TransferToFileStream();
                }
                else if (_streamPointer.Length <= _memoryBoundary && _memoryStream == null)
                    TransferToMemoryStream((int)_streamPointer.Length);
            }
        }

        #endregion

        #region transfer operations

        /// <summary>
        /// Transfer information from the memory stream and into a virtual
        /// stream, discarding the memory used.
        /// </summary>
        private void TransferToFileStream()
        {
            long savedPosition = 0;

            // Notify the user that we are doing a transfer...
            OnPageOut(EventArgs.Empty);

            lock (this)
            {
                _lock = new ReaderWriterLock();
                // Waits up to 10 seconds for the writer lock; on timeout it throws
                // ApplicationException and the transfer stops with _lock left set.
                _lock.AcquireWriterLock(10000);

                savedPosition = _memoryStream.Position;
                _memoryStream.Flush();

                // The old helpers are dropped before InitializeFileStream binds new ones to the
                // file.
                _reader = null;
                _writer = null;

                // ToArray copies only the used bytes, up to Length, so the file's length equals
                // the old stream length.
                InitializeFileStream(_memoryStream.ToArray());
                if (_fileStream != null)
                {
                    this._streamPointer = _fileStream;
                    // The original position is restored, since writing the content and then
                    // seeking to 0 would otherwise lose it.
                    _streamPointer.Position = savedPosition;	// Return our position
                }
                else
                {
                    _fileStream = null;
                    _reader = null;
                    _writer = null;
                }

                // The memory stream is discarded even if the file could not be created, which
                // leaves _streamPointer on a closed stream.
                _memoryStream.Close();
                _memoryStream.Dispose();

                _memoryStream = null;
                GC.Collect();

                _lock.ReleaseLock();
                _lock = null;
            }

            OnPageComplete(EventArgs.Empty);
        }

        /// <summary>
        /// Transfer information from the virtual stream and into a virtual
        /// stream, discarding the memory used.
        /// 
        /// maxBytes is the total maximum file size to copy from the 
        /// memoryStream to the fileStream
        /// </summary>
        private void TransferToMemoryStream(int maxBytes)
        {
            long savedPosition = 0;
            byte[] content = null;

            OnPageIn(EventArgs.Empty);

            lock (this)
            {
                _lock = new ReaderWriterLock();
                _lock.AcquireWriterLock(100000);

                savedPosition = _fileStream.Position;

                // Buffered writes are flushed before the rewind so ReadBytes sees every byte.
                _writer.Flush();
                _fileStream.Seek(0, System.IO.SeekOrigin.Begin);
                // Reads at most maxBytes from the start.
                content = _reader.ReadBytes(maxBytes);

                // The file is closed and deleted before InitializeMemoryStream drops its stream
                // and name.
                _fileStream.Close();
                _fileStream.Dispose();
                _fileStream = null;

                SafeDeleteTempFile();
                _tempFileName = string.Empty;

                InitializeMemoryStream(content);
                if (_memoryStream != null)
                {
                    this._streamPointer = _memoryStream;
                    // If savedPosition is past the shortened length, later reads return 0.
                    _streamPointer.Position = savedPosition;
                }

                _lock.ReleaseLock();
                _lock = null;
            }

            OnPageComplete(EventArgs.Empty);
        }

        #endregion		
    }
}
