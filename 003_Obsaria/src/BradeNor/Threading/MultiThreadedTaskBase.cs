#region Using Directives

using System;
using System.Threading;

#endregion

namespace BradeNor.Threading
{
	///<summary>
	///This Class is the base for multiple threaded tasks.
	///</summary>
	public abstract class MultiThreadedTaskBase : AiObjectBase
	{
		#region Events and Delegates

		/// <summary>
		/// Standard Task Event
		/// </summary>
		public event ProgressEventHandler ProgressUpdate;

		/// <summary>
		/// Standard Task Event
		/// </summary>
		public event ProgressEventHandler SubProgressUpdate;

		/// <summary>
		/// Standard Task Event
		/// </summary>
		public event EventHandler TaskStart;

		/// <summary>
		/// Standard Task Event
		/// </summary>
		public event EventHandler TaskCompleted;

		/// <summary>
		/// Standard Task Event
		/// </summary>
		public event EventHandler TaskFailure;

		/// <summary>
		/// Standard Task Event
		/// </summary>
		public event EventHandler TaskCancelled;

		/// <summary>
		/// Standard Task Event
		/// </summary>
		public event ExceptionEventHandler TaskException;

		#endregion

		#region Event Raising Functionality

		/// <summary>
		/// Each raise_ method copies the event field to a local before the null test, so a handler
		/// removed on another thread between the test and the call cannot leave a null delegate to
		/// invoke.
		/// </summary>
		protected void raise_ProgressUpdate(object sender, ProgressEventArgs e)
		{
			ProgressEventHandler handler = this.ProgressUpdate;
			if (handler != null)
				handler(sender, e);
		}

		protected void raise_SubProgressUpdate(object sender, ProgressEventArgs e)
		{
			ProgressEventHandler handler = this.SubProgressUpdate;
			if (handler != null)
				handler(sender, e);
		}

		protected void raise_TaskStart(object sender, EventArgs e)
		{
			EventHandler handler = this.TaskStart;
			if (handler != null)
				handler(sender, e);
		}

		protected void raise_TaskCompleted(object sender, EventArgs e)
		{
			EventHandler handler = this.TaskCompleted;
			if (handler != null)
				handler(sender, e);
		}

		protected void raise_TaskFailure(object sender, EventArgs e)
		{
			EventHandler handler = this.TaskFailure;
			if (handler != null)
				handler(sender, e);
		}

		protected void raise_TaskCancelled(object sender, EventArgs e)
		{
			EventHandler handler = this.TaskCancelled;
			if (handler != null)
				handler(sender, e);
		}

		protected void raise_TaskException(object sender, ExceptionEventArgs e)
		{
			ExceptionEventHandler handler = this.TaskException;
			if (handler != null)
				handler(sender, e);
		}

		#endregion

		#region Abstract Stubs

		/// <summary>
		/// This method is used to execute the task.
		/// </summary>
		/// <remarks>Returns true when task is complete.</remarks>
		protected abstract bool ExecuteTask();

		/// <summary>
		/// This Method is used to execute a single 'moment' of the task
		/// </summary>
		/// <returns></returns>
		protected abstract bool ExecuteSingleTaskAction();

		#endregion

		#region TaskBase Members

		/// <summary>
		/// Constructor
		/// </summary>
		public MultiThreadedTaskBase(string taskName)
		{
			// isOK is set only after every field is assigned; if any step throws, the finally
			// block disposes the base object so a half-built instance does not keep resources.
			bool isOK = false;
			try
			{
				_executionThread = null;
				_executionFlag = false;
				_cancelIndicator = false;
				this.Name = taskName;
				isOK = true;
			}
			finally
			{
				if (!isOK)
				{
					base.Dispose(true);
				}
			}
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public MultiThreadedTaskBase()
		{
			bool isOK = false;
			try
			{
				_executionThread = null;
				_executionFlag = false;
				_cancelIndicator = false;
				isOK = true;
			}
			finally
			{
				if (!isOK)
				{
					base.Dispose(true);
				}
			}
		}

		/// <summary>
		/// Internal Resource Release
		/// </summary>
		private void CleanUpResources()
		{
			// Cancel(true) runs before the thread reference is cleared so the worker is told to
			// stop while it can still be reached.
			this.Cancel(true);
			_executionThread = null;
			_executionFlag = false;
			_cancelIndicator = false;
		}

		/// <summary>
		/// Returns true if the task is still running, false otherwise
		/// </summary>
		public bool IsRunning
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return ((_executionThread != null) && (_executionThread.IsAlive)); }
		}

		/// <summary>
		/// Returns true if the taks has been cancelled, false otherwise
		/// </summary>
		public bool Cancelled
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { bool local = false;
					// The read of _cancelIndicator is marked as a critical region so the host
					// treats an abort during the read as affecting the whole domain.
					System.Threading.Thread.BeginCriticalRegion();
					local = _cancelIndicator;
					System.Threading.Thread.EndCriticalRegion();
					return local;
			}
		}

		/// <summary>
		/// Sets the cancel indicator that the task loop reads; true asks a running task to stop
		/// and raises TaskCancelled when a task is running.
		/// </summary>
		public virtual void Cancel(bool cancel)
		{
			bool wasRunning = this.IsRunning;
			Thread.BeginCriticalRegion();
			_cancelIndicator = cancel;
			Thread.EndCriticalRegion();
			if (cancel && wasRunning)
			{
				OnTaskCancelled(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Begins execution of the task
		/// </summary>
		public virtual void BeginExecute()
		{
			Thread.BeginCriticalRegion();
			// Only one worker thread is created per instance; calling BeginExecute while a thread
			// reference is held does nothing and raises no second TaskStart.
			if (_executionThread == null)
			{
				_executionThread = new Thread(new ThreadStart(ExecuteTaskThread));
				// Background thread, so a running task never keeps the process alive on exit.
				_executionThread.IsBackground = true;
				_executionThread.Priority = ThreadPriority.Normal;
				// Both flags are set before Start so the worker loop sees them on its first test.
				_executionFlag = true;
				_cancelIndicator = false;
				// TaskStart is raised on the caller's thread before the worker starts, so handlers
				// see it ahead of any event of the task.
				OnTaskStart(EventArgs.Empty);
				_executionThread.Start();
			}
			Thread.EndCriticalRegion();
		}

		/// <summary>
		/// Waits for the task thread to finish
		/// </summary>
		public virtual void EndExecute()
		{
			Thread.BeginCriticalRegion();
			// Polls every 100 ms until the worker ends; there is no timeout, so a task that never
			// returns true and is never cancelled blocks this call forever.
			while (_executionThread != null && _executionThread.IsAlive)
			{
				Thread.Sleep(100);
			}
			// Clearing the reference lets a later BeginExecute start a new thread.
			_executionThread = null;
			Thread.EndCriticalRegion();
		}

		#endregion

		#region Event Trigger Methods

		protected virtual void OnTaskStart(EventArgs e)
		{
			this.raise_TaskStart(this, e);
		}

		protected virtual void OnTaskCompleted(EventArgs e)
		{
			this.raise_TaskCompleted(this, e);
		}

		protected virtual void OnTaskFailure(EventArgs e)
		{
			this.raise_TaskFailure(this, e);
		}

		protected virtual void OnTaskCancelled(EventArgs e)
		{
			this.raise_TaskCancelled(this, e);
		}

		protected virtual void OnTaskException(ExceptionEventArgs e)
		{
			this.raise_TaskException(this, e);
		}

		protected virtual void OnProgressUpdate(ProgressEventArgs e)
		{
			Thread.BeginCriticalRegion();
			this.raise_ProgressUpdate(this, e);
			Thread.EndCriticalRegion();
		}

		protected virtual void OnSubProgressUpdate(ProgressEventArgs e)
		{
			Thread.BeginCriticalRegion();
			this.raise_SubProgressUpdate(this, e);
			Thread.EndCriticalRegion();
		}

		#endregion

		#region Private Thread Functionality

		/// <summary>
		/// Executes the user defined task in the thread
		/// </summary>
		private void ExecuteTaskThread()
		{
			bool executionComplete = false;
			Exception exceptStep = null;
			Exception exceptMain = null;
			// The loop runs until the task reports completion, cancellation is set or the
			// execution flag is cleared; an exception does not end the loop, so a step that always
			// throws repeats.
			while (_executionFlag
						&& (_cancelIndicator == false)
						&& (executionComplete == false))
			{
				try
				{
					// A step that throws leaves executionComplete at its previous value, and
					// ExecuteTask still runs in the same pass.
					executionComplete = this.ExecuteSingleTaskAction();
				}
				catch (Exception e)
				{
					exceptStep = e;
					this.OnTaskException(new ExceptionEventArgs(exceptStep));
				}
				try
				{
					// Completion from either call ends the loop; the non-short-circuit | makes
					// ExecuteTask run even when the single step already returned true.
					executionComplete = executionComplete | this.ExecuteTask();
				}
				catch (Exception e)
				{
					exceptMain = e;
					this.OnTaskException(new ExceptionEventArgs(exceptMain));
				}
			}
			// TaskCompleted is raised on every exit, including cancellation and after exceptions;
			// TaskCancelled and TaskFailure are not raised here.
			OnTaskCompleted(EventArgs.Empty);
		}

		#endregion

		#region Dispose

		protected override void Dispose(bool disposeManagedResources)
		{
			if (disposeManagedResources)
			{
				try
				{
					// Resources are released in try so base.Dispose(true) still runs if cleanup
					// throws.
					this.CleanUpResources();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}

		#endregion

		#region Private Member Variables

		// <summary>
		// Reference to the conditioning thread object
		// </summary>
		private Thread _executionThread;

		// <summary>
		// Flag indicating whether the thread should execute
		// </summary>
		private bool _executionFlag;

		// <summary>
		// a flag to indicate whether the task should cancel itself.
		// </summary>
		private bool _cancelIndicator;

		#endregion

	}


}
