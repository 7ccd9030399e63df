/*
 * Holds DateTime values, keying each by the current item count as text.
 */
using System;

namespace BradeNor.Collections
{
    public class DateTimeCollection : GenericCollectionBase<DateTime>
    {
        protected override string GetKeyForObject(DateTime itemToGetKeyFor)
        {
            return Count.ToString();
        }
    }
}
