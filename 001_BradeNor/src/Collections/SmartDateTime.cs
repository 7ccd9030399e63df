using System;

namespace BradeNor.Collections
{
	/// <summary>
	/// A date and time held by a SmartDateTimeCollection.
	/// </summary>
	public class SmartDateTime
	{
		public SmartDateTime(DateTime value)
		{
			Value = value;
		}

		public DateTime Value { get; set; }
	}
}
