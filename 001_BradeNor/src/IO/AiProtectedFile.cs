/*
 * Reads and writes a secure file whose header holds a device key followed by the file's symmetric
 * Key and IV, each encrypted with that key through an RSA operation. When the header is read, the
 * device key is loaded first so it can decrypt the next two blocks. When the header is written,
 * the same three blocks go out in the same order. After each step the base class handler runs.
 */
namespace BradeNor.IO {
	using System.IO;
	using System.Timers;

	using BradeNor;
	using BradeNor.Security;

	/// <summary>
	/// Wrapper class to secure files that contain an RSA encrypted key and IV
	/// </summary>
	public sealed class AiProtectedFile : AiSecureFile {
		/// <summary>
		/// The device holds the key taken from or written to the header. PublicKey reads and sets
		/// this device's Key directly.
		/// </summary>
		private RsaCryptoDevice _device;

		/// <summary>
		/// Constructor that takes the file name to open/process/save
		/// </summary>
		/// <param name="fileName"></param>
		public AiProtectedFile(string fileName) : base(fileName) {
			this._device = new RsaCryptoDevice();
		}

		/// <summary>
		/// Standard Dispose method
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing) {
			if (!base.Disposed && disposing) {
				if (this._device != null) this._device.Dispose();
			}
			this._device = null;
			base.Dispose(disposing);
		}

		#region "Public Properties"
		/// <summary>
		/// Get/Set the public key stored in this object
		/// </summary>
		public byte[] PublicKey {
			get { return this._device.Key; }
			set { this._device.Key = value; }
		}
		#endregion

		protected override void OnPostHeaderRead(FileStreamEventArgs e) {
			BinaryReader header = new BinaryReader(e.Stream);

			// The header layout is a 128-byte device key, then the encrypted Key, then the
			// encrypted IV, each 128 bytes. That totals 3 × 128 = 384, which HeaderAdjustment
			// records. The device key must be set before DecryptData runs.
			this._device.Key = header.ReadBytes(128);
			base.Key		= DecryptData(header.ReadBytes(128));
			base.IV			= DecryptData(header.ReadBytes(128));
			base.HeaderAdjustment = 384;
			header = null;

			base.OnPostHeaderRead(e);
		}

		protected override void OnPostHeaderWrite(FileStreamEventArgs e) {
			BinaryWriter header = new BinaryWriter(e.Stream);

			// This must write in the same order that OnPostHeaderRead reads: device key, encrypted
			// Key, encrypted IV.
			header.Write(this._device.Key);
			header.Write(EncryptData(base.Key));
			header.Write(EncryptData(base.IV));
			header.Flush();
			header = null;          

			base.OnPostHeaderWrite(e);
		}

		#region "Private Methods"
		/// <summary>
		/// Wraps the input in a MemoryStream and runs an encrypt operation on the device. It then
		/// rewinds the result stream and reads all of it. It returns null when the result is not
		/// Success.
		/// </summary>
		private byte[] EncryptData(byte[] originalData) {
			CryptographicOperation encOperation = null;	
			byte[] retVal = null;

			encOperation = new CryptographicOperation(CryptographicAlgorithm.Rsa, CryptographicOperationType.Encrypt);
			encOperation.SourceData = new MemoryStream(originalData);
			this._device.PerformOperation(encOperation);
			if (encOperation.Result.ResultType == CryptographicResultType.Success) {
				BinaryReader resultReader = new BinaryReader(encOperation.Result.ResultData);

				encOperation.Result.ResultData.Seek(0, SeekOrigin.Begin);
				retVal = resultReader.ReadBytes((int) encOperation.Result.ResultData.Length);
				resultReader = null;
			}
			encOperation.Dispose();
			encOperation = null;

			return retVal;
		}
		
		/// <summary>
		/// Follows the same path as EncryptData with a decrypt operation. On failure it returns
		/// null, which then becomes the base Key or IV.
		/// </summary>
		private byte[] DecryptData(byte[] originalData){
			CryptographicOperation decOperation = null;
			byte[] retVal = null;

			decOperation = new CryptographicOperation(CryptographicAlgorithm.Rsa, CryptographicOperationType.Decrypt);
			decOperation.SourceData = new MemoryStream(originalData);
			this._device.PerformOperation(decOperation);
			if (decOperation.Result.ResultType == CryptographicResultType.Success) {
				BinaryReader resultReader = new BinaryReader(decOperation.Result.ResultData);

				decOperation.Result.ResultData.Seek(0, SeekOrigin.Begin);
				retVal = resultReader.ReadBytes((int) decOperation.Result.ResultData.Length);
				resultReader = null;
			}
			decOperation.Dispose();
			decOperation = null;

			return retVal;
		}
		#endregion
	}
}
