namespace Obsaria.Network.Sockets
{
    using System;
    using System.Net.Sockets;
    using System.Runtime.InteropServices;
    using BradeNor;
    using Linger = System.Net.Sockets.LingerOption;

    /// <summary>
    /// Represents a socket options that is backed by a bool value.
    /// </summary>
    public class BooleanSocketOption : SocketOptionBase<bool>
    {
        #region Constructors and Destructors
        /// <summary>
        /// Initializes a new instance of the BooleanSocketOption class.
        /// </summary>
        /// <param name="level">Socket option level.</param>
        /// <param name="name">Socket option name.</param>
        public BooleanSocketOption(SocketOptionLevel level, SocketOptionName name)
            : base(level, name, false)
        {
        }

        /// <summary>
        /// Initializes a new instance of the BooleanSocketOption class with the specified level, name and value.
        /// </summary>
        /// <param name="level">Socket option level.</param>
        /// <param name="name">Socket option name.</param>
        /// <param name="value">Socket option value.</param>
        public BooleanSocketOption(SocketOptionLevel level, SocketOptionName name, [MarshalAs(UnmanagedType.U1)]bool value)
            : base(level, name, value)
        {
        }
        #endregion
    }

    /// <summary>
    /// Represents a socket options that is backed by a byte array.
    /// </summary>
    public class ByteArraySocketOption : SocketOptionBase<byte[]>
    {
        #region Constructors and Destructors
        /// <summary>
        /// Initializes a new instance of the ByteArraySocketOption class.
        /// </summary>
        /// <param name="level">Socket option level.</param>
        /// <param name="name">Socket option name.</param>
        public ByteArraySocketOption(SocketOptionLevel level, SocketOptionName name)
            : base(level, name, (byte[])null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the ByteArraySocketOption class with the specified level, name, and value.
        /// </summary>
        /// <param name="level">Socket option level.</param>
        /// <param name="name">Socket option name.</param>
        /// <param name="value">Socket option value.</param>
        public ByteArraySocketOption(SocketOptionLevel level, SocketOptionName name, byte[] value)
            : base(level, name, value)
        {
        }
        #endregion
    }

    /// <summary>
    /// Represents a socket options that is backed by a Dword value.
    /// </summary>
    public class DwordSocketOption : SocketOptionBase<int>
    {
        #region Constructors and Destructors
        /// <summary>
        /// Initializes a new instance of the DwordSocketOption class.
        /// </summary>
        /// <param name="level">Socket option level.</param>
        /// <param name="name">Socket option name.</param>
        public DwordSocketOption(SocketOptionLevel level, SocketOptionName name)
            : base(level, name, 0)
        {
        }

        /// <summary>
        /// Initializes a new instance of the DwordSocketOption class with the specified level, name, and value.
        /// </summary>
        /// <param name="level">Socket option level.</param>
        /// <param name="name">Socket option name.</param>
        /// <param name="value">Socket option value.</param>
        public DwordSocketOption(SocketOptionLevel level, SocketOptionName name, int value)
            : base(level, name, value)
        {
        }
        #endregion
    }

    /// <summary>
    /// Represents a socket options that is backed by a Linger instance.
    /// </summary>
    public class LingerSocketOption : SocketOptionBase<Linger>
    {
        #region Constructors and Destructors
        /// <summary>
        /// Initializes a new instance of the LingerSocketOption class.
        /// </summary>
        /// <param name="level">Socket option level.</param>
        /// <param name="name">Socket option name.</param>
        public LingerSocketOption(SocketOptionLevel level, SocketOptionName name)
            : base(level, name)
        {
        }

        /// <summary>
        /// Initializes a new instance of the LingerSocketOption class with the specified level, name, and value.
        /// </summary>
        /// <param name="level">Socket option level.</param>
        /// <param name="name">Socket option name.</param>
        /// <param name="value">Socket option value.</param>
        public LingerSocketOption(SocketOptionLevel level, SocketOptionName name, Linger value)
            : base(level, name, value)
        {
        }
        #endregion
    }

    /// <summary>
    /// Represents a base socket option class.
    /// </summary>
    public abstract class SocketOptionBase<T> : ClearableObjectBase, ISocketOption
    {
        #region Constructors and Destructors
        /// <summary>
        /// Initializes a new instance of the SocketOptionBase class.
        /// </summary>
        /// <param name="level">Socket option level.</param>
        /// <param name="name">Socket option name.</param>
        protected SocketOptionBase(SocketOptionLevel level, SocketOptionName name)
        {
            // The flag stays false if an assignment throws, so the finally block disposes the
            // half-built instance; ClearableObjectBase supplies Dispose(true).
            bool success = false;
            try
            {
                this._optionLevel = level;
                this._optionName = name;
                // Value starts as default(T): false, 0, or null for reference types such as byte[]
                // and Linger.
                this._value = default(T);
                success = true;
            }
            finally
            {
                if (!success)
                    Dispose(true);
            }
        }

        /// <summary>
        /// Initializes a new instance of the SocketOptionBase class with the specified level, name, and value.
        /// </summary>
        /// <param name="level">Socket option level.</param>
        /// <param name="name">Socket option name.</param>
        /// <param name="value">Socket option value.</param>
        protected SocketOptionBase(SocketOptionLevel level, SocketOptionName name, T value)
        {
            // Same guard as the two-argument constructor; the supplied value is stored without a
            // check, so a null array or Linger is accepted here.
            bool success = false;
            try 
            { 
                // Level and name are stored without calling IsNameOptionValidForLevel, so a pair
                // the Name setter would refuse can still come in through a constructor.
                this._optionLevel = level;
                this._optionName = name;
                this._value = value;
                success = true;
            }
            finally
            {
                if (!success)
                    Dispose(true);
            }
        }
        #endregion
        #region Protected Methods
        /// <summary>
        /// Determines if the given name is a valid option for the given level.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        protected static bool IsNameOptionValidForLevel(SocketOptionLevel level, SocketOptionName name)
        {
            // Any level not matched below, and any name not listed under a matched level, falls
            // through and returns false.
            bool valid = false;
            switch (level)
            {
                // At IP level only these eight names pass; every other IP-level name is refused.
                case SocketOptionLevel.IP:
                    switch (name)
                    {
                        case SocketOptionName.AcceptConnection:
                        case SocketOptionName.Debug:
                        case SocketOptionName.ReuseAddress:
                        case SocketOptionName.MulticastInterface:
                        case SocketOptionName.MulticastLoopback:
                        case SocketOptionName.MulticastTimeToLive:
                        case SocketOptionName.TypeOfService:
                        case SocketOptionName.UseLoopback:
                            valid = true;
                            break;
                    }
                    break;
                // HopLimit is the only name accepted at IPv6 level.
                case SocketOptionLevel.IPv6:
                    if (name == SocketOptionName.HopLimit)
                    {
                        valid = true;
                    }
                    break;
                // At Socket level these fifteen names are accepted, the factory's Socket-level
                // options among them.
                case SocketOptionLevel.Socket:
                    valid = ((name == SocketOptionName.AcceptConnection) || 
                                            (name == SocketOptionName.Broadcast) || 
                                            (name == SocketOptionName.DontLinger) || 
                                            (name == SocketOptionName.DontRoute) || 
                                            (name == SocketOptionName.Debug) || 
                                            (name == SocketOptionName.Error) || 
                                            (name == SocketOptionName.KeepAlive) || 
                                            (name == SocketOptionName.Linger) || 
                                            (name == SocketOptionName.OutOfBandInline) || 
                                            (name == SocketOptionName.ReceiveBuffer) || 
                                            (name == SocketOptionName.ReceiveTimeout) || 
                                            (name == SocketOptionName.ReuseAddress) || 
                                            (name == SocketOptionName.SendBuffer) || 
                                            (name == SocketOptionName.SendTimeout) || 
                                            (name == SocketOptionName.Type));
                    break;
                // Only two distinct names pass at Tcp level, AcceptConnection and Debug.
                case SocketOptionLevel.Tcp:
                    valid = ((name == SocketOptionName.AcceptConnection) || 
                                            (name == SocketOptionName.AcceptConnection) || 
                                            (name == SocketOptionName.Debug));
                    break;
                // ChecksumCoverage and Debug are the only names accepted at Udp level.
                case SocketOptionLevel.Udp:
                    switch (name)
                    {
                        case SocketOptionName.ChecksumCoverage:
                        case SocketOptionName.Debug:
                            valid = true;
                            break;
                    }
                    break;
            }
            return valid;
        }
        #endregion
        #region Public Properties
        /// <summary>
        /// Gets or sets the level of the socket option.
        /// </summary>
        public SocketOptionLevel Level
        {
            get
            {
                return this._optionLevel;
            }
            set
            {
                // Level changes without a check, so a stored name can stop being valid for the new
                // level; change Level before Name when both are updated.
                this._optionLevel = value;
            }
        }

        /// <summary>
        /// Gets or sets the name of the socket option.
        /// </summary>
        public virtual SocketOptionName Name
        {
            get
            {
                return this._optionName;
            }
            set
            {
                // The check uses the level currently stored, so the new name must fit that level.
                if (SocketOptionBase<T>.IsNameOptionValidForLevel(this._optionLevel, value))
                {
                    this._optionName = value;
                }
                else
                {
                    // The refused name is never stored, so Name keeps its previous value after the
                    // throw.
                    throw new SocketOptionException(this._optionLevel, value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the value of the socket option.
        /// </summary>
        public T Value
        {
            get
            {
                return this._value;
            }
            set
            {
                // The value is not checked against the level or name.
                this._value = value;
            }
        }
        #endregion
        #region Fields
        /// <summary>
        /// Socket option level.
        /// </summary>
        private SocketOptionLevel _optionLevel;

        /// <summary>
        /// Socket option name.
        /// </summary>
        private SocketOptionName _optionName;

        /// <summary>
        /// Socket option value.
        /// </summary>
        private T _value;
        #endregion
    }
}
