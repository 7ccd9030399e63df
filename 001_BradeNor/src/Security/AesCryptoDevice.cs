/*
 * Encrypts and decrypts with AES through RijndaelManaged, using a 32-byte key and a 16-byte IV
 * held by the base class. Each DoEncrypt or DoDecrypt call builds a new algorithm object from the
 * current Key and IV and passes it to the base's stream transform. If building it fails, the error
 * goes into the operation's result and null is passed on, so the transform is skipped and false is
 * returned.
 */
using System;
using System.Security.Cryptography;

namespace BradeNor.Security
{
	public class AesCryptoDevice : SymmetricCryptographicDeviceBase
	{
		//------------------------------------------------------------
		// CTORs
		//------------------------------------------------------------
		public AesCryptoDevice()
			: base(){}
		/// <summary>
		/// Key and IV pass through the base setters, which drop values of the wrong length. A bad
		/// argument therefore leaves that property null, and CanEncrypt and CanDecrypt false.
		/// </summary>
		public AesCryptoDevice(byte[] key, byte[] iv)
			: base()
		{
			this.Key = key;
			this.IV = iv;
		}
        
		public
		override
		bool CanDecrypt
		{
			get{ return(ValidateIV(this.IV) && ValidateKey(this.Key)); }
		}

		public
		override
		bool CanEncrypt
		{
			get{ return(ValidateIV(this.IV) && ValidateKey(this.Key)); }
		}
		//------------------------------------------------------------
		// protected functions
		//------------------------------------------------------------		
		protected
		override
		bool DoDecrypt(CryptographicOperation operation)
		{
			return
				this.PerformSymmetricOperation(operation, SafeCreateAes(operation));
		}

		protected
		override
		bool DoEncrypt(CryptographicOperation operation)
		{
			return
				this.PerformSymmetricOperation(operation, SafeCreateAes(operation));
		}		

		protected
		override
		bool ValidateIV(byte[] keyData)
		{
			return ((keyData != null) && (keyData.Length == 16));
		}

		protected
		override
		bool ValidateKey(byte[] keyData)
		{
			// 32 bytes is the 256-bit AES key size; the 16 bytes required by ValidateIV match the
			// 128-bit AES block.
			return ((keyData != null) && (keyData.Length == 32));
		}

		protected
		override
		void SetAlgorithmType()
		{
			this.Algorithm = CryptographicAlgorithm.Aes;
		}
        
		//------------------------------------------------------------
		// private functions
		//------------------------------------------------------------
		private
		RijndaelManaged SafeCreateAes(CryptographicOperation operation)
		{
			RijndaelManaged retval = null;
			try
			{
				retval = new RijndaelManaged();
				retval.Key = this.Key;
				retval.IV = this.IV;
			}
			catch(CryptographicException e)
			{
				operation.Result.Success = false;
				operation.Result.ResultType = CryptographicResultType.CryptographicException;
				operation.Result.LastException = e;
				retval = null;
			}
			catch(Exception e)
			{
				operation.Result.Success = false;
				operation.Result.ResultType = CryptographicResultType.UnknownException;
				operation.Result.LastException = e;
				retval = null;
			}

			return retval;
		}
	}
}
