/*
 * Wraps a C runtime stdio stream pointer so managed code can read, write, seek and close a file
 * through NativeCalls. The stream pointer in _fileHandle is the only open state: every read, write
 * and seek first checks it for null and does nothing, or returns a default, when it is null.
 * Close, ReleaseFile and Dispose all clear it, so calls made after closing are silent no-ops.
 * Reads and writes go through a short-lived native buffer, allocated with AllocZeroed and freed
 * with Free before each method returns, because the stdio calls take native pointers rather than
 * managed arrays.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using BradeNor;

namespace BradeNor.IO
{
    public partial class StdFile : DisposableObjectBase
    {
        /// <summary>
        /// Raised through raise_FileOpened; StdFile itself does not raise it.
        /// </summary>
        public event EventHandler FileOpened;
        protected void raise_FileOpened(object value0, EventArgs value1)
        {
            // The delegate is copied to a local first so that a handler removed between the null
            // check and the call cannot leave a null to invoke.
            EventHandler fileOpenedEvent = null;

            unchecked
            {
                fileOpenedEvent = FileOpened;
                if ((object)fileOpenedEvent != null)
                {
                    fileOpenedEvent(value0, value1);
                }

            }
        }

        public event EventHandler FileClosed;
        protected void raise_FileClosed(object value0, EventArgs value1)
        {
            EventHandler fileClosedEvent = null;

            unchecked
            {
                fileClosedEvent = FileClosed;
                if ((object)fileClosedEvent != null)
                {
                    fileClosedEvent(value0, value1);
                }

            }
        }

        /// <summary>
        /// Null means no file is open. IsOpen, Eof and each I/O method test this pointer before
        /// touching the stream.
        /// </summary>
        private unsafe _iobuf* _fileHandle;
        private Int32 _fileSize;


        public unsafe StdFile(IntPtr fileHandle)
        {


            // If anything in the try block throws, constructed stays false and the finally block
            // disposes the base before the exception leaves.
            bool constructed = false;
            try
            {



                // The handle is adopted as is. A zero IntPtr gives an object that reports IsOpen
                // false.
                _fileHandle = ((_iobuf*)(void*)fileHandle);
                _fileSize = 0;

                constructed = true;

            }
            finally
            {
                if (!constructed)
                    base.Dispose(true);
            }





        }
        public unsafe StdFile()
        {


            bool constructed = false;
            try
            {



                _fileHandle = ((_iobuf*)(void*)0);
                _fileSize = 0;

                constructed = true;

            }
            finally
            {
                if (!constructed)
                    base.Dispose(true);
            }





        }
        private unsafe void ReleaseFile()
        {
            {

                // The Disposed check makes this run once. A repeated Dispose(true) skips Close.
                if ((!this.Disposed))
                {
                    Close();
                    _fileHandle = null;
                    _fileSize = 0;
                }



            }
        }





        /// <summary>
        /// Returns true if this is currently an open file.
        /// </summary>
        public unsafe bool IsOpen
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return _fileHandle != null;
            }
        }

        /// <summary>
        /// Indicates that attempt has been made to read past the end of a file.
        /// </summary>
        public unsafe bool Eof
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                // Returns true while no file is open, so a loop that reads until Eof stops at once
                // on a closed object.
                return _fileHandle == null || NativeCalls.feof(_fileHandle) != 0;
            }
        }

        /// <summary>
        /// Seeks file using an absolute number
        /// </summary>
        public unsafe int Position
        {
            set
            {

                unchecked
                {

                    // With no open stream, setting Position is silently ignored.
                    if (null != _fileHandle)
                    {
                        NativeCalls.fsetpos(_fileHandle, value);

                    }
                }


            }
        }

        /// <summary>
        /// Returns the stored file size.
        /// </summary>
        public Int32 FileSize
        {
            get
            {
                return _fileSize;
            }
        }






        /// <summary>
        /// Closes the open file.
        /// </summary>
        public unsafe void Close()
        {

            unchecked
            {

                // Clearing the pointer after fclose keeps a second Close, or the later Close from
                // Dispose, from passing an already closed stream to fclose.
                if (null != _fileHandle)
                {
                    NativeCalls.fclose(_fileHandle);
                    _fileHandle = null;
                    _fileSize = 0;


                }
            }


        }


        /// <summary>
        /// Flushes the current file buffer.
        /// </summary>
        public unsafe void Flush()
        {


            if (null != _fileHandle)
            {
                NativeCalls.fflush(_fileHandle);

            }



        }
        /// <summary>
        /// Does nothing if a file is already open. Close must be called first to switch streams.
        /// </summary>
        public unsafe void Open(System.IntPtr fileHandle)
        {
            if (null == _fileHandle)
            {
                // The IntPtr is narrowed with ToInt32 before it is passed on.
                UnmanagedOpen(fileHandle.ToInt32());

            }
        }
        public static StdFile OpenFile(string fileName, FileMode mode, FileAccess access, FileShare shareMode)
        {

            StdFile rv = null;

            unchecked
            {

                rv = null;

                rv = new StdFile(fileName, mode, access, shareMode);
                // A StdFile whose handle stayed null is closed and dropped, so callers get either
                // an open file or null.
                if ((!rv.IsOpen))
                {
                    rv.Close();
                    rv = null;
                }

            }
            return (rv);

        }



        /// <summary>
        /// Reads a single character from the open file.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U2)]
        public unsafe char ReadCharacter()
        {

            int retValue;
            char rv = (char)(0);
            retValue = 0;
            if ((null != _fileHandle))
            {

                retValue = NativeCalls.fgetc(_fileHandle);
                rv = (char)(retValue);

            }

            return rv;



        }

        /// <summary>
        /// Reads a single wide character from the open file.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U2)]
        public unsafe char ReadWideCharacter()
        {

            ushort retValue;
            char rv = (char)(0);
            retValue = 0;
            if ((null != _fileHandle))
            {

                // Same pattern as ReadCharacter, but through fgetwc. The result is already 16 bits
                // wide, so the cast changes no bits.
                retValue = NativeCalls.fgetwc(_fileHandle);
                rv = (char)(retValue);

            }

            return rv;



        }

        /// <summary>
        /// Reads a byte from the open file
        /// </summary>
        public unsafe byte ReadByte()
        {



            byte* dest;
            byte byteBuffer = 0;
            dest = null;


            unchecked
            {

                // With no open file this returns 0, which looks the same as reading a zero byte.
                // Check Eof or use ReadBytes to tell the two apart.
                if ((null != _fileHandle))
                {

                    dest = ((byte*)NativeCalls.AllocZeroed(1));
                    // Reads one element of one byte into the one-byte native buffer, which is
                    // copied out before it is freed.
                    NativeCalls.fread(dest, 1, 1, _fileHandle);
                    byteBuffer = *dest;

                    NativeCalls.Free(dest);
                }






                return byteBuffer;

            }


        }

        /// <summary>
        /// Reads a string from the open file
        /// </summary>
        public unsafe string ReadString(int stringLength)
        {


            sbyte* fgetsBuffer;
            string rv = null;
            rv = null;
            fgetsBuffer = null;


            unchecked
            {


                // Returns null when the file is closed or stringLength is 0 or negative.
                if ((null != _fileHandle && stringLength > 0))
                {


                    // The buffer holds stringLength bytes. fgets reads at most stringLength - 1 of
                    // them and always writes a terminator. For example, with 5 and the line "hello
                    // world", the result is "hell". Reading also stops after a newline, which
                    // stays in the result.
                    fgetsBuffer = ((sbyte*)NativeCalls.AllocZeroed((uint)stringLength));
                    *fgetsBuffer = 0;
                    NativeCalls.fgets(fgetsBuffer, stringLength, _fileHandle);
                    rv = new String(fgetsBuffer);
                    NativeCalls.Free(fgetsBuffer);

                }




                return rv;


            }


        }

        /// <summary>
        /// Reads a wide string from the open file
        /// </summary>
        public unsafe string ReadWideString(int stringLength)
        {


            char* fgetsBuffer;
            string rv = null;
            rv = null;
            fgetsBuffer = null;


            unchecked
            {


                if ((null != _fileHandle && stringLength > 0))
                {

                    unchecked
                    {

                        uint lenSelect = (uint)(stringLength);
                        // fgetws counts in wide characters, so the byte size is twice the length.
                        // For example, 10 gives a 20-byte buffer and at most 9 characters plus the
                        // terminator. Any uint up to Int32.MaxValue doubles without passing
                        // UInt32.MaxValue.
                        uint lenSize = (lenSelect <= Int32.MaxValue) ? (lenSelect * 2u) : UInt32.MaxValue;
                        fgetsBuffer = ((char*)NativeCalls.AllocZeroed(lenSize));
                        *fgetsBuffer = '\0';
                        NativeCalls.fgetws(fgetsBuffer, stringLength, _fileHandle);
                        rv = new String(fgetsBuffer);
                        NativeCalls.Free(fgetsBuffer);

                    }


                }




                return rv;


            }


        }


        /// <summary>
        /// Writes a string to the open file
        /// </summary>
        public unsafe void WriteWideString(string textToWrite)
        {


            int i;
            char* ptrBuffer = null;
            // Null or empty text writes nothing.
            if ((null != textToWrite && textToWrite.Length > 0 && null != _fileHandle))
            {



                // One extra character is reserved for the terminator that fputws needs. For
                // example, "abc" gives newSize 4, which is 8 bytes.
                uint newSize = (uint)textToWrite.Length + 1;
                ptrBuffer = (char*)NativeCalls.AllocZeroed((newSize <= Int32.MaxValue) ? (newSize * 2u) : UInt32.MaxValue);
                for (i = 0; (i < textToWrite.Length); i++)
                {
                    *(ptrBuffer + i) = textToWrite[i];
                }
                ptrBuffer[textToWrite.Length] = '\0';
                // fputws stops at the first '\0', so text with an embedded null character is
                // written only up to that point.
                NativeCalls.fputws(ptrBuffer, _fileHandle);
                NativeCalls.Free(ptrBuffer);
            }


        }

        /// <summary>
        /// Writes a character to the open file
        /// </summary>
        public unsafe void WriteCharacter([System.Runtime.InteropServices.MarshalAs(UnmanagedType.U2)]char characterToWrite)
        {


            if ((null != _fileHandle))
            {
                // The narrow counterpart of WriteWideCharacter. fputc writes the value as a single
                // unsigned char, so only the low 8 bits of the character reach the file.
                NativeCalls.fputc(characterToWrite, _fileHandle);
            }



        }

        /// <summary>
        /// Writes a wide character to the open file
        /// </summary>
        public unsafe void WriteWideCharacter([System.Runtime.InteropServices.MarshalAs(UnmanagedType.U2)]char characterToWrite)
        {

            if ((null != _fileHandle))
            {
                NativeCalls.fputwc(characterToWrite, _fileHandle);
            }
        }

        /// <summary>
        /// Reads bytes from the open file
        /// </summary>
        public unsafe int ReadBytes(byte[] buffer, int bufferSize)
        {



            int i;

            byte* dest;
            int bytesRead = 0;
            int rv = 0;
            dest = null;

            unchecked
            {


                // Returns 0 without reading when the file is closed, the buffer is null, or the
                // buffer is shorter than bufferSize.
                if ((null != _fileHandle && null != buffer && buffer.Length >= bufferSize))
                {

                    dest = ((byte*)NativeCalls.AllocZeroed((uint)bufferSize));
                    // Clearing the indicators first means feof and ferror below reflect only this
                    // read, not earlier ones.
                    NativeCalls.clearerr(_fileHandle);
                    // fread may return fewer than bufferSize bytes at the end of the file or on an
                    // error. The return value is that count, not an error code.
                    bytesRead = (int)NativeCalls.fread(dest, 1, (uint)bufferSize, _fileHandle);
                    if ((NativeCalls.feof(_fileHandle) == 0))
                    {
                        rv = NativeCalls.ferror(_fileHandle);

                    }


                    // Only the bytes actually read are copied. Elements of buffer from bytesRead
                    // onward keep their old contents.
                    for (i = 0; (i < bytesRead); i++)
                    {
                        buffer[i] = *(dest + i);
                    }



                    NativeCalls.Free(dest);
                }




                return bytesRead;


            }


        }


        /// <summary>
        /// Writes bytes to file
        /// </summary>
        public unsafe void WriteBytes(byte[] buffer)
        {


            int i;

            byte* src;
            src = null;


            unchecked
            {


                if ((null != _fileHandle && null != buffer))
                {
                    // The managed array is copied into a native buffer of the same length, because
                    // fwrite needs a native pointer.
                    src = ((byte*)NativeCalls.AllocZeroed((uint)buffer.Length));
                    for (i = 0; (i < buffer.Length); i++)
                    {
                        *(src + i) = buffer[i];
                    }

                    NativeCalls.fwrite(src, 1, (uint)buffer.Length, _fileHandle);

                    NativeCalls.Free(src);
                }


            }
        }

        public unsafe void Seek(int offset, SeekOrigin origin)
        {

            int nOrigin = 0;
            if ((null != _fileHandle))
            {



                // Maps SeekOrigin to the stdio origin codes 0, 1 and 2 (SEEK_SET, SEEK_CUR,
                // SEEK_END). A value outside the enum leaves nOrigin at 0 and seeks from the
                // start.
                switch ((origin))
                {

                    case SeekOrigin.Begin:
                        nOrigin = 0; /* begin */
                        break;

                    case SeekOrigin.Current:
                        nOrigin = 1; /* current */
                        break;

                    case SeekOrigin.End:
                        nOrigin = 2; /* end */
                        break;



                }

                NativeCalls.fseek(_fileHandle, offset, nOrigin);

            }




        }

        public unsafe void Rewind()
        {

            if ((null != _fileHandle))
            {
                // rewind moves to the start and also clears the stream's error indicator.
                NativeCalls.rewind(_fileHandle);

            }



        }

        /// <summary>
        /// ReleaseFile runs inside try so that base.Dispose(true) still runs if closing the stream
        /// throws. The finalizer path, with false, leaves the stream alone.
        /// </summary>
        protected override void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool __disposing)
        {
            if ((__disposing))
            {
                try
                {
                    this.ReleaseFile();

                }
                finally
                {
                    base.Dispose(true);

                }
            }
            else
            {
                base.Dispose(false);
            }
        }

    }






}
