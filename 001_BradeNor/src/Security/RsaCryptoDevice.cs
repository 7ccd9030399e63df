using System;
using System.IO;
using System.Security.Cryptography;
using BradeNor.IO;

namespace BradeNor.Security
{
    /// <summary>
    /// Direct RSA crypto operations, not using OAEP bounding.  Use one of the existing AsymmetricCryptoDevice derived
    /// cryptographic classes if you want that functionality.
    /// </summary>
    public class RsaCryptoDevice : AsymmetricCryptographicDeviceBase
    {
        #region Constructors and destructors

        public RsaCryptoDevice()
        {
            // Opens or creates the container key so that Key holds its modulus. Any failure is
            // swallowed, because there is no operation to record it in.
            SafeCreateRsa(null);
        }

        #endregion

        #region Properties

        public override bool CanDecrypt { get { return true; } }
        public override bool CanEncrypt { get { return true; } }

        #endregion

        /// <summary>
        /// Decrypt the data
        /// </summary>
        /// <param name="operation">The CryptographicOperation that contains the source data and the key.</param>
        /// <returns>True if the operation was successful.</returns>
        protected override bool DoDecrypt(CryptographicOperation operation)
        {
            RSACryptoServiceProvider rsa = null;
            BinaryReader br = null;
            BinaryWriter bw = null;
            VirtualMemoryStream ms = null;
            bool success = false;
            byte[] encryptedData = null;
            byte[] decryptedData = null;

            // A null operation returns false and records nothing. A zero-length source is reported
            // as a source data error, the same as a null one.
            if (operation == null || operation.SourceData == null || operation.SourceData.Length == 0)
            {
                if (operation != null)
                {
                    operation.Result.LastException = new ArgumentNullException();
                    operation.Result.ResultType = CryptographicResultType.SourceDataException;
                    operation.Result.Success = false;
                }
            }
            else
            {
                /// Get the crypto object
                rsa = SafeCreateRsa(operation);
                if (rsa != null)
                {
                    /// Output will be in memorystream
                    ms = new VirtualMemoryStream();
                    bw = new BinaryWriter(ms);

                    /// Input, read 128 bytes at a time
                    br = new BinaryReader(operation.SourceData);
                    // Starts true. A read or decrypt failure clears it and also ends the loop by
                    // nulling the block.
                    success = true;
                    do
                    {
                        try
                        {
                            // Blocks are 128 bytes, the ciphertext size of a 1024-bit key.
                            // ReadBytes returns an empty array at end of stream, which ends the
                            // loop.
                            encryptedData = br.ReadBytes(128);
                        }
                        catch (Exception ex)
                        {
                            operation.Result.Success = false;
                            operation.Result.ResultType = CryptographicResultType.SourceDataException;
                            operation.Result.LastException = ex;
                            encryptedData = null;
                            success = false;
                        }

                        /// Got data?  Ok, decrypt it
                        if (encryptedData != null && encryptedData.Length > 0)
                        {
                            try
                            {
                                /// The byte ordering written by encryption is reversed, so it has
                                /// to be reversed back before it is decrypted.
                                Array.Reverse(encryptedData);
                                // false selects PKCS#1 v1.5 padding, which must match the padding
                                // DoEncrypt uses.
                                decryptedData = rsa.Decrypt(encryptedData, false);
                                bw.Write(decryptedData);
                                // Wipes each plaintext block from the buffer once it has been
                                // written.
                                Array.Clear(decryptedData, 0, decryptedData.Length);
                            }
                            catch (Exception ex)
                            {
                                operation.Result.LastException = ex;
                                operation.Result.ResultType = CryptographicResultType.CryptographicException;
                                operation.Result.Success = false;
                                encryptedData = null;
                                success = false;
                            }
                        }
                    } while (encryptedData != null && encryptedData.Length > 0);

                    /// Clean up the crypto object
                    rsa.Clear();
                    rsa = null;

                    /// Output (if any) is returned in ResultData
                    if (success)
                    {
                        // On failure ResultData is left untouched, so output from blocks that
                        // already succeeded is discarded.
                        bw.Flush();
                        operation.Result.Success = true;
                        operation.Result.ResultType = CryptographicResultType.Success;
                        // ResultData is taken before ms is closed and disposed below.
                        operation.Result.ResultData = ms.Clone();
                    }

                    /// Release the reader
                    br = null;

                    /// The writer and memorystream must be closed explicitly
                    try
                    {
                        // Errors while closing are swallowed so they cannot change the result
                        // already recorded.
                        bw.Close();
                        ms.Close();
                        ms.Dispose();
                    }
                    catch
                    {
                    }
                }
            }
            return success;
        }

        protected override bool DoEncrypt(CryptographicOperation operation)
        {
            RSACryptoServiceProvider rsa = null;
            BinaryReader br = null;
            BinaryWriter bw = null;
            VirtualMemoryStream ms = null;
            bool success = false;
            byte[] plainData = null;
            byte[] encryptedData = null;

            if (operation == null || operation.SourceData == null || operation.SourceData.Length == 0)
            {
                if (operation != null)
                {
                    operation.Result.LastException = new ArgumentNullException();
                    operation.Result.ResultType = CryptographicResultType.SourceDataException;
                    operation.Result.Success = false;
                }
            }
            else
            {
                if (rsa == null)    rsa = SafeCreateRsa(operation);
                if (rsa != null)
                {
                    /// Output will be in memorystream
                    ms = new VirtualMemoryStream();
                    bw = new BinaryWriter(ms);

                    /// Input, read 64 bytes at a time
                    br = new BinaryReader(operation.SourceData);
                    success = true;
                    do
                    {
                        try
                        {
                            // 64-byte blocks stay under the 117-byte PKCS#1 v1.5 limit for a
                            // 1024-bit key, and each yields a 128-byte block. For example, 150
                            // bytes in become blocks of 64, 64 and 22, giving 384 bytes out.
                            plainData = br.ReadBytes(64);
                        }
                        catch (Exception ex)
                        {
                            operation.Result.Success = false;
                            operation.Result.ResultType = CryptographicResultType.SourceDataException;
                            operation.Result.LastException = ex;
                            plainData = null;
                            success = false;
                        }

                        /// Got data?  Ok, encrypt it
                        if (plainData != null && plainData.Length > 0)
                        {
                            try
                            {
                                // The encrypted block is reversed before it is written to the stream.
                                encryptedData = rsa.Encrypt(plainData, false);
                                // The reversed byte order is the stored format. DoDecrypt reverses
                                // each block back, so the two must change together.
                                Array.Reverse(encryptedData);
                                bw.Write(encryptedData);
                                Array.Clear(encryptedData, 0, encryptedData.Length);
                            }
                            catch (Exception ex)
                            {
                                operation.Result.LastException = ex;
                                operation.Result.ResultType = CryptographicResultType.CryptographicException;
                                operation.Result.Success = false;
                                plainData = null;
                                success = false;
                            }
                        }
                    } while (plainData != null && plainData.Length > 0);

                    /// Clean up the crypto object
                    rsa.Clear();
                    rsa = null;

                    /// Output (if any) is returned in ResultData
                    if (success)
                    {
                        bw.Flush();
                        operation.Result.Success = true;
                        operation.Result.ResultType = CryptographicResultType.Success;
                        operation.Result.ResultData = ms.Clone();
                    }

                    /// Release the reader
                    br = null;

                    /// The writer and memorystream must be closed explicitly
                    try
                    {
                        bw.Close();
                        ms.Close();
                        ms.Dispose();
                    }
                    catch
                    {
                    }
                }
            }
            return success;
        }

        /// <summary>
        /// Validates the key used by the crypto algorithm is acceptable for the algorithm
        /// </summary>
        /// <param name="keyData">The key to test.</param>
        /// <returns>True if the key is valid and can be used.</returns>
        protected override bool ValidateKey(byte[] keyData)
        {
            // Any key is accepted, including null or empty.
            return true;
        }

        /// <summary>
        /// Sets the algorithm type.
        /// </summary>
        protected override void SetAlgorithmType()
        {
            Algorithm = CryptographicAlgorithm.Rsa;
        }

        /// <summary>
        /// Creates the provider parameters naming the key container.
        /// </summary>
        private CspParameters CreateProvider()
        {
            CspParameters csp = null;

            csp = new CspParameters();
            // Every instance names the same container, so all of them share one key pair.
            csp.KeyContainerName = "Obsaria.Intelligence";
            return csp;
        }

        /// <summary>
        /// Builds the crypto object from the key value stored in this object.
        /// </summary>
        /// <returns>RSACryptoServiceProvider</returns>
        private RSACryptoServiceProvider SafeCreateRsa(CryptographicOperation operation)
        {
            RSACryptoServiceProvider rsaProvider = null;

            try
            {
                rsaProvider = new RSACryptoServiceProvider(1024, CreateProvider());
                // Keeps the key in the container after the provider is cleared, so later
                // operations and instances can decrypt what earlier ones encrypted.
                rsaProvider.PersistKeyInCsp = true;
                RSAParameters keyParams = rsaProvider.ExportParameters(false);
                // Only the public part is exported. Key receives the modulus, and the private part
                // stays in the container.
                Key = keyParams.Modulus;
            }
            catch (Exception ex)
            {
                // Without an operation, as from the constructor, the failure is not recorded and
                // null is returned.
                if (operation != null)
                {
                    operation.Result.LastException = ex;
                    operation.Result.ResultType = CryptographicResultType.UnknownException;
                    operation.Result.Success = false;
                }

                rsaProvider = null;
            }

            return rsaProvider;
        }
    }    
}
