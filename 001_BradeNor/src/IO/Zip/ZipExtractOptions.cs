/*
 * Holds the settings for one zip extraction: a destination path, a list of file names that callers
 * fill through FileNameList, and three stored flags. Constructors create the list and set
 * whichever values they take; Clear returns every value to its default, and Dispose empties the
 * list and then drops both the list and the path.
 */
using System;
using System.Collections.Generic;

namespace BradeNor.IO.Zip
{
    /// <summary>
    /// Provides the options used when extracting files from a zip archive.
    /// </summary>
    public class ZipExtractOptions : DisposableObjectBase
    {
        private List<String> _fileNameList;
        private bool _openExplorerWindow;
        private bool _overwriteExistingFiles;
        private string _destinationPath = String.Empty;
        /// <summary>
        /// Defaults to true, and Clear sets it back to true, unlike the other two flags, which
        /// default to false.
        /// </summary>
        private bool _useFolderNames = true;

        public ZipExtractOptions()
        {
            _fileNameList = new List<String>();
        }

        /// <summary>
        /// The flags keep their defaults here: no Explorer window, no overwriting, folder names
        /// used.
        /// </summary>
        public ZipExtractOptions(string destinationPath)
        {
            _fileNameList = new List<String>();
            _destinationPath = destinationPath;
        }

        public ZipExtractOptions(string destinationPath,
                                  bool openExplorerWindow,
                                  bool overwriteExistingFiles,
                                  bool useFolderNames)
        {
            _fileNameList = new List<String>();

            _destinationPath = destinationPath;
            _openExplorerWindow = openExplorerWindow;
            _overwriteExistingFiles = overwriteExistingFiles;
            _useFolderNames = useFolderNames;
        }

        protected override void Dispose(bool disposing)
        {
            if (Disposed == false && disposing)
            {
                if (_fileNameList != null)
                    _fileNameList.Clear();
            }

            // These run even when disposing is false or the object was already disposed, so
            // FileNameList and DestinationPath return null afterwards.
            _fileNameList = null;
            _destinationPath = null;
            
            base.Dispose (disposing);
        }

        /// <summary>
        /// Has no setter, so callers add names to the returned list itself.
        /// </summary>
        public List<String> FileNameList
        {
            get { return _fileNameList; }
        }

        public string DestinationPath
        {
            get { return _destinationPath; }

            set
            {
                _destinationPath = value;
            }
        }

        public bool OpenExplorerWindow
        {
            get { return _openExplorerWindow; }

            set
            {
                _openExplorerWindow = value;
            }
        }

        public bool OverwriteExistingFiles
        {
            get { return _overwriteExistingFiles; }

            set
            {
                _overwriteExistingFiles = value;
            }
        }

        public bool UseFolderNames
        {
            get { return _useFolderNames; }

            set
            {
                _useFolderNames = value;
            }
        }

        /// <summary>
        /// Simple method to clean out the instructions
        /// </summary>
        public void Clear()
        {
            // The list is null after Dispose; Clear still resets the flags and sets the path back
            // to empty.
            if (_fileNameList != null)
                _fileNameList.Clear();

            _destinationPath = String.Empty;
            _useFolderNames = true;
            _overwriteExistingFiles = false;
            _openExplorerWindow = false;
        }
    }
}
