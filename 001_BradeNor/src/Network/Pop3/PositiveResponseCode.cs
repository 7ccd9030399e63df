namespace BradeNor.Network.Pop3 {
	/// <summary>
	/// This class is an implementation of the <see cref="BradeNor.Network.Cnr.CnrErrorCode{T}"/> class that is used by the POP3 client and server protocol to return the <c>+OK</c> response from the server. This class stores all pertinent information internally and the client can simply test to make sure the response equals this class's <see cref="PositiveResponseCode.Value"/> as listed.
	/// </summary>
	public sealed class PositiveResponseCode: BradeNor.Network.Cnr.CnrErrorCode<string> {

		#region Constants

		/// <summary>
		/// The POP3 positive status indicator is sent as the response code.
		/// </summary>
		private const string TEXT = "+OK";

		#endregion Constants

		#region Constructors

		/// <summary>
		/// Instantiates the class as an Obsaria Mail POP3 Positive Response Code. This constructor internally sets the response code to the specified value.
		/// </summary>
		public PositiveResponseCode() : base(TEXT) {
		}

		#endregion Constructors

		#region Methods

		/// <summary>
		/// Clears the contents of this object and resets it to an empty code and description.
		/// </summary>
		public override void Clear() {
			// The base Clear sets the code to null, so a cleared instance no longer holds "+OK".
			base.Clear();
		}


		/// <summary>
		/// Renders this object using the POP3 renderer into a pure string.
		/// </summary>
		public override string Render() {
			// A new Pop3Renderer is made on every call. A rendering failure returns "" through the
			// base method.
			return base.Render(new Pop3Renderer());
		}

		#endregion Methods
	}
}
