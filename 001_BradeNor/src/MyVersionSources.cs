namespace BradeNor
{
	/// <summary>
	/// The assembly whose version data a <see cref="MyVersion"/> reads.
	/// </summary>
	public enum MyVersionSources
	{
		/// <summary>The assembly that holds the MyVersion class.</summary>
		CurrentClassLibrary = 0,
		/// <summary>The assembly that called into the class.</summary>
		CallingAssembly = 1,
		/// <summary>The executable of the running process.</summary>
		CurrentExecutable = 2,
	}
}
