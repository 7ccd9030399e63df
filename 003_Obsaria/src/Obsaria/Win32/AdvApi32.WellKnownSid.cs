#region Using Directives

using System.Security.Principal;

#endregion

namespace Obsaria.Win32
{
	public sealed partial class AdvApi32
	{
		/// <summary>
		/// Returns the string form of a well-known SID, such as "S-1-1-0" for WorldSid. The
		/// domain SID is needed only by the domain-relative types and may be null otherwise.
		/// </summary>
		public static string AdvCreateWellKnownSid(WellKnownSidType sidType, SecurityIdentifier domainSid)
		{
			// The framework's SecurityIdentifier builds the SID that Win32 CreateWellKnownSid does.
			SecurityIdentifier sid = new SecurityIdentifier(sidType, domainSid);
			return sid.Value;
		}
	}
}
