namespace BradeNor.IO
{
	/// <summary>
	/// The space on a drive, as IoDirectory.GetDiskFree describes its fields; all three are
	/// ulong.MaxValue for a drive that is not valid.
	/// </summary>
	public struct DiskFreeInfo
	{
		public ulong freeUserBytes;
		public ulong overallBytes;
		public ulong overallFreeBytes;
	}
}
