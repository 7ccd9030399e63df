using System;

namespace BradeNor
{
    /// <summary>
    /// An object that carries a name and tells when it changes.
    /// </summary>
    public interface INamedInstance
    {
        /// <summary>
        /// The name of the instance.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Raised when Name changes.
        /// </summary>
        event EventHandler NameChanged;
    }
}
