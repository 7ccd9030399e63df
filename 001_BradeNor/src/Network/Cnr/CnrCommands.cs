/*
 * Declares four internal CNR helper classes, each with only an empty public constructor and no
 * fields or other members.
 */
using BradeNor;
using BradeNor.Threading;

namespace BradeNor.Network.CnR
{
	internal class CnrValicationRuleCollection
	{
		public CnrValicationRuleCollection()
		{
		}
	}

	internal class CnrStreamWriter
	{
		public CnrStreamWriter()
		{
		}
	}

	internal class CnrStreamReader
	{
		public CnrStreamReader()
		{
		}
	}

	internal class CnrCommandList
	{
		public CnrCommandList()
		{
		}
	}
}
