namespace BradeNor.Network.Cnr
{
	/// <summary>
	/// Defines the responsibilities of an object supporting custom formatting.
	/// </summary>
	public abstract class CnrDataRendererBase
	{
		/// <summary>
		/// Obtains the rendered text format of a CNR error code
		/// </summary>
		/// <param name="errorCode">The error code to render.</param>
		/// <returns>The rendered text.</returns>
		public abstract string RenderErrorCode(IErrorCode errorCode);
		
		/// <summary>
		/// Renders the text value for an error code received from a target host.
		/// </summary>
		/// <param name="rawFormat">The raw error code value.</param>
		/// <returns>The rendered text.</returns>
		public abstract string RenderErrorCodeValue(string rawFormat);
		
		/// <summary>
		/// Renders the text equivalent value of a CNR command parameter
		/// </summary>
		/// <param name="parameter">The parameter to render.</param>
		/// <returns>The rendered text.</returns>
		public abstract string RenderParameter(CnrCommandParameterBase parameter);
		
		/// <summary>
		/// Renders the value of a CNR response error code and data values
		/// </summary>
		/// <param name="responseInstance">The response to render.</param>
		/// <returns>The rendered text.</returns>
		public abstract string RenderResponse(CnrResponseBase responseInstance);

	}
}
