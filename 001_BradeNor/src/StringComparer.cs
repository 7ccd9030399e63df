using System;
using System.Collections;
using System.Globalization;
using System.Runtime.InteropServices;

namespace BradeNor
{
	/// <summary>
	/// Abstract class that provides an encapsulation of the concepts surrounding string comparison operations and provides several
	/// methods to create a customized StringComparer instance.
	/// </summary>
	[Serializable, ComVisible(false)]
	public abstract class StringComparer : IComparer, IEqualityComparer
	{
		#region Private Members
		/// <summary>
		/// The invariant and ordinal comparers are shared single instances. The current-culture
		/// ones are built on each access and follow the current culture at the time of the call.
		/// </summary>
		private static StringComparer _invariantCulture = new CultureAwareComparer(CultureInfo.InvariantCulture, false);

		private static StringComparer _invariantCultureIgnoreCase = new CultureAwareComparer(CultureInfo.InvariantCulture, true);

		private static StringComparer _ordinal = new OrdinalComparer(false);

		private static StringComparer _ordinalIgnoreCase = new OrdinalComparer(true);
		#endregion
		
		#region Constructors/Destructors
		/// <summary>
		/// Constructs a new instance of the StringComparer class.
		/// </summary>
		protected StringComparer()
		{
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// Gets a StringComparer object based on the current culture.
		/// </summary>
		public static StringComparer CurrentCulture
		{
			get {return new CultureAwareComparer(CultureInfo.CurrentCulture, false);}
		}

		/// <summary>
		/// Gets a StringComparer object based on the current culture
		/// with case insensitivity.
		/// </summary>
		public static StringComparer CurrentCultureIgnoreCase
		{
			get {return new CultureAwareComparer(CultureInfo.CurrentCulture, true);}
		}

		/// <summary>
		/// Gets a StringComparer object based on the invariant culture.
		/// </summary>
		public static StringComparer InvariantCulture
		{
			get {return _invariantCulture;}
		}

		/// <summary>
		/// Gets a StringComparer object based on the invariant culture of the environment
		/// and case insensitivity.
		/// </summary>
		public static StringComparer InvariantCultureIgnoreCase
		{
			get {return _invariantCultureIgnoreCase;}
		}

		/// <summary>
		/// Gets a StringComparer object that performs a case-sensitive string comparison using
		/// the word comparison type of ordinal.
		/// </summary>
		public static StringComparer Ordinal
		{
			get {return _ordinal;}
		}

		/// <summary>
		/// Gets a StringComparer object that performs a case-insensitive string comparison using
		/// the word comparison type of ordinal.
		/// </summary>
		public static StringComparer OrdinalIgnoreCase
		{
			get {return _ordinalIgnoreCase;}
		}
		#endregion
		#region Methods
		/// <summary>
		/// Identical references, including two nulls, compare equal. Null sorts before any non-null
		/// value.
		/// </summary>
		public virtual int Compare(object x, object y)
		{
			int iResult = 0;
			string sX = string.Empty;
			string sY = string.Empty;

			sX = x as string;
			sY = y as string;

			// The objects are compared by reference, not by string content.
			if (x == y)
				iResult = 0;
			else if (x == null)
				iResult = -1;
			else if (y == null)
				iResult = 1;
			else
				iResult = Compare(sX, sY);

			return iResult;
		}

		/// <summary>
		/// Cretes a StringComparer based on the culture and ignore case.
		/// </summary>
		/// <param name="culture"></param>
		/// <param name="ignoreCase"></param>
		/// <returns></returns>
		public static StringComparer Create(CultureInfo culture, bool ignoreCase)
		{
			if (culture == null)
			{
				throw new ArgumentNullException("culture");
			}
			return new CultureAwareComparer(culture, ignoreCase);
		}

		/// <summary>
		/// Reference-equal values are equal. Otherwise the values are compared only when both are
		/// strings, so any non-string pair that is not the same object is unequal.
		/// </summary>
		public bool Equals(object x, object y)
		{
			string sX = string.Empty;
			string sY = string.Empty;
			bool bResult = false;

			sX = x as string;
			sY = y as string;

			bResult = (x == y);
			if (!bResult )
			{
				if (sX != null && sY != null)
					bResult = Equals(sX, sY);
			}

			return bResult;
		}

		/// <summary>
		/// Null throws. Strings are hashed by this comparer's rules; other objects use their own
		/// GetHashCode.
		/// </summary>
		public virtual int GetHashCode(object obj)
		{
			string sValue = null;
			int iResult = 0;

			if (obj == null)
			{
				throw new ArgumentNullException("obj");
			}

			sValue = obj as string;
			
			if (sValue != null)
				iResult = GetHashCode(sValue);
			else
				iResult = obj.GetHashCode();

			return iResult;
		}
		#endregion

		#region Abstract Methods
		public abstract int Compare(string x, string y);

		public abstract bool Equals(string x, string y);

		public abstract int GetHashCode(string obj);
		#endregion
	}

	/// <summary>
	/// Compares strings using the comparison rules of a specific culture.
	/// </summary>
	[Serializable]
	internal sealed class CultureAwareComparer : StringComparer
	{
		#region Private Members
		private CompareInfo _compareInfo;

		private bool _ignoreCase;
		#endregion

		#region Constructors/Destructors
		/// <summary>
		/// Constructs a new instance of the CultureAwareComparer class.
		/// </summary>
		/// <param name="culture"></param>
		/// <param name="ignoreCase"></param>
		internal CultureAwareComparer(CultureInfo culture, bool ignoreCase)
		{
			_compareInfo = culture.CompareInfo;
			_ignoreCase = ignoreCase;
		}
		#endregion

		#region Methods
		public override int Compare(string x, string y)
		{
			int iResult = 0;

			// ReferenceEquals also treats two nulls as equal. A single null sorts first.
			if (object.ReferenceEquals(x, y))
				iResult = 0;
			else if (x == null)
				iResult = -1;
			else if (y == null)
				iResult = 1;
			else
				iResult = _compareInfo.Compare(x, y, _ignoreCase ? CompareOptions.IgnoreCase : CompareOptions.None);

			return iResult;
		}

		public override bool Equals(object obj)
		{
			CultureAwareComparer comparer = null;
			bool bResult = false;

			comparer = obj as CultureAwareComparer;
			bResult = (comparer != null && _ignoreCase == comparer._ignoreCase && _compareInfo.Equals(comparer._compareInfo));

			return bResult;
		}

		public override bool Equals(string x, string y)
		{
			bool bResult = false;

			bResult = (Compare(x, y) == 0);

			return bResult;
		}

		public override int GetHashCode()
		{
			int iResult = 0;

			iResult = _compareInfo.GetHashCode();
			// Inverting the bits makes the ignore-case and case-sensitive comparers of one culture
			// hash differently. Example: 5 becomes -6.
			if (_ignoreCase)
				iResult = ~iResult;

			return iResult;
		}

		public override int GetHashCode(string obj)
		{
			int iResult = 0;

			if (obj == null)
			{
				throw new ArgumentNullException("obj");
			}

			// With ignoreCase, every string gets the same hash value, so strings differing only in
			// case hash alike and hashed lookups fall back on Equals.
			if (_ignoreCase)
				iResult = _compareInfo.GetHashCode();
			else
				iResult = obj.GetHashCode();

			return iResult;
		}
		#endregion
	}
}
