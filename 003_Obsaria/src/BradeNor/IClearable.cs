namespace BradeNor
{
    /// <summary>
    /// An object whose contents can be cleared.
    /// </summary>
    public interface IClearable
    {
        /// <summary>
        /// Clears the contents of the object.
        /// </summary>
        void Clear();
    }
}
