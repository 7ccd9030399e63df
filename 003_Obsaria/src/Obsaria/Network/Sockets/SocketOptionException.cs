namespace Obsaria.Network.Sockets
{
    using System;
    using System.ComponentModel;
    using System.Net.Sockets;

    /// <summary>
    /// Represents an exception that occurs when a socket option value is specified that an operation does not support.
    /// </summary>
    public sealed class SocketOptionException : Exception
    {
        #region Constructors and Destructors
        /// <summary>
        /// Initializes a new instance of the SocketOptionException class.
        /// </summary>
        public SocketOptionException()
            : base("Invalid socket option level and name specified.")
        {
            // With no arguments, IP and a zero name are reported as the offending pair, so these
            // values cannot be told apart from a real IP-level failure with name zero.
            this._invalidLevelValue = SocketOptionLevel.IP;
            this._invalidNameValue = 0;
        }

        /// <summary>
        /// Initializes a new instance of the SocketOptionException class with the specified invlaid socket options level and socket options name.
        /// </summary>
        public SocketOptionException(SocketOptionLevel level, SocketOptionName name)
            : base("Invalid socket option level and name specified.")
        {
            // The rejected pair is kept as given so a handler can read back exactly which level
            // and name were refused.
            this._invalidLevelValue = level;
            this._invalidNameValue = name;
        }
        #endregion
        #region Public Properties
        /// <summary>
        /// Gets the requested socket option level.
        /// </summary>
        [Category("Data")]
        [Description("The invalid socket option level value.")]
        [Browsable(true)]
        public SocketOptionLevel InvalidLevel
        {
            get
            {
                return this._invalidLevelValue;
            }
        }

        /// <summary>
        /// Gets the requested socket option name.
        /// </summary>
        [Browsable(true)]
        [Category("Data")]
        [Description("The invalid socket option name value.")]
        public SocketOptionName InvalidName
        {
            get
            {
                return this._invalidNameValue;
            }
        }
        #endregion
        #region Fields
        /// <summary>
        /// Type of the provided socket option level.
        /// </summary>
        private SocketOptionLevel _invalidLevelValue;

        /// <summary>
        /// Type of the provided socket option name.
        /// </summary>
        private SocketOptionName _invalidNameValue;
        #endregion
    }
}
