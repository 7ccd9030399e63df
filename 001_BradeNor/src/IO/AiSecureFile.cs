/*
 * Encrypts each data block with AES before the base class writes it and decrypts each block after
 * the base class reads it, by overriding the two per-block hooks. Before every block,
 * InitializeKeys loads the next derived key and IV into one shared device. Block n on save and
 * block n on load get the same pair only because OnFileOpened resets the index to zero at the
 * start of each load or save. Key and IV must be set before the first block is processed, because
 * the derived set is built once per instance from their values at that moment and is not rebuilt
 * afterwards.
 */
using System;
using System.IO;
using System.Management;

using BradeNor.IO;
using BradeNor.Security;

namespace BradeNor.IO
{ 
	/// <summary>
	/// Summary description for AiSecureFile.
	/// </summary>
	public class AiSecureFile : AiDataFileBase
	{
		//private members ////////////////////////////////////////////////////////////
		private const string FILETYPE_NAME = "Secure Data File";
		private const string FILETYPE_DESC = "TalteVex Encrypted Data Content";
		private const string BASE_APP_NAME = "TalteVex Foundation Framework";
		private const string BASE_VER_STRING = "2.0.0.0";
		private SymmetricKeyPair _pair;
		private AesCryptoDevice _device;
		/// <summary>
		/// Built lazily by InitializeKeys; while it is non-null, later changes to Key or IV do not
		/// reach it.
		/// </summary>
		private DerivedKeySetCollection _keySet = null;
		/// <summary>
		/// Index of the next derived pair to use; wraps to zero at _keySet.Count.
		/// </summary>
		private int _keyIndex = 0;

		//Constructors ///////////////////////////////////////////////////////////////	
		public AiSecureFile(string fileName) : base(fileName)
		{
			_pair = new SymmetricKeyPair(CryptographicAlgorithm.Aes);
		}

		//Dispose ////////////////////////////////////
		protected override void Dispose(bool disposing)
		{
			if (!Disposed && disposing == true)
			{
				if (_pair != null)
					_pair.Dispose();

				if (_device != null)
					_device.Dispose();

				if (_keySet != null)
					_keySet.Dispose();
			}
				
			_pair = null;
			_keySet = null;
			_device = null;

			base.Dispose (disposing);
		}

		//properties /////////////////////////////////////////////////////////////////
		public byte[] Key
		{
			get{return _pair.Key;}
			set{_pair.Key = value;}
		}

		public byte[] IV
		{
			get{return _pair.IV;}
			set{_pair.IV = value;}
		}

		public byte[] DataContent
		{
			get{return Data;}
			set{Data=value;}
		}

		//methods ////////////////////////////////////////////////////////////////////
		protected override byte[] ProcessBlockAfterRead(byte[] originalData)
		{
			// InitializeKeys runs first, so each call advances the key index and blocks must be
			// read in the order they were saved. A failed decryption throws a plain Exception,
			// which the base class's read path does not catch, so Load ends with that exception
			// rather than returning false.
			CryptographicOperation operation = null;
			MemoryStream memoryBlock = null;
			byte[] decryptedData = null;

			InitializeKeys();

			memoryBlock = new MemoryStream(originalData);
			operation = new CryptographicOperation(CryptographicAlgorithm.Aes, CryptographicOperationType.Decrypt);

			operation.SourceData = memoryBlock;
			_device.PerformOperation(operation);
			if (operation.Result.Success == true)
			{
				//close the incoming data stream
				memoryBlock.Close();
				memoryBlock.Dispose();

				//copy the decrypted data to a byte array
				decryptedData = StreamToBytes((VirtualMemoryStream)operation.Result.ResultData);
			}
			else
			{
				if (operation.Result.LastException != null)
					throw new Exception(operation.Result.LastException.Message);
				else
					throw new Exception();
			}
			operation.Dispose();

			return decryptedData;
		}

		protected override byte[] ProcessBlockBeforeWrite(byte[] originalData)
		{
			CryptographicOperation operation = null;
			MemoryStream memoryBlock = null;
			byte[] encryptedData = null;

			// Same key stepping as on read. A failure here throws out of Save, because the base
			// class encrypts every block before its write loop starts.
			InitializeKeys();

			memoryBlock = new MemoryStream(originalData);	
			operation = new CryptographicOperation(CryptographicAlgorithm.Aes, CryptographicOperationType.Encrypt);

			operation.SourceData = memoryBlock;
			_device.PerformOperation(operation);
			if (operation.Result.Success == true)
			{
				//close the incoming data stream
				memoryBlock.Close();
				memoryBlock.Dispose();

				//copy the encrypted data to a byte array
				encryptedData = StreamToBytes((VirtualMemoryStream)operation.Result.ResultData);
			}
			else
			{
				if (operation.Result.LastException != null)
					throw new Exception(operation.Result.LastException.Message);
				else
					throw new Exception();
			}
			operation.Dispose();

			return encryptedData;
		}

		/// <summary>
		/// Every load and save starts again at the first derived key.
		/// </summary>
		protected override void OnFileOpened(EventArgs e)
		{
			_keyIndex = 0;
			base.OnFileOpened(e);
		}

		protected override string GetApplicationName()
		{
			return BASE_APP_NAME;
		}

		protected override string GetFileTypeDescription()
		{
			return FILETYPE_DESC;
		}

		protected override string GetFileTypeName()
		{
			return FILETYPE_NAME;
		}

		protected override Version GetApplicationVersion()
		{
			return new Version(BASE_VER_STRING);
		}

		protected override Version GetFileFormatVersion()
		{
			return new Version(BASE_VER_STRING);
		}

		private void InitializeKeys()
		{
			// Example with a set of four pairs: blocks 0 to 3 use pairs 0 to 3, the index wraps
			// after block 3, and block 4 reuses pair 0.
			if (_keySet == null)
			{
				//reset the current index
				_keyIndex = 0;

				//generate the key array
				_keySet = 
					KeyVariantFactory.CreateAesDerivedKeySet(_pair.Key, _pair.IV, 64);
			}

			if (_device == null)
				_device = new AesCryptoDevice();

			//assign the key from the array
			_device.Key = _keySet[_keyIndex].Key;
			_device.IV = _keySet[_keyIndex].IV;

			//increment the counter
			_keyIndex++;

			//reset the array counter as needed
			if (_keyIndex >= _keySet.Count)
				_keyIndex = 0;
		}

		/// <summary>
		/// Copies the result stream from its current position into a new array; the source stream
		/// is not closed here.
		/// </summary>
		private byte[] StreamToBytes(VirtualMemoryStream stream)
		{
			MemoryStream memoryBlock = null;
			byte[] data = null;

			memoryBlock = new MemoryStream();
			stream.CopyTo(memoryBlock);
			data = memoryBlock.ToArray();
			memoryBlock.Close();

			return data;		
		}
	}
}
