using System;
using System.Security.Cryptography;
using System.Security.Principal;

namespace BradeNor.Security
{
	#region HashProvider Class
	/// <summary>
	/// Computes and validates a chained SHA-256, SHA-512 and MD5 hash of data.
	/// </summary>
	[Serializable]
	public class HashProvider : DisposableObjectBase
	{
		#region Private Member Declarations

		private byte[] _firstHash;
		private byte[] _secondHash;
		private byte[] _finalHash;
		#endregion

		#region Constructors

		/// <summary>
		/// Creates a new instance of the HashProvider class.
		/// </summary>
		public HashProvider() : base()
		{
			_firstHash = new byte[32];
			_secondHash = new byte[64];
			_finalHash = new byte[16];
		}

		#endregion

		#region Instance members

		/// <summary>
		/// Clears the hash values and releases resources.
		/// </summary>
		/// <param name="disposing">True when disposing managed resources.</param>
		protected override void Dispose(bool disposing)
		{
			if(!Disposed && disposing)
			{
				Clear();
			}
			_firstHash = null;
			_secondHash = null;
			_finalHash = null;
			base.Dispose(disposing);
		}
		#endregion

		#region Properties

		/// <summary>
		/// These properties return the stored arrays themselves, so a caller that changes them
		/// changes the state used by ValidateContent.
		/// </summary>
		public byte[] FirstHashValue
		{
			get { return _firstHash; }
		}

		public byte[] SecondHashValue
		{
			get { return _secondHash; }
		}

		public byte[] FinalHashValue
		{
			get { return _finalHash; }
		}
		#endregion

		#region Methods

		/// <summary>
		/// Clears the contents of the hash values.
		/// </summary>
		public void Clear()
		{
			if(_firstHash != null)	Array.Clear(_firstHash, 0, 32);
			if(_secondHash != null)	Array.Clear(_secondHash, 0, 64);
			if(_finalHash != null)	Array.Clear(_finalHash, 0, 16);
		}

		/// <summary>
		/// Computes the hash values for the supplied data.
		/// </summary>
		/// <param name="dataToHash">
		/// The data to hash.
		/// </param>
		public virtual void ComputeHash(byte[] dataToHash)
		{
			SHA256Managed sha256 = null;
			SHA512Managed sha512 = null;
			MD5CryptoServiceProvider md5 = null;
			byte[] chainedHashes = null;

			// Create an instance of the hashing algorithms
			sha256 = new SHA256Managed();
			sha512 = new SHA512Managed();
			md5 = new MD5CryptoServiceProvider();

			// Set up each of the three hash classes that we'll be 
			// using to chain our hash results
			_firstHash = sha256.ComputeHash(dataToHash);
			// The results replace the buffers made in the constructor, so a new computation always
			// overwrites the previous one.
			_secondHash = sha512.ComputeHash(dataToHash);

			// Chain the results of _firstHash and _secondHash into 
			// a new single array
			chainedHashes = new byte[96];
			Array.Copy(_firstHash, 0, chainedHashes, 0, 32);
			Array.Copy(_secondHash, 0, chainedHashes, 32, 64);

			// Use our last algorithm to compute a hash of the hashes
			// and return that as the final quick-hash result
			_finalHash = md5.ComputeHash(chainedHashes);

			Array.Clear(chainedHashes, 0, chainedHashes.Length);
			md5 = null;
			sha256 = null;
			sha512 = null;
			chainedHashes = null;
		}

		/// <summary>
		/// Validates the supplied data against the stored hash values.
		/// </summary>
		/// <param name="data">
		/// The data to validate.
		/// </param>
		/// <returns>
		/// True if the data matches the stored hash values; otherwise false.
		/// </returns>
		public virtual bool ValidateContent(byte[] data)
		{
			ByteComparer<byte> comparer = null;
			SHA256Managed sha256 = null;
			SHA512Managed sha512 = null;
			MD5CryptoServiceProvider md5 = null;
			byte[] chainedHashes = null;
			byte[] hashResult256 = null;
			byte[] hashResult512 = null;
			byte[] hashResultMD5 = null;
			bool returnResult = false;

			sha256 = new SHA256Managed();
			sha512 = new SHA512Managed();
			md5 = new MD5CryptoServiceProvider();

			hashResult256 = sha256.ComputeHash(data);
			hashResult512 = sha512.ComputeHash(data);

			chainedHashes = new byte[96];
			// The MD5 value is rebuilt from the stored hashes, not the new ones, so this step
			// checks the stored values against each other; the new data is checked by the two
			// comparisons below.
			Array.Copy(_firstHash, 0, chainedHashes, 0, 32);
			Array.Copy(_secondHash, 0, chainedHashes, 32, 64);
			hashResultMD5 = md5.ComputeHash(chainedHashes);
			
			comparer = new ByteComparer<byte>();
			// All three comparisons must match for the result to be true.
			if(comparer.Compare(_finalHash, hashResultMD5) == 0)
			{
				if(comparer.Compare(hashResult512, _secondHash) == 0)
				{
					if(comparer.Compare(_firstHash, hashResult256) == 0)
						returnResult = true;
				}
			}

			Array.Clear(hashResult256, 0, hashResult256.Length);
			Array.Clear(hashResult512, 0, hashResult512.Length);
			Array.Clear(hashResultMD5, 0, hashResultMD5.Length);
			Array.Clear(chainedHashes, 0, chainedHashes.Length);
			hashResult256 = null;
			hashResult512 = null;
			hashResultMD5 = null;
			chainedHashes = null;
			comparer = null;

			return returnResult;
		}
		#endregion
	}
	#endregion
}
