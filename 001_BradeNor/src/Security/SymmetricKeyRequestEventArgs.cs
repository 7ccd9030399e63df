namespace BradeNor.Security
{
    /// <summary>
    /// Arguments of a symmetric key request: the key of KeyRequestEventArgs and its IV.
    /// </summary>
    public class SymmetricKeyRequestEventArgs : KeyRequestEventArgs
    {
        private byte[] _ivValue;

        public SymmetricKeyRequestEventArgs()
            : base()
        {
        }

        public byte[] IVValue { get { return _ivValue; } set { _ivValue = value; } }
    }
}
