using System;
using BradeNor.Network.Cnr;

namespace BradeNor.Network.Pop3
{
	/// <summary>
	/// Provides the specialized routines for rendering protocol events with input, command, or output values.
	/// </summary>
	public sealed class Pop3Renderer:CnrDataRendererBase
	{
		/// <summary>
		/// Performs the appropriate action to render POP3 protocols
		/// </summary>
		/// <param name="errorCode">The error code to render.</param>
		/// <returns>The rendered text.</returns>
		public override string RenderErrorCode(IErrorCode errorCode)
		{
			// The status line: the code, then its description if there is one ("+OK ready").
			return errorCode.ToString();
		}
		

		/// <summary>
		/// Renders the text value for an error code received from a target host.
		/// </summary>
		/// <param name="rawFormat">The raw error code value.</param>
		/// <returns>The raw value unchanged.</returns>
		public override string RenderErrorCodeValue(string rawFormat)
		{
			return rawFormat;
		}

		/// <summary>
		/// Renders a command option
		/// </summary>
		/// <param name="parameter">The parameter to render.</param>
		/// <returns>An empty string.</returns>
		public override string RenderParameter(CnrCommandParameterBase parameter)
		{
			// POP3 parameters are not rendered; every parameter yields an empty string.
			return String.Empty;
		}

		/// <summary>
		/// Renders a server response
		/// </summary>
		/// <param name="responseInstance">The response to render.</param>
		/// <returns>The response code followed by the response data.</returns>
		public override string RenderResponse(CnrResponseBase responseInstance)
		{
			System.Text.StringBuilder sb = null;

			sb = new System.Text.StringBuilder();

			// The code stands alone when there is no data. Otherwise it is the code, one space,
			// then the data, with no trailing space.
			sb.Append(responseInstance.ResponseCode.ToString());
			if (responseInstance.ResponseData != null && responseInstance.ResponseData.Length > 0)
			{
				sb.Append(" ");
				sb.Append(responseInstance.ResponseData);				
			}
			return sb.ToString();
		}

		/// <summary>
		/// Maps a command to its POP3 keyword. Any value without a case below yields an empty
		/// string, so callers can test for that.
		/// </summary>
		public string RenderPop3Command(Pop3Commands command)
		{
			string stringOption = String.Empty;

			switch (command)
			{
				case Pop3Commands.Noop:
					stringOption = "NOOP";
					break;
				case Pop3Commands.Pass:
					stringOption = "PASS";
					break;
				case Pop3Commands.Quit:
					stringOption = "QUIT";
					break;
				case Pop3Commands.User:
					stringOption = "USER";
					break;
				case Pop3Commands.Stat:
					stringOption = "STAT";
					break;
				default:
					stringOption = "";
					break;
			}
			return stringOption;
		}
	}
}
