using System;
using System.Collections;
using System.Collections.Generic;

namespace BradeNor
{
    /// <summary>
    ///     Provides an implementation of the IEnumerator and IEnumerator (Of T) 
    ///     interfaces for any object deriving from the GenericCollectionBase Class
    /// </summary>
    /// <remarks>
    ///     This class is a .NET 2.0 implementation of an Typed Enumerator that is 
    ///     generics-enabled.
    /// </remarks>
    public class GenericCollectionBaseEnumerator<T>
        : IEnumerator<T>
    {

        #region "Private Read-Only Fields"
        /// <summary>
        ///     An internal reference to the ICollection object that is having
        ///     it's contents enumerated.
        /// </summary>
        private ICollection<T> _parentCollection;
        #endregion

        #region "Private Fields"
        /// <summary>
        ///     The current zero-based 32-bit integer index of the enumerator
        /// </summary>
        private int _index;
        #endregion

        #region "Private Methods"
        /// <summary>
        /// Releases any resources held by a GenericCollectionBaseEnumerator derivation.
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
        private void _disposeManagedResources_GenericCollectionBaseEnumerator()
        {
            // Once released, the enumerator holds no collection, so Current or MoveNext throws a
            // NullReferenceException.
            _parentCollection = null;
            _index = -1;
        }
        private void _releaseAllResources_GenericCollectionBaseEnumerator()
        {
            _parentCollection = null;
            _index = -1;
        }
        #endregion

        #region "Constructors and Disposer"
        /// <summary>
        ///     Instantiates the GenericCollectionBaseEnumerator type with a reference to the
        ///     object it enumerating over.
        /// </summary>
        /// <param name="parentCollection">
        ///     An ICollection (Of T) object that the object will have it's contents enumerated.
        /// </param>
        public GenericCollectionBaseEnumerator( ICollection<T> parentCollection )
        {

            // The collection is held by reference, not copied, so changes made during enumeration
            // are visible to it.
            _parentCollection = parentCollection;
            // The enumerator starts at -1, before the first element, as IEnumerator requires.
            _index = -1;
        }
        #endregion

        #region "IEnumerator (Of T) Impl"

        /// <summary>
        ///     Provides the value of the current object in the enumeration as an
        ///     untyped object
        /// </summary>
        public object CurrentObject
        {

            get
            {

                // Read through Current, which indexes either collection base.
                return this.Current;

            }

        }

        object IEnumerator.Current
        {
            get
            {
                return this.CurrentObject;
            }
        }

        /// <summary>
        ///     Provides the proper value of the current object in the enumeration
        /// </summary>
        /// <value>
        ///     An element of the associated enumerator
        /// </value>
        /// <remarks>
        ///     Because this is a generic IEnumerator implementation, it should be
        ///     invoked via specifying the type it is to enumerate. ie.
        ///     
        ///     IEnumerator(of MyObject)
        /// </remarks>
        public virtual T Current
        {

            get
            {

                T currentValue = default(T);

                // An index outside the range gives default(T) from the base indexer rather than an
                // exception, so Current before MoveNext or after the end reads null. A parent that
                // is not a NamedGenericCollectionBase is cast to GenericCollectionBase.
                NamedGenericCollectionBase<T> named = this._parentCollection as NamedGenericCollectionBase<T>;
                currentValue = ( named != null ) ? named [this._index] : ( ( GenericCollectionBase<T> ) this._parentCollection ) [this._index];

                return currentValue;

            }
        }

        /// <summary>
        ///     Advances the enumerator to the next element of the enumeration
        /// </summary>
        /// <returns>
        ///     <p>
        ///         <b>true: </b> if the enumerator was successfully advanced to the next element
        ///     </p>
        ///     <p>
        ///         <b>false: </b> if the enumerator has passed the end of the enumeration
        ///     </p>
        /// </returns>
        public virtual bool MoveNext()
        {

            // The index moves up before the test, so the first call lands on element 0.
            _index += 1;

            bool function_rtn;
            // Count is read on every call, so items added during enumeration are picked up and
            // removed ones shorten the walk.
            if( this._index < this._parentCollection.Count )
            {
                function_rtn = true;
            }
            else
            {
                function_rtn = false;
            }

            return function_rtn;
        }

        /// <summary>
        ///     Sets the enumerator to it's inital position, which is before the first 
        ///     element in the collection
        /// </summary>
        /// <remarks>
        ///     This particular method currently does not fall outside the guidelines
        ///     of an acceptable method for it to be virtual.
        /// </remarks>
        public virtual void Reset()
        {

            // Reset returns to -1, so the next MoveNext lands on element 0 again.
            _index = -1;
        }
        #endregion

        #region "IDisposable Impl"

        /// <summary>
        /// Releases any resources held by a GenericCollectionBaseEnumerator derivation.
        /// </summary>
        /// <param name="disposing">
        /// true to only release managed resources
        /// false to release all resources.
        /// </param>
        /// <remarks>
        /// This function only releases unmanaged resources from a dervied class. This allows
        /// heirachry in terms of overriding the Dispose(bool) because unlike in VB, you
        /// don't have to necessarily chain a call to the immediate parent Dispose(bool)
        /// and you can have more granular control of what you are releasing and what 
        /// each heirarchical parent is releasing.  In other words, an immediate descending
        /// will not release the same resources that the immediate ascending class is 
        /// releasing.
        /// </remarks>
        protected virtual void Dispose( bool disposing )
        {

            // Both branches do the same thing; the split only gives derived types the standard
            // Dispose(bool) shape.
            if( disposing )
            {

                this._disposeManagedResources_GenericCollectionBaseEnumerator();

            }
            else
            {

                this._releaseAllResources_GenericCollectionBaseEnumerator();

            }

        }
        #endregion

        #region IDisposable Members

        public void Dispose()
        {

            this.Dispose(true);

            // This class has no finalizer, so this call has no effect beyond the standard pattern.
            System.GC.SuppressFinalize(this);
        }

        #endregion
    }
}
