using System;
using System.IO;

namespace BradeNor.IO
{
    /// <summary>
    /// Opening a StdFile from a file name or from an operating system file handle.
    /// </summary>
    public partial class StdFile
    {
        /// <summary>
        /// Opens the file through the C runtime's fopen in binary mode. The C runtime has no share
        /// modes, so shareMode is not passed on. When the file cannot be opened, IsOpen is false.
        /// </summary>
        public unsafe StdFile(string fileName, FileMode mode, FileAccess access, FileShare shareMode)
        {
            bool constructed = false;
            try
            {
                _fileHandle = null;
                _fileSize = 0;
                string openMode = GetOpenMode(mode, access, File.Exists(fileName));
                if (openMode != null)
                {
                    _fileHandle = NativeCalls.fopen(fileName, openMode);
                }
                if (null != _fileHandle)
                {
                    _fileSize = (int)new FileInfo(fileName).Length;
                }
                constructed = true;
            }
            finally
            {
                if (!constructed)
                    base.Dispose(true);
            }
        }

        /// <summary>
        /// The fopen mode for a FileMode and FileAccess; null where the mode forbids opening, as
        /// CreateNew on an existing file or Truncate on a missing one.
        /// </summary>
        private static string GetOpenMode(FileMode mode, FileAccess access, bool exists)
        {
            switch (mode)
            {
                case FileMode.Append:
                    return (access == FileAccess.Write) ? "ab" : "a+b";
                case FileMode.Open:
                    return (access == FileAccess.Read) ? "rb" : "r+b";
                case FileMode.OpenOrCreate:
                    return GetOpenMode(exists ? FileMode.Open : FileMode.Create, access, exists);
                case FileMode.CreateNew:
                    return exists ? null : GetOpenMode(FileMode.Create, access, exists);
                case FileMode.Truncate:
                    return exists ? GetOpenMode(FileMode.Create, access, exists) : null;
                default:
                    return (access == FileAccess.Write) ? "wb" : "w+b";
            }
        }

        /// <summary>
        /// Attaches a stream for an operating system file handle, opened for reading and writing.
        /// Closing the file closes the handle.
        /// </summary>
        private unsafe void UnmanagedOpen(int fileHandle)
        {
            int descriptor = NativeCalls._open_osfhandle(new IntPtr(fileHandle), 0);
            if (descriptor != -1)
            {
                _fileHandle = NativeCalls._fdopen(descriptor, "r+b");
                _fileSize = NativeCalls._filelength(descriptor);
            }
        }
    }
}
