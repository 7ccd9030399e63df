/*
 * Defines an IOException that always carries one fixed message; ValidatedDataContainer throws it
 * when a read fails.
 */
using System.IO;

// Ignore Spelling: crc

namespace BradeNor.IO;

public class AiDataFormatException : IOException
{
  private const string MESSAGE = "AI Data Format Error: Data was read or stored incorrectly.";

  public AiDataFormatException()
    : base(MESSAGE)
  { }
}
