/*
 * Wraps the crypto devices in byte-array calls. Each helper wraps the input in a MemoryStream and
 * describes the job in a CryptographicOperation. It runs that on a freshly made device, copies
 * Result.ResultData out through ToArray, then disposes the device and the operation. Null comes
 * back when PerformOperation returns false. The RSA helpers always build an RsaCryptoDevice and
 * pass no key. The symmetric helpers take their device from CreateDevice, require it to be
 * symmetric, and set the given key and IV on it.
 */
using System;
using System.IO;

namespace BradeNor.Security
{
    public static class SimpleCrypt
    {
        /// <summary>
        /// 2^28 − 1 bytes, one below 256 MB; ToArray never returns more than this.
        /// </summary>
        private const Int32 DEF_MAX_MEMORY = 268435455; // 256MB

        public static Byte[] RsaEncrypt(Byte[] dataToEncrypt)
        {
            CryptographicOperation operation = null;
            RsaCryptoDevice device = null;
            Byte[] results = null;

            operation = new CryptographicOperation();
            operation.Algorithm = CryptographicAlgorithm.Rsa;
            operation.OperationType = CryptographicOperationType.Encrypt;
            // A null input makes the MemoryStream constructor throw ArgumentNullException before
            // any device exists.
            operation.SourceData = new MemoryStream(dataToEncrypt);

            device = new RsaCryptoDevice();
            if (device.PerformOperation(operation) == true)
            {
                // ToArray reads ResultData from its start, whatever position the device left it
                // at.
                results = ToArray(operation.Result.ResultData);
            }

            device.Dispose();
            operation.Dispose();

            return results;
        }

        /// <summary>
        /// Same steps as RsaEncrypt, with Decrypt as the operation type.
        /// </summary>
        public static Byte[] RsaDecrypt(Byte[] dataToDecrypt)
        {
            CryptographicOperation operation = null;
            RsaCryptoDevice device = null;
            Byte[] results = null;

            operation = new CryptographicOperation();
            operation.Algorithm = CryptographicAlgorithm.Rsa;
            operation.OperationType = CryptographicOperationType.Decrypt;
            operation.SourceData = new MemoryStream(dataToDecrypt);

            device = new RsaCryptoDevice();
            if (device.PerformOperation(operation) == true)
            {
                results = ToArray(operation.Result.ResultData);
            }

            device.Dispose();
            operation.Dispose();

            return results;
        }

        public static Byte[] SymmetricEncrypt(CryptographicAlgorithm algorithm, Byte[] key, Byte[] iv, Byte[] dataToEncrypt)
        {
            SymmetricCryptographicDeviceBase device = null;
            CryptographicDeviceBase createdDevice = null;
            CryptographicOperation operation = null;
            Byte[] results = null;

            createdDevice = CreateDevice(algorithm);
            // The is test also fails on null, so an algorithm with no case in CreateDevice throws
            // the same InvalidAlgorithmException. A non-null device of the wrong kind is disposed
            // first.
            if ((createdDevice is SymmetricCryptographicDeviceBase) == false)
            {
                if (createdDevice != null) createdDevice.Dispose();
                throw new InvalidAlgorithmException();
            }
            device = (SymmetricCryptographicDeviceBase)createdDevice;

            operation = new CryptographicOperation();
            operation.Algorithm = algorithm;
            operation.OperationType = CryptographicOperationType.Encrypt;
            operation.SourceData = new MemoryStream(dataToEncrypt);

            // Key and IV go on the device, not the operation, and must be set before
            // PerformOperation. The device is disposed after this call, so they don't carry over
            // to the next one.
            device.Key = key;
            device.IV = iv;

            if (device.PerformOperation(operation) == true)
            {
                results = ToArray(operation.Result.ResultData);
            }

            device.Dispose();
            operation.Dispose();

            return results;
        }

        /// <summary>
        /// Mirrors SymmetricEncrypt with Decrypt as the operation type, so decrypting takes the
        /// same algorithm, key and IV that were used to encrypt.
        /// </summary>
        public static Byte[] SymmetricDecrypt(CryptographicAlgorithm algorithm, Byte[] key, Byte[] iv, Byte[] dataToDecrypt)
        {
            SymmetricCryptographicDeviceBase device = null;
            CryptographicDeviceBase createdDevice = null;
            CryptographicOperation operation = null;
            Byte[] results = null;

            createdDevice = CreateDevice(algorithm);
            if ((createdDevice is SymmetricCryptographicDeviceBase) == false)
            {
                if (createdDevice != null) createdDevice.Dispose();
                throw new InvalidAlgorithmException();
            }
            device = (SymmetricCryptographicDeviceBase)createdDevice;

            operation = new CryptographicOperation();
            operation.Algorithm = algorithm;
            operation.OperationType = CryptographicOperationType.Decrypt;
            operation.SourceData = new MemoryStream(dataToDecrypt);

            device.Key = key;
            device.IV = iv;

            if (device.PerformOperation(operation) == true)
            {
                results = ToArray(operation.Result.ResultData);
            }

            device.Dispose();
            operation.Dispose();

            return results;
        }

        /// <summary>
        /// Returns a new device for each call, and the caller must dispose it. Any value not listed
        /// yields null.
        /// </summary>
        public static CryptographicDeviceBase CreateDevice(CryptographicAlgorithm algorithm)
        {
            CryptographicDeviceBase output = null;

            switch (algorithm)
            {
                case CryptographicAlgorithm.Aes:
                    output = new AesCryptoDevice();
                    break;
                case CryptographicAlgorithm.Des:
                    output = new DesCryptoDevice();
                    break;
                case CryptographicAlgorithm.MultiAes:
					output = new MultiAesCryptoDevice();
					break;
                case CryptographicAlgorithm.Rc2:
                    output = new Rc2CryptoDevice();
                    break;
                case CryptographicAlgorithm.Rsa:
                    output = new RsaCryptoDevice();
                    break;
                case CryptographicAlgorithm.TripleDes:
                    output = new TripleDesCryptoDevice();
                    break;
            }

            return output;
        }

        /// <summary>
        /// Copies the stream from its start into a new array, capped at DEF_MAX_MEMORY bytes: a 300
        /// MB result comes back cut to its first 268435455 bytes. The stream must be seekable. The
        /// reader is not disposed, so the stream stays open. A null stream gives null.
        /// </summary>
        private static Byte[] ToArray(Stream source)
        {
            BinaryReader reader = null;
            Byte[] buffer = null;
            Int64 length = 0;

            if (source != null)
            {
                if (source.Length < DEF_MAX_MEMORY) length = source.Length;
                else length = DEF_MAX_MEMORY;

                reader = new BinaryReader(source);
                source.Seek(0, SeekOrigin.Begin);
                buffer = reader.ReadBytes((int)length);

                reader = null;
            }

            return buffer;
        }
    }
}
