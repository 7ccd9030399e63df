namespace BradeNor.Network.Cnr
{
	/// <summary>
	/// Base class for command parameters.
	/// </summary>
	public abstract class CnrCommandParameterBase : CnrObjectBase
	{
		#region Parameter handling methods --------------------------------

		/// <summary>
		///	Render parameter using the default renderer 
		/// </summary>
		/// <returns>Generated parameter value ready to display/transmit</returns>
		protected abstract string RenderParameter();

		/// <summary>
		///	Render parameter using the renderer supplied
		/// </summary>
		/// <param name="renderer">Renderer to use for generating output</param>
		/// <returns>Generated parameter value ready to display/transmit</returns>
		protected abstract string RenderParameter(CnrDataRendererBase renderer);

		/// <summary>
		/// Parses CnrCommandParameter information.
		/// </summary>
		/// <param name="parser">parser to use during parse</param>
		/// <param name="originalData">data to parse</param>
		protected abstract void ParseParameter(CnrDataParserBase parser, string originalData);

		/// <summary>
		/// Validates data integrity inside the instance of the CnrCommandParameterBase
		/// </summary>
		/// <returns>true if valid, false if not</returns>
		protected abstract bool ValidateParameter();
		
		#endregion


		#region Construction / Destruction --------------------------------

		/// <summary>
		/// Protected constructor for derived classes
		/// </summary>
		/// <param name="parameterName">name of the parameter</param>
		protected CnrCommandParameterBase(string parameterName)
		{
			// Name is set before any derived constructor body runs, so derived classes can rely on
			// it being set during their own construction.
			Name = parameterName;
		}

		#endregion
	}
}
