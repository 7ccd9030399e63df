namespace BradeNor.Network.Pop3
{
    /// <summary>
    /// This class identifies a failed response code
    /// </summary>
    public sealed class NegativeResponseCode : Cnr.CnrErrorCode<string> 
    {
        /// <summary>
        /// Default response text.
        /// </summary>
        private const string TEXT = "-ERR";

        /// <summary>
        /// Constructor
        /// </summary>
        public NegativeResponseCode() : base(TEXT)
        {
        
        }

        

        /// <summary>
        /// Clear out this message
        /// </summary>
        public override void Clear()
        {
            base.Clear();
        }

        /// <summary>
        /// Renders this message
        /// </summary>
        public override string Render()
        {
            // The base holds the POP3 failure marker "-ERR", and the POP3 renderer turns it into
            // the reply text.
            return base.Render(new Pop3Renderer());
        }
        
    }
}
