using System;
using System.IO;
using System.Collections;

namespace BradeNor
{
	/// <summary>
	/// The BitSplicer class scrambles and restores data by interleaving the bits of its two halves.
	/// It takes no key, so anyone with this class can restore the data: it is no encryption.
	/// </summary>
	public class BitSplicer
	{
		public BitSplicer()
		{
		}

		/// <summary>
		/// Scrambles the contents of a file in place. If successful, the file will be entirely
		/// re-written with the scrambled contents.
		/// </summary>
		/// <param name="fileName">The file to scramble.</param>
		public void SpliceDataFile(String fileName)
		{
			Byte[] fileContent = null;
			Byte[] firstHalf = null;
			Byte[] secondHalf = null;
			BitArray firstHalfBits = null;
			BitArray secondHalfBits = null;
			BitArray spliceArray = null;
			Int32 bitOffset = 0;
			Int32 halfLength = 0;
			Int32 secondLength = 0;
			Int32 totalLength = 0;
			Int32 offset = 0;

			// A file that cannot be read (IOException) yields null and is left untouched. An empty
			// file passes through: the loop does not run and zero bytes are written back.
			fileContent = LoadFileContent(fileName);

			if (fileContent != null)
			{
				totalLength = fileContent.Length;
				// The first half gets the smaller share. A 7-byte file splits into 3 and 4 bytes,
				// and the last byte of the second half is the one left unspliced.
				halfLength = fileContent.Length / 2;
				secondLength = totalLength - halfLength;
				firstHalf = new Byte[halfLength];
				secondHalf = new Byte[secondLength];

				//Get the two halves of the file
				Array.Copy(fileContent, 0, firstHalf, 0, halfLength);
				Array.Copy(fileContent, halfLength, secondHalf, 0, secondLength);

				//Convert the two arrays to bit arrays
				firstHalfBits = new BitArray(firstHalf);
				secondHalfBits = new BitArray(secondHalf);

				//Now splice the bits together into the new bit array
				//The bit array we will return to the file
				spliceArray = new BitArray(totalLength * 8);

				//Now go through the first array and put the first bit in the new array and
				//put the second bit in the new array. Skip bits when doing it
				for (bitOffset = 0; bitOffset < (halfLength * 8); bitOffset++)
				{
					// Bit i of the first half goes to position 2i, and bit i of the second half
					// goes to 2i+1. BitArray numbers bits from the least significant bit of each
					// byte, so bytes A and B become two bytes holding their bits alternately. Only
					// the first halfLength * 16 bits of spliceArray are filled, so for an odd
					// length its last byte stays zero until it is copied in below.
					spliceArray[offset] = firstHalfBits[bitOffset];
					spliceArray[offset + 1] = secondHalfBits[bitOffset];
					offset += 2;
				}

				//Erase the file content array contents
				Array.Clear(fileContent, 0, fileContent.Length);
				
				//Move the splice array content to the file content array
				//NOTE:	This is a little redundant but the whole idea is to save
				//		memory at the expense of a little performance
				spliceArray.CopyTo(fileContent, 0);

				//Get the last byte of the second array if need be. When the file has an odd
				//length, the last byte of the second half is not spliced and is kept as is.
				if (secondLength > halfLength)
					fileContent[totalLength - 1] = secondHalf[secondLength - 1];

				//Finally, write the splice array bytes to the output buffer
				WriteFileContent(fileName, fileContent);

				//Erase everything and start over
				Array.Clear(firstHalf, 0, halfLength);
				Array.Clear(secondHalf, 0, secondLength);
				Array.Clear(fileContent, 0, totalLength);

				firstHalfBits.Length = 0;
				secondHalfBits.Length = 0;
				spliceArray.Length = 0;
			}

			//Invalidate stuff
			firstHalf = null;
			secondHalf = null;
			fileContent = null;
			firstHalfBits = null;
			secondHalfBits = null;
			spliceArray = null;
		}

		/// <summary>
		/// Restores the contents of a file scrambled by SpliceDataFile. If successful, the original
		/// file content will be re-written.
		/// </summary>
		/// <param name="fileName">The file to restore.</param>
		public void UnSpliceDataFile(String fileName)
		{
			Byte[] fileContent = null;
			Byte[] firstHalf = null;
			Byte[] secondHalf = null;
			BitArray firstHalfBits = null;
			BitArray secondHalfBits = null;
			BitArray spliceArray = null;
			Int32 bitOffset = 0;
			Int32 halfLength = 0;
			Int32 secondLength = 0;
			Int32 totalLength = 0;
			Int32 offset = 0;

			// The halves are recomputed from the length the same way as when splicing. This works
			// because splicing never changes the file length.
			fileContent = LoadFileContent(fileName);

			if (fileContent != null)
			{
				totalLength = fileContent.Length;
				halfLength = fileContent.Length / 2;
				secondLength = totalLength - halfLength;
				firstHalf = new Byte[halfLength];
				secondHalf = new Byte[secondLength];

				firstHalfBits = new BitArray(halfLength * 8);
				secondHalfBits = new BitArray(secondLength * 8);

				spliceArray = new BitArray(fileContent);

				// Reverses the splice: even bits go back to the first half and odd bits to the
				// second. Only the first 2 * halfLength bytes of the file are read here.
				for (bitOffset = 0; bitOffset < (halfLength * 8); bitOffset++)
				{
					firstHalfBits[bitOffset] = spliceArray[offset];
					secondHalfBits[bitOffset] = spliceArray[offset + 1];

					offset += 2;
				}

				//Now convert the two bit arrays to byte arrays
				//firstHalfBits will be the first half of the file
				//secondHalfBits will be second
				firstHalfBits.CopyTo(firstHalf, 0);
				// For an odd length the last 8 bits of secondHalfBits are never set. The last byte
				// of secondHalf is therefore zero here until it is taken from the file below.
				secondHalfBits.CopyTo(secondHalf, 0);

				//Keep the last byte of the file, which was never spliced
				if (secondLength > halfLength)
					secondHalf[secondLength - 1] = fileContent[totalLength - 1];

				//Reset the filecontent array here
				Array.Copy(firstHalf, 0, fileContent, 0, halfLength);
				Array.Copy(secondHalf, 0, fileContent, halfLength, secondLength);

				//Get the last byte of the second array if need be
				if (secondLength > halfLength)
					fileContent[totalLength - 1] = secondHalf[secondLength - 1];
				
				//Finally, write the splice array bytes to the output buffer
				WriteFileContent(fileName, fileContent);

				//Erase everything and start over
				Array.Clear(firstHalf, 0, halfLength);
				Array.Clear(secondHalf, 0, secondLength);
				Array.Clear(fileContent, 0, totalLength); 

				firstHalfBits.Length = 0;
				secondHalfBits.Length = 0;
				spliceArray.Length = 0;
			}

			//Invalidate stuff
			firstHalf = null;
			secondHalf = null;
			fileContent = null;
			firstHalfBits = null;
			secondHalfBits = null;
			spliceArray = null;
		}

		/// <summary>
		/// Loads the contents of a file into a byte array
		/// </summary>
		/// <param name="fileName">The file to read.</param>
		/// <returns>The file content, or null if the file could not be read.</returns>
		private Byte[] LoadFileContent(String fileName)
		{
			FileStream fs = null;
			BinaryReader br = null;
			Byte[] content = null;

			try
			{
				fs = new FileStream(fileName, FileMode.Open, FileAccess.Read);
				br = new BinaryReader(fs);
				content = br.ReadBytes((Int32) fs.Length);

				br.Close();
				fs.Close();
			}
			catch(IOException)
			{
				content = null;
			}

			fs = null;
			br = null;

			return content;
		}

		/// <summary>
		/// Writes the file content back to the specified source
		/// </summary>
		/// <param name="fileName">The file to write.</param>
		/// <param name="content">The bytes to write.</param>
		private void WriteFileContent(String fileName, Byte[] content)
		{
			FileStream fs = null;
			BinaryWriter bw = null;

			//The file is written over in place, so a file that cannot be opened keeps its
			//content, and a failure reaches the caller
			fs = new FileStream(fileName, FileMode.Truncate, FileAccess.Write);
			bw = new BinaryWriter(fs);
			bw.Write(content);

			bw.Close();
			fs.Close();

			bw = null;
			fs = null;
		}
	}
}
