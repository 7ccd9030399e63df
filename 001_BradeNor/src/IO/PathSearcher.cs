using System;
using System.Collections.Specialized;
using System.IO;
using System.Threading;

namespace BradeNor.IO
{
	/// <summary>
	/// Searches for directories and files below a starting path.
	/// </summary>
	public class PathSearcher : DisposableObjectBase
	{
		#region Events
		/// <summary>
		/// Triggered when the search starts.
		/// </summary>
		public event EventHandler SearchStart;

		/// <summary>
		/// Triggered when the search is aborted.
		/// </summary>
		public event EventHandler SearchAborted;

		/// <summary>
		/// Triggered when the search is complete.
		/// </summary>
		public event EventHandler SearchCompleted;

		/// <summary>
		/// Triggered to provide progress updates to about the search.
		/// </summary>
		public event ProgressEventHandler ProgressUpdate;
		#endregion

		#region Private Members
		private string _startPath = string.Empty;

		/// <summary>
		/// Default pattern passed to Directory.GetDirectories at every level of the recursion.
		/// </summary>
		private string _dirSpec = "*";

		private StringCollection _directoryResults = null;

		private StringCollection _fileResults = null;

		private Thread _executionThread = null;

		private bool _executeOperation = false;

		private bool _cancelled = false;

		private StringCollection _fileSpec = null;
		#endregion

		#region Constructors/Destructors
		/// <summary>
		/// Constructs a new instance of the PathSearcher class.
		/// </summary>
		public PathSearcher()
		{
			_directoryResults = new StringCollection();
			_fileResults = new StringCollection();
			_fileSpec = new StringCollection();
			// Every constructor seeds at least one file pattern, so SearchForFiles always has
			// something to query.
			_fileSpec.Add("*.*");
		}

		/// <summary>
		/// Constructs a new instance of the PathSearcher class.
		/// </summary>
		/// <param name="startPath"></param>
		public PathSearcher(string startPath)
		{
			_directoryResults = new StringCollection();
			_fileResults = new StringCollection();
			_startPath = startPath;
			_fileSpec = new StringCollection();
			_fileSpec.Add("*.*");
		}

		/// <summary>
		/// Constructs a new instance of the PathSearcher class.
		/// </summary>
		/// <param name="startPath"></param>
		/// <param name="fileSpec"></param>
		public PathSearcher(string startPath, string fileSpec)
		{
			_directoryResults = new StringCollection();
			_fileResults = new StringCollection();
			_startPath = startPath;
			_fileSpec = new StringCollection();
			_fileSpec.Add(fileSpec);
		}

		/// <summary>
		/// Constructs a new instance of the PathSearcher class.
		/// </summary>
		/// <param name="startPath"></param>
		/// <param name="directorySpec"></param>
		/// <param name="fileSpec"></param>
		public PathSearcher(string startPath, string directorySpec, string fileSpec)
		{
			_directoryResults = new StringCollection();
			_fileResults = new StringCollection();
			_startPath = startPath;
			_dirSpec = directorySpec;
			_fileSpec = new StringCollection();
			_fileSpec.Add(fileSpec);
		}

		/// <summary>
		/// Constructs a new instance of the PathSearcher class.
		/// </summary>
		/// <param name="startPath"></param>
		/// <param name="fileSpec"></param>
		public PathSearcher(string startPath, string[] fileSpec)
		{
			_directoryResults = new StringCollection();
			_fileResults = new StringCollection();
			_startPath = startPath;
			_fileSpec = new StringCollection();
			// StringCollection.AddRange throws ArgumentNullException if the array is null.
			_fileSpec.AddRange(fileSpec);
		}

		/// <summary>
		/// Constructs a new instance of the PathSearcher class.
		/// </summary>
		/// <param name="startPath"></param>
		/// <param name="directorySpec"></param>
		/// <param name="fileSpec"></param>
		public PathSearcher(string startPath, string directorySpec, string[] fileSpec)
		{
			_directoryResults = new StringCollection();
			_fileResults = new StringCollection();
			_startPath = startPath;
			_dirSpec = directorySpec;
			_fileSpec = new StringCollection();
			_fileSpec.AddRange(fileSpec);
		}

		protected override void Dispose(bool disposing)
		{
			if (!Disposed && disposing)
			{
				if (_directoryResults != null)
					_directoryResults.Clear();

				if (_fileResults != null)
					_fileResults.Clear();

			}

			_dirSpec = null;
			_fileSpec = null;
			_startPath = null;
			_fileResults = null;
			_executionThread = null;
			_directoryResults = null;

			base.Dispose(disposing);
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// Gets the results of the located directories.
		/// </summary>
		public StringCollection DirectoryResults
		{
			get {return _directoryResults;}
		}

		/// <summary>
		/// Gets the results of the files located.
		/// </summary>
		public StringCollection FileResults
		{
			get {return _fileResults;}
		}

		/// <summary>
		/// Gets if the search was aborted or cancelled.
		/// </summary>
		public bool Cancelled
		{
			get {return _cancelled;}
		}

		/// <summary>
		/// Gets or sets the starting path for the search.
		/// </summary>
		public string StartPath
		{
			get {return _startPath;}
			set 
			{
				// While a search is running, assignments are silently ignored, so the running
				// search sees stable inputs.
				if (!_executeOperation)
					_startPath = value;
			}
		}

		/// <summary>
		/// Gets or sets the directory spec used to search for paths.
		/// </summary>
		public string DirectorySpec
		{
			get {return _dirSpec;}
			set 
			{
				if (!_executeOperation)
					_dirSpec = value;
			}
		}

		/// <summary>
		/// Gets the file specs used to search for files upon completion of the 
		/// start path and directory spec searches.
		/// </summary>
		public StringCollection FileSpecs
		{
			// The live collection is returned. Callers add or remove patterns here before starting
			// a search.
			get {return _fileSpec;}
		}		
		#endregion

		#region Methods
		/// <summary>
		/// Called when the search begins.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnSearchStart(EventArgs e)
		{
			if (SearchStart != null)
				SearchStart(this, e);
		}

		/// <summary>
		/// Called when the search aborted or cancelled.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnSearchAborted(EventArgs e)
		{
			if (SearchAborted != null)
				SearchAborted(this, e);
		}

		/// <summary>
		/// Called when the search is complete.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnSearchCompleted(EventArgs e)
		{
			if (SearchCompleted != null)
				SearchCompleted(this, e);
		}

		/// <summary>
		/// Called to provide search progress updates.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnProgressUpdate(ProgressEventArgs e)
		{
			if (ProgressUpdate != null)
				ProgressUpdate(this, e);
		}

		/// <summary>
		/// Starts searching asynchronously.
		/// </summary>
		public void BeginSearch()
		{
			// The flag is set before the thread starts, so setters are frozen at once rather than
			// only when Search begins running.
			_executeOperation = true;

			_executionThread = new Thread(new ThreadStart(Search));
			// A background thread does not keep the process alive on exit.
			_executionThread.IsBackground = true;
			_executionThread.Start();
		}

		/// <summary>
		/// Cancels the search process.
		/// </summary>
		public void CancelSearch()
		{
			// Cancellation is cooperative and is checked between directories. Search resets the
			// flag when it begins, so a cancel issued before the worker reaches Search has no
			// effect.
			_cancelled = true;
		}

		/// <summary>
		/// Ends the current search.
		/// </summary>
		public void EndSearch()
		{
			// This blocks the caller, polling every 100 ms until the worker exits. It does not
			// cancel, so call CancelSearch first to stop early.
			while (_executionThread != null && _executionThread.IsAlive)
				Thread.Sleep(100);

			_executionThread = null;
			_executeOperation = false;
		}

		/// <summary>
		/// Searches for directories and files.
		/// </summary>
		public void Search()
		{
			_executeOperation = true;
			_fileResults.Clear();
			_directoryResults.Clear();
			_cancelled = false;
			
			OnSearchStart(EventArgs.Empty);

			// The start path is placed at index 0, so its own files are searched and the file loop
			// always has at least one directory.
			_directoryResults.Add(_startPath);

			SearchForPaths(_startPath, _dirSpec);

			if (!_cancelled)
				SearchForFiles();

			if (!_cancelled)
				OnSearchCompleted(EventArgs.Empty);
			else
				OnSearchAborted(EventArgs.Empty);

			_executeOperation = false;
		}

		private void SearchForPaths(string path, string dirSpec)
		{
			string[] directories = null;

			if (!_cancelled)
			{
				try	
				{
					// A missing or inaccessible directory throws here. The exception is swallowed
					// and that branch contributes nothing.
					directories = Directory.GetDirectories(path, dirSpec);
				}
				catch
				{
					directories = null;
				}
	
				if (directories != null)
				{
					// All children of a level are added before any of them is descended into.
					_directoryResults.AddRange(directories);
					foreach (string directory in directories)
						SearchForPaths(directory, dirSpec);
				
					Array.Clear(directories, 0, directories.Length);
				}
				directories = null;
			}
		}

		private void SearchForFiles()
		{
			ProgressEventArgs e = null;
			int dirCount = 0;
			// The count is taken once, after the directory search has completed.
			int count = _directoryResults.Count;
			string[] files = null;

			if (!_cancelled)
			{
				// One args instance is reused for every progress event, so handlers should copy
				// values rather than keep the object.
				e = new ProgressEventArgs();

				do 
				{
					// Each pattern is queried separately, so a file matching two patterns is
					// listed twice.
					foreach (string spec in _fileSpec)
					{
						try	
						{
							files = Directory.GetFiles(_directoryResults[dirCount], spec);
						}
						catch
						{
							files = null;
						}
			
						if (files != null)
						{
							_fileResults.AddRange(files);
							Array.Clear(files, 0, files.Length);
						}					
					}

					dirCount++;
					// Progress is reported every fifth directory and only while more directories
					// remain, so no 100% event is raised. Example: with 20 directories, events
					// report 25, 50 and 75. Status names the next directory to be searched.
					if (dirCount%5 == 0)
					{
						if (dirCount < count)
						{
							// The percentage is truncated: 5 of 12 directories gives 41.
							e.PercentComplete = (int)(((float)dirCount/(float)count) * 100F);
							e.Status = _directoryResults[dirCount];
							OnProgressUpdate(e);
						}
					}
				} while (!_cancelled && dirCount < count);

				e = null;
			}
		}
		#endregion
	}
}
