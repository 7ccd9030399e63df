namespace BradeNor.IO
{
	/// <summary>
	/// The standard CRC-32 (polynomial 0xEDB88320) that zip files use.
	/// </summary>
	public class Crc32
	{
		private static readonly uint[] _table = CreateTable();
		private uint _crc;

		public Crc32()
		{
			Reset();
		}

		/// <summary>
		/// The CRC of the bytes given since the last Reset.
		/// </summary>
		public long Value
		{
			get { return _crc ^ 0xFFFFFFFFu; }
		}

		public void Reset()
		{
			_crc = 0xFFFFFFFFu;
		}

		public void Update(byte[] buffer)
		{
			foreach (byte b in buffer)
			{
				_crc = _table[(_crc ^ b) & 0xFF] ^ (_crc >> 8);
			}
		}

		private static uint[] CreateTable()
		{
			uint[] table = new uint[256];
			for (uint n = 0; n < 256; n++)
			{
				uint c = n;
				for (int k = 0; k < 8; k++)
				{
					c = ((c & 1) != 0) ? (0xEDB88320u ^ (c >> 1)) : (c >> 1);
				}
				table[n] = c;
			}
			return table;
		}
	}
}
