/*
 * Tests exercise the library's timers, its signalled event object, its standard-file wrapper,
 * well-known SID creation and a named generic collection. The timer handlers run on timer threads,
 * so the tests count Elapsed calls with Interlocked and read the counts with Volatile. They bound
 * those counts against elapsed time rather than expecting exact numbers. The event and file tests
 * walk one object through a fixed sequence of calls, where each step relies on the state left by
 * the step before.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Security.Principal;
using System.Threading;
using BradeNor;
using BradeNor.IO;
using Obsaria.Win32;
using Xunit;

namespace BradeNor.Tests
{
    public class Win32Tests
    {
        [Fact]
        public void HighResolutionTimerTicksAtItsIntervalInMillisecondsUntilStopped()
        {
            int ticks = 0;
            // The interval of 5f is in milliseconds, which gives about 100 ticks over 500 ms.
            using (var timer = new HighResolutionTimer(5f))
            {
                timer.Elapsed += (s, e) => Interlocked.Increment(ref ticks);
                var clock = Stopwatch.StartNew();
                timer.Start();
                Thread.Sleep(500);
                timer.Stop();
                // Ticks are compared with elapsed time divided by 5 ms. For example, 60 ticks in
                // 500 ms gives 60 / 100 = 0.6, and the range of 0.2 to 1.5 allows for scheduling
                // delay.
                double ratio = Volatile.Read(ref ticks) / (clock.Elapsed.TotalMilliseconds / 5);
                Assert.InRange(ratio, 0.2, 1.5);
                // A count taken after Stop must not grow over the next 50 ms, which shows that no
                // tick was still pending.
                int afterStop = Volatile.Read(ref ticks);
                Thread.Sleep(50);
                Assert.Equal(afterStop, Volatile.Read(ref ticks));
            }

            // Stopped by its own handler at every third tick: Stop returns at once, no tick
            // follows, and the timer runs again when started (the inner timer twice over).
            int handled = 0;
            // Holds the longest time, in milliseconds, that any Stop call took when it was made
            // from inside a handler.
            long slowestStop = 0;
            using (var outer = new HighResolutionTimer(5f))
            using (var inner = new InternalTimer(0.005f))
            {
                // Every third tick that is handled calls the given Stop, so each start yields
                // exactly three ticks before its timer halts.
                Action<Action> stopAtThird = stop =>
                {
                    if (Interlocked.Increment(ref handled) % 3 == 0)
                    {
                        var stopping = Stopwatch.StartNew();
                        stop();
                        slowestStop = Math.Max(slowestStop, stopping.ElapsedMilliseconds);
                    }
                };
                outer.Elapsed += (s, e) => stopAtThird(outer.Stop);
                inner.Elapsed += (s, e) => stopAtThird(inner.Stop);
                // Each start is followed by 200 ms, far longer than three 5 ms ticks, so each run
                // stops itself before the next start begins.
                foreach (Action start in new Action[] { outer.Start, outer.Start, inner.Start, inner.Start })
                {
                    start();
                    Thread.Sleep(200);
                }
            }
            // Four starts at three ticks each make 12; any tick after a handler's Stop would push
            // the count higher.
            Assert.Equal(12, handled);
            // A Stop called from a handler has to return at once rather than wait for that handler
            // to finish, and 100 ms is the allowed bound.
            Assert.InRange(slowestStop, 0, 100);
        }

        [Fact]
        public void HighResolutionTimerWithoutAutoResetFiresOnce()
        {
            int ticks = 0;
            // With AutoReset set to false, the timer fires once for each Start.
            using (var timer = new HighResolutionTimer(5f) { AutoReset = false })
            {
                timer.Elapsed += (s, e) => Interlocked.Increment(ref ticks);
                timer.Start();
                Thread.Sleep(200);
                // Once fired, it is stopped and runs again when started.
                Assert.False(timer.Enabled);
                timer.Start();
                Thread.Sleep(200);
                timer.Stop();
            }
            // Two Starts, with one tick each.
            Assert.Equal(2, ticks);
        }

        [Fact]
        public void SignaledObjectEventReleasesWaitsTimesOutAndRaisesFromItsAsyncWait()
        {
            using (var signaled = new SignaledObjectEvent())
            {
                int occurred = 0;
                signaled.EventOccurred += (s, e) => Interlocked.Increment(ref occurred);
                var waited = Stopwatch.StartNew();
                // Nothing signals during this wait, so it returns after its 50 ms timeout without
                // raising EventOccurred.
                signaled.WaitForEvent(50);
                // The check uses 40 rather than 50 to allow for the resolution of the wait's
                // timer.
                Assert.True(waited.ElapsedMilliseconds >= 40);
                Assert.Equal(0, occurred);

                // A pool thread signals 50 ms later, so the untimed wait has to block until then
                // and raise the event once.
                ThreadPool.QueueUserWorkItem(_ => { Thread.Sleep(50); signaled.SignalEvent(); });
                signaled.WaitForEvent();
                Assert.Equal(1, occurred);

                // A signal given while the handlers run is kept for the next wait.
                EventHandler again = (s, e) => signaled.SignalEvent();
                signaled.EventOccurred += again;
                signaled.SignalEvent();
                // This wait raises the event, and the handler signals again. The wait after the
                // handler is removed picks up that kept signal, which brings the total to 3.
                signaled.WaitForEvent(50);
                signaled.EventOccurred -= again;
                signaled.WaitForEvent(50);
                Assert.Equal(3, occurred);

                var raised = new ManualResetEventSlim();
                signaled.EventOccurred += (s, e) => raised.Set();
                // AsyncWait waits away from the test thread, so the signal given after it is
                // delivered there and the handler sets raised.
                signaled.AsyncWait();
                signaled.SignalEvent();
                Assert.True(raised.Wait(2000));
            }
        }

        [Fact]
        public void StdFileWritesSeeksAndReadsBackBytesAndAWideString()
        {
            string path = Path.GetTempFileName();
            try
            {
                // FileMode.Create truncates the file that GetTempFileName has already created
                // empty.
                StdFile file = StdFile.OpenFile(path, FileMode.Create, FileAccess.ReadWrite, FileShare.None);
                file.WriteBytes(new byte[] { 1, 2, 3 });
                file.WriteWideString("héllo\n");
                file.Seek(1, SeekOrigin.Begin);
                var bytes = new byte[2];
                Assert.Equal(2, file.ReadBytes(bytes, 2));
                Assert.Equal(new byte[] { 2, 3 }, bytes);
                // Reading resumes at offset 3, right after the two bytes just read, and returns
                // the wide string written there.
                Assert.Equal("héllo\n", file.ReadWideString(20));
                file.Seek(0, SeekOrigin.End);
                file.WriteWideCharacter('Q');
                file.WriteWideCharacter('ß');
                // Two wide characters take four bytes, so seeking back 4 from the end lands on Q.
                file.Seek(-4, SeekOrigin.End);
                var wide = new byte[4];
                Assert.Equal(4, file.ReadBytes(wide, 4));
                // Each wide character is stored low byte first: Q and then 0, followed by 0xDF for
                // ß and then 0.
                Assert.Equal(new byte[] { (byte)'Q', 0, 0xDF, 0 }, wide);
                file.Seek(-4, SeekOrigin.End);
                Assert.Equal('Q', file.ReadWideCharacter());
                Assert.Equal('ß', file.ReadWideCharacter());
                file.Rewind();
                Assert.Equal(1, file.ReadByte());
                // The last byte in the file is the zero high byte of ß.
                file.Seek(-1, SeekOrigin.End);
                Assert.Equal(0, file.ReadByte());
                Assert.False(file.Eof);
                // Eof becomes true only once a read has gone past the last byte, not when the
                // position merely reaches the end.
                file.ReadByte();
                Assert.True(file.Eof);
                file.Close();
                Assert.False(file.IsOpen);

                File.Delete(path);
                // Opening a file that no longer exists returns null rather than throwing.
                Assert.Null(StdFile.OpenFile(path, FileMode.Open, FileAccess.Read, FileShare.Read));
            }
            finally
            {
                // This second delete does no harm, since File.Delete does not throw for a file
                // that is missing.
                File.Delete(path);
            }
        }

        [Fact]
        public void WorldSidIsS110()
        {
            Assert.Equal("S-1-1-0", AdvApi32.AdvCreateWellKnownSid(WellKnownSidType.WorldSid));
        }

        /// <summary>
        /// Each string serves as its own key in the named collection.
        /// </summary>
        private sealed class NamedStrings : NamedGenericCollectionBase<string>
        {
            protected override string GetKeyForObject(string item) { return item; }
        }

        [Fact]
        public void ForeachWalksANamedGenericCollection()
        {
            var collection = new NamedStrings { "a", "b", "c" };
            var seen = new List<string>();
            // foreach must yield the items in the order they were added.
            foreach (string item in collection)
                seen.Add(item);
            Assert.Equal(new[] { "a", "b", "c" }, seen);
        }
    }
}
