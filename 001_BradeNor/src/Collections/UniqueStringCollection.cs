using System;
using System.Collections.Specialized;

namespace BradeNor.Collections {

	/// <summary>
	/// The <c>UniqueStringCollection</c> class contains one or more string objects that represent unique items. Any attempt to add the same string to the list will be ignored. The comparison ignores case.
	/// </summary>
	[Serializable] public sealed class UniqueStringCollection : StringCollection {

		#region Constructors

		/// <summary>
		/// Initializes an instance of the <c>UniqueStringCollection</c> class.
		/// </summary>
		public UniqueStringCollection(): base() {}


		/// <summary>
		/// Initializes an instance of the <c>UniqueStringCollection</c> class and parses the specified string using the provided delimiter.
		/// </summary>
		/// <remarks>If the delimiter is more than one character long, quotes will not be used.</remarks>
		public UniqueStringCollection(string itemToParse,string delimiter) : base() {
			this.AddRange(new StringCollection(itemToParse,delimiter));
		}


		/// <summary>
		/// Initializes an instance of the <c>UniqueStringCollection</c> class and sets the maximum capacity to the specified value.
		/// </summary>
		public UniqueStringCollection(int capacity) : base(capacity) {}

		#endregion Constructors

		#region Methods

		/// <summary>
		/// Adds the specified unique string to the current collection. If the string already exists, it will not be added and the method will return <c>-1</c> which is outside the normal index options.
		/// </summary>
		public int Add(string newValue) {
			// This hides the base Add rather than overriding it. Items added through a base-typed
			// reference, AddRange(string[]) or Parse are not checked for duplicates.
			int index = -1;

			// The comparison ignores case, so "A" and "a" are one item.
			foreach (string item in this) if (string.Compare(item,newValue,true) == 0) return index;
			index = base.Add(newValue);
			return index;
		}


		/// <summary>
		/// Adds the range of strings to the contents. Only unique strings are added to the collection. Duplicates are silently discarded.
		/// </summary>
		public void AddRange(System.Collections.Specialized.StringCollection items) {
			// Each item goes through the checked Add. Duplicates already in the source are dropped
			// after their first copy.
			foreach (string item in items)
				//Add each string, not the entire collection
				this.Add(item);
		}
		#endregion Methods
	}
}
