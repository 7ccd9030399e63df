using System;
using System.Collections.Generic;
using System.IO;

namespace BradeNor {
	/// <summary>The <c>TextFile</c> uses an internal <see cref="BradeNor.Collections.StringCollection"/> to load and save the file content. It can also be used to create a string that contains the contents of the file.</summary>
	public class TextFile: DisposableObjectBase {

		#region Events

		/// <summary>
		/// Load events fire in the order LoadStart, then IoOperationProgress for each line, then
		/// LoadComplete. LoadException can come from the open, the reader set-up or any single
		/// read.
		/// </summary>
		public event EventHandler LoadStart;
		public event EventHandler LoadComplete;
		public event ExceptionEventHandler LoadException;

		public event EventHandler SaveStart;
		public event EventHandler SaveComplete;
		public event ExceptionEventHandler SaveException;

		public event ProgressEventHandler IoOperationProgress;

		#endregion Events

		#region Fields

		private BradeNor.Collections.StringCollection _contents;
		private string _fileName = string.Empty;

		#endregion Fields

		#region Constructors

		/// <summary>
		/// Creates a new instance of the TextFile class.
		/// </summary>
		public TextFile() {
			this._contents = new BradeNor.Collections.StringCollection();
		}


		/// <summary>
		/// Creates a new instance of the TextFile class with the file name initialized.
		/// </summary>
		public TextFile(string fileName) {
			this._fileName = fileName;
			this._contents = new BradeNor.Collections.StringCollection();
		}


		#endregion Constructors

		protected override void Dispose(bool disposing) {
			if (base.Disposed == false) {
				if (disposing == true) {
					// Clear resets the file name and empties the lines before the collection
					// itself is disposed.
					this.Clear();
					if (this._contents != null) this._contents.Dispose();
				}
			}
			// These fields are nulled on the finalizer path too, so any member that touches the
			// content after Dispose throws NullReferenceException.
			this._contents = null;
			this._fileName = null;
			base.Dispose(disposing);
		}

		#region Properties

		/// <summary>
		/// Checks to see if the file exists on the local device.
		/// </summary>
		public bool Exists {
			get {
				bool exists = false;
				try {
					// File.Exists returns false for a null, empty or malformed path, so Exists
					// stays false until a usable name is set.
					exists = File.Exists(this._fileName);
				} catch {
					// Just send a false value if an exception is thrown.
				}
				return exists;
			}
		}


		/// <summary>
		/// Gets the path to the file. This does not include the name of the file.
		/// </summary>
		public string Path {
			get {
				string path = string.Empty;
				try {
					path = System.IO.Path.GetDirectoryName(this._fileName);
				} catch {
					// Just send a blank string.
				}
				return path;
			}
		}


		/// <summary>
		/// Gets or sets the file name. The file name can include the full path or just the file name. The path is automatically delimited by the assembling application. The path cannot be common between operating systems. If the file does not exist, the <see cref="TextFile.Save"/> method will create it or overwrite the existing one.
		/// </summary>
		public string FileName {
			get {
				return this._fileName;
			}
			set {
				this._fileName = value;
			}
		}


		/// <summary>
		/// Gets or sets a specific string based on the line to retrieve. Use this property if you need to modify just a single value in the content.
		/// </summary>
		public string this[int index] {
			get {
				string item = string.Empty;
				// An out-of-range index reads as an empty string and a write to it is ignored. The
				// indexer never grows the content; use AppendLine for that.
				if (index >= 0 && index < this._contents.Count) {
					item = this._contents[index];
				}
				return item;
			}
			set {
				if (index >= 0 && index < this._contents.Count) {
					this._contents[index] = value;
				}
			}
		}


		/// <summary>
		/// Returns the number of lines of text in the file.
		/// </summary>
		public int LineCount {
			get {
				return this._contents.Count;
			}
		}

		#endregion Properties

		#region Event Handling Methods

		/// <summary>
		/// Raises the <see cref="TextFile.LoadStart"/> event.
		/// </summary>
		protected virtual void OnLoadStart(EventArgs e) {
			if (this.LoadStart != null) this.LoadStart(this,e);
		}


		/// <summary>
		/// Raises the <see cref="TextFile.LoadComplete"/> event.
		/// </summary>
		protected virtual void OnLoadComplete(EventArgs e) {
			if (this.LoadComplete != null) this.LoadComplete(this,e);
		}


		/// <summary>
		/// Raises the <see cref="TextFile.LoadException"/> event.
		/// </summary>
		protected virtual void OnLoadException(ExceptionEventArgs e) {
			if (this.LoadException != null) this.LoadException(this,e);
		}


		/// <summary>
		/// Raises the <see cref="TextFile.SaveStart"/> event.
		/// </summary>
		protected virtual void OnSaveStart(EventArgs e) {
			if (this.SaveStart != null) this.SaveStart(this,e);
		}


		/// <summary>
		/// Raises the <see cref="TextFile.SaveComplete"/> event.
		/// </summary>
		protected virtual void OnSaveComplete(EventArgs e) {
			if (this.SaveComplete != null) this.SaveComplete(this,e);
		}


		/// <summary>
		/// Raises the <see cref="TextFile.SaveException"/> event.
		/// </summary>
		protected virtual void OnSaveException(ExceptionEventArgs e) {
			if (this.SaveException != null) this.SaveException(this,e);
		}


		/// <summary>
		/// Raises the <see cref="TextFile.IoOperationProgress"/> event.
		/// </summary>
		protected virtual void OnIoOperationProgress(ProgressEventArgs e) {
			if (this.IoOperationProgress != null) this.IoOperationProgress(this,e);
		}

		#endregion Event Handling Methods

		#region Methods

		/// <summary>
		/// Appends one new line of text onto the end of the file content.
		/// </summary>
		public void AppendLine(string newLineOfText) {
			this._contents.Add(newLineOfText);
		}


		/// <summary>
		/// Appends a block of text onto the end of the file content. The text can still use CarriageReturn/LineFeed characters.
		/// </summary>
		public void AppendText(string textToAppend) {
			StringReader reader = null;
			string line = null;

			// Lines are read as Load reads them, so "a\r\n\r\nb" gives "a", "" and "b", and a
			// final line break adds no empty line.
			reader = new StringReader(textToAppend);
			while ((line = reader.ReadLine()) != null) this._contents.Add(line);
		}


		/// <summary>
		/// Clears all of the content that is currently in memory.
		/// </summary>
		public void Clear() {
			// Clear also forgets the file name, so a later parameterless Save or Load has no file
			// to use.
			this._fileName = string.Empty;
			this._contents.Clear();
		}


		/// <summary>
		/// Loads the specified file into memory. If the file does not exist then this method does nothing.
		/// </summary>
		public bool Load(string fileName) {
			this._fileName = fileName;
			return Load();
		}


		/// <summary>
		/// Loads the file that is currently set in the <see cref="TextFile.FileName"/> property.
		/// </summary>
		public bool Load() {
			FileStream fileStream = null;
			StreamReader reader = null;
			ProgressEventArgs progressEvents = null;
			string line = null;
			long streamPosition = 0;
			long streamLength = 0;
			bool success = false;

			// When the file does not exist, no event is raised, the current lines are kept and
			// false is returned.
			if (this.Exists == true) {
				fileStream = this.OpenFileForRead();
				this.OnLoadStart(EventArgs.Empty);
				progressEvents = new ProgressEventArgs();
				this.OnIoOperationProgress(progressEvents);

				if (fileStream != null) try {
					reader = new StreamReader(fileStream);
					streamLength = fileStream.Length;
				} catch(IOException ioe) {
					this.OnLoadException(new ExceptionEventArgs(ioe));
					reader = null;
					fileStream.Close();
					fileStream = null;
				}

				if (fileStream != null) {
					// Old lines are dropped only once the reader exists, so a failed open keeps
					// the previous content.
					this._contents.Clear();
					
					do {
						// Catch any exception while it is reading.
						try {
							// Read the current line.
							line = reader.ReadLine();
							streamPosition = fileStream.Position;
							// success turns true on the first read that does not throw. An empty
							// file therefore loads as true with no lines, and a later read error
							// does not reset it.
							success = true;
						} catch(IOException ioe) {
							this.OnLoadException(new ExceptionEventArgs(ioe));
							// A read error ends the loop. Lines read before it stay in the
							// content.
							line = null;
						}

						// Add it onto the end of our array if it returned something.
						if (line != null) {
							this._contents.Add(line);
							streamPosition = fileStream.Position;
							// The percentage is bytes consumed over file length. For example,
							// 2,500 of 10,000 bytes reports 25. StreamReader pulls whole buffers,
							// so Position jumps ahead of the line actually returned.
							progressEvents.PercentComplete = (int)(((float)streamPosition / (float)streamLength) * 100);
							this.OnIoOperationProgress(progressEvents);
						}
					} while (line != null);
					reader.Close();
					fileStream.Close();
					fileStream.Dispose();
				}
				// LoadComplete is raised whenever the file existed, even after an open or read
				// error.
				this.OnLoadComplete(EventArgs.Empty);
			}
			return success;
		}


		/// <summary>
		/// Saves the data to the specified file name.
		/// </summary>
		public bool Save(string fileName) {
			this._fileName = fileName;
			return Save();
		}


		/// <summary>
		/// Saves the file to the local disk.
		/// </summary>
		public bool Save() {
			FileStream fileStream = null;
			StreamWriter writer = null;
			ProgressEventArgs progressEvents = null;
			long index = 0;
			long upperBounds = 0;
			bool success = false;

			// Opening for write deletes any existing file first, so the old content is gone before
			// the first line is written.
			fileStream = this.OpenFileForWrite();
			this.OnSaveStart(EventArgs.Empty);
			progressEvents = new ProgressEventArgs();
			this.OnIoOperationProgress(progressEvents);

			if (fileStream != null) try {
				writer = new StreamWriter(fileStream);
				upperBounds = this._contents.Count;
			} catch(IOException ioe) {
				this.OnSaveException(new ExceptionEventArgs(ioe));
				writer = null;
				fileStream.Close();
				fileStream = null;
			}

			if (fileStream != null) {
				for (index = 0; index < upperBounds; index++) {
					try {
						writer.WriteLine(this._contents[(int)index]);
						// success turns true once any line is written. An empty collection
						// therefore writes an empty file and returns false.
						success = true;

						// Send an event with the new percent complete.
						progressEvents.PercentComplete = (int)(((float)(index + 1) / (float)upperBounds) * 100);
						this.OnIoOperationProgress(progressEvents);
					} catch(IOException ioe) {
						this.OnSaveException(new ExceptionEventArgs(ioe));
					}
				}
				writer.Close();
				fileStream.Close();
				fileStream.Dispose();
			}

			// SaveComplete is raised even when the file could not be opened.
			this.OnSaveComplete(EventArgs.Empty);
			return success;
		}


		/// <summary>
		/// Returns the file contents as a string. This does not automatically call the <see cref="TextFile.Load"/> method, so make sure that this property is called after a load operation has taken place.
		/// </summary>
		public override string ToString() {
			System.Text.StringBuilder output = null;
			string result = null;

			output = new System.Text.StringBuilder();
			this._contents.MoveFirst();
			while (this._contents.Eof == false) {
				// Every line, including the last, is followed by "\r\n". This walk also moves the
				// cursor of the shared collection.
				output.Append(this._contents.Value + "\r\n");
				this._contents.MoveNext();
			}
			result = output.ToString();

			output = null;
			return result;
		}


		/// <summary>
		/// Loads a text file and returns the content of that file as a string. This method does not throw any exceptions and will return a blank string if an error occurred.
		/// </summary>
		public static string LoadText(string fileName) {
			TextFile text = null;
			string result = string.Empty;

			text = new TextFile(fileName);
			// A missing file gives "". An empty existing file loads as true and also gives "".
			if (text.Load() == true) result = text.ToString();
			text.Dispose();

			return result;
		}


		/// <summary>
		/// Saves the value of the specified text to a file. This method does not throw any errors if it fails to save.
		/// </summary>
		public static void SaveText(string fileName, string textToWrite) {
			TextFile text = null;

			text = new TextFile(fileName);
			// The text goes through AppendText, so blank lines are kept. WriteLine then ends
			// each line with Environment.NewLine.
			text.AppendText(textToWrite);
			text.Save();
			text.Dispose();
		}


		/// <summary>
		/// This method is an internal method to open the file for reading. The method does not close the stream, so remember to close the stream when it is no longer needed to release the file handle.  The method does return null if the file could not be opened.
		/// </summary>
		public FileStream OpenFileForRead() {
			FileStream fs = null;

			try {
				fs = new FileStream(this._fileName,FileMode.Open,FileAccess.Read);
		} catch(IOException ioe) {
				this.OnLoadException(new ExceptionEventArgs(ioe));
				fs = null;
			} catch(UnauthorizedAccessException uae) {
				this.OnLoadException(new ExceptionEventArgs(uae));
				fs = null;
			}
			return fs;
		}


		/// <summary>
		/// This method is an internal method to open the file for writing. It deletes the file if it exists before opening the file again. The method does not close the stream, so remember to close the stream when it is no longer needed to release the file handle.  The method does return null if the file could not be opened.
		/// </summary>
		public FileStream OpenFileForWrite() {
			FileStream fs = null;

			try {
				// Delete failures are swallowed here. If the file is still present, CreateNew
				// below throws the IOException instead.
				if (File.Exists(this._fileName) == true) File.Delete(this._fileName);
			} catch {}

			try {
				// CreateNew requires the file to be absent, which is why the delete has to come
				// first.
				fs = new FileStream(this._fileName,FileMode.CreateNew,FileAccess.Write);
			} catch(IOException ioe) {
				this.OnSaveException(new ExceptionEventArgs(ioe));
				fs = null;
			} catch(UnauthorizedAccessException uae) {
				this.OnSaveException(new ExceptionEventArgs(uae));
				fs = null;
			}
			return fs;
		}

		#endregion Methods
	}
}
