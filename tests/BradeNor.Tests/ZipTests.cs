/*
 * Tests write archives with the library's zip entry and directory types, then read them back with
 * the library, with System.IO.Compression.ZipArchive and with the unzip tool. They also go the
 * other way, reading with the library archives made by ZipArchive and by the zip tool.
 * WriteArchive lays out each local entry and records its offset in a matching central directory
 * entry, then writes the directory. ReadArchive goes from the end record to the directory and from
 * there to each entry. A last test checks how the general-purpose flag bits map to the encrypted,
 * data descriptor and compression properties.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using BradeNor.IO.Zip;
using Xunit;

namespace BradeNor.Tests
{
    public class ZipTests
    {
        /// <summary>
        /// 22 characters repeated 500 times make 11000 bytes of highly repetitive text.
        /// </summary>
        private static readonly byte[] Text = Encoding.ASCII.GetBytes(string.Concat(Enumerable.Repeat("zip me, zip me again. ", 500)));
        /// <summary>
        /// Holds 70000 bytes computed from each index, so the content is the same on every run and
        /// longer than 64 KiB.
        /// </summary>
        private static readonly byte[] Noise = Enumerable.Range(0, 70000).Select(i => (byte)(i * 7919 >> 3)).ToArray();

        // Writes each file as a compressed entry, then the central directory and its end record.
        private static byte[] WriteArchive(params (string Name, byte[] Data)[] files)
        {
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            var directory = new ZipCentralDirectory();
            foreach (var file in files)
            {
                var entry = new ZipEntry { Name = file.Name };
                entry.Compress(file.Data);
                // The central entry copies the local header's fields after Compress has filled
                // them in, so the two records agree.
                ZipLocalFileHeader header = entry.LocalHeader;
                // The offset is taken before Save writes the entry, so it points at the start of
                // that entry's local header.
                var central = new ZipCentralDirectoryEntry
                {
                    FileName = file.Name, CompressionMethod = header.CompressionMethod,
                    LastModifiedDate = header.LastModifiedDate, LastModifiedTime = header.LastModifiedTime,
                    Crc32 = header.Crc32, CompressedSize = header.CompressedSize,
                    UncompressedSize = header.UncompressedSize, DataLocationInFile = (int)stream.Position
                };
                central.VersionNeeded.MajorVersion = 2;
                central.VersionNeeded.MinorVersion = 0;
                Assert.True(entry.Save(writer, true));
                directory.EntryList.Add(central);
            }
            // The directory is written only after every entry, so each recorded offset is already
            // final.
            Assert.True(directory.Save(writer));
            return stream.ToArray();
        }

        // Finds the directory through the end record, then loads and inflates each entry.
        private static Dictionary<string, (byte[] Data, DateTime Modified)> ReadArchive(byte[] archive)
        {
            var reader = new BinaryReader(new MemoryStream(archive));
            // With no archive comment, the end record is 22 bytes long, so it starts 22 bytes
            // before the end of the archive.
            reader.BaseStream.Seek(-22, SeekOrigin.End);
            var end = new ZipCentralDirectoryEndRecord();
            Assert.True(end.Load(reader));
            // DirectoryOffset in the end record gives the position where the directory begins.
            reader.BaseStream.Seek(end.DirectoryOffset, SeekOrigin.Begin);
            var directory = new ZipCentralDirectory();
            Assert.True(directory.Load(reader));
            var files = new Dictionary<string, (byte[], DateTime)>();
            foreach (ZipCentralDirectoryEntry central in directory.EntryList)
            {
                reader.BaseStream.Seek(central.DataLocationInFile, SeekOrigin.Begin);
                var entry = new ZipEntry();
                // The compressed size is taken from the central entry, which holds it even when
                // the local header leaves the sizes to a data descriptor.
                Assert.True(entry.Load(reader, true, central.CompressedSize));
                // Entries are keyed by the name in the local header, while the modified time comes
                // from the central entry.
                files[entry.Name] = (entry.Decompress(), central.LastModifiedDateAndTime);
            }
            return files;
        }

        // Runs a system tool with input on its standard input and returns its standard output.
        private static byte[] Run(string tool, string arguments, byte[] input)
        {
            var process = Process.Start(new ProcessStartInfo(tool, arguments)
                { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true });
            // Closing standard input tells the tool the data has ended, which it needs before it
            // can finish.
            process.StandardInput.BaseStream.Write(input, 0, input.Length);
            process.StandardInput.Close();
            var output = new MemoryStream();
            process.StandardOutput.BaseStream.CopyTo(output);
            process.WaitForExit();
            Assert.Equal(0, process.ExitCode);
            return output.ToArray();
        }

        [Fact]
        public void AnArchiveTheLibraryWritesIsReadBackByItAndByOtherZipReaders()
        {
            // The lower bound is set two seconds back because zip times have a resolution of two
            // seconds.
            DateTime before = DateTime.Now.AddSeconds(-2);
            byte[] archive = WriteArchive(("docs/a.txt", Text), ("b.bin", Noise), ("empty", new byte[0]));

            var read = ReadArchive(archive);
            Assert.Equal(new[] { "docs/a.txt", "b.bin", "empty" }, read.Keys);
            Assert.Equal(Text, read["docs/a.txt"].Data);
            // An empty file survives the round trip as zero bytes.
            Assert.Empty(read["empty"].Data);
            Assert.Equal(Noise, read["b.bin"].Data);
            Assert.InRange(read["b.bin"].Modified, before, DateTime.Now);

            using (var other = new ZipArchive(new MemoryStream(archive), ZipArchiveMode.Read))
            {
                ZipArchiveEntry entry = other.GetEntry("b.bin");
                var inflated = new MemoryStream();
                using (Stream s = entry.Open()) s.CopyTo(inflated);
                Assert.Equal(Noise, inflated.ToArray());
                Assert.InRange(entry.LastWriteTime.DateTime, before, DateTime.Now);
            }

            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".zip");
            File.WriteAllBytes(path, archive);
            // unzip -p prints the named entries one after another; the empty entry adds nothing,
            // so the output equals Text.
            try { Assert.Equal(Text, Run("unzip", "-p " + path + " docs/a.txt empty", new byte[0])); }
            finally { File.Delete(path); }

            var extra = new MemoryStream();
            Assert.True(new ZipArchiveExtraDataRecord(Text).Save(new BinaryWriter(extra)));
            // The saved record must begin with its four-byte signature.
            Assert.Equal(new byte[] { 0x50, 0x4B, 0x06, 0x08 }, extra.ToArray().Take(4));
            var record = new ZipArchiveExtraDataRecord();
            Assert.True(record.Load(new BinaryReader(new MemoryStream(extra.ToArray()))));
            Assert.Equal(Text, record.ExtraFieldData);
        }

        [Fact]
        public void AnArchiveThatOtherZipWritersMakeIsReadByTheLibrary()
        {
            var modified = new DateTime(2001, 2, 3, 4, 5, 6);
            var stream = new MemoryStream();
            // With leaveOpen set to true, the MemoryStream stays usable after the archive is
            // disposed, and disposing is what writes the central directory.
            using (var other = new ZipArchive(stream, ZipArchiveMode.Create, true))
            {
                foreach (var file in new[] { ("a.txt", Text), ("sub/b.bin", Noise) })
                {
                    ZipArchiveEntry entry = other.CreateEntry(file.Item1);
                    entry.LastWriteTime = modified;
                    using (Stream s = entry.Open()) s.Write(file.Item2, 0, file.Item2.Length);
                }
            }

            var read = ReadArchive(stream.ToArray());
            Assert.Equal(Text, read["a.txt"].Data);
            Assert.Equal(Noise, read["sub/b.bin"].Data);
            // The time that was set must read back unchanged; its seconds value is even, which
            // fits the two-second resolution.
            Assert.Equal(modified, read["sub/b.bin"].Modified);

            // zip writing to a pipe puts the sizes in a data descriptor; -0 stores the data as it is.
            Assert.Equal(Text, ReadArchive(Run("zip", "-q -fz- - -", Text))["-"].Data);
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".zip");
            try
            {
                // Here zip writes to a named file rather than to a pipe, and the entry read from
                // standard input is named "-" in both archives.
                Run("zip", "-q -0 -fz- " + path + " -", Noise);
                Assert.Equal(Noise, ReadArchive(File.ReadAllBytes(path))["-"].Data);
            }
            finally { File.Delete(path); }
        }

        [Fact]
        public void HeaderFlagBitsAreReadAsTheZipFormatNumbersThem()
        {
            // Bit 0 alone sets Encrypted, and bit 3 (0x0008) alone sets HasDataDescriptor.
            Assert.True(new ZipBitFlags(0x0001).Encrypted);
            Assert.False(new ZipBitFlags(0x0008).Encrypted);
            Assert.True(new ZipBitFlags(0x0008).HasDataDescriptor);
            Assert.False(new ZipBitFlags(0x0004).HasDataDescriptor);
            // Bits 1 and 2 together select the deflate option: 0x2 gives Maximum, 0x4 gives Fast,
            // 0x6 gives SuperFast, and neither bit gives Normal.
            Assert.Equal(DeflateCompressionMethods.Maximum, new ZipBitFlags(0x0002).CompressionMethod);
            Assert.Equal(DeflateCompressionMethods.Fast, new ZipBitFlags(0x0004).CompressionMethod);
            Assert.Equal(DeflateCompressionMethods.SuperFast, new ZipBitFlags(0x0006).CompressionMethod);
            // 0x0809 sets bits 0, 3 and 11 and leaves bits 1 and 2 clear, so it reads as Normal
            // whatever the other bits are.
            Assert.Equal(DeflateCompressionMethods.Normal, new ZipBitFlags(0x0809).CompressionMethod);
            // Value returns the raw flags with every bit kept.
            Assert.Equal((short)0x0809, new ZipBitFlags(0x0809).Value);

            // zip -9 -P writes the flags 0x000B (encrypted, maximum, data descriptor); a loaded header reads them.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".zip");
            try
            {
                Run("zip", "-q -9 -P pw -fz- " + path + " -", Text);
                var header = new ZipLocalFileHeader();
                // The first local header sits at the start of the file, so loading from offset 0
                // reads it.
                Assert.True(header.Load(new BinaryReader(new MemoryStream(File.ReadAllBytes(path)))));
                Assert.True(header.BitFlags.Encrypted);
                Assert.True(header.BitFlags.HasDataDescriptor);
                Assert.Equal(DeflateCompressionMethods.Maximum, header.BitFlags.CompressionMethod);
            }
            finally { File.Delete(path); }
        }
    }
}
