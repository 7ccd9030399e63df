namespace BradeNor.Security
{
    /// <summary>
    /// Base class of the cryptographic devices that work with a public / private key pair;
    /// it holds the key, which the derived device validates.
    /// </summary>
    public abstract class AsymmetricCryptographicDeviceBase : CryptographicDeviceBase
    {
        private byte[] _key;

        protected AsymmetricCryptographicDeviceBase()
            : base()
        {
        }

        /// <summary>
        /// Validates the key data for the device's algorithm.
        /// </summary>
        protected abstract bool ValidateKey(byte[] keyData);

        protected override void Dispose(bool disposing)
        {
            _key = null;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Gets or sets the key; a value that ValidateKey refuses is not taken.
        /// </summary>
        public byte[] Key
        {
            get { return _key; }
            set { if (this.ValidateKey(value) == true) { _key = value; } }
        }
    }
}
