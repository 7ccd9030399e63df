

/*
 * Holds one response's raw text and numeric code, and turns text into fields and back through
 * abstract parse and render hooks. Each constructor creates the renderer and parser first and then
 * parses the given text at once, so ParseContent can rely on Renderer and Parser. Because these
 * abstract calls run inside the base constructor, a subclass's overrides run before that
 * subclass's own constructor body has set anything.
 */
namespace BradeNor.Network.Cnr
{
	public abstract class CnrResponseBase : CnrObjectBase
	{
		private CnrDataParserBase _parserInstance;
		private CnrDataRendererBase _rendererInstance;
		private int _responseTypeValue;
		private string _responseData;
		private bool _success;

		// abstract methods ///////////////////////////////////////////////////////////
		protected abstract CnrDataParserBase CreateParserInstance();
		protected abstract CnrDataRendererBase CreateRendererInstance();
		protected abstract string RenderResponse();
		protected abstract string RenderResponse(CnrDataRendererBase renderer);
		protected abstract void ParseContent(string originalData);
		protected abstract void ParseResponse(CnrDataParserBase parser, string originalData);

		//constructors /////////////////////////////////////////////////////
		public CnrResponseBase(string responseData)
		{
			_rendererInstance = CreateRendererInstance();
			_parserInstance = CreateParserInstance();

			_responseData = responseData;
			ParseContent(_responseData);
		}

		public CnrResponseBase(string responseData, int responseCode)
		{
			_rendererInstance = CreateRendererInstance();
			_parserInstance = CreateParserInstance();

			_responseData = responseData;
			_responseTypeValue = responseCode;
			ParseContent(_responseData);
		}

		protected override void Dispose(bool disposing)
		{
			// The renderer and parser are dropped, not disposed.
			_rendererInstance = null;
			_parserInstance = null;
			_responseData = null;

			base.Dispose (disposing);
		}

		// public properties //////////////////////////////////////////////////////////
		public string ResponseData
		{
			get{return _responseData;}
			set{_responseData = value;}
		}
 
		public int ResponseCode
		{
			get{return _responseTypeValue;}
			set{_responseTypeValue = value;}
		}

		public bool Success
		{
			get{return _success;}
			set{_success = value;}
		}

		protected CnrDataRendererBase Renderer
		{
			get{return _rendererInstance;}
		}

		protected CnrDataParserBase Parser
		{
			get{return _parserInstance;}
		}

		// public methods //////////////////////////////////////////////////////
		public override void Clear()
		{
			// Success, the parser and the renderer are left as they are.
			_responseTypeValue = 0;
			_responseData = string.Empty;
		}

		public virtual string Render()
		{
			return RenderResponse();
		}

		public virtual void Parse(string originalText)
		{
			// Parses the given text without storing it in ResponseData.
			ParseContent(originalText);
		}
	}
}
