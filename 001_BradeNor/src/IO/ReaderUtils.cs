using System;
using System.IO;

namespace BradeNor.IO
{
    /// <summary>
    /// Each reader call is wrapped so that any failure, including end of stream, comes back as
    /// AiDataFormatException. The original exception is not kept as the inner exception.
    /// </summary>
    public static class ReaderUtils
    {
        /// <summary>
        ///  Read a Boolean from a Binary Reader.
        ///  Handle format exceptions.
        /// </summary>
        public static bool ReadBoolean(BinaryReader reader)
        {
            bool retVal = false;

            try
            {
                retVal = reader.ReadBoolean();
            }
            catch (Exception)
            {
                throw new AiDataFormatException();
            }
            return retVal;
        }

        /// <summary>
        ///  Read a Byte from a Binary Reader.
        ///  Handle format exceptions.
        /// </summary>
        public static byte ReadByte(BinaryReader reader)
        {
            byte retVal = 0;

            try
            {
                retVal = reader.ReadByte();
            }
            catch (Exception)
            {
                throw new AiDataFormatException();
            }
            return retVal;
        }

        /// <summary>
        ///  Read a number of Bytes from a Binary Reader.
        ///  Handle format exceptions.
        /// </summary>
        public static byte[] ReadBytes(BinaryReader reader, Int32 size)
        {
            byte[] retVal = null;

            try
            {
                // A stream that ends early gives a shorter array here, not an exception. The
                // caller must check the length.
                retVal = reader.ReadBytes(size);
            }
            catch (Exception)
            {
                throw new AiDataFormatException();
            }
            return retVal;
        }

        /// <summary>
        ///  Read a Short from a Binary Reader.
        ///  Handle format exceptions.
        /// </summary>
        public static short ReadInt16(BinaryReader reader)
        {
            short retVal = 0;

            try
            {
                retVal = reader.ReadInt16();
            }
            catch (Exception)
            {
                throw new AiDataFormatException();
            }
            return retVal;
        }

        /// <summary>
        ///  Read an Integer from a Binary Reader.
        ///  Handle format exceptions.
        /// </summary>
        public static int ReadInt32(BinaryReader reader)
        {
            int retVal = 0;

            try
            {
                retVal = reader.ReadInt32();
            }
            catch (Exception)
            {
                throw new AiDataFormatException();
            }

            return retVal;
        }

        /// <summary>
        ///  Read a Long from a Binary Reader.
        ///  Handle format exceptions.
        /// </summary>
        public static long ReadInt64(BinaryReader reader)
        {
            long retVal = 0;

            try
            {
                retVal = reader.ReadInt64();
            }
            catch (Exception)
            {
                throw new AiDataFormatException();
            }
            return retVal;
        }

        /// <summary>
        ///  Read a String from a Binary Reader.
        ///  Handle format exceptions.
        /// </summary>
        public static string ReadString(BinaryReader reader)
        {
            string retVal = null;

            try
            {
                retVal = reader.ReadString();
            }
            catch (Exception)
            {
                throw new AiDataFormatException();
            }
            return retVal;
        }
    }
}
