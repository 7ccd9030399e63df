using System;
using System.IO; 

namespace BradeNor.IO.Zip
{
    /// <summary>
    /// This class represents the data descriptor for a Zip archive
    /// </summary>
    public sealed class ZipDataDescriptor : ZipIoBase , IStorable 
    {
        #region Private Data

        /// <summary>
        /// The file signature for the data descriptor
        /// </summary>
        private byte [] _signature = { 0x50, 0x4B, 0x7, 0x8 } ; 

        /// <summary>
        /// File checksum 
        /// </summary>
        private Int32  _crc32 = 0 ;

        /// <summary>
        /// Compressed size of the data
        /// </summary>
        private Int32 _compressedSize = 0 ; 

        /// <summary>
        /// uncompressed size of the data
        /// </summary>
        private Int32 _uncompressedSize = 0 ; 
         
        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public ZipDataDescriptor()
        {
            // Empty
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public ZipDataDescriptor(Int32 crc32 , Int32 compressedSize , Int32 uncompressedSize)
        {
            // The signature keeps its default; only the three counted fields come from the caller.
            _crc32 = crc32 ; 
            _compressedSize = compressedSize ; 
            _uncompressedSize = uncompressedSize ; 
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// File checksum 
        /// </summary>
        public Int32 Crc32
        {
            get { return _crc32 ; }
            
            set { _crc32 = value ; }
        }

        /// <summary>
        /// Gets / Sets compressed size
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

        #endregion

        #region Public Methods

        /// <summary>
        /// Loads this from the input reader
        /// </summary>
        public override bool Load( BinaryReader reader )
        {
            bool success = false ; 
        
            try
            {
                // The signature read here replaces the default and is written back as is on Save.
                _signature = reader.ReadBytes(4) ; 
                _crc32 = reader.ReadInt32();
                _compressedSize = reader.ReadInt32(); 
                _uncompressedSize = reader.ReadInt32(); 

                // Set only after all four fields are read. A truncated input raises
                // EndOfStreamException, an IOException, so Load returns false.
                success = true ; 

            }
            catch ( IOException ioEx )
            {
                // IO failures are reported to subscribers rather than thrown.
                OnReadException(new IoExceptionEventArgs(ioEx) ); 
            }

            return success ; 
        }

        /// <summary>
        /// Saves this out to the specific writer
        /// </summary>
        public override bool Save( BinaryWriter writer )
        {
            bool success = false ; 

            
            try
            {
                // Layout is a 4-byte signature, then CRC, compressed size and uncompressed size,
                // 16 bytes in all, written little-endian by BinaryWriter.
                writer.Write(_signature);
                writer.Write(_crc32); 
                writer.Write(_compressedSize); 
                writer.Write(_uncompressedSize); 

                success = true ; 

            }
            catch ( IOException ioEx )
            {
                OnWriteException(new IoExceptionEventArgs(ioEx) ); 
            }

            return success ; 
        }
        #endregion
    }
}
