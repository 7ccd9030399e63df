using System.IO;

namespace BradeNor.IO.Zip
{
	/// <summary>
	/// A zip record that reads itself from and writes itself to a binary stream.
	/// </summary>
	public interface IStorable
	{
		/// <summary>
		/// Reads the record from the reader's current position.
		/// </summary>
		/// <returns>true/false indicating success</returns>
		bool Load(BinaryReader reader);

		/// <summary>
		/// Writes the record at the writer's current position.
		/// </summary>
		/// <returns>true/false indicating success</returns>
		bool Save(BinaryWriter writer);
	}
}
