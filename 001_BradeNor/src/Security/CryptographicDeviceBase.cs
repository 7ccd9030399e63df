using System;

using BradeNor.Collections;

namespace BradeNor.Security
{
	/// <summary>
	/// Defines a common interface for implementing and working with cryptographic
	/// or other data-processing devices that can perform high-speed mathmatical 
	/// conversions on an array of bytes (for example AES / Rijndael encryption or 
	/// SHA1 encryption or SHA-2/Rijndael hashing functions).
	/// </summary>
	public abstract class CryptographicDeviceBase : DisposableObjectBase
	{
		#region Events
		/// <summary>
		/// Occurs when an encryption attempt fails.
		/// </summary>
		public event EventHandler EncryptionFailure;

		/// <summary>
		/// Occurs when a decryption attempt fails.
		/// </summary>
		public event EventHandler DecryptionFailure;

		/// <summary>
		/// Occurs when the cryptographic device needs to access the keyset.
		/// </summary>
		public event KeyRequestEventHandler KeyRequest;

		/// <summary>
		/// Occurs when a cryptographic operation is about to start.
		/// </summary>
		public event EventHandler OperationStart;

		/// <summary>
		/// Occurs when a cryptographic operation is trying to report current status.
		/// </summary>
		public event  ProgressEventHandler OperationUpdate;

		/// <summary>
		/// Occurs when a cryptographic operation is complete.
		/// </summary>
		public event EventHandler OperationComplete;
		#endregion

		#region Instance Members (Private)
		/// <summary>
		/// Stores a reference to the last cryptographic operation used, if any.
		/// </summary>
		private CryptographicOperation _lastOperation;
		#endregion

		#region Constructors
		/// <summary>
		/// Prepares a new instance of the CryptographicDeviceBase class.
		/// </summary>
		protected CryptographicDeviceBase()
		{
			// A virtual call made from the base constructor runs the derived override before the
			// derived constructor body, so the override cannot rely on fields set there.
			SetAlgorithmType();
		}

		#endregion

		#region Instance Members (Overridable, Public)
		/// <summary>
		/// Gets a Boolean value indicating if the current cryptographic device 
		/// can perform encryption operations.
		/// </summary>
		public abstract Boolean CanEncrypt
		{ get; }

		/// <summary>
		/// Gets a Boolean value indicating if the current cryptographic device 
		/// can perform decryption operations.
		/// </summary>
		public abstract Boolean CanDecrypt
		{ get; }
		#endregion

		#region Instance Members (Overridable, Protected)
		/// <summary>
		/// When overridden in a derived class, this should tell the subsequent 
		/// class instances what algorithm types it can handle.
		/// </summary>
		protected abstract void SetAlgorithmType();

		/// <summary>
		/// When overridden in a derived class, this routine should perform 
		/// an encryption operation using the derived class' cryptographic algorithm 
		/// against the passed CryptographicOperation.InuptData.
		/// </summary>
		protected abstract bool DoEncrypt(CryptographicOperation operation);

		/// <summary>
		/// When overridden in a derived class, this routine should perform 
		/// a decryption operation using the derived class' cryptographic algorithm 
		/// against the passed CryptographicOperation.InuptData.
		/// </summary>
		protected abstract bool DoDecrypt(CryptographicOperation operation);
		#endregion

		#region Instance Members (Protected Virtual)
		/// <summary>
		/// Disposes of associated resources.
		/// </summary>
		/// <param name="disposing">True when disposing managed resources.</param>
		protected override void Dispose(bool disposing)
		{
			if(!this.Disposed && disposing)
			{
				// The base class owns the last operation and disposes it with the device.
				if(_lastOperation != null) _lastOperation.Dispose();
			}
			_lastOperation = null;
			base.Dispose(disposing);
		}

		/// <summary>
		/// Raises the CryptographicDevice.EncryptionFailure event.
		/// </summary>
		/// <param name="e">
		/// The event parameters.
		/// </param>
		protected virtual void OnEncryptionFailure(EventArgs e)
		{
			// The handler is read twice, so a handler removed on another thread between the check
			// and the call can cause a null reference.
			if(this.EncryptionFailure != null) this.EncryptionFailure(this, e);
		}

		/// <summary>
		/// Raises the CryptographicDevice.DecryptionFailure event.
		/// </summary>
		/// <param name="e">
		/// The event parameters.
		/// </param>
		protected virtual void OnDecryptionFailure(EventArgs e)
		{
			if(this.DecryptionFailure != null) this.DecryptionFailure(this, e);
		}

		/// <summary>
		/// Raises the CryptographicDevice.KeyRequest event.
		/// </summary>
		/// <param name="e">
		/// The event parameters.
		/// </param>
		protected virtual void OnKeyRequest(KeyRequestEventArgs e)
		{
			if(this.KeyRequest != null) this.KeyRequest(this, e);
		}

		/// <summary>
		/// Raises the CryptographicDevice.OperationStart event.
		/// </summary>
		/// <param name="e">
		/// The event parameters.
		/// </param>
		protected virtual void OnOperationStart(EventArgs e)
		{
			if(this.OperationStart != null) this.OperationStart(this, e);
		}

		/// <summary>
		/// Raises the CryptographicDevice.OperationUpdate event.
		/// </summary>
		/// <param name="e">
		/// The event parameters.
		/// </param>
		protected virtual void OnOperationUpdate(ProgressEventArgs e)
		{
			if(this.OperationUpdate != null) this.OperationUpdate(this, e);
		}

		/// <summary>
		/// Raises the CryptographicDevice.OperationComplete event.
		/// </summary>
		/// <param name="e">
		/// The event parameters.
		/// </param>
		protected virtual void OnOperationComplete(EventArgs e)
		{
			if(this.OperationComplete != null) this.OperationComplete(this, e);
		}
		#endregion

		#region Instance Members (Protected)
		/// <summary>
		/// Assigns a new value to the current operation status.
		/// </summary>
		/// <param name="message">The current operation status string.</param>
		/// <param name="percentComplete">The percentage of complete (0-100).</param>
		protected void SetCurrentStatus(string message, int percentComplete)
		{
			ProgressEventArgs eventArgs = null;

			eventArgs = new ProgressEventArgs(message, percentComplete);
			this.OnOperationUpdate(eventArgs);
			eventArgs = null;
		}
		#endregion

		#region Instance Members (Public)
		/// <summary>
		/// Clears all resources currently being used by this device in memory.
		/// </summary>
		public virtual void Clear()
		{
			if(_lastOperation != null)	_lastOperation.Clear();
		}

		/// <summary>
		/// Type of cryptographic algorithm supported by this cryptography device.
		/// </summary>
		public CryptographicAlgorithm Algorithm 
		{
			// The stored algorithm starts as None until SetAlgorithmType assigns it.
			get { return _supportedType; } 
			protected set { _supportedType = value; }
		}

		/// <summary>
		/// Performs a cryptographic operation containing the relevant information on the input 
		/// data as well as details about how the cryptographic operation should be performed.
		/// </summary>
		/// <param name="operation">
		/// The cryptographic operation to be performed.
		/// </param>
		/// <returns>
		/// True if the operation succeeded or false if there was a problem during operation.
		/// </returns>
		/// <exception cref="InvalidAlgorithmException">
		/// Thrown if the cryptographic device does not support the requested algorithm.
		/// </exception>
		public virtual bool PerformOperation(CryptographicOperation operation)
		{
			bool success = false;

			// The algorithm check happens before the try block, so a mismatch throws rather than
			// returning false.
			if(operation.Algorithm != _supportedType) throw new InvalidAlgorithmException();

			try
			{
                // We call the next layer in our framework primitives 
                // architecture to actually handle cryptographic work
				if(operation.OperationType == CryptographicOperationType.Encrypt)
					success = this.DoEncrypt(operation);
				else
					success = this.DoDecrypt(operation);
			}
			catch(Exception e)
			{
				success = false;
				operation.Result.Success = false;
				operation.Result.ResultType = CryptographicResultType.UnknownException;
				operation.Result.LastException = e;
			}
			return success;
		}
		#endregion

		#region Variable Declarations (private, shared)
		/// <summary>
		/// The cryptographic algorithm supported by this device.
		/// </summary>
		private CryptographicAlgorithm _supportedType = CryptographicAlgorithm.None;
		#endregion
	}
}
