/*
 * Offers a one-argument AdvCreateWellKnownSid that passes a null SecurityIdentifier to its
 * two-argument overload.
 */
#region Using Directives

using System.Security.Principal;

#endregion

namespace Obsaria.Win32
{
	public sealed partial class AdvApi32
	{
		public static string AdvCreateWellKnownSid(WellKnownSidType sidType)
		{
			return AdvCreateWellKnownSid(sidType, (SecurityIdentifier)null);
		}

		private AdvApi32() { }
	}
}
