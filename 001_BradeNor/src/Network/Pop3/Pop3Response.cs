using System;

using BradeNor.Network.Cnr;

namespace BradeNor.Network.Pop3
{
	/// <summary>
	/// Represents a response returned by a pop3 server.
	/// </summary>
	public class Pop3Response : CnrResponseBase
	{
		#region Private Data ----------------------------------------------

		private CnrErrorCode<string> _responseCodeInstance;
		private Pop3Parser _parser;

		#endregion


		#region Construction and Destruction ------------------------------

		/// <summary>
		/// Default constructor.  Simply calls the base class constructor.
		/// </summary>
		public Pop3Response() 
			: base(string.Empty)
		{
			// With no response text to parse, the response is given a positive code, but Success
			// and ResponseData keep whatever the base class gives them.
			_responseCodeInstance = new PositiveResponseCode();
		}

		/// <summary>
		/// Constructor.  Uses the base class constructor.
		/// </summary>
		/// <param name="responseText">Text of response from the pop3 server.</param>
		public Pop3Response(string responseText) : base(responseText)
		{
			// Parsing happens in the constructor, so Success and ResponseData are set as soon as
			// the object exists.
			ParseContent(responseText);
		}

		/// <summary>
		/// Releases all resources used by the object.
		/// </summary>
		/// <param name="disposing">Flag notifying whether to release managed resources or not</param>
		protected override void Dispose(bool disposing)
		{
			if((!Disposed) && disposing)
			{
				if(_responseCodeInstance != null)
					_responseCodeInstance.Dispose();
			}
			_responseCodeInstance = null;
			base.Dispose(disposing);
		}

		#endregion


		#region Public Methods --------------------------------------------

		/// <summary>
		/// Resets the object to it's base state
		/// </summary>
		public override void Clear()
		{
			base.Clear();
		}

		/// <summary>
		/// Renders pop3 server response content into data as a string
		/// Uses the default Pop3 renderer
		/// </summary>
		protected override string RenderResponse()
		{
            return RenderResponse(new Pop3Renderer());
        }

		/// <summary>
		/// Renders pop3 server response content into data as a string
		/// Uses the renderer provided
		/// </summary>
		protected override string RenderResponse(CnrDataRendererBase renderer)
		{
			// The cast throws InvalidCastException if a renderer other than a Pop3Renderer is
			// passed.
			Pop3Renderer asRenderer = (Pop3Renderer) renderer;
			return asRenderer.RenderErrorCode(_responseCodeInstance);
		}

		#endregion


		#region Protected Methods -----------------------------------------

		/// <summary>
		/// Parses pop3 server response information.
		/// </summary>
		/// <param name="parser">the parser object to use.</param>
		/// <param name="originalData">data to parse.</param>
		protected override void ParseResponse(CnrDataParserBase parser, string originalData)
		{
			// do nothing at this level
		}

		/// <summary>
		/// Interface to the constructor for creating a Pop3 parser instance.
		/// </summary>
		/// <returns>a new instance of a Pop3 parser.</returns>
		protected override CnrDataParserBase CreateParserInstance() 
		{
			return new Pop3Parser();
		}

		/// <summary>
		/// Interface to the constructor for creating a Pop3 renderer instance.
		/// </summary>
		/// <returns>a new instance of a Pop3 renderer.</returns>
		protected override CnrDataRendererBase CreateRendererInstance()
		{
			return new Pop3Renderer();
		}

		/// <summary>
		/// Parses Pop3 server response information.
		/// </summary>
		/// <param name="originalContent">data to parse.</param>
		protected override void ParseContent(string originalContent)
		{
			string[] parts = null;

			_parser = new Pop3Parser();
			parts = _parser.ParseProtocolDataIntoParts(originalContent);
			// Only "+OK" in any letter case counts as success; every other status, including an
			// empty one, is treated as negative.
			if(parts[0].ToLower() == "+ok")
			{
				_responseCodeInstance = new PositiveResponseCode();
				Success = true;
			}
			else
			{
				Success = false;
				_responseCodeInstance = new NegativeResponseCode();
			}

			// Reads the second part without checking its length, so the parser must return at
			// least two parts or this throws.
			ResponseData = parts[1];
		}

		#endregion
	}
}
