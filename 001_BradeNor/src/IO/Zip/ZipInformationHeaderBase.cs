using System;
using System.IO; 
using System.Text;

using BradeNor.Data; 
using Obsaria.Win32; 

namespace BradeNor.IO.Zip
{
    /// <summary>
    /// This is the base class for Zip file information headers.
    /// </summary>
    public abstract class ZipInformationHeaderBase : AiObjectBase, IStorable
    {
        #region Private Data

        /// <summary>
        /// The file signature for a Zip header
        /// </summary>
        private byte[] _signature = null;

        /// <summary>
        /// The version this was made from
        /// </summary>
        private ZipCreatedByVersion _versionMadeBy = null;

        /// <summary>
        /// The version required
        /// </summary>
        private ZipRequiredVersion _versionNeeded = null;

        /// <summary>
        /// The bit flags set
        /// </summary>
        private ZipBitFlags _bitFlags = null;

        /// <summary>
        /// The compression method for the data
        /// </summary>
        private CompressionMethods _compressionmethod = CompressionMethods.Deflated;

        /// <summary>
        /// The last modified time
        /// </summary>
        private ushort _lastModifiedTime = 0;

        /// <summary>
        /// The last modified date
        /// </summary>
        private ushort _lastModifiedDate = 0;

        /// <summary>
        /// The file checksum
        /// </summary>
        private UInt32 _crc32 = 0;

        /// <summary>
        /// The compressed size of the file
        /// </summary>
        private Int32 _compressedSize = 0;

        /// <summary>
        /// The uncompressed size of the file
        /// </summary>
        private Int32 _uncompressedSize = 0;

        /// <summary>
        /// The length of the filename
        /// </summary>
        private Int16 _fileNameLength = 0;

        /// <summary>
        /// The length of the extra data
        /// </summary>
        private Int16 _extraDataLength = 0;

        /// <summary>
        /// The file name in the archive
        /// </summary>
        private string _fileName = string.Empty;

        /// <summary>
        /// Extra data
        /// </summary>
        private byte[] _extraData = null;

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        protected ZipInformationHeaderBase()
        {
            // These defaults last until Load overwrites them. CreateSignatureDefaultValue runs
            // before any subclass constructor body, so overrides must not rely on subclass state.
            _versionMadeBy = new ZipCreatedByVersion(ZipOriginationType.MSDos, 21);
            _versionNeeded = new ZipRequiredVersion(21);
            _bitFlags = new ZipBitFlags();
            _signature = CreateSignatureDefaultValue();
        }

        #endregion

        #region Protected Framework Methods

        /// <summary>
        /// Clean up interal aggregations
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Buffers are zeroed only on an explicit, first dispose; all references are dropped
            // either way.
            if (Disposed == false && disposing == true)
            {
                if (_extraData != null)
                {
                    Array.Clear(_extraData, 0, _extraData.Length);
                }

                if (_signature != null)
                {
                    Array.Clear(_signature, 0, _signature.Length);
                }

            }
            _signature = null;
            _fileName = null;
            _extraData = null;
            _bitFlags = null; 
            _versionMadeBy = null;
            _versionNeeded = null;
           
            base.Dispose(disposing);
        }
        #endregion

        #region Public Prpperties

        /// <summary>
        /// The file signature for a Zip file header
        /// </summary>
        public byte[] Signature
        {
            get { return _signature ; }
            
            set 
            { 
                // Only the first 4 bytes are kept, and a shorter array makes Array.Copy throw.
                _signature = new byte[4]; 
                Array.Copy(value, _signature, 4);   
            }
        }

        /// <summary>
        /// The version this was made by
        /// </summary>
        public ZipCreatedByVersion VersionMadeBy
        {
            get { return _versionMadeBy ; } 

        }

        /// <summary>
        /// The version required
        /// </summary>
        public ZipRequiredVersion VersionNeeded
        {
            get { return _versionNeeded ; } 
        }

        /// <summary>
        /// The bit flasgs
        /// </summary>
        public ZipBitFlags BitFlags
        {
            get { return _bitFlags ; } 
        }

        /// <summary>
        /// Gets / sets compression method
        /// </summary>
        public CompressionMethods CompressionMethod
        {
            get { return _compressionmethod ; }
            set { _compressionmethod = value ; }
        }

        /// <summary>
        /// The last modified time
        /// </summary>
        public ushort LastModifiedTime
        {
            get { return _lastModifiedTime ; }
            set { _lastModifiedTime = value ; }
        }

        /// <summary>
        /// The last modified date and time
        /// </summary>
        public DateTime LastModifiedDateAndTime
        {
            get 
            {
                MsDosDate dt = new MsDosDate();
                dt.Date = _lastModifiedDate; 
                dt.Time = _lastModifiedTime; 

                // The DOS date and time pair is turned into a file time and then into a local
                // DateTime.
                return DateTime.FromFileTime(Kernel32.DosDateToFileTime(dt)) ; 
            }
        }

        /// <summary>
        /// Date the file was last modified in the archive
        /// </summary>
        public ushort LastModifiedDate
        {
            get { return _lastModifiedDate ; }
            set { _lastModifiedDate = value ; }
        }

        /// <summary>
        /// The file checksum
        /// </summary>
        public UInt32 Crc32
        {
            get { return _crc32 ; }
            set { _crc32 = value ; }
        }

        /// <summary>
        /// Gets / sets compressed size
        /// </summary>
        public Int32 CompressedSize
        {
            get { return _compressedSize ; }
            set { _compressedSize = value ; }
        }

        /// <summary>
        /// Gets / sets uncompressed size
        /// </summary>
        public Int32 UncompressedSize
        {
            get { return _uncompressedSize ; }
            set { _uncompressedSize = value ; }
        }

        /// <summary>
        /// The length of the filename
        /// </summary>
        public Int16 FileNameLength
        {
            get { return _fileNameLength ; }
            set { _fileNameLength = value ; }
        }

        /// <summary>
        /// The length of the extra data
        /// </summary>
        public Int16 ExtraDataLength
        {
            get { return _extraDataLength ; }
            set { _extraDataLength = value ; }
        }

        /// <summary>
        /// The file name 
        /// </summary>
        public string FileName
        {
            get { return _fileName ; }
            set 
            { 
                // The length field follows the name so that Save writes a matching count.
                // Convert.ToInt16 throws OverflowException above 32767 characters.
                if (string.IsNullOrEmpty(value) == true )
                {
                    _fileNameLength = 0 ; 
                    _fileName = string.Empty; 
                }
                else
                {
                    _fileName = value ; 
                    _fileNameLength = Convert.ToInt16(value.Length); 
                }
            }
        }

        /// <summary>
        /// The extra data field
        /// </summary>
        public byte[] ExtraData
        {
            get { return _extraData ; }

            set 
            { 
                // The array is copied. ExtraDataLength is set separately, and Save writes both
                // exactly as stored.
                if (value == null)
                {
                    _extraData = null ; 
                }
                else
                {
                    _extraData = new byte[value.Length];
                    Array.Copy(value ,_extraData , value.Length); 
                }
            }
        }

        /// <summary>
        /// Load a header object from the input stream
        /// </summary>
        public virtual bool Load(BinaryReader reader)
        {
            byte[] fileNameBytes = null ; 
            bool success = false ; 

            try
	        {
                // Fields are read in file order. Subclass hooks run at fixed points:
                // version-made-by after the signature, extra fields after the fixed block, and
                // remaining data after the name and extra data.
                _signature = reader.ReadBytes(4); 
                ReadVersionMadeBy(reader); 
                _versionNeeded.Value = reader.ReadInt16(); 
                _bitFlags.Value = reader.ReadInt16(); 
                // Any 16-bit value is accepted and cast to the enum unchecked.
                _compressionmethod = (CompressionMethods) reader.ReadInt16();
                _lastModifiedTime = reader.ReadUInt16(); 
                _lastModifiedDate = reader.ReadUInt16();
                _crc32 = reader.ReadUInt32(); 
                _compressedSize = reader.ReadInt32(); 
                _uncompressedSize = reader.ReadInt32(); 
                _fileNameLength = reader.ReadInt16(); 
                _extraDataLength = reader.ReadInt16(); 

                ReadExtraFields(reader); 

                // The name is read with the length loaded above, so ReadExtraFields must consume
                // exactly its own fields first.
                fileNameBytes = reader.ReadBytes(_fileNameLength);
                _fileName = System.Text.Encoding.ASCII.GetString(fileNameBytes);

                // ReadBytes can return fewer than _extraDataLength bytes at the end of the stream.
                _extraData = reader.ReadBytes(_extraDataLength);

                ReadRemainingData(reader); 

                success = true; 
	        }
	        catch (IOException)
	        {
            }

            // On an IOException the fields read so far stay overwritten and false is returned.
            return success; 
        }

        /// <summary>
        /// Save out this header object
        /// </summary>
        public virtual bool Save(BinaryWriter writer)
        {
            bool success = false ; 

            try
            {
                // Write out the base data

                writer.Write(_signature);

                // Save mirrors Load step for step, so a saved header reloads into the same fields.
                WriteVersionMadeBy(writer);

                writer.Write(_versionNeeded.Value); 
                writer.Write(_bitFlags.Value); 
                writer.Write((short) _compressionmethod);
                writer.Write(_lastModifiedTime); 
                writer.Write(_lastModifiedDate);
                writer.Write(_crc32); 
                writer.Write(_compressedSize); 
                writer.Write(_uncompressedSize); 
                // Both lengths are written as stored, not recomputed from the name or the extra
                // data.
                writer.Write(_fileNameLength); 
                writer.Write(_extraDataLength); 

                WriteExtraFields(writer);

                // ASCII gives one byte per character, matching FileNameLength as set through
                // FileName.
                writer.Write(System.Text.Encoding.ASCII.GetBytes(_fileName));


                // Null extra data writes nothing, so ExtraDataLength must then be 0 for the record
                // to line up.
                if (_extraData != null)
                {
                    writer.Write(_extraData); 
                }

                // Write out trailing info
                WriteRemainingData(writer); 

                // Flushed before reporting success, so buffered bytes reach the stream inside the
                // try.
                writer.Flush();
                success = true;
            }
            catch (IOException)
            {
            }

            return success;
        }
        #endregion

        #region Protected Framework Methods

        /// <summary>
        /// Creates the default signature value
        /// </summary>
        protected abstract Byte[] CreateSignatureDefaultValue();

        /// <summary>
        /// Read the version made by
        /// </summary>
        protected abstract void ReadVersionMadeBy(BinaryReader reader);

        /// <summary>
        /// Read the remaining extra data
        /// </summary>
        protected abstract void ReadExtraFields(BinaryReader reader);

        /// <summary>
        /// read any remaining data 
        /// </summary>
        protected abstract void ReadRemainingData(BinaryReader reader);

        /// <summary>
        /// Write our version made by
        /// </summary>
        protected abstract void WriteVersionMadeBy(BinaryWriter writer);

        /// <summary>
        /// Write our extra fields
        /// </summary>
        protected abstract void WriteExtraFields(BinaryWriter writer);

        /// <summary>
        /// Write our remaining data
        /// </summary>
        protected abstract void WriteRemainingData(BinaryWriter writer);
        #endregion
    }
}
