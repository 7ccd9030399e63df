using System;
using System.Text;
using System.IO ; 
using BradeNor; 
using BradeNor.Data; 

namespace BradeNor.IO.Zip
{
    /// <summary>
    /// This class represents the central directory info for a Zip Archive
    /// </summary>
    public sealed class ZipCentralDirectoryEntry : ZipInformationHeaderBase , IStorable   
    {
        #region Private Data

        /// <summary>
        /// The file comment input
        /// </summary>
        private string _fileComment = string.Empty;

        /// <summary>
        /// The length of the file comment field
        /// </summary>
        private Int16 _fileCommentLength = 0 ; 

        /// <summary>
        /// The disk number start field
        /// </summary>
        private Int16 _diskNumberStart = 0 ; 

        /// <summary>
        /// The internal attributes of this archive
        /// </summary>
        private Int16 _internalAttributes = 0 ; 

        /// <summary>
        /// External attributes pf this archive
        /// </summary>
        private Int32 _externalAttributes = 0 ; 

        /// <summary>
        /// The data location within the archive
        /// </summary>
        private Int32 _dataLocationInFile = 0 ; 
        #endregion

        #region Constructor

        /// <summary>
        /// Constrcutor
        /// </summary>
        public ZipCentralDirectoryEntry()
        {
            // empty
        }

        /// <summary>
        /// Clean up 
        /// </summary>
        protected override void Dispose(bool disposing)
        {          
            // Only the comment text is released here; shared header fields are cleared by the
            // base.
            _fileComment = null;
            base.Dispose(disposing);
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// File comment length
        /// </summary>
        public Int16 FileCommentLength
        {
            get { return _fileCommentLength ; }
        }

        /// <summary>
        /// Diak # start
        /// </summary>
        public Int16 DiskNumberStart
        {
            get { return _diskNumberStart ; } 
            set { _diskNumberStart = value ; } 

        }

        /// <summary>
        /// Internal attributes
        /// </summary>
        public Int16 InternalAttributes
        {
            get { return _internalAttributes ; }
            set { _internalAttributes = value ; } 
        }

        /// <summary>
        /// External attributes
        /// </summary>
        public Int32 ExternalAttributes
        {
            get { return _externalAttributes ; }
            set { _externalAttributes = value ; } 
        }

        /// <summary>
        /// Data location within the archive
        /// </summary>
        public Int32 DataLocationInFile
        {
            get { return _dataLocationInFile ; }
            set { _dataLocationInFile = value ; } 
        }

        /// <summary>
        /// File comment
        /// </summary>
        public string FileComment
        {
            get { return _fileComment ; }
            set 
            { 
                // The length field follows the text. Null is stored as empty so WriteRemainingData
                // never encodes null. Convert.ToInt16 throws OverflowException above 32767
                // characters.
                if (string.IsNullOrEmpty(value))
                {
                    _fileCommentLength = 0 ; 
                    _fileComment = string.Empty; 
                }
                else
                {
                    _fileComment = value ; 
                    _fileCommentLength = Convert.ToInt16(value.Length); 
                }
            }
        }
        #endregion

        #region Protected Framework Methos

        /// <summary>
        /// Create the default signature
        /// </summary>
        protected override byte[] CreateSignatureDefaultValue()
        {
            // This is the ZIP central directory file header signature.
            return ( new byte[] { 0x50, 0x4B, 0x1, 0x2 } ) ; 
        }

        /// <summary>
        /// Read extra fiedls fomr the input
        /// </summary>
        protected override void ReadExtraFields(BinaryReader reader)
        {
            // These fields sit between the base header's extra-length field and the file name. The
            // order must match WriteExtraFields.
            _fileCommentLength = reader.ReadInt16() ; 
            _diskNumberStart = reader.ReadInt16() ; 
            _internalAttributes = reader.ReadInt16(); 
            _externalAttributes = reader.ReadInt32(); 
            _dataLocationInFile = reader.ReadInt32();        
        }

        /// <summary>
        /// Read trailing methods
        /// </summary>
        protected override void ReadRemainingData(BinaryReader reader)
        {
            // Read after the file name and extra data, using the length read in ReadExtraFields.
            _fileComment = System.Text.Encoding.ASCII.GetString(reader.ReadBytes(_fileCommentLength));
        }

        /// <summary>
        /// Read the version made by
        /// </summary>
        protected override void ReadVersionMadeBy(BinaryReader reader)
        {
            // Unlike the local header, a central directory entry carries a version-made-by field,
            // read as two bytes.
            VersionMadeBy.Value = reader.ReadInt16();
        }

        /// <summary>
        /// Write extra fields
        /// </summary>
        protected override void WriteExtraFields(BinaryWriter writer)
        {
            writer.Write(_fileCommentLength);
            writer.Write(_diskNumberStart);
            writer.Write(_internalAttributes);
            writer.Write(_externalAttributes);
            writer.Write(_dataLocationInFile);
        }

        /// <summary>
        /// Write trailing data
        /// </summary>
        protected override void WriteRemainingData(BinaryWriter writer)
        {
            // ASCII writes one byte per character and turns anything above 0x7F into '?', so the
            // byte count matches FileCommentLength.
            writer.Write(System.Text.Encoding.ASCII.GetBytes(_fileComment));
        }

        /// <summary>
        /// Write version made by
        /// </summary>
        protected override void WriteVersionMadeBy(BinaryWriter writer)
        {
            writer.Write(VersionMadeBy.Value);
        }
        #endregion
    }
}
