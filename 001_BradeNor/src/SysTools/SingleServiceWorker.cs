using System;
using System.Threading;
using System.Windows.Forms;
using System.ServiceProcess;


namespace BradeNor.SysTools
{
	/// <summary>
	/// The SingleServiceWorker object allows serializing long running services operations like start and stop
	/// since making the calls simultaneously crashes the mmc management application.
	/// </summary>
	public class SingleServiceWorker : DisposableObjectBase
	{
		#region Event declarations

		/// <summary>
		/// Events that clients can use to be notified whenever a specific action occurs on the service being managed.
		/// </summary>
		public event EventHandler ServiceStarting;
		public event EventHandler ServiceStarted;
		public event EventHandler ServiceStartFailed;
		public event EventHandler ServiceStopping;
		public event EventHandler ServiceStopped;
		public event EventHandler ServiceStopFailed;
		public event EventHandler ServicePausing;
		public event EventHandler ServicePaused;
		public event EventHandler ServcePauseFailed;
		public event EventHandler ServiceException;
		public event DependentEventHandler DependentServicesAffected;
		
		#endregion

		#region Variable declarations

		private ServiceControllerEx _itemToOperateOn;
		private System.Threading.Thread _executionThread;
		/// <summary>
		/// The limit for every WaitForStatus below. On expiry WaitForStatus throws, and the callers
		/// catch this and report it as ServiceException.
		/// </summary>
		private TimeSpan _twentySeconds = new System.TimeSpan(0, 0, 20);

		#endregion

		#region Constructor/Destructor

		/// <summary>
		/// Supplies the minimum required commands for invoking a single service worker instance.
		/// </summary>
		/// <param name="service">The service to operate on.</param>
		public SingleServiceWorker(ServiceControllerEx service)
		{
			_itemToOperateOn = service;
		}

		/// <summary>
		/// Releases the references held by the worker. A running operation thread is left to finish
		/// and keeps them.
		/// </summary>
		/// <param name="disposing">True when called from Dispose.</param>
		protected override void Dispose(bool disposing)
		{
			// While the thread is alive the references are kept, so the running operation can
			// finish.
			if (!Executing)
			{
				_executionThread = null;
				_itemToOperateOn = null;
			}

			base.Dispose (disposing);
		}

		#endregion

		#region Access Methods

		/// <summary>
		///	Sets the service that will be actively operated upon from a base call
		/// </summary>
		/// <param name="service">The service to operate on.</param>
		protected void BaseSetService(ServiceControllerEx service)
		{
			// Must be set before BeginServiceOperation, because the thread name and every
			// operation read this field.
			_itemToOperateOn = service;
		}

		/// <summary>
		/// Specifies whether or not the manager is executing a service operation
		/// </summary>
		public Boolean Executing
		{
			get
			{
				return (_executionThread != null && _executionThread.IsAlive);
			}
		}

		/// <summary>
		/// Provides the display name of the service being operated upon
		/// </summary>
		public String ServiceName
		{
			get
			{
				if (_itemToOperateOn != null)
					return _itemToOperateOn.DisplayName;
				else
					return String.Empty;
			}
		}


		#endregion

		#region Event Handlers

		/// <summary>
		/// All these raisers are called from the worker thread, so handlers that touch controls
		/// must marshal to the UI thread.
		/// </summary>
		protected virtual void OnServiceStarting(EventArgs e)
		{
			if (ServiceStarting != null) ServiceStarting(this, e);
		}

		protected virtual void OnServiceStarted(EventArgs e)
		{
			if (ServiceStarted != null) ServiceStarted(this, e);
		}

		protected virtual void OnServiceStartFailed(EventArgs e)
		{
			if (ServiceStartFailed != null) ServiceStartFailed(this, e);
		}

		protected virtual void OnServiceStopping(EventArgs e)
		{
			if (ServiceStopping != null) ServiceStopping(this, e);
		}

		protected virtual void OnServiceStopped(EventArgs e)
		{
			if (ServiceStopped != null) ServiceStopped(this, e);
		}

		protected virtual void OnServiceStopFailed(EventArgs e)
		{
			if (ServiceStopFailed != null) ServiceStopFailed(this, e);
		}

		protected virtual void OnServicePausing(EventArgs e)
		{
			if (ServicePausing != null) ServicePausing(this, e);
		}

		protected virtual void OnServicePaused(EventArgs e)
		{
			if (ServicePaused != null) ServicePaused(this, e);
		}

		protected virtual void OnServicePauseFailed(EventArgs e)
		{
			if (ServcePauseFailed != null) ServcePauseFailed(this, e);
		}

		protected virtual void OnServiceException(EventArgs e)
		{
			if (ServiceException != null) ServiceException(this, e);
		}

		protected virtual void OnDependentServicesAffected(DependentEventArgs e)
		{
			if (DependentServicesAffected != null) DependentServicesAffected(this, e);
		}
		#endregion

		#region Thread support

		/// <summary>
		/// BeginServiceOperation here calls InitializeThreadBase directly. Overriding this only
		/// matters to a subclass that also overrides BeginServiceOperation.
		/// </summary>
		protected virtual void InitializeThread(System.ServiceProcess.ServiceControllerStatus status)
		{
			InitializeThreadBase(status);
		}

		
		/// <summary>
		/// The operations required for pausing a service
		/// </summary>
		protected virtual void ExecutePauseThread()
		{
			// With no service set, both ServiceException and PauseFailed are raised. The start and
			// stop paths do the same.
			if (_itemToOperateOn != null)
			{
				//Notify client service is being paused
				OnServicePausing(EventArgs.Empty);
				Thread.Sleep(250);
				Application.DoEvents();

				//Pause the service if it allows it
				if (_itemToOperateOn.CanPauseAndContinue)
				{
					//Initiate the pause procedure
					try
					{
						_itemToOperateOn.Pause();
						_itemToOperateOn.WaitForStatus(ServiceControllerStatus.Paused,
													   this._twentySeconds);
					}
					catch
					{
						// The outcome is decided by the status after the Refresh below, since
						// Status is cached until then, not by this exception. A pause that
						// completes after the timeout can therefore raise both ServiceException
						// and ServicePaused.
						OnServiceException(EventArgs.Empty);
					}

					//Refresh the service state variables
					_itemToOperateOn.Refresh();
					
					//Check for whether or not we actually paused it
					if (_itemToOperateOn.Status == ServiceControllerStatus.Paused)
						OnServicePaused(EventArgs.Empty);
					else
						OnServicePauseFailed(EventArgs.Empty);

				}
				else
				{
					// A service that cannot pause and continue fails without a ServiceException.
					OnServicePauseFailed(EventArgs.Empty);
				}
			}
			else
			{
				//Notify subscribers of an exception
				OnServiceException(EventArgs.Empty);
				OnServicePauseFailed(EventArgs.Empty);
			}
		}

		/// <summary>
		/// The primary execution logic for starting the service, or continuing it when paused
		/// </summary>
		protected virtual void ExecuteStartThread()
		{
			Boolean startOk = false;

			if (_itemToOperateOn != null)
			{
				//Notify client service is starting
				OnServiceStarting(EventArgs.Empty);
				Thread.Sleep(250);
				Application.DoEvents();

				// A Disabled service reports StartFailed at once, with no ServiceException.
				if (_itemToOperateOn.StartupType != ServiceStartupType.Disabled)
				{
					startOk = CheckStartDependencies();

					//Start the service if dependencies are resolved; a paused service is continued
					if (startOk)
					{
						try 
						{
							// Start works only on a stopped service, so a paused one is resumed
							// with Continue instead.
							if (_itemToOperateOn.Status == ServiceControllerStatus.Paused)
								_itemToOperateOn.Continue();
							else
								_itemToOperateOn.Start();
							_itemToOperateOn.WaitForStatus(ServiceControllerStatus.Running, 
														   this._twentySeconds);
						} 
						catch
						{
							OnServiceException(EventArgs.Empty);
						}

						//Refresh the service state variables
						_itemToOperateOn.Refresh();
						
						//Set notification
						if (_itemToOperateOn.Status == ServiceControllerStatus.Running)
							OnServiceStarted(EventArgs.Empty);
						else
							OnServiceStartFailed(EventArgs.Empty);
					}
					else
						OnServiceStartFailed(EventArgs.Empty);
				}
				else
					OnServiceStartFailed(EventArgs.Empty);
			}
			else
			{
				//Notify subscribers of an exception
				OnServiceException(EventArgs.Empty);
				OnServiceStartFailed(EventArgs.Empty);
			}
		}

		/// <summary>
		/// The primary execution logic for stopping the service
		/// </summary>
		protected virtual void ExecuteStopThread()
		{
			Boolean stopOk = false;

			if (_itemToOperateOn != null)
			{
				//Notify client service is being stopped
				OnServiceStopping(EventArgs.Empty);
				Thread.Sleep(250);
				Application.DoEvents();

				//Ok to proceed with stopping the service?
				if (_itemToOperateOn.CanStop)
				{
					stopOk = CheckStopDependencies();
					//Start the stop procedure if dependencies are resolved
					if (stopOk)
					{
						try 
						{
							_itemToOperateOn.Stop();
							_itemToOperateOn.WaitForStatus(ServiceControllerStatus.Stopped, 
														   this._twentySeconds);
						} 
						catch
						{
							OnServiceException(EventArgs.Empty);
						}

						//Recheck the status of the service
						_itemToOperateOn.Refresh();
					
						if (_itemToOperateOn.Status == ServiceControllerStatus.Stopped)
							OnServiceStopped(EventArgs.Empty);
						else
							OnServiceStopFailed(EventArgs.Empty);
					}
					else
						OnServiceStopFailed(EventArgs.Empty);
				}
				else
					OnServiceStopFailed(EventArgs.Empty);
			}
			else
			{
				//Notify subscribers of an exception
				OnServiceException(EventArgs.Empty);
				OnServiceStopFailed(EventArgs.Empty);
			}
		}

		
		/// <summary>
		/// Starts the appropriate worker thread to execute the final status change action
		/// </summary>
		/// <param name="status">The status the service should reach.</param>
		public virtual void BeginServiceOperation(ServiceControllerStatus status)
		{
			// A Thread can be started only once, so each call builds a new one.
			InitializeThreadBase(status);
			this._executionThread.Start();
		}


		/// <summary>
		/// If an operation is being performed, this command will wait for the threaded operation to complete
		/// </summary>
		public virtual void EndServiceOperation()
		{
			// Polls every 100 ms and pumps messages, so a UI thread can wait here without
			// freezing. Returns at once if nothing was started.
			while (this._executionThread != null && this._executionThread.IsAlive)
			{
				Thread.Sleep(100);
				Application.DoEvents();
			}
		}

		/// <summary>
		/// Aborts the ongoing management operation
		/// </summary>
		public virtual void AbortOperation()
		{
			// Any exception from Abort is ignored, and the field is cleared regardless. From here
			// on Executing reports false, even if the thread has not ended.
			if (this._executionThread != null && this._executionThread.IsAlive)
			{
				try 
				{
					this._executionThread.Abort();
				}
				catch {}
			}
			this._executionThread = null;
		}

		#endregion

		#region Private/Internal dependency method behavior

		/// <summary>
		/// Checks the dependent services to determine if starting this service can proceed, otherwise it notifies the callers
		/// the operation was cancelled by the user who refused to attempt to activate dependent services.
		/// </summary>
		/// <returns>True if the service may be started.</returns>
		private Boolean CheckStartDependencies()
		{
			Boolean startState = false;
			DependentEventArgs e = null;

			//Check dependencies first
			if (_itemToOperateOn.ServicesDependedOn.Length > 0)
			{
				// Stays true only if every dependency is already running, in which case no event
				// is raised. A service with no dependencies at all gets true from the else below.
				startState = true;

				foreach(ServiceController svc in this._itemToOperateOn.ServicesDependedOn)
					startState = (svc.Status == ServiceControllerStatus.Running) ? startState : false;

				if (!startState)
				{
					e = new DependentEventArgs(_itemToOperateOn.ServicesDependedOn);
					OnDependentServicesAffected(e);
					
					// The handler's answer decides. False abandons the start without touching the
					// dependencies.
					startState = e.ContinueOperation;
 
					//If we can continue, trigger the services depended on to start;
					//any failure clears startState
					if (startState)
					{
						// Dependencies that are not running are started in array order, each with
						// its own 20 s limit. A failure clears the result, but the rest are still
						// tried.
						foreach(ServiceController svc in this._itemToOperateOn.ServicesDependedOn)
						{
							if (svc.Status != ServiceControllerStatus.Running)
							{
								try
								{
									svc.Start();
									svc.WaitForStatus(ServiceControllerStatus.Running, 
													  this._twentySeconds);
								}
								catch 
								{
									startState = false;
								}
							}
						}
					}

					e.Dispose();
				}
			}
			else
				startState = true;

			return startState;
		}

		/// <summary>
		/// Checks the services that depend on this service to determine if this service stop operation can actually proceed,
		/// otherwise it notifies the caller that the operation was invalidated, after, of course, the user decides to cancel
		/// the activities due to trying to stop services potentially needed by dependent services.
		/// </summary>
		/// <returns>True if the service may be stopped.</returns>
		private Boolean CheckStopDependencies()
		{
			Boolean stopState = false;
			DependentEventArgs e = null;

			//Check dependencies first
			if (_itemToOperateOn.DependentServices.Length > 0)
			{
				stopState = true;
				foreach(ServiceController svc in this._itemToOperateOn.DependentServices)
					stopState = (svc.Status == ServiceControllerStatus.Stopped) ? stopState : false;

				// If all dependents are already stopped, no event is raised. Otherwise the handler
				// is asked, and if it agrees, each running dependent is stopped first; each
				// failure clears the result.
				if (!stopState)
				{
					e = new DependentEventArgs(_itemToOperateOn.DependentServices);
					OnDependentServicesAffected(e);

					stopState = e.ContinueOperation;

					//If we can continue, trigger the dependent services to stop;
					//any failure clears stopState
					if (stopState)
					{
						foreach(ServiceController svc in this._itemToOperateOn.DependentServices)
						{
							if (svc.Status != ServiceControllerStatus.Stopped)
							{
								try
								{
									svc.Stop();
									svc.WaitForStatus(ServiceControllerStatus.Stopped, 
													  this._twentySeconds);
								}
								catch 
								{
									stopState = false;
								}
							}
						}
					}

					e.Dispose();
				}
			}
			else
				stopState = true;

			return stopState;
		}


		/// <summary>
		/// Prepares the thread for operation
		/// </summary>
		/// <param name="status">The status the service should reach.</param>
		private void InitializeThreadBase(System.ServiceProcess.ServiceControllerStatus status)
		{
			//Create the thread approriately
			switch (status)
			{
				// Every ServiceControllerStatus value maps to one of three operations. Each
				// pending state maps to the operation that leads to its settled state.
				case ServiceControllerStatus.PausePending:
				case ServiceControllerStatus.Paused:
				
					this._executionThread = new System.Threading.Thread(new ThreadStart(ExecutePauseThread));
					break;

				case ServiceControllerStatus.Stopped:
				case ServiceControllerStatus.StopPending:
					this._executionThread = new System.Threading.Thread(new ThreadStart(ExecuteStopThread));
					break;


				case ServiceControllerStatus.StartPending:
				case ServiceControllerStatus.Running:
				case ServiceControllerStatus.ContinuePending:
					this._executionThread = new System.Threading.Thread(new ThreadStart(ExecuteStartThread));
					break;
			}

			this._executionThread.IsBackground = true;
			// Names the thread "<ServiceName> Operation". A new thread is made on each call, so
			// the name is set only once per thread.
			if (this._itemToOperateOn != null)
				this._executionThread.Name = this._itemToOperateOn.ServiceName + " Operation";
			// Runs above the Normal priority used by the list thread in MultiServiceWorker.
			this._executionThread.Priority = ThreadPriority.AboveNormal;
		}

		#endregion

	}
}
