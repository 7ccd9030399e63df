using System.IO;

namespace BradeNor.IO.Zip;

/// <summary>
/// Represents the Local File Header for a ZIP Entry
/// </summary>
/// <seealso cref="BradeNor.IO.Zip.ZipHeaderBase" />
public sealed class ZipLocalFileHeader : ZipHeaderBase
{

  /// <summary>
  /// Initializes a new instance of the <see cref="ZipLocalFileHeader"/> class.
  /// </summary>
  public ZipLocalFileHeader()
  {
  }

  /// <summary>
  /// Creates the signature default value.
  /// </summary>
  /// <returns></returns>
  protected override byte[] CreateSignatureDefaultValue()
  {
    // This is the ZIP local file header signature, 0x04034b50 when read as a little-endian
    // integer. The local header has no version-made-by field, since only the central directory
    // carries one. This class reads and writes no extra fields or trailing data, so those
    // overrides are empty.
    return new byte[] { 0x50, 0x4b, 0x03, 0x04 };
  }

  /// <summary>
  /// Reads the extra fields.
  /// </summary>
  /// <param name="reader">The reader.</param>
  protected override void ReadExtraFields(System.IO.BinaryReader reader)
  {
  }

  /// <summary>
  /// Reads the remaining data.
  /// </summary>
  /// <param name="reader">The reader.</param>
  protected override void ReadRemainingData(System.IO.BinaryReader reader)
  {
  }

  /// <summary>
  /// Reads the version made by.
  /// </summary>
  /// <param name="reader">The reader.</param>
  protected override void ReadVersionMadeBy(System.IO.BinaryReader reader)
  {
  }

  /// <summary>
  /// Writes the extra fields.
  /// </summary>
  /// <param name="writer">The writer.</param>
  protected override void WriteExtraFields(System.IO.BinaryWriter writer)
  {
  }

  /// <summary>
  /// Writes the remaining data.
  /// </summary>
  /// <param name="writer">The writer.</param>
  protected override void WriteRemainingData(System.IO.BinaryWriter writer)
  {
  }

  /// <summary>
  /// Writes the version made by.
  /// </summary>
  /// <param name="writer">The writer.</param>
  protected override void WriteVersionMadeBy(System.IO.BinaryWriter writer)
  {
  }
}
