/*
 * Declares the stateless parsing contract for the Cnr layer: text to command and response objects,
 * data into parts, and parameter names and values. All of it is left to subclasses.
 */
namespace BradeNor.Network.Cnr
{
	public abstract class CnrDataParserBase
	{
		protected CnrDataParserBase()
		{
		}

		public abstract CnrCommandBase ParseProtocolCommandString( string originalCommandString );
		public abstract CnrResponseBase ParseProtocolResponseString( string originalResponseString );

		public abstract string[] ParseProtocolDataIntoParts( string originalDataString );
		public abstract string GetParameterName( string originalParameterData );
		public abstract object GetParameterValue( string originalParameterData );
	}
}
