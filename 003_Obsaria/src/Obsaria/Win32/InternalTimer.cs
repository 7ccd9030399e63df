#region Using Directives

using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Runtime.CompilerServices;
using System.Timers;
using BradeNor;

#endregion

namespace Obsaria.Win32
{
	/// <summary>
	/// Provides a convenient way to repeatedly raise an event at a predefined interval.
	/// </summary>
	public sealed partial class InternalTimer : DisposableObjectBase
	{
		#region Event Raising Functionality

		[System.ComponentModel.Category("Behavior")]
		[TimersDescription("TimerIntervalElapsed")]
		public event EventHandler Elapsed;

		protected void raise_Elapsed(object sender, EventArgs e)
		{
			EventHandler elapsed = this.Elapsed;
			if (elapsed != null)
				elapsed(sender, e);
		}

		#endregion //Event Raising Functionality

		//BEGIN ImplementIDisposableSupport
		/// <summary>
		/// The cleanup after disposal
		/// </summary>
		private void FinalizeObject()
		{
			// The timer thread is stopped before the critical section is deleted and freed,
			// because Stop still enters _criticalSection.
			this.Close();
			DeleteCriticalSection(_criticalSection);
			Marshal.FreeHGlobal(_criticalSection);
			// Zeroing the pointer keeps it from being reused after the memory is freed.
			_criticalSection = IntPtr.Zero;
			_timeThread = null;
		}

		/// <summary>
		/// Property AutoReset accessor.
		/// </summary>
		public bool AutoReset
		{
			get { return _autoReset;}
			set { _autoReset = value; }
		}


		/// <summary>
		/// Property Interval accessor.
		/// </summary>
		/// <remarks>
		/// This property indicates while waiting for the event to occur (that is,
		/// while the Timer is running), Interval specifies how many
		/// seconds can pass before the Timer raises an Elapsed event.
		/// The default for Interval is .5 second, which means that the Timer
		/// will raise an Elapsed event every .5 second(s).
		/// </remarks>
		[System.ComponentModel.DefaultValue(DEFAULT_INTERVAL)]
		[System.ComponentModel.RecommendedAsConfigurable(true)]
		[System.ComponentModel.Category("Behavior")]
		[TimersDescription("TimerInterval")]
		public float Interval
		{
			get { return _interval; }
			set
			{
				// Zero or negative intervals are rejected; the value is in seconds, so 0.5 means
				// 500 ms.
				if (value <= 0)
				{
					throw new ArgumentException("Invalid timer interval specified.");
				}

				_interval = value;
			}
		}

		/// <summary>
		/// Stops the timer.
		/// </summary>
		public void Close()
		{
			Stop();
		}

		/// <summary>
		/// Starts the timer by spinning up a new execution thread.
		/// </summary>
		public void Start()
		{
			// Start does nothing while a thread reference exists, so repeated calls never create a
			// second timer thread.
			if (_timeThread == null)
			{
				EnterCriticalSection(_criticalSection);
				_running = true;
				_timeThread = new Thread(new ThreadStart(RunThread));
				_timeThread.IsBackground = true;
				// Above-normal priority keeps ticks closer to the interval when other threads are
				// busy.
				_timeThread.Priority = ThreadPriority.AboveNormal;
				_running = true;
				LeaveCriticalSection(_criticalSection);
				// The thread is started outside the critical section so RunThread can enter it
				// without waiting on Start.
				_timeThread.Start();
			}
		}

		/// <summary>
		/// Stops the timer by disposing the execution thread.
		/// </summary>
		public void Stop()
		{
			if (_timeThread != null)
			{
				EnterCriticalSection(_criticalSection);
				// The run flag is cleared under the lock so the timer thread sees the change the
				// next time it checks.
				_running = false;
				LeaveCriticalSection(_criticalSection);
				// Without an end event the thread is polled every 10 ms with no limit; with one,
				// the wait is limited to THREAD_TERMINATION_TIMEOUT and the handle is then closed
				// and zeroed. Called from the timer thread itself (an Elapsed handler), Stop does
				// not wait: the thread ends when the handler returns.
				if (_threadEndEvent == IntPtr.Zero)
				{
					while (_timeThread.IsAlive && _timeThread != Thread.CurrentThread)
					{
						Thread.Sleep(10);
					}
				}
				else
				{
					WaitForSingleObject(_threadEndEvent, _timeThread == Thread.CurrentThread ? 0 : THREAD_TERMINATION_TIMEOUT);
					CloseHandle(_threadEndEvent);
					_threadEndEvent = IntPtr.Zero;
				}
				// The reference is cleared even if the wait timed out, so a later Start can create
				// a new thread.
				_timeThread = null;
			}
		}

		//*** This implementation of Dispose works for non-critical resource release. ***
		protected sealed override void Dispose(bool disposeManagedResources)
		{
			if (disposeManagedResources)
			{
				// Dispose managed resources.
				try
				{
					this.FinalizeObject();
				}
				finally
				{
					//Set the dispose flag
					base.Dispose(true);
				}
			}
			else
			{
				// If disposeManagedResources is false, then we are being called by Garbage Collection.
				base.Dispose(false);
			}
		}
		//END ImplementIDisposableSupport

		#region Native Methods

		[DllImport("kernel32.dll")]
		private static extern void EnterCriticalSection(IntPtr criticalSection);

		[DllImport("kernel32.dll")]
		private static extern void LeaveCriticalSection(IntPtr criticalSection);

		[DllImport("kernel32.dll")]
		private static extern void DeleteCriticalSection(IntPtr criticalSection);

		[DllImport("kernel32.dll", SetLastError = true)]
		private static extern uint WaitForSingleObject(IntPtr handle, uint milliseconds);

		[DllImport("kernel32.dll", SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		private static extern bool CloseHandle(IntPtr handle);

		#endregion

		#region Class Data Members

		/// <summary>
		/// Default Timer Interval (in seconds)
		/// </summary>
		private const float DEFAULT_INTERVAL = 500.0f/1000f;

		/// <summary>
		/// Time to wait for the execution thread to end (in milliseconds)
		/// </summary>
		private const uint THREAD_TERMINATION_TIMEOUT = 30000;

		#endregion //Class Data Members

		#region Private Implementation

		// Instance data members
		private float _interval;
		private long _ticksPerSecond;
		private bool _autoReset;
		private bool _running;
		private Thread _timeThread;
		private IntPtr _criticalSection;
		private IntPtr _threadEndEvent;

		#endregion

	}
}
