namespace BradeNor.Network.Cnr
{
	/// <summary>
	/// Handles the event raised when a CNR object reports a protocol error.
	/// </summary>
	public delegate void CnrErrorEventHandler(object sender, CnrErrorEventArgs e);
}
