namespace BradeNor.Network.Cnr
{
	/// <summary>
	/// Handles the event raised when a validation rule fails.
	/// </summary>
	public delegate void CnrValidationErrorEventHandler(object sender, CnrValidationErrorEventArgs e);
}
