namespace BradeNor.Network.Cnr
{
	/// <summary>
	/// Handles the event raised when a step of an authentication has occurred.
	/// </summary>
	public delegate void CnrAuthenticationEventHandler(object sender, CnrAuthenticationEventArgs e);
}
