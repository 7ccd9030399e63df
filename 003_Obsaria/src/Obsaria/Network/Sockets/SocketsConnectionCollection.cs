/*
 * Keeps socket connections in a keyed collection, using each connection's Id text as its key; a
 * null item gets an empty key.
 */
using BradeNor;

namespace Obsaria.Network.Sockets
{
    [System.Reflection.DefaultMember("Item")]
    public class SocketsConnectionCollection : GenericCollectionBase<ISocketConnection>
    {
        /// <summary>Class Constructor.</summary>
        public SocketsConnectionCollection() : base()
        {}

        protected override string GetKeyForObject(ISocketConnection itemToGetKeyFor)
        {
            string result = string.Empty;
            
            // A SocketsConnection's Id is empty once its handle is null, closed or invalid, so
            // such connections share the empty key.
            if (itemToGetKeyFor != null)
            {result = itemToGetKeyFor.Id.ToString();}
            return result;
        }
    }
}
