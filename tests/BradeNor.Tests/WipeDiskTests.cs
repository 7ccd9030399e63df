/*
 * Tests run the secure file eraser and the free-space wipe against real files, a hard link and
 * tmpfs mounts. They call system tools such as ln, chattr and mount, and the mounts and attribute
 * changes need root. Erase wraps an eraser's begin and end calls and collects the events it
 * raises. The pattern test reaches private methods through reflection so that it can run a single
 * pass over a sparse file larger than 2 GiB. The free-space test fills a small mount, checks
 * progress and cancellation, then remounts it large to check the size computed for it.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using BradeNor.IO.WipeDisk;
using Xunit;

namespace BradeNor.Tests
{
    public class WipeDiskTests
    {
        /// <summary>
        /// Starts the tool directly rather than through a shell and fails the test on any nonzero
        /// exit code, so a missing privilege surfaces here.
        /// </summary>
        internal static void Run(string file, string arguments)
        {
            Process p = Process.Start(new ProcessStartInfo(file, arguments) { UseShellExecute = false });
            p.WaitForExit();
            Assert.Equal(0, p.ExitCode);
        }

        // Erases the file and returns the events raised, once EraseComplete has arrived.
        private static ConcurrentQueue<string> Erase(string path)
        {
            var events = new ConcurrentQueue<string>();
            var complete = new ManualResetEventSlim();
            using (var eraser = new SecureFileEraser(path))
            {
                eraser.EraseStart += (s, e) => events.Enqueue("start");
                eraser.Update += (s, e) => events.Enqueue("update");
                eraser.EraseFailure += (s, e) => events.Enqueue("failure");
                eraser.EraseComplete += (s, e) => { events.Enqueue("complete"); complete.Set(); };
                // Complete is still awaited after EndEraseFile, with a 10 s limit, so the test
                // does not depend on when EndEraseFile returns relative to the event.
                eraser.BeginEraseFile();
                eraser.EndEraseFile();
                Assert.True(complete.Wait(10000));
            }
            // The other events come on threads of their own, in no fixed order.
            SpinWait.SpinUntil(() => events.Contains("failure") || (events.Contains("start") && events.Contains("update")), 5000);
            // The spin ends as soon as failure, or both start and update, have arrived. After 5 s
            // it gives up, and the caller's asserts then report what is missing.
            return events;
        }

        [Fact]
        public void SecureEraseOverwritesTheFileDeletesItAndRaisesItsEvents()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            try
            {
                string path = Path.Combine(dir, "secret.txt"), link = Path.Combine(dir, "link");
                // The file holds 100000 bytes of 'S', and the check on the link fails if any 'S'
                // survives the overwrite.
                File.WriteAllBytes(path, Enumerable.Repeat((byte)'S', 100000).ToArray());
                // The hard link shares the file's data, so after secret.txt is deleted the link
                // still shows what was written over it.
                Run("ln", path + " " + link);

                var events = Erase(path);

                Assert.False(File.Exists(path));
                Assert.DoesNotContain((byte)'S', File.ReadAllBytes(link));
                Assert.Contains("start", events);
                Assert.Contains("update", events);
                Assert.Contains("complete", events);
                Assert.DoesNotContain("failure", events);
            }
            finally { Directory.Delete(dir, true); }
        }

        [Fact]
        public void SecureEraseOfAFileItCannotOpenRaisesEraseFailure()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            // The path was never created, so opening it fails before any pass can run.
            Assert.Contains("failure", Erase(path));

            // An immutable file is denied for writing, even to root.
            File.WriteAllText(path, "S");
            // chattr +i marks the file immutable. The finally block clears the flag before
            // deleting, because the file cannot be removed while the flag is set.
            Run("chattr", "+i " + path);
            try { Assert.Contains("failure", Erase(path)); }
            finally { Run("chattr", "-i " + path); File.Delete(path); }
        }

        [Fact]
        public void EveryPatternPassFillsItsWholeBlock()
        {
            MethodInfo content = typeof(SecureFileEraser).GetMethod("GetDataContentForIteration", BindingFlags.NonPublic | BindingFlags.Instance);
            // A block is requested for iteration 8; the constructor is given a path that is never
            // opened.
            var block = (byte[])content.Invoke(new SecureFileEraser("unused"), new object[] { 8 });
            Assert.Equal(65536, block.Length);
            // The last four bytes of the 65536-byte block are checked, so a pattern that stops
            // short of the block's end fails.
            Assert.Equal(new byte[] { 0x92, 0x49, 0x24, 0x92 }, block.Skip(65532).ToArray());

            // A pass over a file above 2 GiB reaches its end (the file is sparse until the pass writes
            // it, on a tmpfs of its own so that no disk space is needed).
            string mount = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(mount);
            // A size of 3g leaves room for the file of 2 GiB plus 1 byte once the pass fills it
            // in.
            Run("mount", "-t tmpfs -o size=3g tmpfs " + mount);
            string path = Path.Combine(mount, "large.bin");
            try
            {
                // 2L << 30 is 2147483648, which is 2 GiB; one more byte puts the end of the file
                // beyond the range of a signed 32-bit offset.
                using (var file = File.Create(path)) file.SetLength((2L << 30) + 1);
                var eraser = new SecureFileEraser(path);
                Action<string, object[]> call = (name, arguments) => typeof(SecureFileEraser)
                    .GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(eraser, arguments);
                // The three private steps run in the order the eraser needs: open, then overwrite
                // pass 1, then close.
                call("OpenFileForWriting", null);
                call("OverwriteContent", new object[] { 1 });
                call("CloseFile", null);
                using (var file = File.OpenRead(path))
                {
                    file.Seek(2L << 30, SeekOrigin.Begin);
                    // The byte at offset 2 GiB is the file's last byte. Reading 0xFF there shows
                    // that pass 1 wrote right to the end, since an unwritten sparse byte reads as
                    // 0.
                    Assert.Equal(0xFF, file.ReadByte());
                }
            }
            finally { Run("umount", mount); Directory.Delete(mount); }
        }

        [Fact]
        public void FreeSpaceWipeFillsTheDriveWithThePatternAndStopsWhenCancelled()
        {
            string mount = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(mount);
            // A source name that starts with '/' makes Mono list the tmpfs among its drives.
            Run("mount", "-t tmpfs -o size=8m /wipedisk " + mount);
            try
            {
                var drive = new DriveInfo(mount);
                // The DriveInfo has to resolve to this mount itself, so that the wipe fills this
                // tmpfs.
                Assert.Equal(mount, drive.Name.TrimEnd('/'));
                byte[] pattern = { 0xDE, 0xAD, 0xBE }; // each operation gets a copy: Dispose zeroes it
                // This is the name of the fill file that the wipe writes in the drive's root.
                string fill = Path.Combine(mount, "~CS.bin");

                int percent = -1;
                long written = 0;
                using (var wipe = new DiskWriteOperation(drive, (byte[])pattern.Clone()))
                {
                    // Each update records the progress and the size of the fill file at that
                    // moment.
                    wipe.Update += (s, e) => { percent = e.PercentComplete; written = new FileInfo(fill).Length; };
                    wipe.BeginWriteOperation();
                    wipe.EndWriteOperation();
                    // After a run to the end, Position equals MaxBytes.
                    Assert.Equal(wipe.MaxBytes, wipe.Position);
                }
                Assert.Equal(100, percent);
                // The fill must have reached within 64 KiB of the 8 MiB mount size.
                Assert.True(written > 8 * 1024 * 1024 - 64 * 1024);
                // The fill file is deleted once written, so the space is free again.
                Assert.False(File.Exists(fill));
                Assert.True(new DriveInfo(mount).AvailableFreeSpace > 8 * 1024 * 1024 - 64 * 1024);

                using (var wipe = new DiskWriteOperation(new DriveInfo(mount), (byte[])pattern.Clone()))
                {
                    // The first update sets CancelOperation, so the wipe stops where it is.
                    // Position then matches the size of the fill file written so far.
                    wipe.Update += (s, e) => { wipe.CancelOperation = true; written = new FileInfo(fill).Length; };
                    wipe.BeginWriteOperation();
                    wipe.EndWriteOperation();
                    Assert.True(wipe.Position < wipe.MaxBytes);
                    Assert.Equal(wipe.Position, written);
                }

                // With terabytes free, the block still fits one array; nothing is written.
                Run("mount", "-o remount,size=2t " + mount);
                using (var wipe = new DiskWriteOperation(new DriveInfo(mount), (byte[])pattern.Clone()))
                    Assert.Equal(2L << 40, wipe.MaxBytes);
            }
            finally
            {
                Run("umount", mount);
                // The mount is released first, so the recursive delete removes only the empty
                // mount point.
                Directory.Delete(mount, true);
            }
        }
    }
}
