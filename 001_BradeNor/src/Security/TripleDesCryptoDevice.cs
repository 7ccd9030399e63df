/*
 * Runs Triple DES encryption and decryption through the .NET TripleDESCryptoServiceProvider, as
 * one kind of symmetric cryptographic device. A key and IV can be set in the constructor or later.
 * The CanEncrypt and CanDecrypt properties report whether their lengths fit. Each encrypt or
 * decrypt call builds a fresh provider from the current Key and IV and passes it, or null if
 * building failed, on to PerformSymmetricOperation.
 */
using System;
using System.Security.Cryptography;

using BradeNor;

namespace BradeNor.Security
{
    /// <summary>
    /// Crypto device for TripleDes
    /// </summary>
    public class TripleDesCryptoDevice : SymmetricCryptographicDeviceBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public TripleDesCryptoDevice()
        {

        }
        /// <summary>
        /// Constuctor
        /// </summary>
        public TripleDesCryptoDevice(byte[] key, byte[] iv)
        {
            // Lengths are not checked here, so bad values are only seen through CanEncrypt and
            // CanDecrypt.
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
            // The provider is built on every call, so a changed Key or IV takes effect on the next
            // operation.
            return PerformSymmetricOperation(
                operation, 
                SafeCreateTripleDes(operation));
        }

        /// <summary>
        /// Encrypt
        /// </summary>
        protected override bool DoEncrypt(CryptographicOperation operation)
        {
            return PerformSymmetricOperation(
                operation, 
                SafeCreateTripleDes(operation));
        }

        /// <summary>
        /// Validates the IV 
        /// </summary>
        protected override bool ValidateIV(byte[] keyData)
        {
            // Eight bytes is the 64-bit Triple DES block size.
            return (keyData != null && keyData.Length == 8);
        }

        /// <summary>
        /// Validates the Key 
        /// </summary>
        protected override bool ValidateKey(byte[] keyData)
        {

            // Only the 24-byte three-key form passes, so a 16-byte two-key key is rejected here
            // even though the provider would accept it.
            return (keyData != null && keyData.Length == 24); 
        }

        /// <summary>
        /// Sets algorithm type
        /// </summary>
        protected override void SetAlgorithmType()
        {
            Algorithm = CryptographicAlgorithm.TripleDes; 
        }

        #region Private Methods

        /// <summary>
        /// Safe initializes the symmetric algorithm class
        /// </summary>
        private TripleDESCryptoServiceProvider SafeCreateTripleDes(CryptographicOperation operation)
        {
            TripleDESCryptoServiceProvider sp = null;

            try
            {
                sp = new TripleDESCryptoServiceProvider();
                // Setting Key can throw a CryptographicException, for example on a weak key, which
                // the first catch handles.
                sp.Key = Key; 
                sp.IV = IV; 
            }
            catch (CryptographicException cEx)
            {
                // Failures are recorded on operation.Result instead of being thrown, so callers
                // must check Result.
                operation.Result.Success = false;
                operation.Result.ResultType = CryptographicResultType.CryptographicException;
                operation.Result.LastException = cEx; 
                sp = null;
            }
            catch (Exception ex)
            {
                // Any other exception, such as one from a null key, is recorded as
                // UnknownException.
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
