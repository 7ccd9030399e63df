using System;
using System.IO;

namespace BradeNor.IO.Zip
{
    /// <summary>
    /// The digital signature record that may close the central directory: the signature
    /// "PK55", a 2-byte data length and the signature data.
    /// </summary>
    public sealed class ZipDigitalSignature : ZipIoBase
    {
        #region Private Data

        /// <summary>
        /// The signature bytes of the record
        /// </summary>
        private byte[] _signature = { 0x50, 0x4B, 0x5, 0x5 };

        /// <summary>
        /// The signature data
        /// </summary>
        private byte[] _data = new byte[0];

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public ZipDigitalSignature()
        {
        }

        /// <summary>
        /// Clean up
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (Disposed == false && disposing == true && _data != null)
                Array.Clear(_data, 0, _data.Length);

            _signature = null;
            _data = null;
            base.Dispose(disposing);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Loads the record from the input reader
        /// </summary>
        public override bool Load(BinaryReader reader)
        {
            bool success = false;

            try
            {
                _signature = reader.ReadBytes(4);
                _data = reader.ReadBytes(reader.ReadUInt16());
                success = true;
            }
            catch (IOException ioEx)
            {
                OnReadException(new IoExceptionEventArgs(ioEx));
            }

            return success;
        }

        /// <summary>
        /// Saves the record to the writer
        /// </summary>
        public override bool Save(BinaryWriter writer)
        {
            bool success = false;

            try
            {
                writer.Write(_signature);
                writer.Write((ushort)_data.Length);
                writer.Write(_data);
                success = true;
            }
            catch (IOException ioEx)
            {
                OnWriteException(new IoExceptionEventArgs(ioEx));
            }

            return success;
        }

        #endregion
    }
}
