using System;
using System.Net.Sockets;

using BradeNor;
using Obsaria.Network.Sockets;

namespace BradeNor.Network.Cnr
{
	#region Cnr Common Interfaces
	/// <summary>
	/// Command Base class used for CNR (Command and Response) as an object model to handle a variety
	/// of network communications. 
	/// </summary>
	public abstract class CnrCommandBase : CnrObjectBase
	{
		#region Private Members
		/// <summary>
		/// Handlers are combined and removed under a lock on this instance, so subscribers added or
		/// removed from different threads at the same time are not lost.
		/// </summary>
		private EventHandler StartExecuteEvent;

		private EventHandler CompleteExecuteEvent;

		private int _commandTypeValue = 0;

		private CnrCommandParameterCollection _parameters = null;
		#endregion

		/// <summary>
		/// Invoked when the command has started to process the outgoing command and data received
		/// if the communications is intended to be part of a communications session.
		/// </summary>
		public event EventHandler StartExecute
		{
			add
			{
				lock (this)
				{
					StartExecuteEvent = (EventHandler)System.Delegate.Combine(StartExecuteEvent, value);
				}
			}
			remove
			{
				lock (this)
				{
					StartExecuteEvent = (EventHandler)System.Delegate.Remove(StartExecuteEvent, value);
				}
			}
		}

		/// <summary>
		/// Invoked when the command has completed the process of handling the outgoing command and data received
		/// if the communications is intended to be part of a communications session.
		/// </summary>
		public event EventHandler CompleteExecute
		{
			// Same locking scheme as StartExecute, so both events can be changed from any thread.
			add
			{
				lock (this)
				{
					CompleteExecuteEvent = (EventHandler)System.Delegate.Combine(CompleteExecuteEvent, value);
				}
			}
			remove
			{
				lock (this)
				{
					CompleteExecuteEvent = (EventHandler)System.Delegate.Remove(CompleteExecuteEvent, value);
				}
			}
		}

		#region Constructors/Destructors
		/// <summary>
		/// Initializes a new instance of the CnrCommandBase object.
		/// </summary>
		public CnrCommandBase(string commandName) : base()
		{
			// The command owns its parameter collection: it is created here and disposed with the
			// command.
			Name = commandName;
			_parameters = new CnrCommandParameterCollection();
		}

		/// <summary>
		/// Initializes a new instance of the CnrCommandBase object.
		/// </summary>
		/// <param name="commandName"></param>
		/// <param name="commandValue"></param>
		public CnrCommandBase(string commandName, int commandValue) : base()
		{
			Name = commandName;
			_parameters = new CnrCommandParameterCollection();
			_commandTypeValue = commandValue;
		}

		/// <summary>
		/// The parameter collection is disposed only on an explicit Dispose. The reference is
		/// dropped in both paths, so Parameters returns null afterwards.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (!Disposed && disposing)
			{
				if (_parameters != null)
				{
					_parameters.Dispose();
				}
			}

			_parameters = null;

			base.Dispose(disposing);
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// Gets the collection of parameters associated with this command object.
		/// </summary>
		public CnrCommandParameterCollection Parameters
		{
			get {return _parameters;}
		}

		/// <summary>
		/// Gets or sets the value of the command.  This requires that the values and names of the
		/// internet commands be defined and set within the interface definition elsewhere.  It is
		/// however an easier method to set the command type opossed to setting the Command Name.
		/// </summary>
		public int CommandValue
		{
			get {return _commandTypeValue;}
			set {_commandTypeValue = value;}
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Executes an activity of this command.  This method should always return a valid response.</summary>
		public abstract CnrResponseBase Execute();

		/// <summary>
		/// Executes an activity of this command where the Command object is cast appropriately based on
		/// the execution context item's reference type.
		/// </summary>
		/// <param name="executionContextItem"></param>
		/// <returns></returns>
		public abstract CnrResponseBase Execute(object executionContextItem);
 
		/// <summary>
		/// Raises the StartExecute event.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnStartExecute(EventArgs e)
		{
			// With no subscribers, raising the event does nothing.
			EventHandler handler = StartExecuteEvent;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		/// <summary>
		/// Raises the CompleteExecute event.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnCompleteExecute(EventArgs e)
		{
			EventHandler handler = CompleteExecuteEvent;
			if (handler != null)
			{
				handler(this, e);
			}
		}		

		/// <summary>
		/// Clears the Command object's internal smart variables in case the object should be reused to save resources.
		/// </summary>
		public override void Clear()
		{
			// Clear resets the value to 0 and the name to empty. It keeps the same parameter
			// collection instance and only empties it, so a reused command needs no new
			// collection.
			_commandTypeValue = 0;
			if (_parameters != null)
			{
				_parameters.Clear();
			}
			Name = string.Empty;
		}

		/// <summary>
		/// Renders the command to a string without any rendering logic being applied.
		/// </summary>
		/// <returns></returns>
		protected abstract string RenderCommand();

		/// <summary>
		/// Renders the command to a string based on the CnrDataRenderer specified.
		/// </summary>
		/// <param name="renderer"></param>
		/// <returns></returns>
		protected abstract string RenderCommand(CnrDataRendererBase renderer);

		/// <summary>
		/// Parses the originally provided data based on the CnrDataParser instance provided.
		/// </summary>
		/// <param name="parser"></param>
		/// <param name="originalData"></param>
		protected abstract void ParseCommand(CnrDataParserBase parser, string originalData);
		#endregion
	}
	#endregion

	#region Socket Specific CNR Implementations
	/// <summary>
	/// Summary description for CnrSocketCommand.
	/// </summary>
	public abstract class CnrSocketsCommandBase : CnrCommandBase
	{
		#region Private Members
		/// <summary>
		/// The client is only referenced, not owned: Dispose drops the reference without disposing
		/// the client.
		/// </summary>
		private SocketsClient _client = null;
		#endregion

		#region Constructors/Destructors
		public CnrSocketsCommandBase(SocketsClient client, string commandName) : base(commandName)
		{
			_client = client;
		}

		public CnrSocketsCommandBase(SocketsClient client, string commandName, int commandValue) : base(commandName, commandValue)
		{
			_client = client;
		}

		protected override void Dispose(bool disposing)
		{
			_client = null;
			base.Dispose(disposing);
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// Gets the client that is to executed this command.
		/// </summary>
		protected SocketsClient Client
		{
			get {return _client;}
		}
		#endregion
	}
	#endregion
}
