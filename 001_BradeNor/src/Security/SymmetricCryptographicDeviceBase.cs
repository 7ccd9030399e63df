/*
 * Holds the key and IV for a symmetric cipher and runs that cipher over data in two ways. The
 * first overload streams the whole source through one CryptoStream, in 512 KiB reads, into a
 * memory stream that becomes the result. The second works block by block and rotates through a
 * list of key sets. On encryption it writes each block as an Int32 length followed by its cipher
 * text; on decryption it reads those records back and writes only the plain text. Failures are
 * reported through operation.Result and a false return rather than thrown.
 */
using System;
using System.IO;
using System.Security.Cryptography;

using BradeNor.IO;

namespace BradeNor.Security
{
	public abstract class SymmetricCryptographicDeviceBase : CryptographicDeviceBase
	{
		//------------------------------------------------------------
		// private vars
		//------------------------------------------------------------
		private byte[] _key;
		private byte[] _iv;

		//------------------------------------------------------------
		// protected prototypes
		//------------------------------------------------------------
		protected abstract bool ValidateKey(byte[] keyData);
		protected abstract bool ValidateIV(byte[] keyData);

		//------------------------------------------------------------
		// CTORs and DTORs
		//------------------------------------------------------------
		public SymmetricCryptographicDeviceBase()
			: base(){}

		protected 
		override void Dispose(bool disposing)
		{
			// clear when disposing
			if((this.Disposed == false) && (disposing == true))
			{ 
				this.Clear();
			}

			// blank out local vars
			_key = null;
			// The key and IV references are dropped on every call, including a second dispose or a
			// call with disposing false.
			_iv = null;

			// call base
			base.Dispose(disposing);
		}

		//------------------------------------------------------------
		// properties
		//------------------------------------------------------------
		public byte[] Key
		{
			get{ return _key; }
			// A value the subclass rejects is ignored and the previous key stays in place; the IV
			// setter below works the same way.
			set{ if(this.ValidateKey(value) == true){ _key = value; } }
		}

		public byte[] IV
		{
			get{ return _iv; }
			set{ if(this.ValidateIV(value) == true){ _iv = value; } }
		}

		//------------------------------------------------------------
		// protected functions
		//------------------------------------------------------------
		protected
		virtual
		bool PerformSymmetricOperation(CryptographicOperation operation, 
														 SymmetricAlgorithm algorithm)
		{
			ICryptoTransform transform = null;
			CryptoStream stream = null;
			VirtualMemoryStream ms = null;
			BinaryReader reader = null;
			byte[] buffer = null;
			bool retvalue = false;

			// can't transform null data
			if(operation.SourceData == null)
			{
				operation.Result.LastException = new ArgumentNullException();
				operation.Result.ResultType = CryptographicResultType.SourceDataException;
				operation.Result.Success = false;
			}
			else
			{
				// seek to beginning of source file
				operation.SourceData.Seek(0, SeekOrigin.Begin);

				// create a transform
				if(algorithm != null)
				{
					// Only Decrypt selects the decryptor; any other operation type encrypts.
					if(operation.OperationType == CryptographicOperationType.Decrypt)
						transform = algorithm.CreateDecryptor();
					else transform = algorithm.CreateEncryptor();

					// get transform stream
					ms = new VirtualMemoryStream();
					// SafeCreateStream returns null after recording its error, in which case
					// nothing is read and false is returned.
					stream = SafeCreateStream(operation, ms, transform);

					// start transform if we get a valid stream
					if(stream != null)
					{
						reader = new BinaryReader(operation.SourceData);

						// read through the input stream doing
						// all the transforming
						do
						{
							// read next 512k of data
							try
							{
								// ReadBytes returns a short array at the tail and an empty one at
								// the end, and the empty one ends the loop. For example, 1,200,000
								// bytes are read as 524288, 524288 and 151424, then 0.
								buffer = reader.ReadBytes(524288);
							}
							catch(Exception e)
							{
								operation.Result.LastException = e;
								operation.Result.ResultData = null;
								operation.Result.ResultType = CryptographicResultType.UnknownException;
								operation.Result.Success = false;

								buffer = null;
							}

							// buffer is set to null on any read or write failure. That ends the
							// loop and, below, skips FlushFinalBlock, so a failed pass never
							// reports success.
							if((buffer != null) && (buffer.Length > 0))
							{
								// transform the data
								try
								{
									stream.Write(buffer, 0, buffer.Length);
								}
								catch(CryptographicException e)
								{
									operation.Result.LastException = e;
									operation.Result.ResultData = null;
									operation.Result.ResultType = CryptographicResultType.UnknownException;
									operation.Result.Success = false;

									buffer = null;
								}
							}
						}
						while((buffer != null) && (buffer.Length > 0));

						// finalize block and return result, unless a read or write failed
						if((buffer != null) && (operation.SourceData.Position >= operation.SourceData.Length))
						{
							// a wrong key or damaged data fails here, on the padding
							try
							{
								stream.FlushFinalBlock();
								ms.Seek(0, SeekOrigin.Begin);

								operation.Result.ResultData = ms.Clone();
								operation.Result.ResultType = CryptographicResultType.Success;
								operation.Result.Success = true;

								retvalue = true;
							}
							catch(CryptographicException e)
							{
								operation.Result.LastException = e;
								operation.Result.ResultData = null;
								operation.Result.ResultType = CryptographicResultType.CryptographicException;
								operation.Result.Success = false;
							}
						}

						reader = null;
						buffer = null;

						// a final block that failed is transformed again on close, and fails again
						try
						{
							stream.Close();
						}
						catch(CryptographicException){}
						stream.Dispose();
					}

					// clean up
					ms.Close();
					ms.Dispose();

					transform.Dispose();
					// Clear releases the algorithm's key material, so the algorithm object passed
					// in is not reused after this call.
					algorithm.Clear();
				}

				stream = null;
				ms = null;
				transform = null;
			}

			return retvalue;
		}

		/// <summary>
		/// Encryption takes its input from dataBlocks. Decryption ignores the block contents and
		/// uses dataBlocks.Count only as an upper bound on how many length-prefixed records to read
		/// from SourceData.
		/// </summary>
		protected
		virtual
		bool PerformSymmetricOperation(CryptographicOperation operation,
															 SymmetricAlgorithm algorithm,
															 DataBlockCollection dataBlocks,
															 DerivedKeySetCollection keySets)
		{
			bool retval = false;
			BinaryReader reader = null;
			VirtualMemoryStream ms = null;
			ICryptoTransform transform = null;
			BinaryWriter writer = null;
			int current = 0;
			int count = 0;
			// keyIndex walks keySets round robin, so keySets must hold at least one entry.
			int keyIndex = 0;

			DerivedKeySet keyset = null;

			// make sure we have some data blocks to work with
			if((dataBlocks == null) || (dataBlocks.Count == 0))
			{
				operation.Result.LastException = new ArgumentNullException();
				operation.Result.ResultType = CryptographicResultType.SourceDataException;
				operation.Result.Success = false;
			}
			else
			{
				// create the stream to write transformed data to
				ms = new VirtualMemoryStream();
				writer = new BinaryWriter(ms);

				// seek to beginning of source file
				if(operation.OperationType == CryptographicOperationType.Decrypt)
				{
					operation.SourceData.Seek(0, SeekOrigin.Begin);
					reader = new BinaryReader(operation.SourceData);
				}

				count = dataBlocks.Count;
				current = 0;
				retval = true;

				// do the transform
				do
				{
					keyset = keySets[keyIndex];

					keyIndex++;
					// Wrapping to zero reuses the key sets in order. With 3 key sets and 5 blocks,
					// the blocks use sets 0, 1, 2, 0, 1, so decryption must receive the same sets
					// in the same order.
					if(keyIndex == keySets.Count)
						keyIndex = 0;

					// Key and IV are set on the shared algorithm object before each transform is
					// created, because each transform is built from the values current at that
					// moment.
					algorithm.Key = keyset.Key;
					algorithm.IV = keyset.IV;

					// perform decrypt
					if(operation.OperationType == CryptographicOperationType.Decrypt)
					{
						transform = algorithm.CreateDecryptor();

						// read encrypted length from file
						int blockLength = reader.ReadInt32();
						// A length prefix that is negative or longer than the bytes left marks a
						// corrupt or truncated record. For example, with 10 bytes left, a prefix
						// of 112 stops the loop with a failure.
						if((blockLength < 0) || (blockLength > (operation.SourceData.Length - operation.SourceData.Position)))
						{
							operation.Result.LastException = new CryptographicException();
							operation.Result.ResultData = null;
							operation.Result.ResultType = CryptographicResultType.CryptographicException;
							operation.Result.Success = false;

							retval = false;
						}
						else
						{
							retval = DecryptDataBlock(reader.ReadBytes(blockLength),
																				operation,
																				writer,
																				transform);
						}
					}
					// perform encrypt
					else
					{
						transform = algorithm.CreateEncryptor();
						// Each block becomes its own record because the next block may use a
						// different key set.
						retval = EncryptDataBlock(dataBlocks[current],
																			operation,
																			writer,
																			transform);
					}

					transform.Dispose();

					current++;
				}
				// blocks cut from the longer cipher text can outnumber its records: stop at its end
				while((retval == true) && (current < dataBlocks.Count) && ((reader == null) || (reader.BaseStream.Position < reader.BaseStream.Length)));

				// Output is published only when every block succeeded; otherwise the partial
				// output is discarded with the stream.
				if(retval == true)
				{
					writer.Flush();
					operation.Result.ResultData = ms.Clone();
					operation.Result.Success = true;
					operation.Result.ResultType = CryptographicResultType.Success;
				}

				writer.Close();
				ms.Close();
				ms.Dispose();
			}

			return retval;
		}

		/// <summary>
		/// Delegates entirely to the base Clear; Key and IV are dropped only by Dispose.
		/// </summary>
		public 
		override 
		void Clear()
		{
			// call in-line clear
			base.Clear();
		}
		//------------------------------------------------------------
		// private functions
		//------------------------------------------------------------
		private
		CryptoStream SafeCreateStream(CryptographicOperation operation,
																	Stream outputStream,
																	ICryptoTransform transform)
		{
			// Wraps CryptoStream creation so that any exception becomes a recorded result type on
			// operation.Result and a null return.
			CryptoStream retval = null;
			try
			{
				retval = new CryptoStream(outputStream, transform, CryptoStreamMode.Write);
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

		private
		bool EncryptDataBlock(DataBlock block,
												CryptographicOperation operation,
												BinaryWriter writer,
												ICryptoTransform transform)
		{
			MemoryStream ms = null;
			CryptoStream stream = null;
			byte[] buffer = null;
			bool retvalue = false;

			// Each block is encrypted into its own MemoryStream, so its cipher-text length is
			// known before the record is written.
			ms = new MemoryStream();
			stream = this.SafeCreateStream(operation, ms, transform);

			if(stream != null)
			{
				buffer = block.Data;

				if((buffer != null) && (buffer.Length > 0))
				{
					try
					{
						stream.Write(buffer, 0, buffer.Length);
					}
					catch(CryptographicException e)
					{
						operation.Result.LastException = e;
						operation.Result.ResultData = null;
						operation.Result.ResultType = CryptographicResultType.UnknownException;
						operation.Result.Success = false;

						buffer = null;
						retvalue = false;
					}
				}

				if(buffer != null)
				{
					// With the default PKCS7 padding, AES output rounds up to the next whole
					// 16-byte block: 100 bytes become 112, and an empty block still yields 16
					// bytes of padding.
					stream.FlushFinalBlock();

					buffer = ms.ToArray();

					// The record is the Int32 length followed by the cipher text, 4 + 112 = 116
					// bytes for a 100-byte block. This is the format the decrypt loop reads back.
					writer.Write(buffer.Length);
					writer.Write(buffer);
					writer.Flush();

					retvalue = true; 
				}
				else retvalue = false;

				stream.Close();
				stream = null;			
			}
			else
			{
				operation.Result.LastException = new ArgumentNullException();
				operation.Result.ResultData = null;
				operation.Result.ResultType = CryptographicResultType.UnknownException;
				operation.Result.Success = false;
			}

			ms.Close();
			ms.Dispose();

			return retvalue;
		}

		private
		bool DecryptDataBlock(byte[] contentToDecrypt,
													CryptographicOperation operation,
													BinaryWriter writer,
													ICryptoTransform transform)
		{			
			MemoryStream ms = null;
			CryptoStream stream = null;
			bool retvalue = false;

			// Decrypted bytes collect in a separate MemoryStream and reach the shared writer only
			// after FlushFinalBlock succeeds, so a padding failure leaves no partial plain text in
			// the output.
			ms = new MemoryStream();
			stream = this.SafeCreateStream(operation, ms, transform);

			if(stream != null)
			{
				if((contentToDecrypt != null) && (contentToDecrypt.Length > 0))
				{
					try
					{
						stream.Write(contentToDecrypt, 0, contentToDecrypt.Length);
					}
					catch(CryptographicException e)
					{
						operation.Result.LastException = e;
						operation.Result.ResultData = null;
						operation.Result.ResultType = CryptographicResultType.UnknownException;
						operation.Result.Success = false;

						contentToDecrypt = null;
						retvalue = false;
					}
				}

				if(contentToDecrypt != null)
				{
					// a wrong key or damaged block fails here, on the padding
					try
					{
						stream.FlushFinalBlock();

						contentToDecrypt = ms.ToArray();

						// Plain text is written without a length prefix, so the decrypted output
						// is the blocks' contents joined end to end.
						writer.Write(contentToDecrypt);
						writer.Flush();

						retvalue = true; 
					}
					catch(CryptographicException e)
					{
						operation.Result.LastException = e;
						operation.Result.ResultData = null;
						operation.Result.ResultType = CryptographicResultType.CryptographicException;
						operation.Result.Success = false;
					}
				}
				else retvalue = false;

				// a final block that failed is transformed again on close, and fails again
				try
				{
					stream.Close();
				}
				catch(CryptographicException){}
				stream = null;			
			}
			else
			{
				operation.Result.LastException = new ArgumentNullException();
				operation.Result.ResultData = null;
				operation.Result.ResultType = CryptographicResultType.UnknownException;
				operation.Result.Success = false;
			}

			ms.Close();
			ms.Dispose();

			return retvalue;
		}
	}
}
