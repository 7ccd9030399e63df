/*
 * Keys DisposableObjectBase items by Name when they implement INamedInstance, and otherwise by the
 * collection's Count at the moment the key is asked for, e.g. "2" while two items are held. A null
 * item gets an empty key.
 */
using System;

namespace BradeNor.Collections
{
	public class DisposableObjectCollection : GenericCollectionBase<DisposableObjectBase>
    {
        public DisposableObjectCollection() : base()
        {
        }

        protected override String GetKeyForObject(DisposableObjectBase itemToGetKeyFor)
        {
            String output = String.Empty;
            
            if (itemToGetKeyFor != null)
            {
                if (itemToGetKeyFor is INamedInstance)
                    output = (itemToGetKeyFor as INamedInstance).Name;
                else
                    output = this.Count.ToString();
            }

            return output;
        }
    }
}
