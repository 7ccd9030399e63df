using System;
using System.Text;
using System.Windows.Forms;
using System.Security.Cryptography;

namespace BradeNor.Security
{
	#region KeyVariantFactory Class
	/// <summary>
	/// Provides methods for producing new variations of an existing AES (Rinjndael) 
	/// key and initialization vector, (IV), based on a sequentual operation that 
	/// produces variants that do not rely on the original key. 
	/// <para/>
	/// Each variant returned by this function depends only on the prior variant but 
	/// is different from the prior array of bytes based on a mathmatical model.
	/// </summary>
	public static class KeyVariantFactory
	{
		#region Methods [Static]

		#region Constructing Derived Keys

		/// <summary>
		/// Creates a collection of derived key variants.
		/// </summary>
		/// <param name="aesKey">The cryptographic AES Key to build a derivation of.</param>
		/// <param name="aesIv">The cryptographic AES IV to build a derivation of.</param>
		/// <param name="sequenceCount">The total number of derivations to build</param>
		/// <returns>Returns a DerivedKeySetCollection containing the sequence of variants.</returns>
		public static DerivedKeySetCollection CreateAesDerivedKeySet(byte[] aesKey,	byte[] aesIv, int sequenceCount)
		{
			DerivedKeySetCollection returnResult = null;
			DerivedKeySet currentKeyState = null;
			int sequenceIndex = 0;
			byte[] currentKey = null;
			byte[] currentIv = null;

			returnResult = new DerivedKeySetCollection();
			currentKey = aesKey;
			currentIv = aesIv;
			for(sequenceIndex = 0; sequenceIndex < sequenceCount; sequenceIndex++)
			{
				// Each variant is derived from the previous one, not from the starting key, so
				// index 0 is already one step away from the input.
				currentKey = KeyVariantFactory.CreateNewKeyDerivative(currentKey);
				currentIv = KeyVariantFactory.CreateNewIVDerivative(currentIv);
				currentKeyState = new DerivedKeySet();
				currentKeyState.Index = sequenceIndex;
				currentKeyState.Key = currentKey;
				currentKeyState.IV = currentIv;
				returnResult.Add(currentKeyState);
				// Pumps the Windows message queue every fifth step, because each derivation runs
				// 1000 PBKDF2 iterations and would otherwise hold up the UI thread.
				if(sequenceIndex % 5 == 0) Application.DoEvents();	// Prevent UI Lock
			}
			currentKey = null;
			currentIv = null;
			currentKeyState = null;

			return returnResult;
		}

		/// <summary>
		/// Given an original Aes key constant, this function generates and 
		/// returns a new byte array deriving from the original IKey. 
		/// </summary>
		/// <param name="originalData">
		/// A byte[] array containing enough data bytes to supply a cyptographic key 
		/// of the needed type ('32' bytes for Rinjndel) that acts as the constant.
		/// </param>
		/// <returns>Returns a new key byte array.</returns>
		public static byte[] CreateNewKeyDerivative(byte[] originalData)
		{
			byte[] partA = null;
			byte[] partB = null;
			byte[] key = null;

			// Split the original key into two 16-byte halves.
			partA = new byte[16];
			partB = new byte[16];
			// The input must hold at least 32 bytes; any bytes after the first 32 are ignored.
			Array.Copy(originalData, 0, partA, 0, 16);
			Array.Copy(originalData, 16, partB, 0, 16);

			// Use the PBKDF2 algorithm to generate and assign a pseudorandom new IKey 
			// to each block. We will use the original key as the cryptokey instead of 
			// using a derivative of the original key for seeding.
			partA = DeriveKeyPart(partA);
			partB = DeriveKeyPart(partB);

			// Now we re-assemble the whole key from each seperate refreshed half.
			key = new byte[32];
			// The halves are swapped on reassembly, so the derived second half comes first in the
			// new key.
			Array.Copy(partB, 0, key, 0, 16);
			Array.Copy(partA, 0, key, 16, 16);

			// Finally prepare for garbage collection of the temp data bytes.
			Array.Clear(partA, 0, 16);
			Array.Clear(partB, 0, 16);

			partB = null;
			partA = null;
			return key;
		}

		/// <summary>
		/// Given an original Aes initialization vector constant, this function generates and 
		/// returns a new byte array deriving from the original IV. 
		/// </summary>
		/// <param name="originalData">
		/// A byte[] array containing enough data bytes to supply a cyptographic key 
		/// of the needed type ('16' bytes for Rinjndel) that acts as the constant.
		/// </param>
		/// <returns>Returns a new IV byte array.</returns>
		public static byte[] CreateNewIVDerivative(byte[] originalData)
		{
			// The IV goes through two derivation rounds, first salted with its last eight bytes
			// and then with its first eight, and keeps its input length.
			return DeriveKeyPart(DeviateKeyPart(originalData));
		}
		#endregion

		#endregion

		#region Methods [Private]

		#region Data Type Conversions

		/// <summary>
		/// Converts a 16-byte block into two 64-bit integers.
		/// </summary>
		/// <param name="original">The 16-byte block to convert.</param>
		/// <returns>Returns the left and right halves as integers.</returns>
		private static Int64[] ToNumber(byte[] original)
		{
			Int64[] results = new Int64[2];
			byte[] left = new byte[8];
			byte[] right = new byte[8];

			Array.Copy(original, 0, left, 0, 8);
			Array.Copy(original, 8, right, 0, 8);

			results[0] = Conversion.ToInt64(left);
			results[1] = Conversion.ToInt64(right);

			return results;			
		}

		/// <summary>
		/// Converts two 64-bit integers into a 16-byte block.
		/// </summary>
		/// <param name="left">The value for the first eight bytes.</param>
		/// <param name="right">The value for the last eight bytes.</param>
		/// <returns>Returns the combined 16-byte block.</returns>
		private static byte[] ToBytes(Int64 left, Int64 right)
		{
			byte[] partLeft = Conversion.ToBytes(left);
			byte[] partRight = Conversion.ToBytes(right);
			byte[] results = new byte[16];

			Array.Copy(partLeft, 0, results, 0, 8);
			Array.Copy(partRight, 0, results, 8, 8);

			return results;			
		}

		#endregion

		#region Key Derivation

		/// <summary>
		/// Uses the PBKDF2 algorithm, salted with the first eight bytes of the 
		/// original key, to build a new array of bytes equal to the length of 
		/// the original key.
		/// </summary>
		/// <param name="original">The original key block being hashed.</param>
		/// <returns>
		/// Returns an array of data equal to the length of the 
		/// original key that comes from a work function.
		/// </returns>
		private static byte[] DeriveKeyPart(byte[] original)
		{
			Rfc2898DeriveBytes algorithm = null;
			byte[] salt = null;
			byte[] hashResults = null;

			salt = new byte[8];
			Array.Copy(original, 0, salt, 0, 8);

			// The key block is both the password and the source of its own salt, so the output
			// depends only on the input bytes.
			algorithm = new Rfc2898DeriveBytes(original, salt, 1000);
			hashResults = algorithm.GetBytes(original.Length);

			return hashResults;
		}

		/// <summary>
		/// This method works the same as DeriveKeyPart except that it uses the 
		/// last eight bytes of the original key bock as the salt instead of the 
		/// first eight.
		/// </summary>
		/// <param name="original">The original key block being hashed.</param>
		/// <returns>
		/// Returns an array of data equal to the length of the 
		/// original key that comes from a work function.
		/// </returns>
		private static byte[] DeviateKeyPart(byte[] original)
		{
			Rfc2898DeriveBytes algorithm = null;
			byte[] salt = null;
			byte[] hashResults = null;

			salt = new byte[8];
			// The input must be at least eight bytes long.
			Array.Copy(original, original.Length - 8, salt, 0, 8);

			algorithm = new Rfc2898DeriveBytes(original, salt, 1000);
			hashResults = algorithm.GetBytes(original.Length);

			return hashResults;
		}
		#endregion

		#region Math

		private static int ModifySequence(int sequence)
		{
			double primarySequencer = Math.Pow(sequence, 3);
			double secondarySequencer = Math.Pow(sequence, 2);
			// Computes n³ − n; for example 4 gives 64 − 4 = 60. At zero the division yields NaN
			// and the cast result is undefined.
			double length = primarySequencer - (primarySequencer / secondarySequencer);

			return (int)length;
		}

		/// <summary>
		/// Swaps the first two bytes with the last two bytes of a copy of the array.
		/// </summary>
		/// <param name="original">The array to shift.</param>
		/// <returns>Returns the shifted copy.</returns>
		private static byte[] ObfuscationShift(byte[] original)
		{
			// The input needs at least four bytes for the two swaps below not to overlap.
			byte[] returnResult = new byte[original.Length];
			byte temp = 0;
	
			Array.Copy(original, 0, returnResult, 0, returnResult.Length);
			temp = original[0];
			// For example, [1,2,3,4,5] becomes [5,4,3,2,1] once both pairs are swapped.
			returnResult[0] = original[original.Length - 1];
			returnResult[returnResult.Length - 1] = temp;

			temp = original[1];
			returnResult[1] = original[original.Length - 2]; 
			returnResult[returnResult.Length - 2] = temp;
	
			return returnResult;
		}
		#endregion		
		#endregion
	}
	#endregion
}
