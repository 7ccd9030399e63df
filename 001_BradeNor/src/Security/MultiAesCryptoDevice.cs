/*
 * A symmetric device that encrypts and decrypts with RijndaelManaged, using a 256-bit key and a
 * 128-bit IV. Each operation cuts the source into blocks with a size of 65536 and derives 64 key
 * variants from Key and IV. It passes both, with a Rijndael instance, to the base class's
 * PerformSymmetricOperation. The block and variant collections are disposed after that call
 * returns.
 */
using System;
using System.Security.Cryptography;

using BradeNor.IO;

namespace BradeNor.Security
{
    public class MultiAesCryptoDevice : SymmetricCryptographicDeviceBase
    {
        //#####################################################################
        //#####################################################################
        public MultiAesCryptoDevice()
            : base()
        {
        }

        public MultiAesCryptoDevice(Byte[] key, Byte[] iv)
            : base()
        {
            Key = key;
            IV = iv;
        }

        //#####################################################################
        //#####################################################################
        public override bool CanDecrypt
        {
            // Reports false unless Key is 32 bytes and IV is 16 bytes; for example, a 24-byte key
            // fails.
            get { return (ValidateIV(IV) == true && ValidateKey(Key) == true); }
        }

        public override bool CanEncrypt
        {
            get { return (ValidateIV(IV) == true && ValidateKey(Key) == true); }
        }

        protected override bool DoDecrypt(CryptographicOperation operation)
        {
            DataBlockCollection sourceDatablocks = null;            // Used to break input stream into moe manageable blocks
            DerivedKeySetCollection keyVariantCollection = null;    // Variant keys
            bool result = false;
            sourceDatablocks = new DataBlockCollection(operation.SourceData, 65536);
            // The variant count must stay the same as in DoEncrypt, or decryption works with
            // different derived keys. The blocks here are cut from the cipher text and only bound
            // the number of encrypted records, which ends with the source.
            keyVariantCollection = KeyVariantFactory.CreateAesDerivedKeySet(Key, IV, 64);
            // The Rijndael instance is created per call from the current Key and IV, so changing
            // them between operations takes effect on the next one.
            result = PerformSymmetricOperation(operation, SafeCreateAes(operation), sourceDatablocks, keyVariantCollection);
            keyVariantCollection.Dispose();
            sourceDatablocks.Dispose();
            return result;
        }

        protected override bool DoEncrypt(CryptographicOperation operation)
        {
            DataBlockCollection sourceDatablocks = null;            // Used to break input stream into moe manageable blocks
            DerivedKeySetCollection keyVariantCollection = null;    // Variant keys
            bool result = false;
            sourceDatablocks = new DataBlockCollection(operation.SourceData, 65536);
            keyVariantCollection = KeyVariantFactory.CreateAesDerivedKeySet(Key, IV, 64);
            // SafeCreateAes may return null after recording the exception on operation.Result; a
            // null Rijndael instance is passed on as it is.
            result = PerformSymmetricOperation(operation, SafeCreateAes(operation), sourceDatablocks, keyVariantCollection);
            keyVariantCollection.Dispose();
            sourceDatablocks.Dispose();
            return result;
        }

        protected override bool ValidateIV(byte[] keyData)
        {
            // 16 bytes matches Rijndael's default 128-bit block, which is the IV length it
            // requires.
            return (keyData != null && keyData.Length == 16);
        }

        protected override bool ValidateKey(byte[] keyData)
        {
            // Only 32-byte, 256-bit keys are accepted, though Rijndael itself would also take 16
            // or 24 bytes.
            return (keyData != null && keyData.Length == 32);
        }

        protected override void SetAlgorithmType()
        {
            Algorithm = CryptographicAlgorithm.MultiAes;
        }

        private RijndaelManaged SafeCreateAes(CryptographicOperation operation)
        {
            RijndaelManaged returnValue = null;
            //###############################################################
            //###############################################################

            try
            {
                // Assigning a Key or IV of a size Rijndael does not support throws
                // CryptographicException, which is recorded on the operation result below.
                returnValue = new RijndaelManaged();
                returnValue.Key = Key;
                returnValue.IV = IV;
            }

            catch(CryptographicException e)
            {
                operation.Result.Success = false;
                operation.Result.ResultType = CryptographicResultType.CryptographicException;
                operation.Result.LastException = e;
                returnValue = null;
            }

            catch (Exception e)
            {
                // Any other failure is recorded as an unknown exception; both cases return null
                // instead of throwing.
                operation.Result.Success = false;
                operation.Result.ResultType = CryptographicResultType.UnknownException;
                operation.Result.LastException = e;
                returnValue = null;
            }

            return returnValue;
        }
    }
}
