/*
 * Two internal classes with no state, each having only a parameterless constructor.
 */
namespace BradeNor.Network.CnR
{
	class CnrStream
	{
		public CnrStream()
		{
		}
	}

	class CnrResponseList
	{
		public CnrResponseList()
		{
		}
	}
}
