using System;
using System.IO;
using System.Xml;

namespace BradeNor.IO {
	/// <summary>
	/// The <c>AiFileHeader</c> class is used to parse and create an TalteVex Language file header. It does not check the file format at all and that validation must be done outside of this class or handled with the class's exceptions.
	/// </summary>
	/// <remarks>This class was designed using version 2's file format where there is a single byte marker to identify the file as an TalteVex file. If this marker is not present then the file header is invalid. The marker is always Hex 2A or AI marker (*)</remarks>
	public sealed class AiFileHeader: DisposableObjectBase {

		#region FileHeader Markers

		/// <summary>
		/// The first byte of every header. ReadFromStream throws AiDataFormatException when it is
		/// missing.
		/// </summary>
		public const byte AIFORMAT_MARKER = 0x2A;

		#endregion FileHeader Markers

		#region Constants

		private const string DEF_APP_NAME = "TalteVex Foundation Framework";
		private const string DEF_FILETYPE_NAME = "TalteVex File";
		private const string DEF_FILETYPE_DESC = "Default TalteVex file format.";
		private const string DEF_VERSION_NO = "2.0.0.0";

		#endregion Constants

		#region Fields

		private System.Version _appVersion;
		private System.Version _formatVersion;
		private bool _metaFlag;
		private XmlDocument _metaData;
		private int _endOfHeaderPosition;
		/// <summary>
		/// This is the value written first by WriteToStream; it equals AIFORMAT_MARKER.
		/// </summary>
		private byte _aiHeaderMarker = AIFORMAT_MARKER;
		private string _applicationName = DEF_APP_NAME;
		private string _fileTypeName = DEF_FILETYPE_NAME;
		private string _fileTypeDescription = DEF_FILETYPE_DESC;

		#endregion Fields

		#region Constructors

		/// <summary>
		/// Instantiates this class to the default values.
		/// </summary>
		public AiFileHeader() {
			this._appVersion = new System.Version(DEF_VERSION_NO);
			this._formatVersion = new System.Version(DEF_VERSION_NO);
			this._metaData = new XmlDocument();
		}


		/// <summary>
		/// Instantiates this class to the specified versions.
		/// </summary>
		public AiFileHeader(System.Version applicationVersion) {
			this._metaData = new XmlDocument();
			// Each version is rebuilt from its string, so the header holds its own Version
			// instances.
			this._appVersion = new System.Version(applicationVersion.ToString());
			this._formatVersion = new System.Version(applicationVersion.ToString());
		}


		/// <summary>
		/// Instantiates this class to the specified versions.
		/// </summary>
		public AiFileHeader(System.Version applicationVersion, System.Version fileFormatVersion) {
			this._metaData = new XmlDocument();
			this._appVersion = new System.Version(applicationVersion.ToString());
			this._formatVersion = new System.Version(fileFormatVersion.ToString());
		}


		/// <summary>
		/// Instantiates this class to the specified versions. Also sets the metadata to the specified content.
		/// </summary>
		public AiFileHeader(System.Version applicationVersion, System.Version fileFormatVersion, XmlDocument metaData) {
			// The metadata document is kept by reference, not copied. Dispose and Clear empty the
			// caller's document too.
			this._metaData = metaData;
			this._appVersion = new System.Version(applicationVersion.ToString());
			this._formatVersion = new System.Version(fileFormatVersion.ToString());
		}

		#endregion Constructors

		protected override void Dispose(bool disposing) {
			if (base.Disposed == false) {
				if (disposing == true) {
					// RemoveAll empties a document that may be shared through the constructor or
					// the Metadata property.
					if (this._metaData != null) this._metaData.RemoveAll();
				}
			}
			this._metaData = null;
			this._appVersion = null;
			this._formatVersion = null;
			this._applicationName = null;
			this._fileTypeDescription = null;
			this._fileTypeName = null;

			base.Dispose(disposing);
		}

		#region Properties

		/// <summary>
		/// Gets or sets the name of the application version that created the file.
		/// </summary>
		public string ApplicationName {
			get {
				return this._applicationName;
			}
			set {
				this._applicationName = value;
			}
		}


		/// <summary>
		/// Returns the version of the Obsaria Library used to create the file.
		/// </summary>
		public System.Version ApplicationVersion {
			get {
				return this._appVersion;
			}
		}


		/// <summary>
		/// Returns the 0 based index of the end of the file header.
		/// </summary>
		public int EndOfHeaderPosition {
			get {
				return this._endOfHeaderPosition;
			}
		}


		/// <summary>
		/// Gets or sets the name of the file type, for example "Flight data".
		/// </summary>
		public string FileTypeName {
			get {
				return this._fileTypeName;
			}
			set {
				this._fileTypeName = value;
			}
		}


		/// <summary>
		/// Gets or sets the description of the file type.
		/// </summary>
		public string FileTypeDescription {
			get {
				return this._fileTypeDescription;
			}
			set {
				this._fileTypeDescription = value;
			}
		}


		/// <summary>
		///  Returns the version of the format of the file. This allows previous or unsupported file formats to be identified by the calling classes or client.
		/// </summary>
		public System.Version FileFormatVersion {
			get {
				return this._formatVersion;
			}
		}


		/// <summary>
		/// Gets the metadata content for the file header.
		/// </summary>
		public XmlDocument Metadata {
			get {
				return this._metaData;
			}
		}

		#endregion Properties

		#region Methods

		/// <summary>
		/// Clears the local contents. Does not clear versions.
		/// </summary>
		public void Clear() {
			this._applicationName = string.Empty;
			this._fileTypeDescription = string.Empty;
			this._fileTypeName = string.Empty;
			// The marker and versions are kept. With the metadata emptied, the next write stores
			// only a false flag.
			this._metaData.RemoveAll();
		}


		/// <summary>
		/// Reads the contents of this header from the specifed stream.
		/// </summary>
		public void ReadFromStream(System.IO.Stream sourceStream) {
			System.IO.BinaryReader reader = null;

			if (sourceStream == null) throw new ArgumentNullException();
			reader = new BinaryReader(sourceStream);
			this.ReadFromStream(reader);
			reader = null;
		}


		/// <summary>
		/// Reads the contents of this header from the specifed binary reader.
		/// </summary>
		public void ReadFromStream(BinaryReader reader) {
			int length = 0;
			byte[] dataToParse = null;

			if (reader == null) throw new ArgumentNullException();
			// A stream that cannot be read is rejected with ArgumentOutOfRangeException rather
			// than failing part-way.
			if (reader.BaseStream.CanRead == false) throw new ArgumentOutOfRangeException();

			// The read order must mirror WriteToStream field for field: marker, application
			// version, format version, three names, metadata flag, then the optional length and
			// XML bytes.
			this.ReadHeaderByte(reader);
			this._appVersion = this.ReadVersion(reader);
			this._formatVersion = this.ReadVersion(reader);
			this._applicationName = ReaderUtils.ReadString(reader);
			this._fileTypeName = ReaderUtils.ReadString(reader);
			this._fileTypeDescription = ReaderUtils.ReadString(reader);
			// A fresh document replaces the old one before the flag is read. A header without
			// metadata therefore leaves Metadata empty rather than stale.
			this._metaData = new XmlDocument();
			this._metaFlag = ReaderUtils.ReadBoolean(reader);
			if (this._metaFlag == true) {
				// Get the length of the content, then read it into a string and set the metadata.
				length = ReaderUtils.ReadInt32(reader);
				dataToParse = ReaderUtils.ReadBytes(reader,length);
				// The bytes are handed back exactly as XmlToBytes produced them, so
				// XmlDocument.Load sees the same declaration and byte order mark.
				this._metaData.Load(new System.IO.MemoryStream(dataToParse));
			}
			// This is an absolute stream position. If the header starts at offset 100, the value
			// is 100 plus the header length.
			this._endOfHeaderPosition = (int)(reader.BaseStream.Position);
		}


		/// <summary>
		/// Saves the current contents of the header to the specified stream. The stream should be open and ready for writes. The client remains responsible for closing or releasing the stream once you are finished with it.
		/// </summary>
		public void WriteToStream(System.IO.Stream destinationStream) {
			System.IO.BinaryWriter writer = null;
			
			if (destinationStream == null) throw new ArgumentNullException();
			// The BinaryWriter is not disposed, so the caller's stream stays open. The overload
			// flushes it.
			writer = new BinaryWriter(destinationStream);
			this.WriteToStream(writer);
			writer = null;
		}


		/// <summary>
		/// Saves the current contents of the header to the specified stream. The stream should be open and ready for writes. The client remains responsible for closing or releasing the stream once you are finished with it.
		/// </summary>
		public void WriteToStream(BinaryWriter writer) {
			byte[] dataToWrite = null;

			if (writer == null) throw new ArgumentNullException();
			if (writer.BaseStream.CanWrite == false) throw new ArgumentOutOfRangeException();

			// Write the file format marker and the versions followed by the names.
			writer.Write(this._aiHeaderMarker);
			this.WriteVersion(writer,this._appVersion);
			this.WriteVersion(writer,this._formatVersion);
			// BinaryWriter.Write(string) writes a 7-bit encoded length and then UTF-8 bytes. A
			// null name throws ArgumentNullException, and Dispose sets the names to null.
			writer.Write(this._applicationName);
			writer.Write(this._fileTypeName);
			writer.Write(this._fileTypeDescription);
			// Null or empty metadata is written as the false flag alone, with no length.
			if (this._metaData == null || this._metaData.ChildNodes.Count == 0) {
				writer.Write(false);
			} else {
				writer.Write(true);
				dataToWrite = this.XmlToBytes(this._metaData);
				// The Int32 length goes before the bytes so the reader knows how many to take.
				writer.Write(dataToWrite.Length);
				writer.Write(dataToWrite);
			}
			writer.Flush();
			// The position is taken after Flush so it covers everything written.
			this._endOfHeaderPosition = (int)(writer.BaseStream.Position);
		}

		#endregion Methods

		#region Helper Methods

		private byte[] XmlToBytes(XmlDocument itemToSave) {
			System.IO.MemoryStream mstream = null;
			byte[] data = null;

			mstream = new MemoryStream();
			// The bytes include whatever declaration and byte order mark XmlDocument.Save emits
			// for the document's encoding.
			itemToSave.Save(mstream);
			mstream.Flush();
			data = mstream.ToArray();
			mstream.Close();
			mstream.Dispose();
			return data;
		}


		private void ReadHeaderByte(BinaryReader reader) {
			byte data;

			data = ReaderUtils.ReadByte(reader);
			// The byte is consumed even when it is wrong, so the stream is one byte further on
			// when the exception is thrown.
			if (data != AIFORMAT_MARKER) throw new BradeNor.IO.AiDataFormatException();
		}


		private System.Version ReadVersion(BinaryReader reader) {
			System.Version data = null;
			int major;
			int minor;
			int build;
			int revision;

			// Each part is a 4-byte Int32, so a version takes 16 bytes.
			major = ReaderUtils.ReadInt32(reader);
			minor = ReaderUtils.ReadInt32(reader);
			build = ReaderUtils.ReadInt32(reader);
			revision = ReaderUtils.ReadInt32(reader);
			// Undefined build and revision parts are stored as -1.
			if (build < 0) data = new System.Version(major, minor);
			else if (revision < 0) data = new System.Version(major, minor, build);
			else data = new System.Version(major, minor, build, revision);
			return data;
		}


		/// <summary>
		/// Version.Build and Revision are -1 when undefined; they are written as they are, and
		/// ReadVersion gives back a version with the same parts.
		/// </summary>
		private void WriteVersion(BinaryWriter writer,System.Version version) {
			writer.Write(version.Major);
			writer.Write(version.Minor);
			writer.Write(version.Build);
			writer.Write(version.Revision);
		}

		#endregion
	}
}
