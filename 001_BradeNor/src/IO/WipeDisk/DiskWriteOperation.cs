#region Using Directives

#region System Namespace Directives

using System;
using System.IO;
using System.Windows.Forms;
using System.Threading;

#endregion

#endregion

namespace BradeNor.IO.WipeDisk
{
	/// <summary>
	/// This class manages the disk wiping operations.
	/// </summary>
	/// <remarks>
	/// This class writes a repeating byte pattern to a temporary file
	/// on the selected drive until the free space of the drive is filled.
	/// The size of the in-memory data block is adjusted to the amount
	/// of free disk space available.
	/// </remarks>
	sealed public class DiskWriteOperation:IDisposable
	{
		#region Event Delegate Implementation

		#region Fields

		// Event delegeate for the Update Event.
		private ProgressEventHandler _updateHandler;

		#endregion

		#region Events

		/// <summary>
		/// Occurs repeatedly when waiting for an asyncronous operation.
		/// </summary>
		public event ProgressEventHandler Update
		{
			// Synchronized locks the instance, so concurrent subscribe and unsubscribe calls
			// cannot lose a handler.
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] 
			add { _updateHandler += value; }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] 
			remove { _updateHandler -= value; }
		}
		#endregion

		#endregion
		
		#region Local Instance Variables

		private byte[] _Pattern = null;
		private byte[] _Data = null;
		private FileStream _File = null;
		private Thread _WriteThread = null;
		private DriveInfo _Drive = null;
		private long _MaxSize = 0;
		private long _ByteCount = 0;
		/// <summary>
		/// Only a starting value; CreateData replaces it in the constructor.
		/// </summary>
		private long _BlockSize = 1048576;
		private bool _Cancel = false;

		#endregion

		#region Public Constructor

		/// <summary>
		/// Initializes a new instance of the DiskWriteOperation class.
		/// </summary>
		/// <param name="drive">The selected drive object.</param>
		/// <param name="pattern">The byte pattern to use for disk writing.</param>
		public DiskWriteOperation(DriveInfo drive, byte[] pattern)
		{
			this._Pattern = pattern;
			this._Drive = drive;
			// Free space is sampled here, so MaxBytes reflects the drive at construction, not when
			// writing starts.
			this.CreateData();
		}

		#endregion

		#region IDisposable Implementation 
		
		/// <summary>
		/// Disposes all the private object resources of this class.
		/// </summary>
		public void Dispose()            
		{
			if (this._Pattern != null)
				Array.Clear(_Pattern, 0, _Pattern.Length);
			if(this._Data != null)
				Array.Clear(_Data, 0, _Data.Length);
			_File = null;
			_Data = null;
			_Pattern = null;
			_WriteThread = null;
			_Drive = null;

			System.GC.SuppressFinalize(this);
		}
		#endregion
		
		#region Public Properties
		
		/// <summary>
		/// Gets and Sets the Selected logical disk information
		/// </summary>
		public DriveInfo SelectedDrive
		{
			set { this._Drive = value; }
			get { return this._Drive; }
		}
		
		/// <summary>
		/// Gets/Sets the cancel flag for the disk operation.
		/// </summary>
		public bool CancelOperation
		{
			set { _Cancel = value; }
			get { return _Cancel; }
		}

		/// <summary>
		/// Gets the number of bytes written to the file.
		/// </summary>
		public long Position
		{
			get { return _ByteCount; }
		}

		/// <summary>
		/// Gets the total number of bytes to be written to the file.
		/// </summary>
		public long MaxBytes
		{
			get { return _MaxSize; }
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Initiates the writing operation in a spawned thread.
		/// </summary>
		public void BeginWriteOperation()
		{
			this._WriteThread = new Thread(new ThreadStart(this.WriteOperation));
			this._WriteThread.Name = "DiskWriteThread";
			this._WriteThread.Priority = ThreadPriority.Highest;
			this._WriteThread.Start();
		}

		/// <summary>
		/// Waits for the asynchronous operation to complete and releases the operation thread to
		/// the system.
		/// </summary>
		public void EndWriteOperation()
		{
			bool nonTerminated;
			do
			{
				// Pumps the message loop while waiting so Update handlers that marshal onto this
				// thread still run. Returns at once if no thread was started.
				Application.DoEvents();
				Thread.Sleep(10);
				nonTerminated = ( this._WriteThread != null && this._WriteThread.IsAlive == true );
			}
			while( nonTerminated == true );
			this._WriteThread = null;
		}

		#endregion
		
		#region Local Methods


		/// <summary>
		/// Writes the data to disk in a separate thread.
		/// </summary>
		private void WriteOperation()
		{			
			string TempFile = string.Empty;
			// A one-byte FileStream buffer sends each block straight to the operating system
			// write.
			int bufferSize = 1;
			int loadSize = (int) this._BlockSize;

			// Same file name that CreateData clears. Deleting first lets FileMode.CreateNew
			// succeed.
			TempFile = Path.Combine(this._Drive.Name, "~CS.bin");

			if(File.Exists(TempFile))
				File.Delete(TempFile);

			_File = new FileStream(TempFile, FileMode.CreateNew,
			 FileAccess.Write,FileShare.None,bufferSize,false);

			this._ByteCount = 0;
			DoUpdate();
			do
			{
				try
				{
					// An IOException is ignored, and the counter still advances by a full block.
					_File.Write(_Data,0, loadSize);
				}
				catch(IOException){}
				this._ByteCount += this._BlockSize;
				DoUpdate();
			} while (this._ByteCount <  this._MaxSize & this._Cancel != true);

			DoUpdate();
			// The file is closed and deleted, so the wiped space is free again.
			_File.Close();
			File.Delete(TempFile);
			GC.Collect();
		}
		
		/// <summary>
		/// Creates an in memory byte block to write to a file.
		/// </summary>
		private void CreateData()
		{
			int i = 0;
			int j = 0;

			// make sure cleared!
			if (System.IO.File.Exists(Path.Combine(this._Drive.Name, "~CS.bin")) == true)
				System.IO.File.Delete( Path.Combine(this._Drive.Name, "~CS.bin") );

			// Get the free space available on the drive.
			this._MaxSize = this._Drive.TotalFreeSpace;

			// set the data buffer size to about .2% of the free space plus 64 bytes for overhead
			this._BlockSize = (long) (this._MaxSize / 500f) + 64;

			 // if this value is below 64 megabytes then make a default to 64Mb cache
			if (this._BlockSize < 67108864)
				this._BlockSize = 67108864;

			// Above 1 GiB (over about 500 GiB free) the block stays at 1 GiB, so it fits one
			// array and the int count that WriteOperation writes.
			if (this._BlockSize > 1073741824)
				this._BlockSize = 1073741824;

			// A drive with less than 64 MiB free gets half its free space as the block, e.g.
			// 10,000,000 bytes free gives 5,000,000.
			if (this._BlockSize > this._MaxSize)
				this._BlockSize = this._MaxSize / 2L;

			this._Data = new byte[this._BlockSize];
			for (i = 0; i < this._BlockSize;i++)
			{
				// The pattern repeats across the block: pattern A,B,C over 7 bytes gives
				// A,B,C,A,B,C,A. An empty pattern throws at index 0.
				this._Data[i] = this._Pattern[j];
				j++;
				if (j >= this._Pattern.Length)
					j = 0;
			}
		}     
			
		#endregion

		#region Update Event Methods

		/// <summary>
		/// Raises the Update event.
		/// </summary>			
		private void OnUpdate(ProgressEventArgs e) 
		{				
			// Invokes the delegates. 
			if (_updateHandler != null)
				_updateHandler(this, e);
		}		
        /// <summary>
        /// Fires the Update event object.
        /// </summary>			
		private void DoUpdate() 
		{	
			ProgressEventArgs e = null;
			int percent = 0;
			
			// Do a check on the file length.
			if (this._ByteCount > this._MaxSize)
				this._ByteCount = this._MaxSize;
			
			// Percent of MaxSize, e.g. 50 MiB of 200 MiB gives 25.
			percent = (int)((float)this._ByteCount / (float)this._MaxSize * 100F);
			e = new ProgressEventArgs("Writing Data...", percent);
			OnUpdate(e);
			e = null;
		}
        #endregion
	}
}	
