/*
 * Holds one derived key and IV plus an index, and cuts DES or Triple DES sized pieces from them.
 * The arrays are kept by reference, not copied. Clear and Dispose therefore zero the caller's
 * arrays too, and changes made through the caller's arrays show here.
 */
using System;
using System.Text;

namespace BradeNor.Security
{
    [Serializable]
    public class DerivedKeySet : BradeNor.DisposableObjectBase
    {
        private byte[] _key;
        private byte[] _iv;
        private int _index;

        //#####################################################################
        //#####################################################################
        public DerivedKeySet()
            : base()
        {
        }

        public DerivedKeySet(byte[] keyValue, byte[] ivValue)
            : base()
        {
            _key = keyValue;
            _iv = ivValue;
        }

        protected override void Dispose(bool disposing)
        {
            //#######################################################
            //#######################################################

            if ((Disposed == false) && (disposing == true))
            {
                // Zeroing happens only on an explicit Dispose; the finalizer path just drops the
                // references.
                Clear();
            }

            _iv = null;
            _key = null;
            base.Dispose(disposing);
        }

        //#####################################################################
        //#####################################################################
        public virtual byte[] Key
        {
            get { return _key; }
            set { _key = value; }
        }

        public virtual byte[] IV
        {
            get { return _iv; }
            set { _iv = value; }
        }

        public virtual int Index
        {
            get { return _index; }
            set { _index = value; }
        }

        public void Clear()
        {
            if (_iv != null)
                Array.Clear(_iv, 0, _iv.Length);

            if (_key != null)
                Array.Clear(_key, 0, _key.Length);
        }
        
        public byte[] ToDesKey(bool tripleDes)
        {
            byte[] returnValue = null;

            if (_key != null)
            {
                // Takes the first 24 bytes for Triple DES or the first 8 for DES. No key, or a key
                // too short for the requested form, gives null. For example, a 32-byte key with
                // tripleDes true yields bytes 0 to 23.
                if (tripleDes == true && _key.Length >= 24)
                {
                    returnValue = new byte[24];
                    Array.Copy(_key, 0, returnValue, 0, 24);
                }

                else if (tripleDes == false && _key.Length >= 8)
                {
                    returnValue = new byte[8];
                    Array.Copy(_key, 0, returnValue, 0, 8);
                }
            }

            return returnValue;
        }

        public byte[] ToDesIV()
        {
            byte[] returnValue = null;

            // Only the first 8 bytes are used, so a 16-byte IV loses its second half; the result
            // is null when fewer than 8 bytes are held.
            if (_iv != null && _iv.Length >= 8)
            {
                returnValue = new byte[8];
                Array.Copy(_iv, 0, returnValue, 0, 8);
            }

            return returnValue;
        }

        public override string ToString()
        {
            System.Text.StringBuilder sbTemp = null;
            sbTemp = new StringBuilder();

            if (_key != null)
                sbTemp.Append(Conversion.ToHexadecimal(_key));

            // The dot is always written. A set with no IV renders as the key's hex followed by
            // ".", and an empty set renders as "." alone.
            sbTemp.Append(".");

            if (_iv != null)
                sbTemp.Append(Conversion.ToHexadecimal(_iv));

            return sbTemp.ToString();
        }
    }
}
