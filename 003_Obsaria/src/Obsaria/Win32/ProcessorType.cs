namespace Obsaria.Win32
{
	/// <summary>
	/// The PROCESSOR_ values of the Win32 SYSTEM_INFO dwProcessorType field.
	/// </summary>
	public enum ProcessorType
	{
		Intel386 = 386,
		Intel486 = 486,
		IntelPentium = 586,
		IntelIa64 = 2200,
		Amd64 = 8664
	}
}
