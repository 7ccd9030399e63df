using System;
using System.Security.Cryptography;

namespace BradeNor.Security
{
    /// <summary>
    /// Crypto device for RC2: a key of 5 to 16 bytes (40 to 128 bits) and an 8-byte IV.
    /// </summary>
    public class Rc2CryptoDevice : SymmetricCryptographicDeviceBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public Rc2CryptoDevice()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public Rc2CryptoDevice(byte[] key, byte[] iv)
        {
            Key = key;
            IV = iv;
        }

        /// <summary>
        /// Can we decrypt?
        /// </summary>
        public override bool CanDecrypt
        {
            get { return (ValidateIV(IV) == true && ValidateKey(Key) == true); }
        }

        /// <summary>
        /// Can we encrypt?
        /// </summary>
        public override bool CanEncrypt
        {
            get { return (ValidateIV(IV) == true && ValidateKey(Key) == true); }
        }

        /// <summary>
        /// Decrypt
        /// </summary>
        protected override bool DoDecrypt(CryptographicOperation operation)
        {
            return PerformSymmetricOperation(operation, SafeCreateRc2(operation));
        }

        /// <summary>
        /// Encrypt
        /// </summary>
        protected override bool DoEncrypt(CryptographicOperation operation)
        {
            return PerformSymmetricOperation(operation, SafeCreateRc2(operation));
        }

        /// <summary>
        /// Validates the IV
        /// </summary>
        protected override bool ValidateIV(byte[] keyData)
        {
            return (keyData != null && keyData.Length == 8);
        }

        /// <summary>
        /// Validates the Key
        /// </summary>
        protected override bool ValidateKey(byte[] keyData)
        {
            return (keyData != null && keyData.Length >= 5 && keyData.Length <= 16);
        }

        /// <summary>
        /// Sets algorithm type
        /// </summary>
        protected override void SetAlgorithmType()
        {
            Algorithm = CryptographicAlgorithm.Rc2;
        }

        #region Private Methods

        /// <summary>
        /// Safe initializes the symmetric algorithm class
        /// </summary>
        private RC2CryptoServiceProvider SafeCreateRc2(CryptographicOperation operation)
        {
            RC2CryptoServiceProvider sp = null;

            try
            {
                sp = new RC2CryptoServiceProvider();
                sp.Key = Key;
                sp.IV = IV;
            }
            catch (CryptographicException cEx)
            {
                operation.Result.Success = false;
                operation.Result.ResultType = CryptographicResultType.CryptographicException;
                operation.Result.LastException = cEx;
                sp = null;
            }
            catch (Exception ex)
            {
                operation.Result.Success = false;
                operation.Result.ResultType = CryptographicResultType.UnknownException;
                operation.Result.LastException = ex;
                sp = null;
            }

            return sp;
        }

        #endregion
    }
}
