/*
 * Tests the core helpers: conversions, DataPointer, string and byte comparers, MyVersion,
 * TextFile, BitSplicer and the point types. Each test instance gets its own temporary folder,
 * which Dispose deletes. ReadOnlyFolder builds a folder that cannot be written by mounting a tmpfs
 * there, so the failure tests need the mount command and the rights to use it. Dispose unmounts
 * that folder before deleting the tree.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using BradeNor;
using Microsoft.CSharp;
using Xunit;

[assembly: System.Runtime.InteropServices.Guid("3c1d2e4f-5a6b-4c7d-8e9f-a0b1c2d3e4f5")]

namespace BradeNor.Tests
{
    public class CoreTests : IDisposable
    {
        /// <summary>
        /// A fresh Guid per instance keeps the folders of parallel or repeated runs apart.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "core-" + Guid.NewGuid().ToString("N"));

        public CoreTests() { Directory.CreateDirectory(_dir); }

        public void Dispose()
        {
            // The read-only tmpfs is unmounted first, because files on a read-only mount cannot be
            // deleted.
            if (Directory.Exists(Path.Combine(_dir, "readonly"))) WipeDiskTests.Run("umount", Path.Combine(_dir, "readonly"));
            Directory.Delete(_dir, true);
        }

        // A folder that cannot be written, even by root: a small tmpfs holding the given file,
        // remounted read-only.
        private string ReadOnlyFolder(string fileName, byte[] content)
        {
            string folder = Path.Combine(_dir, "readonly");
            Directory.CreateDirectory(folder);
            // The file is written while the tmpfs is still writable; the remount then freezes it.
            WipeDiskTests.Run("mount", "-t tmpfs -o size=1m tmpfs " + folder);
            File.WriteAllBytes(Path.Combine(folder, fileName), content);
            WipeDiskTests.Run("mount", "-o remount,ro " + folder);
            return folder;
        }

        [Fact]
        public void ConversionTurnsTextAndIntegersIntoBytesAndHexAndBack()
        {
            // Bytes come out little-endian: 0x1234 gives 34 12. ToHexadecimal of an int writes the
            // bytes in that order, so 0x0A0B0C0D gives "0D0C0B0A".
            Assert.Equal(new byte[] { 0x34, 0x12 }, Conversion.ToBytes((short)0x1234));
            Assert.Equal("0D0C0B0A", Conversion.ToHexadecimal(0x0A0B0C0D));
            // Negative values round-trip through their hex text at every width.
            Assert.Equal((short)-2, Conversion.HexToInt16(Conversion.ToHexadecimal((short)-2)));
            Assert.Equal(-123456789, Conversion.HexToInt32(Conversion.ToHexadecimal(-123456789)));
            Assert.Equal(-1234567890123L, Conversion.HexToInt64(Conversion.ToHexadecimal(-1234567890123L)));
            Assert.Equal(0x1234, Conversion.ToInteger(Conversion.ToBytes((short)0x1234)));
            Assert.Equal(-5L, Conversion.ToInteger(Conversion.ToBytes(-5L)));
            Assert.Equal("4142", Conversion.ToHexadecimal("AB"));
            Assert.Equal("AB", Conversion.ToString(Conversion.HexToBytes("4142")));
            // Hex text of odd length cannot form whole bytes, and the test expects null.
            Assert.Null(Conversion.HexToBytes("414"));
        }

        [Fact]
        public void ConversionWritesSqlLiterals()
        {
            // Single quotes are doubled inside the literal, and null becomes the keyword NULL.
            Assert.Equal("'O''Neil'", Conversion.ToFieldString("O'Neil"));
            Assert.Equal("NULL", Conversion.ToFieldString(null));
            Assert.Equal("1.5", Conversion.ToFieldNumber(1.5));
            Assert.Equal("NULL", Conversion.ToFieldNumber(null));
            // A date is written as quoted year, month and day digits with the time dropped. A
            // string is parsed first, and text that is not a date gives NULL.
            Assert.Equal("'20240305'", Conversion.ToFieldDate(new DateTime(2024, 3, 5, 13, 30, 0)));
            Assert.Equal("'20240305'", Conversion.ToFieldDate("2024-03-05"));
            Assert.Equal("NULL", Conversion.ToFieldDate("no date"));
            Assert.Equal("NULL", Conversion.ToFieldDate((string)null));
        }

        [Fact]
        public void DataPointerReadsInOrderConcatenatesAndStopsAtTheEnd()
        {
            var source = new byte[] { 9, 7, 0x34, 0x12, 0x78, 0x56, 0x34, 0x12 };
            // Takes the 7 bytes from index 1 (7, 34, 12, 78, 56, 34, 12). Appending the 8 bytes of
            // -2L and one byte gives 16 in all.
            var pointer = new DataPointer(source, 1, 7);
            pointer += BitConverter.GetBytes(-2L);
            pointer += (byte)'Z';

            Assert.Equal(16, pointer.Length);
            // Reads run in order and little-endian: 1 + 2 + 4 + 8 + 1 bytes use up all 16, so the
            // char read here takes one byte.
            Assert.Equal(7, pointer.ReadByte());
            Assert.Equal(0x1234, pointer.ReadInt16());
            Assert.Equal(0x12345678, pointer.ReadInt32());
            Assert.Equal(-2L, pointer.ReadInt64());
            Assert.Equal('Z', pointer.ReadChar());
            Assert.False(pointer.CanRead);
            // A read past the end gives 0 rather than throwing.
            Assert.Equal(0, pointer.ReadByte());
            Assert.Null(pointer.ReadBytes(pointer.Length + 1));
            pointer.MoveTo(14);
            // At position 14 only 2 bytes remain, so 3 gives null. The next read still returns FF
            // and 'Z', which shows that the failed read did not move the position.
            Assert.Null(pointer.ReadBytes(3));
            Assert.Equal(new byte[] { 0xFF, (byte)'Z' }, pointer.ReadBytes(2));
            pointer.MoveTo(pointer.Length);
            Assert.Equal(0, pointer.Peek());
            Assert.Equal(source.Skip(1).Concat(BitConverter.GetBytes(-2L)).Concat(new[] { (byte)'Z' }), pointer.ToStream().ToArray());

            var empty = new DataPointer();
            // Joining two empty pointers stays empty, and bytes appended afterwards are read from
            // position 0.
            empty += new DataPointer();
            Assert.Equal(0, empty.Copy().Length);
            empty += new byte[] { 0x34, 0x12, 1 };
            Assert.Equal(3, empty.Length);
            Assert.Equal(0x1234, empty.ReadInt16());
        }

        [Fact]
        public void StringComparersCompareOrdinallyOrByCulture()
        {
            // Ordinal compares code points, and 'a' (0x61) is above 'B' (0x42). The
            // case-insensitive and culture comparers put a before B.
            Assert.True(StringComparer.Ordinal.Compare("a", "B") > 0);
            Assert.True(StringComparer.OrdinalIgnoreCase.Compare("a", "B") < 0);
            Assert.True(StringComparer.InvariantCulture.Compare("a", "B") < 0);
            Assert.True(StringComparer.Ordinal.Compare(null, "a") < 0);
            Assert.True(StringComparer.CurrentCultureIgnoreCase.Equals("abc", "ABC"));
            Assert.False(StringComparer.Ordinal.Equals("abc", "ABC"));
            Assert.NotEqual(0, StringComparer.Create(new CultureInfo("tr-TR"), true).Compare("i", "I"));
            Assert.Throws<ArgumentNullException>(() => StringComparer.Create(null, false));

            // OrdinalComparer(true) serves as the table's equality comparer, so "KEY" finds "Key".
            // The test also expects it to equal StringComparer.OrdinalIgnoreCase.
            var table = new Hashtable(new OrdinalComparer(true)) { { "Key", 1 } };
            Assert.Equal(1, table["KEY"]);
            Assert.Equal(StringComparer.OrdinalIgnoreCase, new OrdinalComparer(true));
        }

        [Fact]
        public void CultureComparersAreEqualOnlyForOneCulture()
        {
            // A comparer made for the invariant culture equals the built-in one, but one made for
            // another culture does not.
            Assert.Equal(StringComparer.InvariantCultureIgnoreCase, StringComparer.Create(CultureInfo.InvariantCulture, true));
            Assert.NotEqual(StringComparer.InvariantCultureIgnoreCase, StringComparer.Create(new CultureInfo("tr-TR"), true));
        }

        [Fact]
        public void ByteComparerOrdersArraysByTheirBytesThenLength()
        {
            // Sorting compares byte by byte, and a shorter array comes first on a tie. This gives
            // 01, 0105, 01FF, 02.
            var list = new List<byte[]> { new byte[] { 2 }, new byte[] { 1, 5 }, new byte[] { 1 }, new byte[] { 1, 0xFF } };
            list.Sort(new ByteComparer<byte>());
            Assert.Equal(new[] { "01", "0105", "01FF", "02" }, list.Select(Conversion.ToHexadecimal));
            Assert.Equal(0, new ByteComparer<byte>().Compare(new byte[] { 1, 2 }, new byte[] { 1, 2 }));
        }

        [Fact]
        public void MyVersionReadsTheLibraryAndTheRunningExecutable()
        {
            var library = new MyVersion();
            Assert.Equal(typeof(MyVersion).Assembly.FullName, library.FullName);

            // Compiles a small exe that references the library, so CurrentExecutable reads an
            // assembly with known company, file version and Guid attributes.
            string exe = Path.Combine(_dir, "VersionProbe.exe");
            var options = new CompilerParameters(new[] { typeof(MyVersion).Assembly.Location }, exe) { GenerateExecutable = true };
            var result = new CSharpCodeProvider().CompileAssemblyFromSource(options,
                "[assembly: System.Reflection.AssemblyCompany(\"Probe Co\")]\n" +
                "[assembly: System.Reflection.AssemblyFileVersion(\"1.2.3.4\")]\n" +
                "[assembly: System.Runtime.InteropServices.Guid(\"0f8fad5b-d9cb-469f-a165-70867728950e\")]\n" +
                "static class Program { static void Main() {\n" +
                "  var v = new BradeNor.MyVersion(BradeNor.MyVersionSources.CurrentExecutable);\n" +
                "  System.AppDomain.CurrentDomain.SetData(\"v\", v.Company + \"|\" + v.FileVersion + \"|\" + v.Guid + \"|\" + v.FullName); } }");
            Assert.Empty(result.Errors);
            // ApplicationBase is set to the library's folder so the new domain can load the
            // library. The exe is the entry assembly there and reports its values through SetData.
            var domain = AppDomain.CreateDomain("probe", null, new AppDomainSetup { ApplicationBase = Path.GetDirectoryName(library.Location) });
            try
            {
                domain.ExecuteAssembly(exe);
                // The exe sets no AssemblyVersion, so its full name carries 0.0.0.0.
                Assert.Equal("Probe Co|1.2.3.4|0f8fad5b-d9cb-469f-a165-70867728950e|VersionProbe, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null",
                    (string)domain.GetData("v"));
            }
            finally
            {
                // Unloading in finally releases the domain even when an assertion fails.
                AppDomain.Unload(domain);
            }
        }

        [Fact]
        public void MyVersionOfTheCallingAssemblyReadsTheCaller()
        {
            // Created from this test assembly, so the Guid expected is the one in this file's
            // assembly attribute.
            var caller = new MyVersion(MyVersionSources.CallingAssembly);
            Assert.Equal(typeof(CoreTests).Assembly.FullName, caller.FullName);
            Assert.Equal("BradeNor.Tests", caller.Company);
            Assert.Equal(new Guid("3c1d2e4f-5a6b-4c7d-8e9f-a0b1c2d3e4f5"), caller.Guid);
        }

        [Fact]
        public void TextFileSavesLoadsAndReportsItsProgress()
        {
            string path = Path.Combine(_dir, "lines.txt");
            var events = new List<string>();
            var file = new TextFile();
            file.LoadStart += (s, e) => events.Add("LoadStart");
            file.LoadComplete += (s, e) => events.Add("LoadComplete");
            file.SaveStart += (s, e) => events.Add("SaveStart");
            file.SaveComplete += (s, e) => events.Add("SaveComplete");
            file.IoOperationProgress += (s, e) => events.Add(e.PercentComplete.ToString());

            file.AppendLine("one");
            file.AppendText("two\r\nthree");
            file[0] = "ONE";
            Assert.True(file.Save(path));
            // Progress is reported per line with whole percents: 1 × 100 / 3 = 33 and 2 × 100 / 3
            // = 66, after an opening 0.
            Assert.Equal(new[] { "SaveStart", "0", "33", "66", "100", "SaveComplete" }, events);

            events.Clear();
            var loaded = new TextFile();
            loaded.IoOperationProgress += (s, e) => events.Add(e.PercentComplete.ToString());
            Assert.True(loaded.Load(path));
            Assert.Equal(3, loaded.LineCount);
            Assert.Equal("three", loaded[2]);
            // An index past the last line gives an empty string.
            Assert.Equal("", loaded[3]);
            Assert.Equal("100", events.Last());
            Assert.Equal("ONE\r\ntwo\r\nthree\r\n", TextFile.LoadText(path));

            TextFile.SaveText(path, "x\r\n\r\ny");
            // The empty middle line is kept, and every line, the last included, ends with CRLF.
            Assert.Equal("x\r\n\r\ny\r\n", TextFile.LoadText(path));

            events.Clear();
            // Loading a missing file fails without any event and keeps the three lines already
            // held.
            Assert.False(file.Load(Path.Combine(_dir, "missing.txt")));
            Assert.Empty(events);
            Assert.Equal(3, file.LineCount);
        }

        [Fact]
        public void TextFileThatCannotBeOpenedReportsALoadOrSaveException()
        {
            var events = new List<string>();
            var file = new TextFile();
            file.LoadException += (s, e) => events.Add("LoadException");
            file.SaveException += (s, e) => events.Add(e.ExceptionInstance.GetType().Name);
            file.SaveComplete += (s, e) => events.Add("SaveComplete");
            file.AppendLine("a");

            Assert.False(file.Save(Path.Combine(_dir, "no-such-folder", "a.txt")));
            // The failure is reported as a SaveException carrying the real exception type, and
            // SaveComplete is still raised after it.
            Assert.Equal(new[] { "DirectoryNotFoundException", "SaveComplete" }, events);

            events.Clear();
            Assert.False(file.Save(Path.Combine(ReadOnlyFolder("a.txt", new byte[0]), "b.txt")));
            Assert.Equal(new[] { "UnauthorizedAccessException", "SaveComplete" }, events);

            string locked = Path.Combine(_dir, "locked.txt");
            File.WriteAllText(locked, "b");
            events.Clear();
            // FileShare.None keeps the file locked, so Load fails while this stream is open.
            using (new FileStream(locked, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                Assert.False(file.Load(locked));
            Assert.Equal(new[] { "LoadException" }, events);
        }

        [Fact]
        public void BitSplicerScramblesAFileInPlaceAndRestoresItByteForByte()
        {
            string path = Path.Combine(_dir, "data.bin");
            // An odd length and a fixed Random seed give the same test data on every run.
            var original = new byte[1001];
            new Random(7).NextBytes(original);
            File.WriteAllBytes(path, original);

            var splicer = new BitSplicer();
            splicer.SpliceDataFile(path);
            byte[] scrambled = File.ReadAllBytes(path);
            Assert.Equal(original.Length, scrambled.Length);
            Assert.NotEqual(original, scrambled);

            splicer.UnSpliceDataFile(path);
            Assert.Equal(original, File.ReadAllBytes(path));

            path = Path.Combine(ReadOnlyFolder("data.bin", original), "data.bin");
            // On a read-only file, splicing throws, and the file's bytes stay as they were.
            Assert.Throws<UnauthorizedAccessException>(() => splicer.SpliceDataFile(path));
            Assert.Equal(original, File.ReadAllBytes(path));
        }

        [Fact]
        public void PointReferencesParseCalculateAndConvert()
        {
            PointReference point = PointReference.Parse("7,-7");
            // Operators work component by component with integer division: 7 / 2 = 3 and -7 / 2 =
            // -3.
            Assert.Equal("3,-3", (point / new PointReference(2, 2)).ToString());
            Assert.Equal(new Point(9, -4), (Point)(point + new Point(2, 3)));
            Assert.Equal(new PointReference(14, -21), (point - new PointReference(0, 0)) * new Point(2, 3));
            // Text that does not parse as a number becomes 0, and a missing Y is 0.
            Assert.Equal("12,0", PointReference.Parse("12,abc").ToString());
            Assert.Equal("5,0", PointReference.Parse("5").ToString());

            PointReferenceF pointF = PointReferenceF.Parse("1.5,-2");
            // 1.5 × 2 = 3 and -2 × 0.5 = -1.
            Assert.Equal(new PointF(3f, -1f), (PointF)(pointF * new PointF(2f, 0.5f)));
            Assert.Equal("0,4", PointReferenceF.Parse(",4").ToString());
            Assert.Equal(new PointReferenceF(2.5f, -1f), (pointF + (PointReferenceF)new PointF(1f, 1f)) - new PointReferenceF(0, 0));
            Assert.Equal(pointF, PointReferenceF.Parse(pointF.ToString()));
            // 1.5 / 2 = 0.75 and -2 / 2 = -1.
            Assert.Equal(new PointF(0.75f, -1f), (PointF)(pointF / new PointReferenceF(2, 2)));

            CultureInfo culture = CultureInfo.CurrentCulture;
            // Under de-DE the decimal separator is a comma, the same character that separates X
            // from Y, and the round trip must still hold.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal(pointF, PointReferenceF.Parse(pointF.ToString()));
            }
            finally
            {
                // Restoring the culture keeps the change from leaking into other tests.
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void TemplateCollectionKeepsEveryItemUnderItsPosition()
        {
            var second = new TemplateClass();
            // The collection initializer adds both items, and the second is found under the key
            // "1".
            var items = new Obsaria.WordNet.TemplateCollectionClass { new TemplateClass(), second };
            Assert.Equal(2, items.Count);
            Assert.Same(second, items["1"]);
        }

        [Fact]
        public void DependentEventArgsLeaveTheCallersCollectionWhenFinalized()
        {
            var services = new BradeNor.SysTools.ServiceControllerExCollection();
            // Made by reflection: the other constructors take System.ServiceProcess types.
            ((Action)(() => typeof(DependentEventArgs).GetConstructor(new[] { services.GetType() }).Invoke(new object[] { services })))();
            // The object was made inside a separate delegate, so no local of this method keeps it
            // alive, and GC.Collect can finalize it before the check.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            Assert.False(services.Disposed);
        }
    }
}
