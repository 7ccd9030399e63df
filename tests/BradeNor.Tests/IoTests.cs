/*
 * Exercises the BradeNor.IO and BradeNor.Security storage types: hashed containers, file headers,
 * data blocks, PathSearcher, VirtualMemoryStream, encrypted and protected files, and text
 * documents. xUnit creates a new instance of the class for each test, so each test gets its own
 * temporary folder, created in the constructor and deleted with its contents in Dispose. The class
 * belongs to the "RSA key container" collection, so it never runs at the same time as other
 * classes in that collection. The secure-file test runs mount and umount through WipeDiskTests.Run
 * to make saves fail.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BradeNor.IO;
using BradeNor.Security;
using Xunit;

namespace BradeNor.Tests
{
    [Collection("RSA key container")]
    public class IoTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "bradenor-io-" + Guid.NewGuid().ToString("N"));

        public IoTests() { Directory.CreateDirectory(_folder); }

        public void Dispose() { Directory.Delete(_folder, true); }

        /// <summary>
        /// Random is seeded, so the same count and seed give the same bytes on every run.
        /// </summary>
        private static byte[] Bytes(int count, int seed = 1)
        {
            var data = new byte[count];
            new Random(seed).NextBytes(data);
            return data;
        }

        [Fact]
        public void ValidatedContainersRoundTripAndReportDamage()
        {
            // 10000 bytes at 4096 per container split into 4096, 4096 and 1808 bytes, which makes
            // three containers.
            byte[] data = Bytes(10000);
            var blocks = new ValidatedDataContainerCollection(new MemoryStream(data), 4096);
            Assert.Equal(3, blocks.Count);
            var stored = new MemoryStream();
            blocks.SaveToStream(stored);

            var loaded = new ValidatedDataContainerCollection();
            loaded.LoadFromStream(new MemoryStream(stored.ToArray()));
            // Joining the loaded containers' Data in order must give back the original bytes.
            Assert.Equal(data, loaded.SelectMany(block => block.Data).ToArray());

            byte[] damaged = stored.ToArray();
            // Flipping one bit of the saved bytes must make loading fail the hash check.
            damaged[100] ^= 0x40;
            Assert.Throws<AiHashCodeFailedException>(() => new ValidatedDataContainerCollection().LoadFromStream(new MemoryStream(damaged)));
            // Loading only the first 5000 saved bytes is reported as a format error.
            Assert.Throws<AiDataFormatException>(() => new ValidatedDataContainerCollection().LoadFromStream(new MemoryStream(stored.ToArray(), 0, 5000)));
        }

        [Fact]
        public void FileHeaderRoundTripsAndRefusesABadMarker()
        {
            var header = new AiFileHeader(new Version(1, 2, 3, 4), new Version(2, 0, 0, 0)) { ApplicationName = "app", FileTypeName = "type", FileTypeDescription = "description" };
            var stream = new MemoryStream();
            header.WriteToStream(stream);
            stream.Position = 0;
            var read = new AiFileHeader();
            read.ReadFromStream(stream);
            Assert.Equal(new Version(1, 2, 3, 4), read.ApplicationVersion);
            Assert.Equal("description", read.FileTypeDescription);
            // Only the header was written, so the position where the header ends equals the stream
            // length.
            Assert.Equal(stream.Length, read.EndOfHeaderPosition);

            byte[] bad = stream.ToArray();
            // Zeroing the first byte of the saved header must make reading it fail with a format
            // error.
            bad[0] = 0;
            Assert.Throws<AiDataFormatException>(() => new AiFileHeader().ReadFromStream(new MemoryStream(bad)));
            // Three bytes are fewer than the eight an Int64 needs, and ReadInt64 reports this as
            // AiDataFormatException.
            Assert.Throws<AiDataFormatException>(() => ReaderUtils.ReadInt64(new BinaryReader(new MemoryStream(new byte[3]))));

            // Versions of two and three parts read back as they were written.
            stream = new MemoryStream();
            new AiFileHeader(new Version(1, 2), new Version(2, 0, 1)).WriteToStream(stream);
            // Reading into the same instance replaces both versions read earlier.
            read.ReadFromStream(new MemoryStream(stream.ToArray()));
            Assert.Equal(new Version(1, 2), read.ApplicationVersion);
            Assert.Equal(new Version(2, 0, 1), read.FileFormatVersion);
        }

        [Fact]
        public void DataBlocksSplitAStreamAndWriteItBack()
        {
            byte[] data = Bytes(20000);
            // 20000 bytes at 8192 per block make 8192, 8192 and 3616, which is three blocks, and
            // ToStream joins them back into the original bytes.
            var blocks = new DataBlockCollection(new MemoryStream(data), 8192);
            Assert.Equal(3, blocks.Count);
            Assert.Equal(data, blocks.ToStream().ToArray());
            // A block size of 5000 is refused with ArgumentOutOfRangeException.
            Assert.Throws<ArgumentOutOfRangeException>(() => new DataBlockCollection(new MemoryStream(data), 5000));
        }

        [Fact]
        public void PathSearcherFindsFilesAndCanBeCancelled()
        {
            Directory.CreateDirectory(Path.Combine(_folder, "a", "b"));
            Directory.CreateDirectory(Path.Combine(_folder, "skip"));
            File.WriteAllText(Path.Combine(_folder, "top.txt"), "");
            File.WriteAllText(Path.Combine(_folder, "a", "b", "deep.txt"), "");
            File.WriteAllText(Path.Combine(_folder, "a", "other.log"), "");
            File.WriteAllText(Path.Combine(_folder, "skip", "no.txt"), "");
            Directory.CreateDirectory(Path.Combine(_folder, "v1.0"));
            File.WriteAllText(Path.Combine(_folder, "v1.0", "dotted.txt"), "");

            // With these arguments Search completes before it returns, and only top.txt is found:
            // none of the .txt files in the subfolders appear.
            var searcher = new PathSearcher(_folder, "a*", new[] { "*.txt" });
            searcher.Search();
            Assert.Equal(new[] { "top.txt" }, searcher.FileResults.Cast<string>().Select(Path.GetFileName).ToArray());

            bool completed = false;
            searcher = new PathSearcher(_folder, "*.txt");
            searcher.SearchCompleted += (s, e) => completed = true;
            // EndSearch waits for the search started by BeginSearch, so by the time it returns
            // SearchCompleted has already been raised.
            searcher.BeginSearch();
            searcher.EndSearch();
            Assert.True(completed);
            // The default search takes folders whose names have a dot too.
            Assert.Equal(new[] { "deep.txt", "dotted.txt", "no.txt", "top.txt" }, searcher.FileResults.Cast<string>().Select(Path.GetFileName).OrderBy(n => n).ToArray());

            bool aborted = false;
            searcher = new PathSearcher(_folder, "*.txt");
            // Cancelling from the SearchStart handler raises SearchAborted instead of
            // SearchCompleted and leaves FileResults empty.
            searcher.SearchStart += (s, e) => searcher.CancelSearch();
            searcher.SearchAborted += (s, e) => aborted = true;
            searcher.BeginSearch();
            searcher.EndSearch();
            Assert.True(aborted);
            Assert.Empty(searcher.FileResults);
        }

        [Fact]
        public void VirtualMemoryStreamReadsWritesSavesAndClones()
        {
            var stream = new VirtualMemoryStream();
            // An int, a long, a string and a bool are written, then read back in the same order
            // from the start of the stream.
            stream.Write(42); stream.Write(7L); stream.Write("text"); stream.Write(true);
            stream.Seek(0, SeekOrigin.Begin);
            Assert.Equal(42, stream.ReadInt32());
            Assert.Equal(7L, stream.ReadInt64());
            Assert.Equal("text", stream.ReadString());
            Assert.True(stream.ReadBoolean());

            stream.Seek(4, SeekOrigin.Begin);
            // The clone takes both the length and the current position, 4, of the source stream.
            var clone = stream.Clone();
            Assert.Equal(stream.Length, clone.Length);
            Assert.Equal(4, clone.Position);

            string target = Path.Combine(_folder, "saved.bin");
            // The target already holds longer text, so Save must leave the file exactly the
            // stream's bytes with none of the old tail left over.
            File.WriteAllText(target, "older content that is longer than the stream");
            Assert.True(stream.Save(target));
            var copy = new MemoryStream();
            clone.Seek(0, SeekOrigin.Begin);
            clone.CopyTo(copy);
            // The file saved from the source must match the clone's bytes, which shows the clone
            // holds the same data.
            Assert.Equal(copy.ToArray(), File.ReadAllBytes(target));
        }

        [Fact]
        public void VirtualMemoryStreamAboveItsBoundStartsOnATemporaryFile()
        {
            // Asking for this initial size puts the base stream on a temporary FileStream from the
            // start instead of in memory.
            var stream = new VirtualMemoryStream(300L * 1024 * 1024);
            Assert.IsType<FileStream>(stream.BaseStream);
            stream.Write(1234);
            string target = Path.Combine(_folder, "big.bin");
            File.WriteAllText(target, "x");
            Assert.True(stream.Save(target));
            Assert.Equal(stream.Length, new FileInfo(target).Length);
            stream.Seek(0, SeekOrigin.Begin);
            Assert.Equal(1234, stream.ReadInt32());

            // Shrinking below the bound pages the data back into memory, which can grow again.
            string temp = ((FileStream)stream.BaseStream).Name;
            var events = new List<string>();
            stream.PageIn += (s, e) => events.Add("in");
            stream.PageOut += (s, e) => events.Add("out");
            stream.PageComplete += (s, e) => events.Add("complete");
            // Shrinking to 1000 bytes pages the data in, raising "in" and then "complete" with no
            // "out", and the temporary file is deleted.
            stream.SetLength(1000);
            Assert.Equal(new[] { "in", "complete" }, events);
            Assert.False(File.Exists(temp));
            stream.Seek(0, SeekOrigin.End);
            // Four more bytes written at the end show that the in-memory stream can grow past
            // 1000, to 1004.
            stream.Write(5678);
            Assert.Equal(1004, stream.Length);
            stream.Close();
            File.Delete(target);
        }

        [Fact]
        public void SecureFileRoundTripsAndRefusesAWrongKey()
        {
            string name = Path.Combine(_folder, "secure.dat");
            byte[] data = Bytes(150000);
            byte[] key = CryptoKeyFactory.GenerateAesKey(), iv = CryptoKeyFactory.GenerateAesIV();
            var file = new AiSecureFile(name) { Key = key, IV = iv, DataContent = data };
            Assert.True(file.Save());
            Assert.True(file.Load());
            Assert.Equal(data, file.DataContent);

            // A separate instance with the same key and IV reads the file back.
            var other = new AiSecureFile(name) { Key = key, IV = iv };
            Assert.True(other.Load());
            Assert.Equal(data, other.DataContent);

            var wrong = new AiSecureFile(name) { Key = CryptoKeyFactory.GenerateAesKey(), IV = iv };
            // Loading with a different key throws exactly Exception, since Assert.Throws does not
            // accept subclasses.
            Assert.Throws<Exception>(() => wrong.Load());

            // A block hook that rejects its data fails the load.
            Assert.False(new RejectingFile(name).Load());

            // A file that cannot be deleted (here a mount point), or one in a folder that cannot be
            // written (a read-only tmpfs), fails the save through FileIOException.
            string busy = Path.Combine(_folder, "busy.dat"), readOnly = Path.Combine(_folder, "readonly");
            File.WriteAllText(busy, "");
            Directory.CreateDirectory(readOnly);
            // Bind-mounting secure.dat over busy.dat turns busy.dat into a mount point, and the
            // second mount makes the readonly folder a 1 MB read-only tmpfs.
            WipeDiskTests.Run("mount", "--bind " + name + " " + busy);
            WipeDiskTests.Run("mount", "-t tmpfs -o size=1m,ro tmpfs " + readOnly);
            try
            {
                foreach (string target in new[] { busy, Path.Combine(readOnly, "secure.dat") })
                {
                    bool reported = false;
                    var blocked = new AiSecureFile(target) { Key = key, IV = iv, DataContent = data };
                    blocked.FileIOException += (s, e) => reported = true;
                    // Each blocked save returns false and raises FileIOException rather than
                    // throwing.
                    Assert.False(blocked.Save());
                    Assert.True(reported);
                }
            }
            finally
            {
                // Both mounts are undone in finally so that Dispose can delete the folder.
                WipeDiskTests.Run("umount", busy);
                WipeDiskTests.Run("umount", readOnly);
            }

            // A document saved twice is still encrypted under its password the second time.
            var document = new SecureDocument { FileName = Path.Combine(_folder, "document.dat"), Text = "first" };
            document.SetPassword("pass");
            Assert.True(document.SaveDocument());
            document.Text = "second";
            // The second save overwrites the first, and reopening with the same password must give
            // the new text.
            Assert.True(document.SaveDocument());
            var reopened = new SecureDocument { FileName = document.FileName };
            reopened.SetPassword("pass");
            Assert.True(reopened.LoadDocument());
            Assert.Equal("second", reopened.Text);
        }

        private sealed class RejectingFile : AiSecureFile
        {
            public RejectingFile(string fileName) : base(fileName) { }

            /// <summary>
            /// Throwing for every block after it is read makes each load of this file fail.
            /// </summary>
            protected override byte[] ProcessBlockAfterRead(byte[] originalData) { throw new AiDataFormatException(); }
        }

        [Fact]
        public void ProtectedFileRoundTrips()
        {
            string name = Path.Combine(_folder, "protected.dat");
            byte[] data = Bytes(5000);
            var file = new AiProtectedFile(name) { Key = CryptoKeyFactory.GenerateAesKey(), IV = CryptoKeyFactory.GenerateAesIV(), DataContent = data };
            Assert.True(file.Save());
            // The hex form of the first 64 data bytes must not appear anywhere in the file, which
            // shows the data is not stored in clear.
            Assert.DoesNotContain(BitConverter.ToString(data, 0, 64), BitConverter.ToString(File.ReadAllBytes(name)));
            // The reading instance is given no Key or IV, yet it must load the same data.
            var read = new AiProtectedFile(name);
            Assert.True(read.Load());
            Assert.Equal(data, read.DataContent);
        }

        [Fact]
        public void TextDocumentsRoundTripInClearAndSecureText()
        {
            string name = Path.Combine(_folder, "clear.txt");
            // Line breaks and the empty line between the two lines must survive a save and load
            // unchanged.
            var manager = new TextDocumentManager(name) { Text = "first line\r\n\r\nsecond line\r\n" };
            Assert.True(manager.Save());
            var reader = new TextDocumentManager(name);
            Assert.True(reader.Load());
            Assert.Equal("first line\r\n\r\nsecond line\r\n", reader.Text);

            name = Path.Combine(_folder, "secure.txt");
            var secure = new SecureTextDocument { FileName = name, Text = "secret text" };
            secure.SetPassword("correct horse");
            Assert.True(secure.Save());
            var secureReader = new SecureTextDocument { FileName = name };
            secureReader.SetPassword("correct horse");
            Assert.True(secureReader.Load());
            Assert.Equal("secret text", secureReader.Text);
            var wrongReader = new SecureTextDocument { FileName = name };
            wrongReader.SetPassword("wrong password");
            // A wrong password makes Load return false instead of throwing.
            Assert.False(wrongReader.Load());

            // Saving empty text overwrites the file, and the earlier reader, loading again, now
            // gets an empty string.
            var empty = new SecureTextDocument { FileName = name, Text = "" };
            empty.SetPassword("correct horse");
            Assert.True(empty.Save());
            Assert.True(secureReader.Load());
            Assert.Equal("", secureReader.Text);
        }
    }
}
