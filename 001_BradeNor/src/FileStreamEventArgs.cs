#region Using Directives

#region System Namespace Directives

using System;
using System.IO;

#endregion

#endregion

namespace BradeNor
{
    /// <summary>
    /// This class defines event arguments that carry a file stream.
    /// </summary>
    public sealed class FileStreamEventArgs : System.EventArgs
    {
        #region Local Instance Variables
        /// <summary>
        /// The stream is not owned here. Nothing in this class closes it, so whoever created it
        /// must.
        /// </summary>
        private FileStream _fileStream;
        #endregion

        #region Public Constructor/Destructor
        /// <summary>
        /// Initializes a new instance of the FileStreamEventArgs class.
        /// </summary>
        /// <remarks>This is the Default Constructor</remarks>
        public FileStreamEventArgs()
        {
            // With this constructor Stream returns null, so handlers must check it.
            this._fileStream = null;
        }
        /// <summary>
        /// Initializes a new instance of the FileStreamEventArgs class
        /// using an existing FileStream as a value.
        /// </summary>
        /// <param name="stream">A file stream object.</param>
        public FileStreamEventArgs(FileStream stream)
        {
            this._fileStream = stream;
        }
        /// <summary>
        ///  Destructor for the FileStreamEventArgs class.
        /// </summary>
        ~FileStreamEventArgs()
        {
            // Only drops the reference. This finalizer does not close or flush the stream.
            this._fileStream = null;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets the file stream object in this event argument.
        /// </summary>
        public FileStream Stream
        {
            get { return this._fileStream; }
        }
        #endregion
    }
}
