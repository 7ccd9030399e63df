using System;
using System.IO;
using BradeNor.IO.Zip;

// Writes the file named on the command line into FILE.zip with BradeNor, reads the archive back
// and prints each entry's name, sizes and CRC.
class Program
{
    static int Main(string[] args)
    {
        if (args.Length != 1)
        {
            Console.Error.WriteLine("usage: Example.exe FILE");
            return 1;
        }
        string zipPath = args[0] + ".zip";

        // Write: one compressed entry, then the central directory and its end record.
        using (var writer = new BinaryWriter(File.Create(zipPath)))
        using (var directory = new ZipCentralDirectory())
        {
            var entry = new ZipEntry { Name = Path.GetFileName(args[0]) };
            entry.Compress(File.ReadAllBytes(args[0]));
            ZipLocalFileHeader header = entry.LocalHeader;
            var central = new ZipCentralDirectoryEntry
            {
                FileName = entry.Name, CompressionMethod = header.CompressionMethod,
                LastModifiedDate = header.LastModifiedDate, LastModifiedTime = header.LastModifiedTime,
                Crc32 = header.Crc32, CompressedSize = header.CompressedSize,
                UncompressedSize = header.UncompressedSize, DataLocationInFile = (int)writer.BaseStream.Position
            };
            central.VersionNeeded.Value = header.VersionNeeded.Value;
            entry.Save(writer, true);
            directory.EntryList.Add(central);
            directory.Save(writer);
        }

        // Read: the end record points at the directory, whose entries point at the local headers.
        using (var reader = new BinaryReader(File.OpenRead(zipPath)))
        using (var directory = new ZipCentralDirectory())
        {
            reader.BaseStream.Seek(-22, SeekOrigin.End);
            directory.LastRecord.Load(reader);
            reader.BaseStream.Seek(directory.LastRecord.DirectoryOffset, SeekOrigin.Begin);
            directory.Load(reader);
            Console.WriteLine(zipPath);
            foreach (ZipCentralDirectoryEntry central in directory.EntryList)
            {
                reader.BaseStream.Seek(central.DataLocationInFile, SeekOrigin.Begin);
                var entry = new ZipEntry();
                entry.Load(reader, true, central.CompressedSize);
                byte[] data = entry.Decompress();
                Console.WriteLine("{0}  {1} bytes, {2} compressed, CRC {3:X8}, read back {4} bytes",
                    entry.Name, entry.LocalHeader.UncompressedSize, entry.LocalHeader.CompressedSize,
                    entry.LocalHeader.Crc32, data.Length);
            }
        }
        return 0;
    }
}
