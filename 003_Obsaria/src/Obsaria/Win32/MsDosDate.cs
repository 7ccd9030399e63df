namespace Obsaria.Win32
{
	/// <summary>
	/// An MS-DOS date and time pair, as zip headers store them.
	/// </summary>
	/// <remarks>
	/// Date: bits 9-15 years since 1980, bits 5-8 month, bits 0-4 day.
	/// Time: bits 11-15 hours, bits 5-10 minutes, bits 0-4 seconds divided by two.
	/// </remarks>
	public struct MsDosDate
	{
		private ushort _date;
		private ushort _time;

		/// <summary>
		/// Gets/Sets the packed MS-DOS date
		/// </summary>
		public ushort Date
		{
			get { return _date; }
			set { _date = value; }
		}

		/// <summary>
		/// Gets/Sets the packed MS-DOS time
		/// </summary>
		public ushort Time
		{
			get { return _time; }
			set { _time = value; }
		}
	}
}
