/*
 * Wraps the 16-bit general-purpose flag field of a zip header in a BitArray and decodes the
 * encryption, data descriptor and deflate option bits from it. Value converts between the BitArray
 * and the Int16 read from or written to the header, low byte first. Setting Value rebuilds the
 * array, so the read-only properties see the new bits. A new instance starts with all bits clear.
 */
using System;
using System.Collections;

namespace BradeNor.IO.Zip
{
    /// <summary>
    /// Holds the 16 header flag bits as a BitArray. Index n is bit n of Value, as the zip format
    /// numbers them: 0 encrypted, 1-2 deflate option, 3 data descriptor.
    /// </summary>
    public sealed class ZipBitFlags : AiObjectBase
    {
        //#####################################################################
        //#####################################################################
        private BitArray _bitArray;

        //#####################################################################
        //#####################################################################
        public ZipBitFlags()
            : base()
        {
            //##########################################################
            //##########################################################
            byte[] tempBytes = new byte[2];
            // Two zero bytes give 16 clear bits, which decode as not encrypted, no data descriptor
            // and Normal compression.
            _bitArray = new BitArray(tempBytes);
        }

        public ZipBitFlags(Int16 value)
            : base()
        {
            //##########################################################
            //##########################################################
            byte[] tempBytes = null;
            tempBytes = new byte[2];
            // Low byte first, as BitArray numbers its bits. For example, 0x0102 gives {0x02, 0x01}.
            tempBytes[0] = (byte)value;
            // The shift is arithmetic for a negative value, but the byte cast keeps only the low
            // eight bits, so -1 still gives {0xFF, 0xFF}.
            tempBytes[1] = (byte)(value >> 8);
            _bitArray = new BitArray(tempBytes);
        }

        protected override void Dispose(bool disposing)
        {
            // After disposal the array is null and every property throws, so the object must not
            // be read once disposed.
            _bitArray = null;

            //IMPORTANT
            base.Dispose(disposing);
        }

        //#####################################################################
        //#####################################################################

        public bool HasDataDescriptor
        {
            get { return _bitArray[3]; }
        }

        public bool Encrypted
        {
            get { return _bitArray[0]; }
        }

        public DeflateCompressionMethods CompressionMethod
        {
            get
            {
                DeflateCompressionMethods method;

                // Bit pairs (2,1) map as follows: 11 SuperFast, 10 Fast, 01 Maximum, 00 Normal.
                if ((_bitArray[2] == true) && (_bitArray[1] == true))
                {
                    method = DeflateCompressionMethods.SuperFast;
                }

                else if ((_bitArray[2] == true) && (_bitArray[1] == false))
                {
                    method = DeflateCompressionMethods.Fast;
                }

                else if ((_bitArray[2] == false) && (_bitArray[1] == true))
                {
                    method = DeflateCompressionMethods.Maximum;
                }

                else
                {
                    method = DeflateCompressionMethods.Normal;
                }

                return method;
            }
        }

        public Int16 Value
        {
            get
            {
                Int16 returnValue = 0;
                byte[] tempBuffer = null;
                //###############################################################
                //###############################################################
                tempBuffer = new byte[2];
                // CopyTo packs bit n into byte n/8 at position n%8, mirroring the constructor; for
                // example, bits 0 and 3 set give {0x09, 0x00}.
                _bitArray.CopyTo(tempBuffer, 0);
                // The high byte is shifted back and added. With bit 15 set the sum exceeds
                // Int16.MaxValue and, in the default unchecked context, wraps negative, so {0x00,
                // 0x80} reads as -32768.
                returnValue = (Int16)((tempBuffer[1] << 8) + tempBuffer[0]);
                return returnValue;
            }

            set
            {
                //###############################################################
                //###############################################################
                byte[] tempBuffer = new byte[2];
                tempBuffer[0] = (byte)value;
                tempBuffer[1] = (byte)(value >> 8);
                _bitArray = new BitArray(tempBuffer);
            }
        }
    }
}
