/*
 * Holds a byte array together with two integrity values, an Int32 taken from its MD5 digest and a
 * CRC32 value. Both are recomputed whenever the bytes are set. Serialization writes length, bytes,
 * hash and CRC in that order. Loading reads the same layout, assigns the bytes (which recomputes
 * both values), then compares them with the stored ones. A read error becomes an
 * AiDataFormatException, and a mismatch raises the hash or CRC exception. The ID combines both
 * values with the caller-set Index.
 */
using System;
using System.IO;

namespace BradeNor.IO;

public class ValidatedDataContainer : DisposableObjectBase
{
  public ValidatedDataContainer()
  {
  }

  /// <summary>
  /// Hash and CRC are computed at once, so the container is ready to write.
  /// </summary>
  public ValidatedDataContainer(byte[] data)
  {
    _dataContent = data;
    CalculateHash();
    CalculateCrc();
  }

  /// <summary>
  /// Can throw the format, hash or CRC exceptions raised by LoadFromReader.
  /// </summary>
  public ValidatedDataContainer(BinaryReader reader)
  {
    LoadFromReader(reader);
  }

  private byte[] _dataContent = null;
  private int _hashCode = 0;
  private int _crcValue = 0;
  /// <summary>
  /// Not serialized; it only changes the ID, so equal data at different indexes gets different IDs.
  /// </summary>
  private int _index = 0;

  protected override void Dispose(bool disposing)
  {
    if (!Disposed && disposing)
    {
      // Zeroes the buffer in place before dropping it, so any other holder of the same array also
      // sees zeros.
      if (_dataContent != null)
        Array.Clear(_dataContent, 0, _dataContent.Length);
    }
    _dataContent = null;
    base.Dispose(disposing);
  }

  public byte[] Data
  {
    get { return _dataContent; }
    set
    {
      _dataContent = value;
      CalculateHash();
      CalculateCrc();
    }
  }
  public int Index
  {
    get { return _index; }
    set { _index = value; }
  }
  public string ID
  {
    // Sums hash, CRC and index, then renders the bytes of that sum as hex.
    get { return Conversion.ToHexadecimal(Conversion.ToBytes(_hashCode + _crcValue + _index)); }
  }
  /// <summary>
  /// Index is left as it is.
  /// </summary>
  public void Clear()
  {
    _dataContent = null;
    _crcValue = 0;
    _hashCode = 0;
  }
  public int LoadFromStream(Stream sourceData)
  {
    BinaryReader reader = null;
    int size = 0;

    // An unreadable stream loads nothing and returns 0.
    if (sourceData.CanRead)
    {
      reader = new BinaryReader(sourceData);
      size = LoadFromReader(reader);
      // The reader is not disposed, so the caller's stream stays open.
      reader = null;
    }
    return size;
  }
  public int LoadFromReader(BinaryReader reader)
  {
    int length = 0;
    int hashCode = 0;
    int crcValue = 0;
    byte[] data = null;

    // Layout: Int32 length, then that many bytes, then Int32 hash, then Int32 CRC.
    length = ReadInt32(reader);
    // BinaryReader.ReadBytes returns fewer bytes at end of stream, and a negative length throws,
    // which is wrapped as a format error.
    data = ReadBytes(reader, length);
    hashCode = ReadInt32(reader);
    crcValue = ReadInt32(reader);

    // Setting Data recomputes both values from the bytes actually read, and those values are then
    // checked against the stored ones.
    Data = data;
    if (_hashCode != hashCode)
      throw new AiHashCodeFailedException();
    if (_crcValue != crcValue)
      throw new AiCrcFailedException();

    return _dataContent.Length;
  }
  public void WriteToStream(Stream sourceData)
  {
    BinaryWriter writer = null;

    if (sourceData != null)
      writer = new BinaryWriter(sourceData);
    // A null stream leaves writer null, so the overload below throws ArgumentNullException.
    WriteToStream(writer);
    writer = null;
  }

  /// <summary>
  /// Writes to the stream in the BinaryWriter.
  /// </summary>
  /// <param name="writer">The writer.</param>
  /// <exception cref="ArgumentNullException">writer</exception>
  /// <exception cref="ArgumentOutOfRangeException">writer</exception>
  public void WriteToStream(BinaryWriter writer)
  {
    if (writer == null)
    {
      throw new ArgumentNullException("writer");
    }
    if (!writer.BaseStream.CanWrite)
    {
      throw new ArgumentOutOfRangeException("writer", "Underlying base stream cannot be written to.");
    }
    // For 3 data bytes this writes 4 + 3 + 4 + 4 = 15 bytes.
    writer.Write(_dataContent.Length);
    writer.Write(_dataContent);
    writer.Write(_hashCode);
    writer.Write(_crcValue);
    writer.Flush();
  }

  /// <summary>
  /// Calculates the hash.
  /// </summary>
  private void CalculateHash()
  {
    System.Security.Cryptography.MD5CryptoServiceProvider provider = null;
    MemoryStream stream = null;
    BinaryWriter writer = null;
    BinaryReader reader = null;

    if (_dataContent != null)
    {
      stream = new MemoryStream();
      writer = new BinaryWriter(stream);
      reader = new BinaryReader(stream);
      provider = new System.Security.Cryptography.MD5CryptoServiceProvider();
      try
      {
        // The 16-byte MD5 digest goes into a memory stream, and only its first four bytes become
        // the hash.
        writer.Write(provider.ComputeHash(_dataContent));
        writer.Flush();
      }
      catch (Exception)
      {
        reader.Close();
        writer.Close();
        stream.Close();
        stream.Dispose();
        stream = null;
        //something failed so let's just use a zero value
        _hashCode = 0;
      }
      if (stream != null)
      {
        stream.Seek(0, SeekOrigin.Begin);
        // BinaryReader reads those four bytes as a little-endian Int32.
        _hashCode = reader.ReadInt32();
        writer.Close();
        reader.Close();
        stream.Close();
        stream.Dispose();
      }
    }
    else
      _hashCode = 0;
  }

  /// <summary>
  /// Calculates the CRC value of the container's data.
  /// </summary>
  private void CalculateCrc()
  {
    Crc32 crc = null;

    if (_dataContent != null)
    {
      crc = new Crc32();
      try
      {
        crc.Update(_dataContent);
        // Any failure leaves the CRC at zero instead of throwing.
        _crcValue = (int)(crc.Value);
      }
      catch
      {
        _crcValue = 0;
        //something failed, so let's just use zero
      }
    }
    else
      _crcValue = 0;
  }

  private int ReadInt32(BinaryReader reader)
  {
    int value = 0;
    try
    {
      value = reader.ReadInt32();
    }
    catch (Exception)
    {
      // Any read failure, including end of stream, surfaces as the single format exception.
      throw new AiDataFormatException();
    }
    return value;
  }
  private byte[] ReadBytes(BinaryReader reader, int size)
  {
    byte[] data = null;
    try
    {
      data = reader.ReadBytes(size);
    }
    catch (Exception)
    {
      throw new AiDataFormatException();
    }
    return data;
  }
}
