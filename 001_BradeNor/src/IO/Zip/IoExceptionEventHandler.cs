namespace BradeNor.IO.Zip
{
	/// <summary>
	/// Handles an event that carries IoExceptionEventArgs.
	/// </summary>
	public delegate void IoExceptionEventHandler(object sender, IoExceptionEventArgs e);
}
