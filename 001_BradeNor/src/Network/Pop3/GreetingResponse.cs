/*
 * Models a POP3 greeting reply. The parsing hooks are empty, so parsing never changes the state.
 * Rendering writes the text that Pop3Renderer.RenderErrorCode gives for the positive response code
 * the object holds.
 */
using BradeNor.Network.Cnr;

namespace BradeNor.Network.Pop3
{
    public sealed class GreetingResponse : CnrResponseBase
    {
        // ***************************************
        // * Private Members
        // ***************************************
        private PositiveResponseCode _responseCode;
        private string _customPop3GreetingText;

        public GreetingResponse()
            : base(string.Empty)
        {
            // Created once here and disposed by Dispose, so the response owns it.
            _responseCode = new PositiveResponseCode();
        }

        protected override void Dispose(bool disposing)
        {
            //#######################################################
            //#######################################################

            if ((Disposed == false) && (disposing == true))
            {
                //#### Release all Managed Objects
                if (_responseCode != null)
                    _responseCode.Dispose();
            }

            _responseCode = null;
            _customPop3GreetingText = null;
            //#### WARNING MUST HAVE
            base.Dispose(disposing);
        }

        public string CustomGreetingText
        {
            get { return _customPop3GreetingText; }
            set { _customPop3GreetingText = value; }
        }


        protected override CnrDataParserBase CreateParserInstance()
        {
            return new Pop3Parser();
        }

        protected override CnrDataRendererBase CreateRendererInstance()
        {
            return new Pop3Renderer();
        }

        /// <summary>
        /// Any data passed in is ignored, so parsing never changes the held code or text.
        /// </summary>
        protected override void ParseContent(string originalData)
        {
            //There is no content to parse really
        }

        public override void Clear()
        {
            base.Clear();
            // After Clear the greeting text reads as empty, while a new instance starts with null.
            _customPop3GreetingText = string.Empty;
        }

        protected override string RenderResponse()
        {
            // A new Pop3Renderer is made for each call, independent of CreateRendererInstance.
            return RenderResponse(new Pop3Renderer());
        }

        protected override string RenderResponse(CnrDataRendererBase renderer)
        {
            // Any renderer that is not a Pop3Renderer throws InvalidCastException here.
            Pop3Renderer pop3Renderer = (Pop3Renderer)renderer;
            
            return pop3Renderer.RenderErrorCode(_responseCode);
        }

        protected override void ParseResponse(CnrDataParserBase parser, string originalData)
        {
        }
    }
}
