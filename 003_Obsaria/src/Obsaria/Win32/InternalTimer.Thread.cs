#region Using Directives

using System;
using System.Runtime.InteropServices;
using System.Threading;

#endregion

namespace Obsaria.Win32
{
	/// <summary>
	/// The construction and the timing thread of InternalTimer, which measures the interval on
	/// the performance counter.
	/// </summary>
	public sealed partial class InternalTimer
	{
		/// <summary>
		/// Creates a stopped timer that repeats every interval seconds.
		/// </summary>
		public InternalTimer(float interval)
		{
			Interval = interval;
			_autoReset = true;
			// A CRITICAL_SECTION is at most six pointer-sized fields.
			_criticalSection = Marshal.AllocHGlobal(6 * IntPtr.Size);
			InitializeCriticalSection(_criticalSection);
			// Manual reset: the end of the thread stays signalled for Stop.
			_threadEndEvent = CreateEvent(IntPtr.Zero, true, false, null);
			QueryPerformanceFrequency(out _ticksPerSecond);
		}

		/// <summary>
		/// Raises Elapsed each time the interval has passed on the performance counter, until
		/// Stop clears the run flag, or once when AutoReset is false; then signals the end event.
		/// A thread that Stop has let go (stopped from its handler) ends without touching the
		/// timer again, since a handler may also dispose it or start a new thread.
		/// </summary>
		private void RunThread()
		{
			long now;
			long nextTick;
			QueryPerformanceCounter(out nextTick);
			while (IsRunning())
			{
				// The interval is read each round, so a new value applies from the next tick.
				nextTick += (long)(_interval * _ticksPerSecond);
				QueryPerformanceCounter(out now);
				while (now < nextTick && IsRunning())
				{
					// Sleeps while more than a millisecond remains, then only yields.
					Sleep((nextTick - now) > _ticksPerSecond / 1000 ? 1u : 0u);
					QueryPerformanceCounter(out now);
				}
				if (!IsRunning())
				{
					break;
				}
				raise_Elapsed(this, EventArgs.Empty);
				if (!_autoReset || _timeThread != Thread.CurrentThread)
				{
					break;
				}
			}
			if (_threadEndEvent != IntPtr.Zero)
			{
				SetEvent(_threadEndEvent);
			}
		}

		/// <summary>
		/// Reads the run flag under the lock that Start and Stop set it under.
		/// </summary>
		private bool IsRunning()
		{
			bool running;
			EnterCriticalSection(_criticalSection);
			running = _running;
			LeaveCriticalSection(_criticalSection);
			return running;
		}

		[DllImport("kernel32.dll")]
		private static extern void InitializeCriticalSection(IntPtr criticalSection);

		[DllImport("kernel32.dll", EntryPoint = "CreateEventW", CharSet = CharSet.Unicode, SetLastError = true)]
		private static extern IntPtr CreateEvent(IntPtr eventAttributes, bool manualReset, bool initialState, string name);

		[DllImport("kernel32.dll", SetLastError = true)]
		private static extern bool SetEvent(IntPtr handle);

		[DllImport("kernel32.dll")]
		private static extern bool QueryPerformanceFrequency(out long frequency);

		[DllImport("kernel32.dll")]
		private static extern bool QueryPerformanceCounter(out long count);

		[DllImport("kernel32.dll")]
		private static extern void Sleep(uint milliseconds);
	}
}
