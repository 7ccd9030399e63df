/*
 * Base for CNR objects that gives them five error events, covering protocol, validation,
 * rendering, parsing and implementation failures, and a protected virtual raiser for each.
 * CnrResponseBase builds on it, so its responses report problems through these events.
 */
using BradeNor.Tokenizers;

namespace BradeNor.Network.Cnr
{
	public abstract class CnrObjectBase : AiObjectBase
	{
		// events /////////////////////////////////////////////////////////////////////
		/// <summary>
		/// Raised to announce a CNR error.
		/// </summary>
		public event CnrErrorEventHandler ProtocolError;

		public event CnrValidationErrorEventHandler ValidationError;

		public event ExceptionEventHandler RenderingException;

		public event ExceptionEventHandler ParsingException;

		public event ExceptionEventHandler ImplementationException;

		// constructors ///////////////////////////////////////////////////////////////
		protected CnrObjectBase()
		{
		}

		// protected event methods ////////////////////////////////////////////////////
		protected virtual void OnProtocolError(CnrErrorEventArgs e)
		{
			// Each raiser checks for a null delegate, so with no subscriber the error is silently
			// dropped; an override must call the base method for subscribers to hear of it.
			if (ProtocolError != null)
				ProtocolError(this, e);
		}

		protected virtual void OnValidationError(CnrValidationErrorEventArgs e)
		{
			if (ValidationError != null)
				ValidationError(this, e);
		}

		protected virtual void OnRenderingException(ExceptionEventArgs e)
		{
			if (RenderingException != null)
				RenderingException(this, e);
		}

		protected virtual void OnParsingException(ExceptionEventArgs e)
		{
			if (ParsingException != null)
				ParsingException(this, e);
		}

		protected virtual void OnImplementationException(ExceptionEventArgs e)
		{
			if (ImplementationException != null)
				ImplementationException(this, e);
		}
	}
}
