namespace BradeNor.Network.Cnr
{
	/// <summary>
	/// Handles the event raised when an authentication needs credentials that were not given.
	/// </summary>
	public delegate void CnrAuthenticationRequiredEventHandler(object sender, CnrAuthenticationRequiredEventArgs e);
}
