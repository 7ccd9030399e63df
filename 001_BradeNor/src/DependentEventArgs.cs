/*
 * Event data listing services as ServiceControllerEx items, plus a ContinueOperation flag that
 * starts false and can be set by a handler. The array and single-controller constructors copy only
 * each ServiceName into new items. The collection constructor keeps the caller's collection
 * itself.
 */
using System;
using BradeNor.SysTools;
using System.ServiceProcess;

namespace BradeNor
{
	public sealed class DependentEventArgs : EventArgs, IDisposable
	{
        private ServiceControllerExCollection _listOfDepedents;
		private Boolean _continue;

		public DependentEventArgs()
		{
			_listOfDepedents = new ServiceControllerExCollection();
		}

		public DependentEventArgs(ServiceController serviceController)
		{
			_listOfDepedents = new ServiceControllerExCollection();
			// A null controller throws NullReferenceException on ServiceName. An empty array in
			// the next constructor gives an empty list.
			_listOfDepedents.Add(new ServiceControllerEx(serviceController.ServiceName));
		}

		public DependentEventArgs(ServiceController[] servicesList)
		{
			_listOfDepedents = new ServiceControllerExCollection();
			foreach (ServiceController controller in servicesList)
			{
				_listOfDepedents.Add(new ServiceControllerEx(controller.ServiceName));
			}
		}

		public DependentEventArgs(ServiceControllerExCollection servicesList)
		{
			_listOfDepedents = servicesList;
		}

		/// <summary>
		/// Disposes the held collection, including one passed to the collection constructor, so
		/// that caller's collection is disposed too.
		/// </summary>
		public void Dispose()
		{
            if (_listOfDepedents != null) 
                _listOfDepedents.Dispose();

			_listOfDepedents = null;
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// The finalizer leaves the collection alone: it is managed, and a collection the caller
		/// handed in may still be in use.
		/// </summary>
		~DependentEventArgs()
		{
		}

        public ServiceControllerExCollection DependentServices
		{
			get { return _listOfDepedents; }
		}

		public Boolean ContinueOperation
		{
			get { return _continue; }
			set { _continue = value; }
		}
	}
}
