using System;
using System.Collections;
using System.Collections.Generic;

namespace BradeNor
{
    /// <summary>
    ///     Provides an abstract base class for object derivations of 
    ///     a Dictionary-style collection which dictates methods that 
    ///     must be implemented by derived types.
    /// </summary>
    /// <remarks>
    ///     This class is the base class for any object that will implement
    ///     collection methods as well as data-pulling methods and indexing
    ///     for re-references an object stored within the collection.  An
    ///     instance of an object deriving from this class will implement
    ///     not only IGenericCollection (Of T), but also ICollection (Of T),
    ///     IEnumerator (Of T), IEnumerator, and IDisposable.
    /// </remarks>
    public abstract class GenericCollectionBase<T>
        : DisposableObjectBase,
            ICollection<T>
    {

        #region "Private Fields"
        /// <summary>
        ///     A Dictionary instance used to reference the location of an object
        ///     stored in a collection
        /// </summary>
        private Dictionary<string, int> _keyList;

        /// <summary>
        ///     A List instance used to store the objects held in a collection
        /// </summary>
        private List<T> _storage;

        /// <summary>
        ///     The current integer index
        /// </summary>
        private int _currentIndex;
        #endregion

        #region "Protected Methods"

        /// <summary>
        /// Accepts an object and returns the unique key associated with that object.
        /// </summary>
        /// <param name="itemToGetKeyFor">An instance of the type of object the key is to be
        ///                                  returned for.
        /// </param>
        /// <returns>
        /// String, the unique string key that the object will be stored as within the
        /// cache.
        /// </returns>
        /// <remarks>
        /// When the function is called in the GenericCollectionBase object it is
        /// expected that implementing derivations of this class know how to properly 
        /// create a unique key for an object contained within the cache.
        /// </remarks>
        protected abstract string GetKeyForObject( T itemToGetKeyFor );

        #endregion

        #region "ICollection (Of T) Implemetation"

        /// <summary>
        /// Gets the count of objects contained within cache
        /// </summary>
        /// <value>
        /// Integer, the number of items stored within the cache.
        /// </value>
        /// <remarks>
        /// Object's deriving from this class should also be able to
        /// implement ICollection, and the ICollection interface as well as
        /// the IGenericCollection interface suggest that objects
        /// implementing IGenericCollection also return properties
        /// such as Count.
        /// </remarks>
        public virtual int Count
        {

            get
            {

                // Count comes from the key map, which matches the list; while ReorderKeys rebuilds
                // the map it counts the keys made so far, so collections keyed by Count are keyed
                // by position and stay unique.
                return _keyList.Count;

            }

        }

        /// <summary>
        /// Accepts an Integer-index value and returns the object associated
        /// with that integer-based index.
        /// </summary>
        /// <value>
        /// Object, containing the object associated with the integer-based
        /// index provided.
        /// </value>
        /// <remarks>
        /// An object deriving from GenericCollectionBase should always be
        /// able to provide both index-based retrevial and Key-based 
        /// retrevial, so in parot of IGenericCollection, this class provides
        /// an interface for retrevial of collection items by an index-based 
        /// look-up.
        /// </remarks>
        public virtual T this[int index]
        {

            get
            {

                T returnValue;


                // An out-of-range index gives default(T) instead of throwing, so callers cannot
                // tell a missing slot apart from a stored null.
                if (index >= 0 && index < Count)
                {

                    returnValue = _storage [index];

                }
                else
                {

                    returnValue = default(T);

                }


                return returnValue;

            }
        }

        /// <summary>
        /// Accepts a string-based index value and returns the object
        /// associated with that key/index.
        /// </summary>
        /// <value>
        /// Object, containing the object associated with the string key/index
        /// value provided.
        /// </value>
        /// <remarks>
        /// An object deriving from GenericCollectionBase should always be
        /// able to provide both index-based retrevial and Key-based 
        /// retrevial, so in parot of IGenericCollection, this class provides
        /// an interface for retrevial of collection items by an key-based 
        /// look-up.
        /// </remarks>
        public virtual T this[string referenceKey]
        {

            get
            {

                T returnValue;

                int index = -1;

                // An unknown key gives default(T); a null key makes Dictionary.ContainsKey throw
                // ArgumentNullException.
                if (_keyList.ContainsKey(referenceKey))
                {

                    // The stored position stays valid only because every removal rebuilds the key
                    // map through ReorderKeys.
                    index = _keyList [referenceKey];

                    returnValue = this[index];

                }
                else
                {

                    returnValue = default(T);
                }


                return returnValue;

            }
        }
        #endregion

        #region "Traversal Properties"
        /// <summary>
        /// This property whether or not the traversal "cursor" is
        /// at the end of the "stream" or not.
        /// </summary>
        /// <value>
        /// Boolean, true indicating the traversal pointer is at the end
        /// of the "stream", false if it is not.
        /// </value>
        /// <remarks>
        /// Much like TextReaders and Streams , an object implementing
        /// from GenericCollectionBase should be visualised as a 
        /// "stream" where items are located sequentially. Therefore
        /// there is a "cursor" that has a value which has an end-of-stream,
        /// which will yield Eof = true and this indicates whether or not 
        /// we're at the "end of the stream".
        /// </remarks>
        public virtual bool Eof
        {

            get
            {

                int outOfRange;


                // Eof is true both before MoveFirst (-1) and one past the end (Count), and always
                // true when the collection is empty.
                if (_currentIndex >= 0 && _currentIndex < Count)
                {

                    outOfRange = 0;

                }
                else
                {

                    outOfRange = 1;

                }


                return outOfRange != 0;

            }

        }

        /// <summary>
        ///     Returns a value indicating whether the collection can
        ///     have it's items modified
        /// </summary>
        /// <value type="Boolean">
        ///     True if the collection's items can be modified, 
        ///     false otherwise.
        /// </value>
        /// <remarks>
        ///     Currently this function is declared to <b> always return false </b>
        ///     and should not function any differently until it is reviewed 
        ///     (may change to virtual via conditions met).
        /// </remarks>
        public virtual bool IsReadOnly
        {

            get
            {

                // Always false; ICollection callers treat the collection as writable.
                return false;

            }

        }
        #endregion

        #region "Traversal Impl (C++/CLR users, A.K.A. C++/CLI users" 



        /// <summary>
        /// This property determines if the current position of the cursor
        /// is on the next-to-last object within the cache.
        /// </summary>
        /// <value>
        /// Boolean, true indicating the cursor is on the next-to-last
        /// object within the cache.
        /// </value>
        /// <remarks>
        /// This property will and can throw an error if called in terms
        /// if executing it when the cache has no objects and the cursor
        /// is pointing outside the realm of the cache (i.e. index = 0,
        /// and Count also = 0).
        /// </remarks>
        public virtual bool NextToLast
        {

            get
            {

                int onLast;


                // True when the cursor is on the last item; with an empty collection this also
                // holds when the cursor is at -1, since Count - 1 is -1 there.
                if (_currentIndex == Count - 1)
                {

                    onLast = 1;

                }
                else
                {

                    onLast = 0;

                }


                return onLast != 0;

            }

        }
        #endregion

        #region "GetValueXXXX Property"

        /// <summary>
        /// This property returns the object which the traversal cursor is
        /// currently pointing to in the collection
        /// </summary>
        /// <value>
        /// Object, the item which the traversal cursor is currently pointing
        /// to in the cache.
        /// </value>
        /// <remarks>
        /// This property will and can throw an error if called in terms
        /// if executing it when the cache has no objects and the cursor
        /// is pointing outside the realm of the cache (i.e. index = 0,
        /// and Count also = 0).
        /// </remarks>
        public virtual T Value
        {

            get
            {

                T returnValue;


                // Checking Eof first turns an out-of-range cursor into default(T) rather than an
                // exception.
                if (!Eof)
                {

                    returnValue = _storage [_currentIndex];

                }
                else
                {

                    returnValue = default(T);

                }


                return returnValue;

            }

        }
        #endregion

        #region "Constructors"

        /// <summary>
        /// Initialises the internal storage and key list so the object is
        /// ready for use.
        /// </summary>
        protected GenericCollectionBase()
        {

            bool constructed = false;


            try
            {

                _keyList = null;
                _storage = null;
                // The cursor starts before the first item, so Eof is true until MoveFirst or
                // MoveNext.
                _currentIndex = -1;


                // Instantiate Fields
                this._storage = new List<T>();
                this._keyList = new Dictionary<string, int>();


                // and you're set
                constructed = true;

            }
            finally
            {
                // If an allocation threw, the half-built object is marked disposed before the
                // exception leaves the constructor.
                if (!constructed)
                {
                    base.Dispose(true);
                }

            }

        }



        #endregion


        #region "IDisposable Impl" 

        /// <summary>
        /// Releases any resources held by a GenericCollectionBase derivation.
        /// </summary>
        /// <remarks>
        /// This function only releases managed resources from a dervied class. This allows
        /// heirachry in terms of overriding the Dispose(bool) because unlike in VB, you
        /// don't have to necessarily chain a call to the immediate parent Dispose(bool)
        /// and you can have more granular control of what you are releasing and what 
        /// each heirarchical parent is releasing.  In other words, an immediate descending
        /// will not release the same resources that the immediate ascending class is 
        /// releasing.
        /// </remarks>
        private void _releaseManagedResources_GenericCollectionBase()
        {

            // The Disposed check works because the base Dispose(true) runs only after this method,
            // in the finally block.
            if (!this.Disposed)
            {

                if (_storage != null)
                {

                    // List and Dictionary do not implement IDisposable, so both tests come out
                    // null; the stored items themselves are not disposed here, and ClearAndDispose
                    // does that.
                    IDisposable disposableSlot = _storage as IDisposable;


                    if (disposableSlot != null)
                    {

                        disposableSlot.Dispose();

                    }

                }


                if (_keyList != null)
                {
                    IDisposable disposableSlot = _keyList as IDisposable;


                    if (disposableSlot != null)
                    {

                        disposableSlot.Dispose();

                    }


                }

            }



            // The fields are set to null without any check, so any later use of this collection
            // throws a NullReferenceException.
            _storage = null;
            _keyList = null;
        }

        private void _releaseAllResources_GenericCollectionBase()
        {
            _storage = null;
            _keyList = null;
        }
        #endregion

        #region "ICollection (Of T) Impl"

        /// <summary>
        /// Adds an item to the collection
        /// </summary>
        /// <param name="itemToBeAdded">
        /// Instance of the object to be added, if this instance already exists in the cache
        /// then the instance will not be added again.
        /// </param>
        /// <remarks>
        /// The parent class of this Add method handles determining if the object exists
        /// and only actuall adds the object if it does not exist within the cache. This
        /// is because no method should be able to pollute the Collection by calling
        /// the Add method and yielding duplicate items.
        /// </remarks>
        public virtual void Add( T itemToBeAdded )
        {

            string key = null;

            // Get new String with a String.Empty value
            key = string.Empty;

            // A null item is silently ignored rather than added.
            if( itemToBeAdded != null )
            {
                // Get unqiue key for object
                key = this.GetKeyForObject( itemToBeAdded );

                // Duplicates are found by key, not by reference; an item whose key is already
                // present is dropped without any signal.
                if( !_keyList.ContainsKey( key ) )
                {
                    _storage.Add( itemToBeAdded );
                    // The new item's position is Count - 1, which holds because items are only
                    // ever appended.
                    _keyList.Add( key, _storage.Count - 1 );
                }
            }


        }

        /// <summary>
        /// Clears the cache of all items
        /// </summary>
        /// <remarks>
        /// This function will simply clear the cache of all objects. Any
        /// objects deriving from this parent class should also be able
        /// to implement IDisposable, and thus their respective Dispose()
        /// method will dispose of the objects anyway.
        /// </remarks>
        public virtual void Clear()
        {

            // The null checks let Clear run safely after disposal has set these fields to null.
            if( _storage != null )
            {

                _storage.Clear();

            }


            if( _keyList != null )
            {

                _keyList.Clear();

            }

        }

        /// <summary>
        /// Clears the cache of all items and attempts to properly dispose an item
        /// if it implements IDisposable
        /// </summary>
        /// <remarks>
        /// This function will simply clear the cache of all objects with a number of
        /// additional steps taken to properly dispose of any objects before removing
        /// them from the cache.
        /// </remarks>
        public virtual void ClearAndDispose()
        {

            object currentObject = null;
            currentObject = null;

            // Keys are cleared first, so the key map is already empty while the items are being
            // disposed.
            if( _keyList != null )
            {

                _keyList.Clear();

            }


            if( _storage != null )
            {

                while( _storage.Count > 0 )
                {

                    // Each disposal reads the item at the front; a Dispose call that throws stops
                    // the loop and leaves the rest of the items in the list.
                    currentObject = _storage [0];


                    if( currentObject is IDisposable )
                    {
                        IDisposable disposableSlot = currentObject as IDisposable;

                        if( disposableSlot != null )
                        {

                            disposableSlot.Dispose();

                        }

                    }


                    // RemoveAt(0) shifts the whole list, so emptying n items costs O(n²).
                    _storage.RemoveAt( 0 );

                }


                _storage.Clear();

            }

        }

        /// <summary>
        /// Returns an instance of an object implementing IEnumerator for this cache
        /// </summary>
        /// <returns>
        /// IEnumerator, an instance of an object implementing IEnumerator
        /// </returns>
        /// <remarks>
        /// This method is here to return an instance of an object that implements IEnumerator.
        /// The derived class is the end class of the heirarchy we are to instantiate within
        /// this class, and this function returns return a concrete interface reference to the
        /// instantiated derived class, therefore giving return a custom-typed object created
        /// by the derived types GenericCollectionBaseEnumerator.
        /// </remarks>
        public virtual IEnumerator GetNonGenericEnumerator()
        {

            // Each call creates a new enumerator with its own position, separate from the cursor
            // used by MoveFirst and MoveNext.
            return new GenericCollectionBaseEnumerator<T>(this);

        }


        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetNonGenericEnumerator();
        }

        #endregion


        /// <summary>
        /// Returns an instance of an object implementing IEnumerator(Of T) for this cache
        /// </summary>
        /// <returns>
        /// IEnumerator(of T), an instance of an object implementing IEnumerator(Of T)
        /// </returns>
        /// <remarks>
        /// This method is here to return an instance of an object that implements IEnumerator(Of T).
        /// The derived class is the end class of the heirarchy we are to instantiate within
        /// this class, and this function returns return a concrete interface reference to the
        /// instantiated derived class, therefore giving return a custom-typed object created
        /// by the derived types GenericCollectionBaseEnumerator()
        /// </remarks>
        public virtual IEnumerator<T> GetEnumerator()
        {

            return new GenericCollectionBaseEnumerator<T>(this);

        }


        /// <summary>
        /// Determines whether or not an instance of an object already exists within the
        /// cache
        /// </summary>
        /// <param name="itemToFind">
        /// Instance of the object to determine existance within the cache.
        /// </param>
        /// <returns>
        /// Boolean, True if the object exists within the cache, False if the object 
        /// does not already exist within the cache.
        /// </returns>
        public virtual bool Contains( T itemToFind )
        {

            bool returnValue;


            // Contains compares items with the list's default equality, not by key, so two items
            // with equal keys may both read as absent or present.
            returnValue = _storage.Contains( itemToFind );


            return returnValue;

        }

        /// <summary>
        /// Copies the items contained within this cache to an array of objects. (DO NOT USE!!)
        /// </summary>
        /// <param name="arrayDestination">
        /// The array that the items within this cache will be copied to.
        /// </param>
        /// <param name="startPosition">
        /// The starting position within the destination array where the items from the
        /// cache will be copied to
        /// </param>
        /// <remarks>
        /// The use of this function is not recommended because the formatting of the returned array
        /// is unneccesary, implementing objects should address this. This function should not
        /// be used until a review is done whether the function is exposing an additional method
        /// to operating on an underlying calss and if that is such, whether the method should truly
        /// be virtual. Currently, because this method Exposes the copying of a new array, or the 
        /// copying of a cache to a given array, yes we couldn't relegate this function by C# cannot
        /// hide the function to overriden functions.
        /// </remarks>
        public virtual void CopyTo( T[] arrayDestination, int startPosition )
        {

            // Copying only happens if the whole collection fits; a destination that is null or too
            // small is skipped without any error, and a negative start still throws inside
            // List.CopyTo.
            if( arrayDestination != null &&
                arrayDestination.Length >= ( this.Count + startPosition ) )
            {
                _storage.CopyTo( arrayDestination, startPosition );
            }

        }

        #endregion

        #region "Traversal Methods"

        /// <summary>
        /// Moves the traversal pointer from wherever it is, to the beginning of the cache
        /// </summary>
        /// <remarks>
        /// This function(along with all the "Move" functions) are the basis for traversing
        /// objects using a cursor-like look and feel
        /// </remarks>
        public void MoveFirst()
        {
            _currentIndex = 0;

            // denote that there are no items in
            //  the cache.
            if( this.Count == 0 )
            {
                // An empty collection puts the cursor at -1, so Eof stays true.
                _currentIndex = -1;
            }
        }

        /// <summary>
        /// Moves the traversal pointer from wherever it is, to the end of the cache
        /// </summary>
        /// <remarks>
        /// This function(along with all the "Move" functions) are the basis for traversing
        /// objects using a cursor-like look and feel
        /// </remarks>
        public void MoveLast()
        {

            // With an empty collection this gives -1, which matches MoveFirst.
            _currentIndex = this.Count - 1;
        }

        /// <summary>
        /// Moves the traversal pointer forward one index within the cache
        /// </summary>
        /// <remarks>
        /// This function(along with all the "Move" functions) are the basis for traversing
        /// objects using a cursor-like look and feel
        /// </remarks>
        public void MoveNext()
        {

            _currentIndex = _currentIndex + 1;


            // The cursor stops at Count, one past the end, so repeated MoveNext calls leave Eof
            // true instead of running on.
            if( _currentIndex > Count )
            {
                _currentIndex = Count;
            }


            // An empty collection always puts the cursor back at -1, whatever it was before.
            if( Count == 0 )
            {
                _currentIndex = -1;
            }
        }


        /// <summary>
        /// Moves the traversal pointer back one index within the cache
        /// </summary>
        /// <remarks>
        /// This function(along with all the "Move" functions) are the basis for traversing
        /// objects using a cursor-like look and feel
        /// </remarks>
        public void MovePrevious()
        {

            _currentIndex = _currentIndex - 1;


            // The cursor cannot go below 0, so a cursor past the end moves back onto the last
            // item.
            if( _currentIndex < 0 )
            {
                _currentIndex = 0;
            }


            if( Count == 0 )
            {
                _currentIndex = -1;
            }
        }

        #endregion

        #region "Remove XXXX"

        /// <summary>
        /// Removes an item from the cache given a specific index to remove from
        /// </summary>
        /// <param name="index">
        /// Zero-based integer index of which item to remove from the cache
        /// </param>
        public void Remove( int index )
        {
            // Only remove items actually in cache
            if( index >= 0 && index < this.Count )
            {
                // Removing shifts every later item down by one, so all the stored key positions
                // after it are now off by one.
                _storage.RemoveAt( index );
                // The whole key map is rebuilt, so each removal costs O(n) calls to
                // GetKeyForObject.
                this.ReorderKeys();
            }
        }

        /// <summary>
        /// Removes an item from the cache given a key to base that removal on
        /// </summary>
        /// <param name="referenceKey">
        /// <string> that will determine which item to remove from the cache
        /// </param>
        public void Remove( string referenceKey )
        {

            int indexOfobjectToBeRemoved = 0;


            if( _keyList.ContainsKey( referenceKey ) )
            {

                indexOfobjectToBeRemoved = _keyList [referenceKey];

            }
            else
            {

                // A missing key maps to -1, which the bounds check in Remove(int) ignores without
                // any error.
                indexOfobjectToBeRemoved = -1;

            }

            this.Remove( indexOfobjectToBeRemoved );
        }

        /// <summary>
        /// Remove an item from the cache given an instance of the object that is 
        /// within the cache
        /// </summary>
        /// <param name="itemToBeRemoved">
        /// An instance of an object to be removed from the cache that matches that
        /// object instance within the cache (and should not rely on memory pointers)
        /// </param>
        /// <returns>
        /// Boolean, TRUE if the object was able to be found within the cache, FALSE if
        /// it could not be found within the cache.
        /// </returns>
        public virtual bool Remove( T itemToBeRemoved )
        {

            bool returnValue = false;


            returnValue = _storage.Contains( itemToBeRemoved );

            if( returnValue )
            {

                // IndexOf finds the first equal item, so with duplicates by equality only that
                // first one is removed.
                this.Remove( _storage.IndexOf( itemToBeRemoved ) );

            }


            return returnValue;
        }
        #endregion

        #region "Private Methods"

        /// <summary>
        /// Updates the Key Dictionary to be in-sync with the underlying List of items
        /// </summary>
        private void ReorderKeys()
        {
            int itemToCheck;
            string key = null;
            // Get new String with a String.Empty value
            key = string.Empty;

            itemToCheck = 0;
            int stopper = 0;

            // The key map is rebuilt from the list order, so each key maps to the item's current
            // position.
            this._keyList.Clear();

            stopper = this._storage.Count;

            for( itemToCheck = 0; itemToCheck < stopper; itemToCheck++ )
            {

                key = this.GetKeyForObject( this._storage[itemToCheck] );

                // Dictionary.Add throws on a duplicate key; Add keeps keys unique, but the key of
                // an item changed after it was added can now collide.
                this._keyList.Add( key, itemToCheck );

            }



        }
        #endregion

        #region "IDisposable Impl"

        /// <summary>
        /// Called by the public Dispose() and can be OVERRIDDEN!!!!
        /// </summary>
        /// <param name="disposing"></param>
        /// <remarks>
        /// If someone derives from GenericCollectionBase, they can optionally
        /// override the Dispose(bool) whether it is to dispose of any additional
        /// resources held by a derived type or simply to allow finalizing of a
        /// derived type without the derived type's destructor.
        /// </remarks>
        protected override void Dispose( bool disposing )
        {

            if( disposing )
            {

                try
                {

                    // The collection's internals are released before the base marks it disposed,
                    // because the release checks the Disposed flag.
                    this._releaseManagedResources_GenericCollectionBase();

                }
                finally
                {

                    // This runs in finally, so the object is marked disposed and Disposing is
                    // raised even when the release throws.
                    base.Dispose( true );

                }

            }
            else
            {

                try
                {

                    this._releaseAllResources_GenericCollectionBase();

                }
                finally
                {

                    base.Dispose( false );

                }

            }

        }

        #endregion
    }
}
