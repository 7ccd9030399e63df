/*
 * Exercises the base layer through small sealed subclasses and xUnit facts. The collection tests
 * check keyed, positional and cursor access, string parsing and saving. The background task tests
 * check runs and cancellation. The event tests check NameChanged, Clearing and Disposing.
 * CountingTask is shared by the two task tests; its Started event lets the test thread wait until
 * a task step has really run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using BradeNor;
using BradeNor.Collections;
using BradeNor.Threading;
using Xunit;

namespace BradeNor.Tests
{
    public class BaseLayerTests
    {
        private sealed class NamedThing : AiObjectBase { }
        private sealed class Disposable : DisposableObjectBase { }
        private sealed class NamedDisposable : DisposableObjectBase, INamedInstance
        {
            public string Name { get; set; }
            public event EventHandler NameChanged { add { } remove { } }
        }
        private sealed class Clearable : ClearableObjectBase { }
        private sealed class Named : NamedInstanceBase { }

        /// <summary>
        /// ExecuteTask reports true once Steps has reached Limit. The completion test expects
        /// exactly 5 steps after EndExecute, so this is the finish check, and each call of
        /// ExecuteSingleTaskAction adds one step.
        /// </summary>
        private sealed class CountingTask : MultiThreadedTaskBase
        {
            public int Steps;
            public int Limit = 5;
            public readonly ManualResetEvent Started = new ManualResetEvent(false);
            protected override bool ExecuteTask() { return Steps >= Limit; }
            protected override bool ExecuteSingleTaskAction()
            {
                Steps++;
                // Set on every step so that another thread can wait for the first one.
                Started.Set();
                OnProgressUpdate(new ProgressEventArgs(Steps));
                // Slows each step so that the task is still running while a test acts on it.
                Thread.Sleep(5);
                return false;
            }
        }

        /// <summary>
        /// Five items are added but the count is 4, so one of the duplicate "b" and the unnamed
        /// Disposable is not kept. Removing position 3 then leaves a, b and c at positions 0 to 2,
        /// and the test expects Eof to be true before MoveFirst starts the walk.
        /// </summary>
        [Fact]
        public void KeyedListWalksIndexesAndRemovesByPositionAndKey()
        {
            var items = new DisposableObjectCollection();
            NamedDisposable a = new NamedDisposable { Name = "a" }, b = new NamedDisposable { Name = "b" }, c = new NamedDisposable { Name = "c" };
            items.Add(a); items.Add(b); items.Add(c);
            items.Add(new NamedDisposable { Name = "b" });
            items.Add(new Disposable());
            Assert.Equal(4, items.Count);
            items.Remove(3);
            Assert.Same(b, items["b"]);
            Assert.Same(c, items[2]);
            Assert.True(items.Eof);
            var walked = new List<object>();
            for (items.MoveFirst(); !items.Eof; items.MoveNext()) walked.Add(items.Value);
            Assert.Equal(new object[] { a, b, c }, walked);
            // After the removal by key, c is still found by its own key, and enumeration yields
            // only a and c.
            items.Remove("b");
            Assert.Same(c, items["c"]);
            Assert.Equal(new IDisposable[] { a, c }, new List<IDisposable>(items));
        }

        /// <summary>
        /// The test expects an add made after a removal to keep all of 10, 30 and 40, and key "2"
        /// to find the newest item, 40.
        /// </summary>
        [Fact]
        public void CountKeyedCollectionsKeepTheirItemsAfterARemove()
        {
            var list = new IntegerCollection();
            list.Add(10); list.Add(20); list.Add(30);
            list.Remove(1);
            list.Add(40);
            Assert.Equal(new[] { 10, 30, 40 }, new List<int>(list));
            Assert.Equal(40, list["2"]);
        }

        [Fact]
        public void StringCollectionParsesQuotedFieldsJoinsSortsAndSaves()
        {
            // The quoted field "c,d" stays one item even though it holds the delimiter.
            var list = new StringCollection("b,\"c,d\",a", ",");
            Assert.Equal(new[] { "b", "c,d", "a" }, list.ToArray());
            list.Sort();
            // The joined text puts the delimiter after every item, trailing one included.
            Assert.Equal("a,b,c,d,", list.ToString(","));
            var stream = new MemoryStream();
            list.Save(new BinaryWriter(stream));
            stream.Position = 0;
            var loaded = new StringCollection();
            loaded.Load(new BinaryReader(stream));
            Assert.Equal(list.ToArray(), loaded.ToArray());
            // A delimiter of more than one character splits on the whole ", ", and text without it
            // gives one item.
            Assert.Equal(new[] { "a", "b", "c" }, new StringCollection("a, b, c", ", ").ToArray());
            Assert.Equal(new[] { "a" }, new StringCollection("a", ", ").ToArray());
            // The capacity constructor yields two null entries. The test expects RemoveEmpty to
            // drop the whitespace-only " " and leave those two nulls.
            var holes = new StringCollection(2);
            holes.Add(" ");
            holes.RemoveEmpty();
            Assert.Equal(new string[2], holes.ToArray());
            var unique = new UniqueStringCollection("x;y;x", ";");
            // "X" matches the existing "x" regardless of case, so it is refused with -1, while "z"
            // is stored at index 2.
            Assert.Equal(-1, unique.Add("X"));
            Assert.Equal(2, unique.Add("z"));
        }

        [Fact]
        public void BackgroundTaskRunsToCompletionWithItsEvents()
        {
            var task = new CountingTask();
            var seen = new List<string>();
            // The start handler waits for the task's first step, if it is already running.
            task.TaskStart += (s, e) => { task.Started.WaitOne(200); lock (seen) seen.Add("start"); };
            // Only the first progress event is recorded, so the order check holds for any number
            // of steps.
            task.ProgressUpdate += (s, e) => { lock (seen) if (!seen.Contains("progress")) seen.Add("progress"); };
            task.TaskCompleted += (s, e) => { lock (seen) seen.Add("completed"); };
            task.BeginExecute();
            task.EndExecute();
            // Steps is read right after EndExecute, so the test relies on it waiting until the
            // task has finished.
            Assert.Equal(5, task.Steps);
            Assert.Equal(new[] { "start", "progress", "completed" }, seen);
        }

        [Fact]
        public void CancelStopsARunningTask()
        {
            // With an unreachable limit, only Cancel can end this task.
            var task = new CountingTask { Limit = int.MaxValue };
            bool cancelled = false;
            task.TaskCancelled += (s, e) => cancelled = true;
            task.BeginExecute();
            // Waiting for the first step makes Cancel act on a task that is really running.
            Assert.True(task.Started.WaitOne(5000));
            task.Cancel(true);
            task.EndExecute();
            Assert.True(task.Cancelled);
            Assert.True(cancelled);
            Assert.False(task.IsRunning);
        }

        [Fact]
        public void BaseObjectsRaiseNameChangedAndDisposing()
        {
            var named = new NamedThing();
            int renames = 0, disposing = 0, clearing = 0;
            named.NameChanged += (s, e) => renames++;
            named.Name = "one"; named.Name = "one"; named.Name = "two";
            // Setting the same name twice counts once, so three assignments give two renames.
            Assert.Equal(2, renames);
            named.Clearing += (s, e) => clearing++;
            named.Clear();
            named.Disposing += (s, e) => disposing++;
            named.Dispose();
            Assert.True(named.Disposed);
            Assert.Equal(1, disposing);

            var plain = new Disposable();
            plain.Disposing += (s, e) => disposing++;
            // The second Dispose raises no further Disposing event: the count rises from 1 to 2,
            // not 3.
            plain.Dispose(); plain.Dispose();
            Assert.True(plain.Disposed);
            Assert.Equal(2, disposing);

            var clearable = new Clearable();
            clearable.Clearing += (s, e) => clearing++;
            // Disposing a clearable object also clears it, which raises Clearing a second time in
            // this test.
            clearable.Dispose();
            Assert.True(clearable.Cleared);
            Assert.Equal(2, clearing);

            var instance = new Named();
            instance.NameChanged += (s, e) => renames++;
            // Between them, the rename and the Dispose that leaves Name null add only one
            // NameChanged event.
            instance.Name = "three";
            instance.Dispose();
            Assert.Equal(3, renames);
            Assert.Null(instance.Name);
        }
    }
}
