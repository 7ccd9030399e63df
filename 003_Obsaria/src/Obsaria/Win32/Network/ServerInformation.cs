/*
 * Holds one enumerated machine as read-only values. The constructor takes the six record fields,
 * and the properties only return them, so a record never changes after enumeration.
 */
namespace Obsaria.Win32.Network
{
	/// <summary>
	/// One machine found by ServerEnumerator: the fields of the Win32 SERVER_INFO_101 structure.
	/// </summary>
	public sealed class ServerInformation
	{
		private string _name;
		private string _comment;
		private ServerType _type;
		private int _platformId;
		private int _versionMajor;
		private int _versionMinor;

		public ServerInformation(string name, string comment, ServerType type, int platformId, int versionMajor, int versionMinor)
		{
			_name = name;
			_comment = comment;
			_type = type;
			_platformId = platformId;
			_versionMajor = versionMajor;
			_versionMinor = versionMinor;
		}

		public string Name { get { return _name; } }
		public string Comment { get { return _comment; } }
		/// <summary>
		/// The raw SV_TYPE bits are cast, so Type may hold bits that have no ServerType name.
		/// </summary>
		public ServerType Type { get { return _type; } }
		public int PlatformId { get { return _platformId; } }
		public int VersionMajor { get { return _versionMajor; } }
		public int VersionMinor { get { return _versionMinor; } }
	}
}
