/*
 * Reads and writes the fixed part of a zip file header and leaves the variable parts to
 * subclasses. Load and Save walk the same field order and call the abstract hooks at three points:
 * for the version-made-by field, after the two length fields, and after the file name and extra
 * data. A subclass must therefore read and write its hook fields in matching order. Both methods
 * catch only IOException, report it through OnReadException or OnWriteException and return false.
 * A header that fails partway through Load keeps whatever fields were set before the failure.
 */
using System;
using System.IO;
using System.Text;

using Obsaria.Win32;

namespace BradeNor.IO.Zip
{
    public abstract class ZipHeaderBase : ZipIoBase
    {
        // ***************************************
        // * Private Variables
        // ***************************************
        private byte[] _signature;
        private ZipCreatedByVersion _versionMadeBy;
        private ZipRequiredVersion _versionNeeded;
        private ZipBitFlags _bitFlags;
        /// <summary>
        /// Stays Deflated until Load or the setter changes it; it is stored in the header as a
        /// 16-bit code.
        /// </summary>
        private CompressionMethods _compressionmethod = CompressionMethods.Deflated;
        private MsDosDate _lastModifiedDateTime;
        private uint _crc32;
        private int _compressedSize;
        private int _uncompressedSize;
        private short _fileNameLength;
        private short _extraDataLength;
        /// <summary>
        /// Starts as empty rather than null so Save can encode it without a check; the FileName
        /// setter keeps that rule.
        /// </summary>
        private string _fileName = String.Empty;
        private byte[] _extraData;

        // ***************************************
        // * Protected Methods
        // ***************************************
        protected abstract byte[] CreateSignatureDefaultValue();
        protected abstract void ReadVersionMadeBy(BinaryReader reader);
        protected abstract void ReadExtraFields(BinaryReader reader);
        protected abstract void ReadRemainingData(BinaryReader reader);
        protected abstract void WriteVersionMadeBy(BinaryWriter writer);
        protected abstract void WriteExtraFields(BinaryWriter writer);
        protected abstract void WriteRemainingData(BinaryWriter writer);
        // ***************************************
        // * Constructor/Finalize
        // ***************************************

        protected ZipHeaderBase()
            : base()
        {
            //###########################################################
            //###########################################################
            _versionMadeBy = new ZipCreatedByVersion(ZipOriginationType.MSDos, 21);
            _versionNeeded = new ZipRequiredVersion(21);
            _bitFlags = new ZipBitFlags();
            // Called from this constructor, so the override runs before the subclass constructor
            // body and must not depend on fields that body sets.
            _signature = CreateSignatureDefaultValue();
        }

        protected override void Dispose(bool disposing)
        {
            //###########################################################
            //###########################################################

            if ((Disposed == false) && (disposing == true))
            {
                //#### Zero fill and release all Sensitive Data
                if (_extraData != null)
                    Array.Clear(_extraData, 0, _extraData.Length);
            }

            // The extra data is zero-filled only on an explicit Dispose; on the finalizer path the
            // references are simply dropped.
            _fileName = null;
            _extraData = null;
            _bitFlags = null;
            _versionMadeBy = null;
            _versionNeeded = null;

            base.Dispose(disposing);
        }


        // ***************************************
        // * Public Methods
        // ***************************************
        public byte[] Signature
        {
            // Returns the stored array itself, so changing its bytes changes what Save writes.
            get { return _signature; }
            set
            {
                _signature = new byte[4];
                // Copies exactly the first four bytes. A shorter array makes Array.Copy throw
                // ArgumentException, and null throws ArgumentNullException.
                Array.Copy(value, _signature, 4);
            }
        }

        public ZipCreatedByVersion VersionMadeBy
        {
            get { return _versionMadeBy; }
        }

        public ZipRequiredVersion VersionNeeded
        {
            get { return _versionNeeded; }
        }

        public ZipBitFlags BitFlags
        {
            get { return _bitFlags; }
        }

        public CompressionMethods CompressionMethod
        {
            get { return _compressionmethod; }
            set { _compressionmethod = value; }
        }

        public UInt16 LastModifiedTime
        {
            get { return _lastModifiedDateTime.Time; }
            set { _lastModifiedDateTime.Time = value; }
        }

        public DateTime LastModifiedDateAndTime
        {
            // The Kernel32 wrapper turns the DOS date and time into a Windows file time, and
            // DateTime.FromFileTime gives that as local time.
            get { return DateTime.FromFileTime(Kernel32.DosDateToFileTime(_lastModifiedDateTime)); }
        }

        public UInt16 LastModifiedDate
        {
            get { return _lastModifiedDateTime.Date; }
            set { _lastModifiedDateTime.Date = value; }
        }

        public UInt32 Crc32
        {
            get { return _crc32; }
            set { _crc32 = value; }
        }

        public Int32 CompressedSize
        {
            get { return _compressedSize; }
            set { _compressedSize = value; }
        }

        public Int32 UncompressedSize
        {
            get { return _uncompressedSize; }
            set { _uncompressedSize = value; }
        }

        public Int16 FileNameLength
        {
            get { return _fileNameLength; }
            set { _fileNameLength = value; }
        }

        public Int16 ExtraDataLength
        {
            get { return _extraDataLength; }
            set { _extraDataLength = value; }
        }


        public string FileName
        {
            get { return _fileName; }

            set
            {
                // The length is counted in characters. Save writes the name as ASCII, one byte per
                // character, so the count matches the bytes written; for example, "a.txt" gives 5.
                if (String.IsNullOrEmpty(value))
                {
                    _fileNameLength = 0;
                    _fileName = string.Empty;
                }

                else
                {
                    _fileName = value;
                    _fileNameLength = (short)value.Length;
                }
            }
        }

        public byte[] ExtraData
        {
            get { return _extraData; }

            set
            {
                if (value == null)
                    _extraData = null;

                else
                {
                    // The array is copied in, so later changes to the caller's array do not reach
                    // the header. ExtraDataLength is not changed here, and Save writes the length
                    // and the bytes as they stand, so callers keep them in step.
                    _extraData = new byte[value.Length];
                    Array.Copy(value, _extraData, value.Length);
                }
            }
        }


        //######################################################################
        //######################################################################
        public override bool Load(BinaryReader reader)
        {
            byte[] tempFilename = null;
            bool success = false;

            try
            {
                // At end of stream ReadBytes returns fewer than four bytes instead of throwing;
                // later reads then throw EndOfStreamException, an IOException, which is caught
                // below.
                _signature = reader.ReadBytes(4);
                ReadVersionMadeBy(reader);
                _versionNeeded.Value = reader.ReadInt16();
                _bitFlags.Value = reader.ReadInt16();
                _compressionmethod = (CompressionMethods)reader.ReadInt16();
                _lastModifiedDateTime = new MsDosDate();
                _lastModifiedDateTime.Time = reader.ReadUInt16();
                _lastModifiedDateTime.Date = reader.ReadUInt16();
                _crc32 = reader.ReadUInt32();
                _compressedSize = reader.ReadInt32();
                _uncompressedSize = reader.ReadInt32();
                _fileNameLength = reader.ReadInt16();
                _extraDataLength = reader.ReadInt16();
                // Subclass extra fields sit between the length fields and the file name, so the
                // name and extra data reads below depend on the hook consuming exactly its own
                // bytes.
                ReadExtraFields(reader);
                tempFilename = reader.ReadBytes(_fileNameLength);
                // ASCII decoding turns any byte above 0x7F into '?', so such names do not
                // round-trip.
                _fileName = Encoding.ASCII.GetString(tempFilename);
                _extraData = reader.ReadBytes(_extraDataLength);
                ReadRemainingData(reader);
                success = true;
            }

            catch (IOException e)
            {
                OnReadException(new IoExceptionEventArgs(e));
            }

            return success;
        }

        public override bool Save(System.IO.BinaryWriter writer)
        {
            bool success = false;

            try
            {
                writer.Write(_signature);
                WriteVersionMadeBy(writer);
                writer.Write(_versionNeeded.Value);
                writer.Write(_bitFlags.Value);
                writer.Write((short)_compressionmethod);
                writer.Write(_lastModifiedDateTime.Time);
                writer.Write(_lastModifiedDateTime.Date);
                writer.Write(_crc32);
                writer.Write(_compressedSize);
                writer.Write(_uncompressedSize);
                writer.Write(_fileNameLength);
                writer.Write(_extraDataLength);
                WriteExtraFields(writer);
                writer.Write(Encoding.ASCII.GetBytes(_fileName));

                // With no extra data array nothing is written here, whatever ExtraDataLength says.
                if (_extraData != null)
                    writer.Write(_extraData);

                WriteRemainingData(writer);
                // Flushed before success is set, so buffered bytes reach the stream and a failed
                // write is caught as IOException here.
                writer.Flush();
                success = true;
            }

            catch (IOException e)
            {
                OnWriteException(new IoExceptionEventArgs(e));
            }

            return success;
        }
    }
}
