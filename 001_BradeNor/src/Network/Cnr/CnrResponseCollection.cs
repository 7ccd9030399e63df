/*
 * Internal class with no fields and only an empty constructor.
 */
namespace BradeNor.Network.CnR
{
	internal class CnrResponseCollection
	{
		public CnrResponseCollection()
		{
		}
	}
}
