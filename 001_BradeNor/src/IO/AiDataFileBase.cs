using System;
using System.IO;


namespace BradeNor.IO
{
	/// <summary>
	/// Summary description for DataFileBase.
	/// </summary>
	public abstract class AiDataFileBase : DisposableObjectBase
	{
		/// <summary>
		/// Data is split into checked blocks of 65536 bytes, both when reading and when writing.
		/// </summary>
		private const int AIBLOCKSIZE = 65536;

		public event EventHandler FileOpened;

		public event EventHandler FileClosed;

		public event EventHandler FileLoadStart;

		public event EventHandler FileLoadComplete;

		public event ProgressEventHandler FileLoadProgress;

		public event EventHandler FileSaveStart;

		public event EventHandler FileSaveComplete;

		public event ProgressEventHandler FileSaveProgress;

		public event ExceptionEventHandler FileIOException;

		public event ExceptionEventHandler FileNotFound;

		public event ExceptionEventHandler InvalidFormatRead;

		public event FileStreamEventHandler PostHeaderWrite;

		public event FileStreamEventHandler PostHeaderRead;

		//fields /////////////////////////////////////////////////////////////////////
		private AiFileHeader _header;
		private byte[] _content;
		/// <summary>
		/// Extra byte offset added after the header's end position before the data blocks are read;
		/// derived classes set it.
		/// </summary>
		private int _headerAdjustment;
		private string _fileName = string.Empty;


		//public abstract methods ////////////////////////////////////////////////////
		protected abstract string GetApplicationName();
		protected abstract string GetFileTypeDescription();
		protected abstract string GetFileTypeName();
		protected abstract Version GetApplicationVersion();
		protected abstract Version GetFileFormatVersion();

		//constructors ///////////////////////////////////////////////////////////////
		/// <summary>
		/// Class constructor
		/// </summary>
		public AiDataFileBase()
		{
			// Virtual calls made from the constructor run before derived constructors, so the
			// overrides must return constants.
			_header = new AiFileHeader(GetApplicationVersion(), GetFileFormatVersion());
			SetHeaderInfo();
		}

		/// <summary>
		/// Class constructor that initializes the class with a file name.
		/// </summary>
		/// <param name="fileName">The file name</param>
		public AiDataFileBase(string fileName)
		{
			_fileName = fileName;
			_header = new AiFileHeader(GetApplicationVersion(), GetFileFormatVersion());
			SetHeaderInfo();
		}

		public AiDataFileBase(string path, string fileName)
		{
			_fileName = System.IO.Path.Combine(path, fileName);
			_header = new AiFileHeader(GetApplicationVersion(), GetFileFormatVersion());
			SetHeaderInfo();
		}

		// finalizer, dispose, and cleanup	
		protected override void Dispose(bool disposing)
		{
			if (!Disposed && disposing == true)
			{
				if (_header != null)
					_header.Dispose();
			}
			_header = null;
			_fileName = null;

			base.Dispose (disposing);
		}

		//properties /////////////////////////////////////////////////////////////////
		protected int HeaderAdjustment
		{
			get{return _headerAdjustment;}
			set{_headerAdjustment = value;}
		}

		public AiFileHeader Header
		{
			get{return _header;}
		}

		/// <summary>
		/// Gets or sets the data file's file name.
		/// </summary>
		public string FileName
		{
			get{return _fileName;}
			set{_fileName = value;}
		}

		protected byte[] Data
		{
			get{return _content;}
			set{_content = value;}
		}

		//event methods //////////////////////////////////////////////////////////////
		protected virtual void OnFileOpened(EventArgs e)
		{
			if (FileOpened != null)
				FileOpened(this, e);
		}

		protected virtual void OnFileClosed(EventArgs e)
		{
			if (FileClosed != null)
				FileClosed(this, e);
		}

		protected virtual void OnFileLoadStart(EventArgs e)
		{
			if (FileLoadStart != null)
				FileLoadStart(this, e);
		}

		protected virtual void OnFileLoadComplete(EventArgs e)
		{
			if (FileLoadComplete != null)
				FileLoadComplete(this, e);
		}

		protected virtual void OnFileLoadProgress(ProgressEventArgs e)
		{
			if (FileLoadProgress != null)
				FileLoadProgress(this, e);
		}

		protected virtual void OnFileSaveStart(EventArgs e)
		{
			if (FileSaveStart != null)
				FileSaveStart(this, e);
		}

		protected virtual void OnFileSaveComplete(EventArgs e)
		{
			if (FileSaveComplete != null)
				FileSaveComplete(this, e);
		}

		protected virtual void OnFileSaveProgress(ProgressEventArgs e)
		{
			if (FileSaveProgress != null)
				FileSaveProgress(this, e);
		}

		protected virtual void OnFileIOException(ExceptionEventArgs e)
		{
			if (FileIOException != null)
				FileIOException(this, e);
		}

		protected virtual void OnFileNotFound(ExceptionEventArgs e)
		{
			if (FileNotFound != null)
				FileNotFound(this, e);
		}

		protected virtual void OnInvalidFormatRead(ExceptionEventArgs e)
		{
			if (InvalidFormatRead != null)
				InvalidFormatRead(this, e);
		}

		protected virtual void OnPostHeaderWrite(FileStreamEventArgs e)
		{
			if (PostHeaderWrite != null)
				PostHeaderWrite(this, e);
		}

		protected virtual void OnPostHeaderRead(FileStreamEventArgs e)
		{
			if (PostHeaderRead != null)
				PostHeaderRead(this, e);
		}

		//protected methods //////////////////////////////////////////////////////////
		protected virtual void SetHeaderInfo()
		{
			_header.ApplicationName = GetApplicationName();
			_header.FileTypeDescription = GetFileTypeDescription();
			_header.FileTypeName = GetFileTypeName();
		}

		/// <summary>
		/// Hook called on each block after it is read; by default the block is returned unchanged.
		/// </summary>
		protected virtual byte[] ProcessBlockAfterRead(byte[] originalData)
		{
			return originalData;
		}

		/// <summary>
		/// Hook called on each block before it is written; by default the block is returned
		/// unchanged.
		/// </summary>
		protected virtual byte[] ProcessBlockBeforeWrite(byte[] originalData)
		{
			return originalData;
		}

		//public methods ////////////////////////////////////////////////////
		/// <summary>
		/// Loads a data file from a file name.
		/// </summary>
		/// <param name="fileName">The name of the file to load</param>
		/// <returns>True on success; false on failure</returns>
		public bool Load(string fileName)
		{
			_fileName = fileName;
			return Load();
		}

		/// <summary>
		/// Loads a data file using the file name provided.
		/// </summary>
		/// <returns>True on success; false on failure</returns>
		public bool Load()
		{
			// Failures are reported through events and a false result, not thrown. FileClosed is
			// raised only if the file was opened.
			FileStream fileInstance = null;
			bool dataLoaded = false;
			fileInstance = OpenFileForRead();
			if (fileInstance != null)
			{
				OnFileOpened(System.EventArgs.Empty);

				try
				{
					// A header with a bad format or an IO failure closes the stream, and the data
					// read is then skipped.
					_header.ReadFromStream(fileInstance);
					OnPostHeaderRead(new FileStreamEventArgs(fileInstance));
				}
				catch (AiDataFormatException ex)
				{
					OnInvalidFormatRead(new ExceptionEventArgs(ex));
					// The stream is set to null so the step below can tell that the header read
					// failed.
					fileInstance.Close();
					fileInstance = null;
				}
				catch (System.IO.IOException ex)
				{
					OnFileIOException(new ExceptionEventArgs(ex));
					fileInstance.Close();
					fileInstance = null;
				}

				if (fileInstance != null)
				{
					dataLoaded = ReadDataContent(fileInstance);
					fileInstance.Close();
					fileInstance.Dispose();
				}

				OnFileClosed(System.EventArgs.Empty);
			}

			return dataLoaded;
		}

		public bool Save(string fileName)
		{
			_fileName = fileName;
			return Save();
		}

		/// <summary>
		/// The file is deleted and recreated before the header and blocks are written, so a failed
		/// save leaves a partial or empty file.
		/// </summary>
		public bool Save()
		{
			FileStream fileInstance = null;
			bool dataSaved = false;
			fileInstance = OpenFileForWrite();
			if (fileInstance != null)
			{
				OnFileOpened(System.EventArgs.Empty);
				try
				{
					_header.WriteToStream(fileInstance);
					// The header is flushed first, so PostHeaderWrite handlers see it already on
					// disk.
					fileInstance.Flush();
					OnPostHeaderWrite(new FileStreamEventArgs(fileInstance));
				}
				catch (System.IO.IOException ex)
				{
					OnFileIOException(new ExceptionEventArgs(ex));
					fileInstance.Close();
					fileInstance = null;
				}
				
				if (fileInstance != null)
				{
					dataSaved = SaveDataContent(fileInstance);
					fileInstance.Close();
					fileInstance.Dispose();
				}
				OnFileClosed(System.EventArgs.Empty);
			}
			return dataSaved;
		}

		private FileStream OpenFileForRead()
		{
			FileStream instance = null;

			//Check to see if the file exists
			if (System.IO.File.Exists(_fileName) == false)
			{
				OnFileNotFound(
					new ExceptionEventArgs(
					new System.IO.FileNotFoundException()));
			}
			else
			{
				try
				{
					instance =
						new FileStream(_fileName,
						System.IO.FileMode.Open,
						System.IO.FileAccess.Read);
				}
				catch (System.IO.IOException ex)
				{
					OnFileIOException(new ExceptionEventArgs(ex));
					instance = null;
				}
				catch (System.UnauthorizedAccessException ex)
				{
					OnFileIOException(new ExceptionEventArgs(ex));
					instance = null;
				}
			}

			return instance;
		}


		private bool ReadDataContent(FileStream fileToRead)
		{
			BinaryReader readerInstance = null;
			ValidatedDataContainerCollection dataList = null;
			bool dataLoaded = false;

			OnFileLoadStart(System.EventArgs.Empty);

			readerInstance = new BinaryReader(fileToRead);
			dataList = new ValidatedDataContainerCollection();
			dataList.DataBlockSize = AIBLOCKSIZE;
			// Seeks past the header and any adjustment from a derived class, so handlers of
			// PostHeaderRead may move the stream freely.
			fileToRead.Seek(_header.EndOfHeaderPosition + _headerAdjustment, SeekOrigin.Begin);
			try
			{
				// dataLoaded is set only after every block loads, validates and is copied into Data;
				// a CRC, hash, format or IO error leaves it false and Data unchanged.
				dataList.LoadFromStream(readerInstance);
				// Other exceptions thrown by ProcessBlockAfterRead or CopyData are not caught here
				// and pass up to the caller.
				CopyData(dataList);
				dataLoaded = true;
				OnFileLoadComplete(System.EventArgs.Empty);
			}
			catch (AiCrcFailedException ex)
			{
				OnFileIOException(new ExceptionEventArgs(ex));
			}
			catch (AiHashCodeFailedException ex)
			{
				OnFileIOException(new ExceptionEventArgs(ex));
			}
			catch (AiDataFormatException ex)
			{
				OnInvalidFormatRead(new ExceptionEventArgs(ex));
			}
			catch (System.IO.IOException ex)
			{
				OnFileIOException(new ExceptionEventArgs(ex));
			}
			dataList.Dispose();
			readerInstance.Close();

			return dataLoaded;
		}

		/// <summary>
		/// Joins all processed blocks, in order, into one byte array and stores it as Data.
		/// </summary>
		private void CopyData(ValidatedDataContainerCollection dataList)
		{
			MemoryStream memoryBlock = null;
			BinaryWriter memoryImage = null;
			ProgressEventArgs eventArgs = null;
			int counter = 0;
			int count = 0;

			//create the progress event object
			eventArgs = new ProgressEventArgs();

			//raise the load progress event
			OnFileLoadProgress(eventArgs);

			//get a new memory stream
			memoryBlock = new MemoryStream();

			//get a new binary writer for the memory stream
			memoryImage = new BinaryWriter(memoryBlock);

			//get the number of items to be processed
			count = dataList.Count;

			//iterate through each item in the collection
			for (counter = 0; counter < count; counter++)
			{
				//process the data and write it to the memory stream
				memoryImage.Write(ProcessBlockAfterRead(dataList[counter].Data));

				//adjust the percent complete and fire the event as necessary
				eventArgs.PercentComplete = (int)(((float)counter/(float)count) * 100);
				OnFileLoadProgress(eventArgs);
			}

			//adjust the progress to showing complete, and fire the event
			eventArgs.PercentComplete = 100;
			OnFileLoadProgress(eventArgs);

			//flush the memory stream in preparation for closure
			memoryImage.Flush();

			//store the binary image to memory
			_content = memoryBlock.ToArray();

			//close the binary writer stream
			memoryImage.Close();

			//close the memory stream
			memoryBlock.Close();

			//dispose
			memoryBlock.Dispose();
		}

		private FileStream OpenFileForWrite()
		{
			FileStream instance = null;

			try
			{
				//check to see if the file exists; if it does, delete it
				//we'll assume the user has selected a new file name already
				if (System.IO.File.Exists(_fileName))
					System.IO.File.Delete(_fileName);

				//open the file for writing
				instance =
					new FileStream(_fileName,
					System.IO.FileMode.CreateNew,
					System.IO.FileAccess.Write);
			}
			catch (System.IO.IOException ex)
			{
				OnFileIOException(new ExceptionEventArgs(ex));
				instance = null;
			}
			catch (System.UnauthorizedAccessException ex)
			{
				OnFileIOException(new ExceptionEventArgs(ex));
				instance = null;
			}

			return instance;
		}

		/// <summary>
		/// Cuts Data into blocks and runs ProcessBlockBeforeWrite on each, in order. A null Data
		/// makes the MemoryStream constructor throw.
		/// </summary>
		private ValidatedDataContainerCollection StoreData()
		{
			ValidatedDataContainerCollection dataList = null;
			MemoryStream memoryBlock = null;

			//create the data collection to hold the file data
			dataList = new ValidatedDataContainerCollection();

			//create a memory stream around the data buffer
			memoryBlock = new MemoryStream(_content);

			//write the data to the collection
			dataList.CreateFromStream(memoryBlock);
			memoryBlock.Close();

			//process the message
			dataList.MoveFirst();
			while (dataList.Eof == false)
			{
				//process the bytes as necessary
				dataList.Value.Data = 
					ProcessBlockBeforeWrite(dataList.Value.Data);

				//iterate to the next data container
				dataList.MoveNext();
			}
			return dataList;
		}

		/// <summary>
		/// Writing stops at the first block that fails. Blocks written before it stay in the file
		/// and false is returned.
		/// </summary>
		private bool SaveDataContent(FileStream fileToWrite)
		{
			BinaryWriter writerInstance = null;
			ValidatedDataContainerCollection dataList = null;
			bool dataSaved = true;
			ProgressEventArgs eventData = null;
			int itemCounter = 0;
			int collectionCount = 0;

			OnFileSaveStart(System.EventArgs.Empty);

			//set a local reference to the data stream
			writerInstance = new BinaryWriter(fileToWrite);

			//get the data collection
			dataList = StoreData();

			//initialize the progress reporting event data
			eventData = new ProgressEventArgs();
			collectionCount = dataList.Count;

			//write the data container collection to the output stream; empty data writes no block
			while (itemCounter < collectionCount && dataSaved == true)
			{
				//raise the progress event
				eventData.PercentComplete = (int)(((float)itemCounter/(float)collectionCount) * 100);
				OnFileSaveProgress(eventData);

				try
				{
					//write the data container to the file
					dataList[itemCounter].WriteToStream(writerInstance);
					dataSaved = true;
				}
				catch (AiCrcFailedException ex)
				{
					OnFileIOException(new ExceptionEventArgs(ex));
					dataSaved = false;
				}
				catch (AiHashCodeFailedException ex)
				{
					OnFileIOException(new ExceptionEventArgs(ex));
					dataSaved = false;
				}
				catch (AiDataFormatException ex)
				{
					OnInvalidFormatRead(new ExceptionEventArgs(ex));
					dataSaved = false;
				}
				catch (System.IO.IOException ex)
				{
					OnFileIOException(new ExceptionEventArgs(ex));
					dataSaved = false;
				}
				itemCounter++;

				//loop until the last item or the save data flag is set to false
			}

			if (dataSaved == true)
				OnFileSaveComplete(System.EventArgs.Empty);

			//cleanup
			dataList.Dispose();
			writerInstance.Close();

			return dataSaved;
		}
	}
}
