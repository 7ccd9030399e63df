namespace BradeNor.Network.Cnr {
	/// <summary>
	/// The <c>CnrErrorCode</c> can be used for Command and Request response classes. Both of these forms require a response code to be sent and since not every application uses the exact same response codes, a template basis is provided to ensure that each set of error codes is returned in a similar way. This allows your code and the client class to test the error codes and understand what each response code represents. In some cases you may also return further information in the open <see cref="CnrErrorCode{T}.Description"/> which provides human readable descriptions of errors or issues. Additional values are also provided to attach data to the response code if necessary.
	/// </summary>
    public class CnrErrorCode<T> : CnrObjectBase, IErrorCode {
        private T _errorCodeValue;
        private string _descriptionText;
        private object _relatedData;

        #region Constructors

        /// <summary>
        /// Instantiates the class with the specified error code.
        /// </summary>
        public CnrErrorCode(T errorCodeValue)
        {
            this._errorCodeValue = errorCodeValue;
			this._descriptionText = string.Empty;
			this._relatedData = null;
        }


		/// <summary>
		/// Instantiates the class with the specified error code and description.
		/// </summary>
		public CnrErrorCode(T errorCodeValue,string description) {
			this._errorCodeValue = errorCodeValue;
			this._descriptionText = description;
			this._relatedData = null;
		}


		#endregion Constructors

		protected override void Dispose(bool disposing) {
			if (base.Disposed == false) {
				// The code is reset only on the first Dispose. The description and related data
				// are dropped every time.
				this._errorCodeValue = default(T);
			}
			this._descriptionText = null;
			this._relatedData = null;

			base.Dispose(disposing);
		}

		#region Properties

		/// <summary>
        /// Gets or sets additional text describing the error code.
        /// </summary>
        public string Description {
            get {
                return this._descriptionText;
            }
            set {
                this._descriptionText = value;
            }
        }
 

        /// <summary>
        /// Gets or sets the error code value described by the class.
        /// </summary>
        public T ErrorCodeValue {
            get {
                return this._errorCodeValue;
            }
            set {
                this._errorCodeValue = value;
            }
        }


		/// <summary>
		/// Gets or sets an object that contains related data for the error code. An example of this would be to return a string with the name of an object that did not exist when an object not found exception was thrown.
		/// </summary>
		public object RelatedData {
			get {
				return this._relatedData;
			}
			set {
				this._relatedData = value;
			}
		}

		#endregion Properties

		#region Methods

		/// <summary>
		/// Clears the contents of this object and resets it to an empty code and description.
		/// </summary>
		public override void Clear() {
			// The base state is cleared before this class's own fields.
			base.Clear();
			this._descriptionText = string.Empty;
			this._errorCodeValue = default(T);
			this._relatedData = null;
		}


		/// <summary>
		/// Returns a pure <c>string</c> representation of this class. Uses the overriden <c>ToString()</c> method of the type <typeparamref name="T">T</typeparamref>. This method will not use any specific <see cref="CnrDataRendererBase"/> class to render the response code.
		/// </summary>
		public override string ToString() {
			System.Text.StringBuilder builder = null;

			builder = new System.Text.StringBuilder();
			// For a reference-type T, Clear sets the code to default(T), which is null and appends
			// nothing.
			builder.Append(this._errorCodeValue); // Append the error code value.

			// A code of "+OK" with the description "ready" gives "+OK ready". An empty or null
			// description adds no trailing space.
			if(!string.IsNullOrEmpty(this._descriptionText)) {
				builder.Append(" ");
				builder.Append(this._descriptionText);
			}

			return builder.ToString();
		}


		/// <summary>
		/// Returns a pure <c>string</c> representation of this class. Uses the overriden <c>ToString()</c> method of the type <typeparamref name="T">T</typeparamref>. This method will not use an instance of a <see cref="CnrDataRendererBase"/> class to render this object.
		/// </summary>
		public virtual string Render() {
			return this.ToString();
		}


		/// <summary>
		/// Returns a pure <c>string</c> representation of this class. Uses the overriden <c>ToString()</c> method of the type <typeparamref name="T">T</typeparamref>. This method will not use an instance of a <see cref="CnrDataRendererBase"/> class to render this object.
		/// </summary>
		public virtual string RenderErrorCodeValue() {
			return (this._errorCodeValue == null) ? string.Empty : this._errorCodeValue.ToString();
		}


		/// <summary>
		/// Uses the specified renderer to return a complete representation of the object using all supported types.
		/// </summary>
		public virtual string Render(CnrDataRendererBase renderer) {
			string result = string.Empty;
			try {
				// Any renderer failure, including a null renderer, is passed to
				// OnRenderingException, and "" is returned.
				result = renderer.RenderErrorCode(this);
            } catch(System.Exception e) {
                this.OnRenderingException(new ExceptionEventArgs(e));
			}
			return result;
		}


		/// <summary>
		/// Uses the specified renderer to return a rendered instance of the error code value only.
		/// </summary>
		public virtual string RenderErrorCodeValue(CnrDataRendererBase renderer) {
			string result = string.Empty;
			try {
				// The renderer receives only the code's string form, not this object; a null code
				// gives an empty string.
				result = renderer.RenderErrorCodeValue((this._errorCodeValue == null) ? string.Empty : this._errorCodeValue.ToString());
            } catch(System.Exception e) {
                this.OnRenderingException(new ExceptionEventArgs(e));
			}
			return result;
		}

		#endregion Methods

	}
}
