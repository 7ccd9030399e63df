/*
 * Raises Elapsed at an interval given in milliseconds as a float, by driving an InternalTimer that
 * counts in seconds. Enabled is the single switch: turning it on creates, subscribes and starts a
 * new InternalTimer, turning it off stops and disposes it, and Start and Stop only set it. Between
 * BeginInit and EndInit, Enabled just records the wanted state in _delayedEnable, which EndInit
 * then applies. Each tick runs HandleInternalElapsed, which calls Stop for a one-shot timer and
 * then OnElapsed, which hands the event to SynchronizingObject when that object reports
 * InvokeRequired.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Runtime.CompilerServices;
using System.Security.Permissions;

using BradeNor;
using Obsaria.Win32;

namespace BradeNor
{
	/// <summary>
	/// Provides a very granular timer where the interval is defined in milliseconds
	/// delivered as a float value.
	/// </summary>
	[DefaultProperty("Interval"), DefaultEvent("Elapsed")]
	[HostProtection(Synchronization=true, ExternalThreading=true)]
	public class HighResolutionTimer : Component, ISupportInitialize
	{
		#region Events
		/// <summary>
		/// Triggers when the distiguished time interval has elapsed.
		/// </summary>
		[
		Category("Behavior"), 
		System.Timers.TimersDescription("TimerIntervalElapsed")
		]
		public event System.EventHandler Elapsed;
		#endregion

		#region Private Members
		private const float DEFAULT_INTERVAL = 0.5F;

		/// <summary>
		/// Kept in milliseconds; it is divided by 1000 only when passed to the internal timer.
		/// </summary>
		private float _interval = DEFAULT_INTERVAL;

		private bool _autoReset;

		private bool _enabled;

		private bool _initializing;

		private bool _disposed;

		/// <summary>
		/// Holds the Enabled value requested during initialization or in the designer, applied
		/// later by EndInit.
		/// </summary>
		private bool _delayedEnable;

		private InternalTimer _timer;

		private System.Object _cookie;

		private System.ComponentModel.ISynchronizeInvoke _synchronizingObject;
		#endregion

		#region Constructors / Finalizers
		public HighResolutionTimer()
		{
			_interval = DEFAULT_INTERVAL;
			_enabled = false;
			_autoReset = true;
			_initializing = false;
			_delayedEnable = false;
		}

		public HighResolutionTimer(float interval)
		{
			_interval = interval;
			_enabled = false;
			_autoReset = true;
			_initializing = false;
			_delayedEnable = false;
		}

		protected override void Dispose(bool disposing)
		{
			if (!_disposed)
			{
				Close();
				_disposed = true;
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// Only the field changes; a running internal timer keeps the AutoReset it was given when
		/// Enabled created it.
		/// </summary>
		public bool AutoReset
		{
			get {return _autoReset;}
			set 
			{ 
				if (DesignMode)
				{
					_autoReset = value;
				}
				else if (_autoReset != value)
				{
					_autoReset = value;
				}
			}
		}

		[
		DefaultValue(false), 
		Category("Behavior"), 
		System.Timers.TimersDescription("TimerEnabled")
		]
		public bool Enabled
		{
			get {return _enabled;}
			set
			{
				if (DesignMode)
				{
					// In the designer no timer is created; both flags just record the value.
					_delayedEnable = value;
					_enabled = value;
				}
				else if (_initializing)
				{
					_delayedEnable = value;
				}
				else
				{
					if (_enabled != value)
					{
						if (value == false)
						{
							// Disabling tears down the internal timer, so the next enable builds a
							// fresh one from the current settings.
							if (_timer != null)
							{
								_cookie = null;
								_timer.Stop();
								_timer.Elapsed -= new EventHandler(HandleInternalElapsed);
								_timer.Dispose();
								_timer = null;
							}
							_enabled = value;
						}
						else
						{
							_enabled = value;
							if (_timer == null)
							{
								// Enabling after Dispose throws instead of starting a timer.
								if (_disposed)
								{
									throw new ObjectDisposedException(this.GetType().Name);
								}
								else
								{
									_cookie = new object();
									// The internal timer counts in seconds, this one in milliseconds.
									_timer = new InternalTimer(_interval / 1000F);
									_timer.AutoReset = _autoReset;
									_timer.Elapsed += new EventHandler(HandleInternalElapsed);
									_timer.Start();
								}
							}
						}
					}
				}
			}
		}

		[
		DefaultValue(HighResolutionTimer.DEFAULT_INTERVAL), 
		Category("Behavior"), 
		SettingsBindable(true), 
		System.Timers.TimersDescription("TimerInterval")
		]
		public float Interval
		{
			get {return _interval;}
			set
			{
				if (value <= 0.0F)
				{
					throw new ArgumentException("Invalid timer interval specified.");
				}

				_interval = value;
				// A live timer is updated in place, for example 2.5 ms becomes 0.0025 s.
				if (_timer != null)
					_timer.Interval = value / 1000F;
			}
		}

		public override ISite Site
		{
			get {return base.Site;}
			set
			{
				base.Site = value;
				// A component sited in the designer reports Enabled as true.
				if (DesignMode)
				{
					_enabled = true;
				}
			}
		}

		[
		Browsable(false), 
		DefaultValue(null), 
		System.Timers.TimersDescription("TimerSynchronizingObject")
		]
		public ISynchronizeInvoke SynchronizingObject
		{
			get
			{
				// In design mode, when none was set, the designer's root component is adopted if
				// it implements ISynchronizeInvoke.
				if (_synchronizingObject == null && DesignMode)
				{
					IDesignerHost host = (IDesignerHost) base.GetService(typeof(IDesignerHost));
					if (host != null)
					{
						object rootComponent = host.RootComponent;
						if ((rootComponent != null) && (rootComponent is ISynchronizeInvoke))
						{
							_synchronizingObject = (ISynchronizeInvoke) rootComponent;
						}
					}
				}
				return _synchronizingObject;
			}
			set {_synchronizingObject = value;}
		}
		#endregion

		#region Methods
		protected virtual void OnElapsed(EventArgs e) 
		{
			try
			{
				if (Elapsed != null)
				{
					// Queues the handlers on the synchronizing object's thread without waiting;
					// otherwise they run on the thread that raised the internal tick.
					if (SynchronizingObject != null && SynchronizingObject.InvokeRequired)
						SynchronizingObject.BeginInvoke(Elapsed, new object[] {this, e});
					else
						Elapsed(this, e);
				}
			}
			catch {}
		}

		public void BeginInit()
		{
			// Any running timer is closed first, so nothing ticks while properties are being set.
			Close();
			_initializing = true;
		}

		public void Close()
		{
			_initializing = false;
			_delayedEnable = false;
			_enabled = false;
			if (_timer != null)
			{
				_timer.Stop();
				_timer.Dispose();
				_timer = null;
			}
		}

		public void EndInit() 
		{
			_initializing = false;
			// Going through the setter, with _initializing now false, makes the recorded value
			// actually start or stop the timer.
			Enabled = _delayedEnable;
		}

		public void Start() 
		{
			Enabled = true;
		}

		public void Stop() 
		{
			Enabled = false;
		}

		private void HandleInternalElapsed(Object sender, EventArgs e) 
		{
			// A timer that fires once is stopped before its handlers run, so Start runs it again.
			if (!((InternalTimer)sender).AutoReset)
				Stop();
			OnElapsed(e);
		}
		#endregion
	}
}
