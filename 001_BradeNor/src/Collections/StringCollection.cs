using System;
using System.Collections;
using System.Xml.Serialization;

namespace BradeNor.Collections {

	/// <summary>
	/// The <c>StringCollection</c> class contains one or more string objects that represent items. Unlike the .NET Framework collection that the <c>StringCollection</c> inherits from, this class is an indexible class. That includes a current location property that can be used to move through the contents of the class like a <see cref="System.Collections.Queue"/> class.
	/// </summary>
	public class StringCollection: System.Collections.Specialized.StringCollection, IDisposable, IClearable, INamedInstance {

		#region Events

		public event EventHandler NameChanged;

		#endregion Events

		#region Fields

		private string _name = string.Empty;
		/// <summary>
		/// -1 means there is no current item. MoveFirst, MoveNext, MovePrevious, MoveLast, Value
		/// and Eof all share this cursor.
		/// </summary>
		private int _location = -1;

		#endregion Fields

		#region Constructors

		/// <summary>
		/// Initializes an instance of the <c>StringCollection</c> class.
		/// </summary>
		public StringCollection(): base() {}


		/// <summary>
		/// Initializes an instance of the <c>StringCollection</c> class and parses the specified string using the provided delimiter.
		/// </summary>
		/// <remarks>If the delimiter is more than one character long, quotes will not be used.</remarks>
		public StringCollection(string text,string delimiter): base() {
			this.Parse(text,delimiter);
		}


		/// <summary>
		/// Initializes an instance of the <c>StringCollection</c> class and adds the specified string array to the contents.
		/// </summary>
		public StringCollection(string[] data): base() {
			this.AddRange(data);
		}


		/// <summary>
		/// Initializes an instance of the <c>StringCollection</c> class with the specified size and sets all contents to the empty constructor value.
		/// </summary>
		public StringCollection(int capacity): base() {
			this.CreateEmptyContent(capacity);
		}


		/// <summary>
		/// Initializes an instance of the <c>StringCollection</c> class and adds the contents of the provided container to the contents.
		/// </summary>
		public StringCollection(BradeNor.Collections.StringCollection data): base() {
			this.AddRange(data);
		}

		#endregion Constructors

		#region Destructors & Dispose Methods

		/// <summary>
		/// Disposes of all of the internal resources within the class.
		/// </summary>
		protected virtual void Dispose(bool disposing) {
			// Dispose only empties the list and the name. The collection can still be filled again
			// afterwards.
			this.Clear();
			this._name = null;
			GC.SuppressFinalize(this);
		}


		/// <summary>
		/// Releases all internal resources.
		/// </summary>
		public virtual void Dispose() {
			this.Dispose(true);
		}


		~StringCollection() {
			// The finalizer runs the same Clear as Dispose.
			this.Dispose(false);
		}

		#endregion Destructors & Dispose Methods

		#region Properties
	
		/// <summary>
		/// Get or sets the value at the specified index.
		/// </summary>
		public string this[int index] {
			get {
				if (index >= 0 && index < this.Count) {
					// This indexer hides the base one. An out-of-range index returns "" here, but
					// calls made through the base type still throw.
					return base[index];
				} else return string.Empty;
			}
			set {
				if (index >= 0 && index < this.Count) {
					base[index] = value;
				}
			}
		}


		/// <summary>
		/// The name of the collection used to index by name when a collection of collections is used. The setting of this property does not in any way validate the uniqueness of the name.
		/// </summary>
		public string Name {
			get {
				return this._name;
			}
			set {
				this._name = value;
			}
		}


		/// <summary>
		/// Returns the value of the current location within the collection. This is an alias for the indexer when using a -1 index.
		/// </summary>
		public string Value {
			get {
				// Outside the list, Value reads as "" and writes are ignored.
				if (this._location > -1 && this._location < this.Count) {
					return base[this._location];
				} else return string.Empty;
			}
			set {
				if (this._location > -1 && this._location < this.Count) {
					base[this._location] = value;
				}
			}
		}


		/// <summary>
		/// Indicates if the current queue has navigated past the end of the queue, either by using the <see cref="StringCollection.MoveNext"/> method when on the last item or using the <see cref="StringCollection.MovePrevious"/> method when on the first item.
		/// </summary>
		public bool Eof {
			get {
				// Eof is true before MoveFirst, on an empty list, and after moving off either end.
				// In all these cases the cursor is -1.
				if (this._location == this.Count || this._location == -1) return true;
				else return false;
			}
		}

		#endregion Properties

		#region Event Handlers

		public void OnNameChanged(EventArgs e) {
			if (this.NameChanged != null) this.NameChanged(this,e);
		}

		#endregion

		#region Methods

		/// <summary>
		/// Adds a range of strings.
		/// </summary>
		public virtual void AddRange(BradeNor.Collections.StringCollection data) {
			base.AddRange(data.ToArray());
		}


		/// <summary>
		/// Copies the contents of the provided container to this one.
		/// </summary>
		public virtual void Copy(BradeNor.Collections.StringCollection itemToCopy) {
			this.Clear();
			this.AddRange(itemToCopy);
		}


		/// <summary>
		/// Creates an emtpy content of the specified size and initializes all values to the .NET framework definition.
		/// </summary>
		public void CreateEmptyContent(int size) {
			string[] data = null;

			data = new string[size];
			// Initialize does nothing for a string array, so every added item is null.
			data.Initialize(); // Initializes the collection to its default values.
			base.AddRange(data);
			data = null;
		}

		
		/// <summary>
		/// Moves to the first item in the queue.
		/// </summary>
		public void MoveFirst() {
			// On an empty list the cursor stays at -1, so Eof is true at once and walking loops
			// add nothing.
			if (this.Count == 0) this._location = -1;
			else this._location = 0;
		}


		/// <summary>
		/// Moves to the next item in the queue. If there is no next item, the location of the queue becomes -1.
		/// </summary>
		public void MoveNext() {
			this._location++;
			// Running off the end sets -1, not Count. A MovePrevious from there stays at -1.
			if (this._location >= this.Count) this._location = -1;
		}


		/// <summary>
		/// Moves to the last item in the queue.
		/// </summary>
		public void MoveLast() {
			// On an empty list this gives -1.
			this._location = this.Count-1;
		}


		/// <summary>
		/// Moves to the previous item in the queue. If the queue was already on the first item, the <see cref="StringCollection.Eof"/> property will return <c>true</c>.
		/// </summary>
		public void MovePrevious() {
			this._location--;
			// The cursor is clamped so it never goes below -1.
			if (this._location < -1) this._location = -1;
		}


		/// <summary>
		/// Parses the specified text into an array for easy indexing and accessing.
		/// </summary>
		/// <remarks>If the delimiter is more than one character long, quotes will not be parsed as part of the parsing method.</remarks>
		public void Parse(string original,string delimiter) {
			int index = 0;
			int nextDelimiter = 0;
			int nextDoubleQuote = 0;
			int endingQuote = 0;
			string item = string.Empty;

			// Empty input leaves the existing items untouched, because Clear is only reached
			// inside this block.
			if (original.Length > 0) {
				this.Clear();
				if (delimiter.Length > 1) {
					// A trailing delimiter is trimmed, and Split breaks on the whole delimiter, so
					// with ", " the text "a, b" gives "a" and "b".
					if (original.EndsWith(delimiter,StringComparison.Ordinal)) original = original.Substring(0,original.Length-delimiter.Length); // Remove the last delimiter.
					base.AddRange(original.Split(new string[] {delimiter},StringSplitOptions.None));
				} else {
					do {
						nextDelimiter = original.IndexOf(delimiter,index);
						nextDoubleQuote = original.IndexOf(BradeNor.Properties.Resources.DoubleQuote,index);

						// With no delimiter or quote left, the rest of the text becomes the last
						// item.
						if (nextDoubleQuote == -1 && nextDelimiter == -1 && index < original.Length) {
							item = original.Substring(index,original.Length-index);
							this.Add(item);		
							index = original.Length;
						} else {
							// A quoted item is taken whole up to the next quote, and delimiters
							// inside it are kept. With ",", the text a,"b,c",d gives a, then b,c,
							// then d.
							if (nextDoubleQuote != -1 && nextDoubleQuote < nextDelimiter) {
								if (index < nextDoubleQuote) {
									item = original.Substring(index,nextDoubleQuote-index);
									this.Add(item);
									index = nextDoubleQuote;
								}
								endingQuote = original.IndexOf(BradeNor.Properties.Resources.DoubleQuote,nextDoubleQuote+1);
								item = original.Substring(nextDoubleQuote+1,endingQuote-(nextDoubleQuote+1));
								index = endingQuote+1;
								// This steps over the delimiter that follows the closing quote.
								if(index >= original.Length || original[index].ToString() == delimiter) index++; // Skip the delimiter.
							} else {
								if (nextDelimiter == -1) { 
									item = original.Substring(index+1,original.Length-(index+2));
									nextDelimiter = original.Length;
								} else item = original.Substring(index,nextDelimiter - index);
								index = nextDelimiter + 1;
							}
							this.Add(item);
						}
					} while (index < original.Length);
				}
			}
		}


		/// <summary>
		/// This method will remove the specified number of items from the front of the collection, decreasing the capacity of the collection.
		/// </summary>
		public void RemoveFirst(int numberOfItems) {
			int index = 0;

			// The count is clamped, so asking for more than Count empties the list. Zero or a
			// negative value removes nothing.
			if (numberOfItems > this.Count) numberOfItems = this.Count;
			for (index = 0; index < numberOfItems; index++) {
				this.RemoveAt(0);
			}
		}


		/// <summary>
		/// This method will remove the specified number of items from the end of the collection, decreasing the capacity of the collection.
		/// </summary>
		public void RemoveLast(int numberOfItems) {
			int index = 0;

			if (numberOfItems > this.Count) numberOfItems = this.Count;
			for (index = 0; index < numberOfItems; index++) {
				// Removing from the end avoids shifting the remaining items.
				this.RemoveAt(this.Count-1);
			}
		}


		/// <summary>
		/// Returns all of the contents of the <c>StringCollection</c> class in an array. This is a replacement for the ToArray() method that is part of .NET 2.0.
		/// </summary>
		public string[] ToArray() {
			string[] result = null;

			result = new string[this.Count];
			this.CopyTo(result,0);

			return result;
		}


		/// <summary>
		/// Removes the string at the given location.
		/// </summary>
		public void Remove(int index) {
			this.RemoveAt(index);
		}


		/// <summary>
		/// Trims the contents of any empty string from the contents of the class. This preserves null values.
		/// </summary>
		public void RemoveEmpty() {
			int index = 0;

			// The loop walks backwards so removals do not shift indexes still to be visited.
			for (index = this.Count - 1; index >= 0; index--) {
				if (this[index] != null && this[index].Trim() == string.Empty) this.Remove(index);
			}
		}


		/// <summary>
		/// Sorts the content of the string collection using the internal array sorting methods.
		/// </summary>
		public void Sort() {
			string[] items = null;

			items = this.ToArray();
			// Array.Sort on strings uses the current culture's comparison.
			System.Array.Sort(items);
			this.Clear();
			// The list is rebuilt, but the cursor is left where it was.
			base.AddRange(items);
			items = null;
		}

		
		/// <summary>
		///  Returns the content as a string with the provided delimiter between each item.
		/// </summary>
		public string ToString(string delimiter) {
			System.Text.StringBuilder collectionBuilder = null;
			string output = null;

			collectionBuilder = new System.Text.StringBuilder();
			// This walk leaves the cursor at -1. Every item is followed by the delimiter, so
			// ["a","b"] with "," gives "a,b,".
			this.MoveFirst();
			while(this.Eof == false) {
				collectionBuilder.Append(this.Value+delimiter);
				this.MoveNext();
			}
			output = collectionBuilder.ToString();
			collectionBuilder = null;
			return output;
		}


		/// <summary>
		/// Uses the next object in the <see cref="System.IO.BinaryWriter"/> stream to save the collection to the file.
		/// </summary>
		public void Save(System.IO.BinaryWriter writer) {
			// The count goes first, then each string, and Load reads in the same order.
			// BinaryWriter.Write throws on a null item, such as those from CreateEmptyContent.
			writer.Write(this.Count);
			this.MoveFirst();
			while (this.Eof == false) {
				writer.Write(this.Value);
				this.MoveNext();
			}
		}

		
		/// <summary>
		/// Loads all of the contents into this object from the <see cref="System.IO.BinaryReader"/> provided.
		/// </summary>
		public void Load(System.IO.BinaryReader reader) {
			int index = 0;
			int bounds = 0;

			// Load replaces the current content rather than appending to it.
			this.Clear();
			bounds = reader.ReadInt32();
			for(index = 0; index < bounds; index++) {
				this.Add(reader.ReadString());
			}
		}

		#endregion Methods
	}
}
