using System;
using System.Security.Cryptography;

namespace BradeNor.Security
{
	/// <summary>
	/// Provides factory methods for creating cryptographic keys and initialization vectors.
	/// </summary>
	public static class CryptoKeyFactory
	{
		/// <summary>
		/// Generates an array of bytes that repesents a cryptographic key.
		/// </summary>
		/// <param name="algorithm"></param>
		/// <returns></returns>
		public static byte[] GenerateKey(CryptographicAlgorithm algorithm)
		{
			byte[] key = null;

            // Aes and MultiAes share one generator. Any other value leaves key null, so callers
            // must check the result.
            switch (algorithm)
            {
                case CryptographicAlgorithm.Aes:
                case CryptographicAlgorithm.MultiAes:
                    key = GenerateAesKey();
                    break;
                case CryptographicAlgorithm.Des:
                    key = GenerateDesKey();
                    break;
                case CryptographicAlgorithm.Rc2:
                    key = GenerateRc2Key();
                    break;
                case CryptographicAlgorithm.TripleDes:
                    key = GenerateTripleDesKey();
                    break;
            }

			return key;
		}

		/// <summary>
		/// Generates the initialization vector for the specified algorithm.
		/// </summary>
		/// <param name="algorithm"></param>
		/// <returns></returns>
		public static byte[] GenerateIV(CryptographicAlgorithm algorithm)
		{
			byte[] iv = null;

            // Same mapping as GenerateKey. Any other value returns null.
            switch (algorithm)
            {
                case CryptographicAlgorithm.Aes:
                case CryptographicAlgorithm.MultiAes:
                    iv = GenerateAesIV();
                    break;
                case CryptographicAlgorithm.Des:
                    iv = GenerateDesIV();
                    break;
                case CryptographicAlgorithm.Rc2:
                    iv = GenerateRc2IV();
                    break;
                case CryptographicAlgorithm.TripleDes:
                    iv = GenerateTripleDesIV();
                    break;
            }

			return iv;
		}

		public static byte[] GenerateAesKey()
		{
			RijndaelManaged aes = null;
			byte[] key = null;

			// RijndaelManaged defaults to a 256-bit key and a 128-bit block, so this returns 32
			// bytes and GenerateAesIV returns 16.
			aes = new RijndaelManaged();
			aes.GenerateKey();
			key = aes.Key;
			// Key is read before Clear, which wipes the provider's internal key state.
			aes.Clear();
			aes = null;

			return key;
		}

		public static byte[] GenerateAesIV()
		{
			RijndaelManaged aes = null;
			byte[] iv = null;

			aes = new RijndaelManaged();
			aes.GenerateIV();
			iv = aes.IV;
			aes.Clear();
			aes = null;

			return iv;
		}

		public static byte[] GenerateDesKey()
		{
			DESCryptoServiceProvider des = null;
			byte[] key = null;

			// DES uses a 64-bit key and block, so both the key and the IV are 8 bytes.
			des = new DESCryptoServiceProvider();
			des.GenerateKey();
			key = des.Key;
			des.Clear();
			des = null;

			return key;
		}

		public static byte[] GenerateDesIV()
		{
			DESCryptoServiceProvider des = null;
			byte[] iv = null;

			des = new DESCryptoServiceProvider();
			des.GenerateIV();
			iv = des.IV;
			des.Clear();
			des = null;

			return iv;
		}

		public static byte[] GenerateTripleDesKey()
		{
			TripleDESCryptoServiceProvider desm = null;
			byte[] key = null;

			// The default TripleDES key is 192 bits (24 bytes), while the IV follows the 64-bit
			// block (8 bytes).
			desm = new TripleDESCryptoServiceProvider();
			desm.GenerateKey();
			key = desm.Key;
			desm.Clear();
			desm = null;

			return key;
		}

		public static byte[] GenerateTripleDesIV()
		{
			TripleDESCryptoServiceProvider desm = null;
			byte[] iv = null;

			desm = new TripleDESCryptoServiceProvider();
			desm.GenerateIV();
			iv = desm.IV;
			desm.Clear();
			desm = null;

			return iv;
		}

		public static byte[] GenerateRc2Key()
		{
			RC2CryptoServiceProvider rc2 = null;
			byte[] key = null;

			// The default RC2 key is 128 bits (16 bytes), and the IV is 8 bytes for its 64-bit
			// block.
			rc2 = new RC2CryptoServiceProvider();
			rc2.GenerateKey();
			key = rc2.Key;
			rc2.Clear();
			rc2 = null;

			return key;
		}

		public static byte[] GenerateRc2IV()
		{
			RC2CryptoServiceProvider rc2 = null;
			byte[] iv = null;

			rc2 = new RC2CryptoServiceProvider();
			rc2.GenerateIV();
			iv = rc2.IV;
			rc2.Clear();
			rc2 = null;

			return iv;
		}

		/// <summary>
		/// Generates an RSA public key.
		/// </summary>
		/// <returns></returns>
		/// <remarks>
		/// The CSP that generates the asymmetric key pair uses the PersistKeyInCsp property to determine whether the key pair is persisted. 
		/// By default, PersistKeyInCsp is set to false and the key pair is only held in memory while the ProviderRsa object is alive. 
		/// To generate a persisted RSA key that is saved in the Microsoft Enhanced Cryptographic Provider, set PersistKeyInCsp to true after 
		/// the RSACryptoServiceProvider is initialized.
		/// </remarks>
		public static byte[] GenerateRsaPublicKey()
		{
			RSACryptoServiceProvider rsa = null;
			RSAParameters publicParameters;
			byte[] pubKey = null;

			// A 1024-bit key gives a 128-byte modulus. Only the modulus is copied out, and the
			// public exponent is not part of the result.
			rsa = new RSACryptoServiceProvider(1024);
			rsa.PersistKeyInCsp = true;
			// Passing false exports only the public parameters.
			publicParameters = rsa.ExportParameters(false);

			// Compose Public Key
			pubKey = new byte[publicParameters.Modulus.Length];
			Array.Copy(publicParameters.Modulus, 0, pubKey, 0, publicParameters.Modulus.Length);
			rsa.Clear();
			rsa = null;

			return pubKey;
		}

		/// <summary>
		/// Creates an unsecure AES initializaiton vector from a text password string.
		/// </summary>
		/// <param name="passwordText"></param>
		/// <returns></returns>
		public static byte[] PasswordToAesIV(string passwordText)
		{
			Rfc2898DeriveBytes passwordKeyDerive = null;
			byte[] key = null;

			// Rfc2898DeriveBytes is PBKDF2 with its default iteration count. With a fixed salt,
			// the same password always yields the same bytes. Sixteen bytes matches the AES block
			// size.
			passwordKeyDerive = new Rfc2898DeriveBytes(passwordText, new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 });
			key = passwordKeyDerive.GetBytes(16);
			passwordKeyDerive.Reset();

			return key;
		}

		/// <summary>
		/// Creates an AES-256 key from a text password string.
		/// </summary>
		/// <param name="passwordText"></param>
		/// <returns></returns>
		public static byte[] PasswordToAesKey(string passwordText)
		{
            Rfc2898DeriveBytes passwordKeyDerive = null;
            byte[] key = null;
            
			passwordKeyDerive = new Rfc2898DeriveBytes(passwordText, new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 });
			// Thirty-two bytes gives a 256-bit AES key.
			key = passwordKeyDerive.GetBytes(32);
			passwordKeyDerive.Reset();

			return key;
		}

        /// <summary>
        /// Creates a set of AES derived cryptographic keys from a password string.
        /// </summary>
        /// <param name="passwordText"></param>
        /// <returns></returns>
        public static DerivedKeySetCollection CreateKeySetForPassword(string passwordText, int size)
        {
            byte[] key = null;
            byte[] iv = null;

            // The key and the IV are derived from passwordText alone, so the same password always
            // produces the same key and IV.
            key = CryptoKeyFactory.PasswordToAesKey(passwordText);
            iv = CryptoKeyFactory.PasswordToAesIV(passwordText);

            return KeyVariantFactory.CreateAesDerivedKeySet(key, iv, size);
        }
    }
}
