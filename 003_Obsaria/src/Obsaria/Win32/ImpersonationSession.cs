using BradeNor;

namespace Obsaria.Win32
{
	/// <summary>
	/// The session a data actor keeps for connecting under another user's identity. Nothing in
	/// the library opens one, so it holds no identity and closing it ends nothing.
	/// </summary>
	public sealed class ImpersonationSession : DisposableObjectBase
	{
		public ImpersonationSession() : base()
		{
		}

		/// <summary>
		/// Ends the session, if one is open; it may be called any number of times.
		/// </summary>
		public void CloseSession()
		{
		}
	}
}
