using System;
using System.IO;

namespace BradeNor.Security {
	/// <remarks>By default the underlying raw data values are set as nulls and can be instantiated by first instantiating the memory if necessary, and then converting the raw data into it.</remarks>
	/// <summary>
	/// <c>CryptographicResult</c> is the class that is used to pass cryptographic results back from the <c>AiCryptography</c> class to be consumed by the client for publishing or conversion.  In a state of normal operation, the method will return success and have an instantiated raw data value.
	/// </summary>
	/// <seealso cref="BradeNor.AiThreadResult"></seealso>
	public class CryptographicResult: DisposableObjectBase {

		#region Fields

		/// <summary>
		/// The fields are public and back the properties one to one, so writing to either has the
		/// same effect.
		/// </summary>
		public bool _success;
		public Stream _resultData;
		public Exception _lastException;
		/// <summary>
		/// Success and ResultType are set separately. The parameterless constructor gives Success
		/// false together with ResultType Success.
		/// </summary>
		public CryptographicResultType _resultType = CryptographicResultType.Success;

		#endregion
		
		#region Constructors

		/// <summary>
		/// This constructor initializes all properties to the default values and their default status. Instantiation may be necessary on some resources if they are to be used by a calling client.
		/// </summary>
		public CryptographicResult(): base() {}


		/// <summary>
		/// This constructor will instatiate the <see cref="CryptographicResult"/> class with the specified stream set for the <see cref="CryptographicResult.ResultData"/> resource.  The operation of the engine will be consiered a <c>Success</c>.
		/// </summary>
		public CryptographicResult(Stream resultData): base() {
			// The stream is kept by reference, not copied. Its position and lifetime stay with the
			// caller.
			this._resultData = resultData;
			this._success = true;
			this._resultType = CryptographicResultType.Success;
			this._lastException = null;
		}


		/// <summary>
		/// This constructor will instatiate the <see cref="CryptographicResult"/> class with the specified exception value. The <see cref="CryptographicResult.ResultData"/> property will remain null and the <see cref="CryptographicResult.ResultType"/> property will be <c>UnknownException</c>.
		/// </summary>
		public CryptographicResult(Exception lastException): base() {
			// UnknownException is used when only the exception is known.
			this._resultType = CryptographicResultType.UnknownException;
			this._resultData = null;
			this._success = false;
			this._lastException = lastException;
		}
		
		
		/// <summary>
		/// This constructor will instantiate the class with the provided result type and exception. The default value for the <see cref="CryptographicResult.ResultData"/> property is null.
		/// </summary>
		public CryptographicResult(CryptographicResultType resultType,Exception lastException): base() {
			this._resultType = resultType;
			this._resultData = null;
			this._success = false;
			this._lastException = lastException;
		}


		/// <summary>
		/// This constructor will instantiate the class with the provided success value, exception, and stream.
		/// </summary>
		public CryptographicResult(bool success,CryptographicResultType resultType,Stream resultData): base() {
			// The success flag is taken as given; it is not derived from resultType.
			this._success = success;
			this._resultData = resultData;
			this._lastException = null;
			this._resultType = resultType;
		}


		/// <summary>
		/// This constructor will instantiate the class with the provided success value, exception, and stream and exception.
		/// </summary>
		public CryptographicResult(bool success,CryptographicResultType resultType,Stream resultData,Exception lastException): base() {
			this._success = success;
			this._resultData = resultData;
			this._lastException = lastException;
			this._resultType = resultType;
		}

		#endregion Constructors

		protected override void Dispose(bool disposing) {
			if (base.Disposed == false) {
				// There is nothing to release when disposing. The stream is only dropped, not
				// closed, so its owner must close it.
				if (disposing == true) {
				}
			}
			this._resultData = null;
			this._lastException = null;
			base.Dispose(disposing);
		}

		#region Properties

		/// <summary>
		/// Retrieves the type of result that was encountered during the process. A result type is always returned.
		/// </summary>
		public CryptographicResultType ResultType {
			get {
				return this._resultType;
			}
			set {
				this._resultType = value;
			}
		}


		/// <summary>
		/// Indicates whether or not the cryptography operation was successful.
		/// </summary>
		public bool Success {
			get {
				return this._success;
			}
			set {
				this._success = value;
			}
		}


		/// <summary>
		/// If the cryptography operation was successful then of one of the success types, this stream contains the results of the decryption or encryption operation.  If the operation was not successful, this stream will be empty.
		/// </summary>
		public Stream ResultData {
			get {
				return this._resultData;
			}
			set {
				this._resultData = value;
			}
		}


		/// <summary>
		/// This property contains the last exception that was thrown during the cryptographic operation and failed.  In the case of a <see cref="CryptographicResult.Success"/> value, this value is returned as null.
		/// </summary>
		public Exception LastException {
			get {
				return this._lastException;
			}
			set {
				this._lastException = value;
			}
		}
		#endregion

		#region Methods

		/// <summary>
		/// Clears all contents of this class and sets it back to an uninitialized state.
		/// </summary>
		public void Clear() {
			this._lastException = null;
			// Clear sets None, which differs from the parameterless constructor's Success.
			this._resultType = CryptographicResultType.None;
			this._resultData = null;
			this._success = false;
		}

		#endregion Methods
	}
}
