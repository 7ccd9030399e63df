namespace Obsaria.Network.Sockets
{
    using System.Reflection;
    using BradeNor;

    /// <summary>
    /// Represents a socket option collection.
    /// </summary>
    [DefaultMember("Item")]
    public class SocketOptionCollection : GenericCollectionBase<ISocketOption>
    {
        #region Constructors and Destructors
        /// <summary>
        /// Initializes a new instance of the SocketOptionCollection class.
        /// </summary>
        public SocketOptionCollection()
        {
        }
        #endregion
        #region Protected Methods
        /// <summary>
        /// Gets the hash table lookup key for provided socket option.
        /// </summary>
        protected override string GetKeyForObject(ISocketOption itemToGetKeyFor)
        {
            string key;
            if (itemToGetKeyFor != null)
            {
                // The key is the option name only; two options with the same name at different
                // levels, such as Debug at IP and at Tcp, get the same key.
                key = itemToGetKeyFor.Name.ToString();
            }
            else
            {
                // Null items share the empty key.
                key = string.Empty;
            }
            return key;
        }
        #endregion
    }
}
