using System;
using System.Threading;
using System.Windows.Forms;
using System.ServiceProcess;


namespace BradeNor.SysTools
{
	/// <summary>
	/// Performs a service operation on a list of services, one after another, on a worker thread.
	/// </summary>
	public sealed class MultiServiceWorker : SingleServiceWorker
	{
		#region "Event and Delegate Declarations"

		public event ProgressEventHandler ProgressUpdate;

		#endregion

		#region Variable Declarations

		private ServiceControllerExCollection _itemList;
		private System.Threading.Thread _executionThread;
		private System.ServiceProcess.ServiceControllerStatus _desiredStatus = System.ServiceProcess.ServiceControllerStatus.Running;
		private bool _cancelOp;

		#endregion

		#region Constructor/Destructor

		/// <summary>
		/// Creates a worker for the services in the specified array.
		/// </summary>
		/// <param name="serviceList">The services to operate on.</param>
		public MultiServiceWorker(ServiceControllerEx[] serviceList):base(null)
		{
			// The base starts with no service. Each service is set through BaseSetService as the
			// loop reaches it. A null array throws here.
			_itemList = new ServiceControllerExCollection();

			foreach(ServiceControllerEx service in serviceList)
			{
				_itemList.Add(service);
			}
		}

		public MultiServiceWorker(ServiceControllerExCollection serviceList):base(null)
		{
			_itemList = new ServiceControllerExCollection();

			// Walks the passed collection with its own cursor, which is left at the end
			// afterwards.
			serviceList.MoveFirst();
			while (serviceList.Eof == false)
			{
				_itemList.Add(serviceList.Value);
				serviceList.MoveNext();
			}
		}

		/// <summary>
		/// Disposes the service list and releases the references held by the worker. A running
		/// operation is left to finish and keeps them.
		/// </summary>
		/// <param name="disposing">True when called from Dispose.</param>
		protected override void Dispose(bool disposing)
		{
			if (!Executing)
			{
				if (base.Disposed == false && disposing)
				{
					if (this._itemList != null)
						this._itemList.Dispose();
				}

				_executionThread = null;
				_itemList = null;
			}

			base.Dispose (disposing);
		}
		#endregion

		#region Access Methods

		/// <summary>
		/// Hides the base property. This one tracks the list thread, while the base one tracks the
		/// current service's thread.
		/// </summary>
		public new Boolean Executing
		{
			get
			{
				return (_executionThread != null && _executionThread.IsAlive);
			}
		} 

		/// <summary>
		/// Checked only between services, so the current service's operation finishes first.
		/// </summary>
		public Boolean Cancel
        {
            get
            {
                return _cancelOp;
            }
            set
            {
                _cancelOp = value;
            }
        }
		#endregion

		#region Thread wrappers

		/// <summary>
		/// Prepares the thread for operation
		/// </summary>
		/// <param name="status">The status the services should reach.</param>
		protected override void InitializeThread(System.ServiceProcess.ServiceControllerStatus status)
		{
			// Reset here so that a Cancel from an earlier run does not stop this one.
			_cancelOp = false;
			this._executionThread = new Thread(new ParameterizedThreadStart(ExecuteManagerThread));
			this._executionThread.IsBackground = true;
			this._executionThread.Priority = ThreadPriority.Normal;
			_desiredStatus = status;
		}

		/// <summary>
		/// Runs the requested operation on each service in turn, reporting progress.
		/// </summary>
		/// <param name="status">Not used; the desired status is set by InitializeThread.</param>
		private void ExecuteManagerThread(object status)
		{
			ProgressEventArgs e = null;
			Int32 serviceCount = 0;
			Int32 loopCount = 0;

			e = new ProgressEventArgs();
			serviceCount = this._itemList.Count;
		
			//Iterate through the specified service list and initiate the operations requested
			while (loopCount < serviceCount && !_cancelOp)
			{
				e.Status = this._itemList[loopCount].DisplayName;
				// Progress is reported before each service: with 4 services it goes 0, 25, 50, 75,
				// then 100 at the end. It is raised on the worker thread, so handlers that touch
				// controls must marshal to the UI thread.
				e.PercentComplete = (Int32) (((Single) loopCount / (Single) serviceCount) * 100);
				this.OnProgressUpdate(e);

				//Set the working service
				base.BaseSetService(this._itemList[loopCount]);
				// The base. calls use the single-service versions, which build their thread with
				// InitializeThreadBase rather than the override here.
				base.BeginServiceOperation(_desiredStatus);

				//Hold on 'til it is done
				base.EndServiceOperation();

				loopCount++;
			}

			// Reported even after a Cancel, and it is the only report when the list is empty.
			e.Status = "Complete.";
			e.PercentComplete = 100;

			this.OnProgressUpdate(e);
		}

		#endregion

		#region Progress event handler
		/// <summary>
		/// Raises the ProgressUpdate event.
		/// </summary>
		/// <param name="e">The progress data.</param>
		private void OnProgressUpdate(ProgressEventArgs e)
		{
			if (ProgressUpdate != null) ProgressUpdate(this, e);
		}

		#endregion

		/// <summary>
		/// Starts the worker thread that operates on the whole service list.
		/// </summary>
		/// <param name="status">The status the services should reach.</param>
		public override void BeginServiceOperation(ServiceControllerStatus status)
		{
			InitializeThread(status);
			this._executionThread.Start();
		}

		/// <summary>
		/// Waits for the operation on the whole service list to complete.
		/// </summary>
		public override void EndServiceOperation()
		{
			while (this._executionThread != null && this._executionThread.IsAlive)
			{
				Thread.Sleep(100);
				Application.DoEvents();
			}
		}
	}
}
