/*
 * Holds a named command parameter whose content has type T. Rendering and parsing are handed to
 * renderer and parser objects. Exceptions from either are reported through OnRenderingException or
 * OnParsingException instead of being thrown to the caller.
 */
namespace BradeNor.Network.Cnr {
	using System;

	using BradeNor;

	public class CnrCommandParameter<T> : CnrCommandParameterBase {
		#region "Private Fields"
		private T _dataContent;
		#endregion
		
		#region "Constructors"
		public CnrCommandParameter(string parameterName) : base(parameterName) {}
		public CnrCommandParameter(string parameterName, T dataContent) : base(parameterName) {this._dataContent = dataContent;}
		#endregion

		protected override void Dispose(bool disposing) {
			if (!base.Disposed && disposing) {
				this._dataContent = default(T);
			}
			base.Dispose(disposing);
		}

		#region "Public Methods"
		/// <summary>
		/// Gets or sets the object to be sent in the Content section of the command
		/// </summary>
		public T DataContent {
			get { return _dataContent; }
			set { _dataContent = value; }
		}
		#endregion	

		protected override string RenderParameter() {
			return string.Empty;
		}

		/// <summary>
		/// When the renderer throws, the event is raised and an empty string is returned.
		/// </summary>
		protected override string RenderParameter(CnrDataRendererBase renderer) {
			string retVal = string.Empty;

			try {
				retVal = renderer.RenderParameter(this);
			} catch (Exception e) {
				OnRenderingException(new ExceptionEventArgs(e));
			}
	
			return retVal;
		}

		protected override void ParseParameter(CnrDataParserBase parser, string originalData) {
			try	{
				this.Name = parser.GetParameterName(originalData);
				// The parser's value is cast to T, and a mismatched type throws inside this try.
				// In that case Name has already been updated while the content keeps its old
				// value.
				this._dataContent = (T) parser.GetParameterValue(originalData);
			}
			catch (Exception e) {
				OnParsingException(new ExceptionEventArgs(e));
			}
		}

		protected override bool ValidateParameter() {
			return false;
		}

		/// <summary>
		/// Resets only the content to default(T); the name is left unchanged.
		/// </summary>
		public override void Clear()
		{
			this._dataContent = default(T);
		}
	}
}
