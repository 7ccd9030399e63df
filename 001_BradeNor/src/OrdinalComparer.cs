/*
 * Compares strings by ordinal character codes and can ignore case by lowercasing both sides first.
 * Compare, Equals(string, string) and GetHashCode(string) share that rule, so strings equal under
 * it also hash alike.
 */
using System;

namespace BradeNor
{
    [Serializable]
    public sealed class OrdinalComparer : StringComparer
    {
        private bool _ignoreCase;

        public OrdinalComparer(bool ignoreCase)
        {
            _ignoreCase = ignoreCase;
        }

        public override int Compare(string x, string y)
        {
            int result = 0;

            // A null string sorts before any non-null string, and the same reference, including
            // two nulls, compares as 0.
            if (object.ReferenceEquals(x, y)) result = 0;
            else if (x == null ) result = -1;
            else if (y == null) result = 1;
            else if (_ignoreCase)
            {
                // With ignoreCase set, "Abc" and "aBC" both become "abc", so they compare as 0.
                result = string.CompareOrdinal(x.ToLower(), y.ToLower());
            }
            else result = string.CompareOrdinal(x, y);

            return result;
        }
        public override bool Equals(object obj)
        {
            OrdinalComparer comparer = null;
            bool result = false;

            comparer = obj as OrdinalComparer;
            if (comparer != null ) result = (this._ignoreCase == comparer._ignoreCase);

            return result;
        }

        public override bool Equals(string x, string y)
        {
            bool result = false;

            result = object.ReferenceEquals(x, y);

            if (result == false)
            {
                // Null against non-null, or a length mismatch, gives false before any ordinal
                // comparison runs.
                if (x == null || y == null) result = false;
                else if (x.Length != y.Length ) result = false;
                else if( _ignoreCase ) result = (string.CompareOrdinal(x.ToLower(), y.ToLower()) == 0);
                else result = (string.CompareOrdinal(x, y) == 0);
            }

            return result;
        }

        public override int GetHashCode()
        {
            Type thisType = this.GetType();
            string name = thisType.Name;
            int hash = 0;

            hash = name.GetHashCode();
            // Inverting the bits gives case-sensitive and case-insensitive comparers different
            // hashes, matching Equals, which compares only this flag.
            if (_ignoreCase == false) hash = ~hash;

            return hash;
        }
        public override int GetHashCode(string obj)
        {
            int hash = 0;

            // Unlike Compare and Equals, a null string throws here instead of producing a value.
            if (obj == null) throw new ArgumentNullException("obj");

            if (_ignoreCase) hash = obj.ToLower().GetHashCode();
            else hash = obj.GetHashCode();

            return hash;
        }
    }

}
