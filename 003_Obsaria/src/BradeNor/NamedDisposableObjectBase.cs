/*
 * Holds reusable building blocks: a named base that raises events on disposal and on renaming, an
 * abstract keyed list, and a wrapper around a Win32 event object. The keyed list stores items in a
 * List<T> and maps each item's key, supplied by the subclass through GetKeyForObject, to its
 * position in a Dictionary that is rebuilt whenever removal shifts positions. It also keeps a
 * cursor index that MoveFirst, MoveNext, MovePrevious and MoveLast move, and that Eof and Value
 * read. The event wrapper creates an unnamed auto-reset event and raises EventOccurred when a wait
 * on it succeeds, either on the calling thread or on a background polling thread.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;

namespace BradeNor
{
    public abstract class NamedDisposableObjectBase : INamedInstance, IDisposable
    {
        public event EventHandler Disposing;

        protected void raise_Disposing(object value0, EventArgs value1)
        {
            EventHandler handler = null;
            // The delegate is copied to a local before the null check, so a handler removed
            // between the check and the call cannot leave a null to invoke.
            handler = this.Disposing;
            if (handler != null)
            {
                handler(value0, value1);
            }
        }

        public virtual event EventHandler NameChanged;

        protected virtual void raise_NameChanged(object value0, EventArgs value1)
        {
            EventHandler handler = null;
            handler = this.NameChanged;
            if (handler != null)
            {
                handler(value0, value1);
            }
        }

        public bool Disposed
        {
            get
            {
                return this._disposed;
            }
        }

        public virtual string Name
        {
            get
            {
                return this._name;
            }
            set
            {
                // Strings compare by value here, so assigning an equal string raises no
                // NameChanged.
                if (value != this._name)
                {
                    this._name = value;
                    this.OnNameChanged(EventArgs.Empty);
                }
            }
        }

        public virtual void OnDisposing(EventArgs e)
        {
            this.raise_Disposing(this, e);
        }

        public virtual void OnNameChanged(EventArgs e)
        {
            this.raise_NameChanged(this, e);
        }


        // Constructors

        protected NamedDisposableObjectBase()
        {
            this._name = string.Empty;
            this._disposed = false;
        }

        // Methods

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool isDisposing)
        {
            // Disposing is raised only on the first disposing call, because the flag is set right
            // after; the name is cleared on every disposing call and bypasses the setter, so no
            // NameChanged fires.
            if (isDisposing)
            {
                if (this._disposed == false)
                {
                    this.OnDisposing(EventArgs.Empty);
                    this._disposed = true;
                }
                this._name = null;
            }
            else
            {
                // The finalizer path only marks the object disposed and raises no event, since
                // handlers may already be finalized.
                this._disposed = true;
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }


        // Fields

        private string _name;
        private bool _disposed;
    }

    public abstract class NamedGenericCollectionBase<T> : DisposableObjectBase, ICollection<T>, INamedInstance
    {
        // Events

        public virtual event EventHandler NameChanged;

        protected virtual void raise_NameChanged(object value0, EventArgs value1)
        {
            EventHandler handler = null;
            handler = this.NameChanged;
            if (handler != null)
            {
                handler(value0, value1);
            }
        }

        public virtual int Count
        {
            get
            {
                return this._storage.Count;
            }
        }

        [IndexerName("Item")]
        public virtual T this[int index]
        {
            get
            {
                T retVal;
                // An out-of-range index yields default(T) instead of throwing, so null or zero can
                // mean either a stored value or a miss.
                if ((index >= 0) && (index < this.Count))
                {
                    retVal = this._storage[index];
                }
                else
                {
                    retVal = default(T);
                }
                return retVal;
            }
        }

        [IndexerName("Item")]
        public virtual T this[string referenceKey]
        {
            get
            {
                T retVal;
                int index = -1;
                // A key not in the map yields default(T); a key that is present is resolved
                // through the position indexer.
                if (this._keyList.ContainsKey(referenceKey))
                {
                    index = this._keyList[referenceKey];
                    retVal = this[index];
                }
                else
                {
                    retVal = default(T);
                }
                return retVal;
            }
        }

        public virtual bool Eof
        {
            get
            {
                bool retVal;
                // The cursor is past the data when it is -1 (before the first item or empty) or at
                // Count (after MoveNext walks off the end).
                if ((this._currentIndex >= 0) && (this._currentIndex < this.Count))
                {
                    retVal = false;
                }
                else
                {
                    retVal = true;
                }
                return retVal;
            }
        }

        public virtual bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        public virtual string Name
        {
            get
            {
                return this._name;
            }
            set
            {
                if (value != this._name)
                {
                    this._name = value;
                    this.OnNameChanged(EventArgs.Empty);
                }
            }
        }

        public virtual bool NextToLast
        {
            get
            {
                bool retVal;
                // True when the cursor sits on the last item; on an empty collection the cursor is
                // -1 and Count - 1 is also -1, so this returns true.
                if (this._currentIndex == (this.Count - 1))
                {
                    retVal = true;
                }
                else
                {
                    retVal = false;
                }
                return retVal;
            }
        }

        public virtual T Value
        {
            get
            {
                T retVal;
                if (!this.Eof)
                {
                    retVal = this._storage[this._currentIndex];
                }
                else
                {
                    retVal = default(T);
                }
                return retVal;
            }
        }


        // Constructors

        protected NamedGenericCollectionBase()
        {
            bool constructed;
            constructed = false;
            // If an allocation throws, the finally block disposes the base before the exception
            // leaves the constructor.
            try
            {
                this._keyList = new Dictionary<string, int>();
                this._storage = new List<T>();
                // -1 marks the cursor as positioned before any item until MoveFirst is called.
                this._currentIndex = -1;
                this._name = null;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    base.Dispose(true);
                }
            }
        }

        // Methods

        public virtual void Add(T itemToBeAdded)
        {
            string strKey = null;
            strKey = string.Empty;
            // Null items are ignored. The stored position is Count - 1 after the append, so with
            // two items already present the new item maps to 2; keys must be unique, as
            // Dictionary.Add throws on a duplicate.
            if (itemToBeAdded != null)
            {
                strKey = this.GetKeyForObject(itemToBeAdded);
                this._storage.Add(itemToBeAdded);
                this._keyList.Add(strKey, this._storage.Count - 1);
            }
        }

        public virtual void Clear()
        {
            if (this._storage != null)
            {
                this._storage.Clear();
            }
            if (this._keyList != null)
            {
                this._keyList.Clear();
            }
        }

        public virtual void ClearAndDispose()
        {
            object currentObject = null;
            currentObject = null;
            // Keys are cleared first, then items are taken from the front one at a time; each one
            // that implements IDisposable is disposed before it is removed.
            if (this._keyList != null)
            {
                this._keyList.Clear();
            }
            if (this._storage != null)
            {
                while (this._storage.Count > 0)
                {
                    currentObject = this._storage[0];
                    if (currentObject is IDisposable)
                    {
                        IDisposable disposableSlot = currentObject as IDisposable;
                        if (disposableSlot != null)
                        {
                            disposableSlot.Dispose();
                        }
                    }
                    this._storage.RemoveAt(0);
                }
                this._storage.Clear();
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool Contains(T itemToFind)
        {
            return this._storage.Contains(itemToFind);
        }

        public virtual void CopyTo(T[] arrayDestination, int startPosition)
        {
            // Copying happens only if the destination can hold every item from startPosition on;
            // with Count 3 and startPosition 2 the array needs a length of at least 5, otherwise
            // nothing is copied and no error is raised.
            if ((arrayDestination != null) && (arrayDestination.Length >= (this.Count + startPosition)))
            {
                this._storage.CopyTo(arrayDestination, startPosition);
            }
        }

        public virtual System.Collections.IEnumerator GetNonGenericEnumerator()
        {
            return new GenericCollectionBaseEnumerator<T>(this);
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetNonGenericEnumerator();
        }

        public virtual System.Collections.Generic.IEnumerator<T> GetEnumerator()
        {
            return new GenericCollectionBaseEnumerator<T>(this);
        }

        /// <summary>
        /// On an empty collection the cursor goes back to -1 so that Eof is true.
        /// </summary>
        public void MoveFirst()
        {
            this._currentIndex = 0;
            if (this.Count == 0)
            {
                this._currentIndex = -1;
            }
        }

        public void MoveLast()
        {
            // With no items this sets the cursor to -1.
            this._currentIndex = this.Count - 1;
        }

        public void MoveNext()
        {
            // The cursor may rest one past the last item: with Count 3, moving from 2 gives 3 (Eof
            // true) and moving again is capped at 3.
            this._currentIndex++;
            if (this._currentIndex > this.Count)
            {
                this._currentIndex = this.Count;
            }
            if (this.Count == 0)
            {
                this._currentIndex = -1;
            }
        }

        public void MovePrevious()
        {
            // The cursor stops at 0 rather than going to -1, unless the collection is empty.
            this._currentIndex--;
            if (this._currentIndex < 0)
            {
                this._currentIndex = 0;
            }
            if (this.Count == 0)
            {
                this._currentIndex = -1;
            }
        }

        public void Remove(int index)
        {
            // Positions after the removed item shift down, so the key map is rebuilt; the cursor
            // is not adjusted.
            if ((index >= 0) && (index < this.Count))
            {
                this._storage.RemoveAt(index);
                this.ReorderKeys();
            }
        }

        public void Remove(string referenceKey)
        {
            int index = 0;
            if (this._keyList.ContainsKey(referenceKey))
            {
                index = this._keyList[referenceKey];
            }
            else
            {
                // A missing key becomes -1, which the position overload ignores, so removing an
                // unknown key does nothing.
                index = -1;
            }
            this.Remove(index);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool Remove(T itemToBeRemoved)
        {
            bool retValue = false;
            // Uses the list's default equality; only the first matching item is removed, and the
            // result tells whether a match was found.
            retValue = this._storage.Contains(itemToBeRemoved);
            if (retValue)
            {
                this.Remove(this._storage.IndexOf(itemToBeRemoved));
            }
            return retValue;
        }

        public virtual void OnNameChanged(EventArgs e)
        {
            this.raise_NameChanged(this, e);
        }

        private void ReorderKeys()
        {
            int i;
            string strKey = null;
            strKey = string.Empty;
            i = 0;
            int count = 0;
            // Rebuilds every key from the current list order; with keys A, B, C at 0, 1, 2,
            // removing A leaves B at 0 and C at 1.
            this._keyList.Clear();
            count = this._storage.Count;
            for (i = 0; i < count; i++)
            {
                strKey = this.GetKeyForObject(this._storage[i]);
                this._keyList.Add(strKey, i);
            }
        }

        private void DisposeManagedResources()
        {
            this._name = null;
        }

        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool isDisposing)
        {
            if (isDisposing)
            {
                // Base disposal sits in finally so it runs even if clearing local state throws;
                // the stored items are not cleared or disposed here.
                try
                {
                    this.DisposeManagedResources();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }


        // Methods

        protected abstract string GetKeyForObject(T itemToGetKeyFor);


        // Fields

        private Dictionary<string, int> _keyList;
        private List<T> _storage;
        private int _currentIndex;
        private string _name;
    }

    public unsafe partial class SignaledObjectEvent : AiObjectBase
    {
        public event EventHandler EventOccurred;

        protected void raise_EventOccurred(object value0, EventArgs value1)
        {
            EventHandler handler = null;
            handler = this.EventOccurred;
            if (handler != null)
            {
                handler(value0, value1);
            }
        }

        public IntPtr EventHandle
        {
            get
            {
                IntPtr zero;
                // A null handle is reported as IntPtr.Zero; otherwise the raw pointer is wrapped.
                if (this._eventHandle == null)
                {
                    zero = IntPtr.Zero;
                }
                else
                {
                    IntPtr ptr = new IntPtr(this._eventHandle);
                    zero = ptr;
                }
                return zero;
            }
        }

        public bool IsWaiting
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                int waiting;
                // True only while a background wait thread is held and still running.
                if ((this._asyncWaitThread != null) && this._asyncWaitThread.IsAlive)
                {
                    waiting = 1;
                }
                else
                {
                    waiting = 0;
                }
                return waiting != 0;
            }
        }

        // Constructors

        public SignaledObjectEvent()
        {
            bool constructed;
            constructed = false;
            try
            {
                this._eventHandle = (void*)0;
                this._executeThread = false;
                this._asyncWaitThread = null;
                // Arguments 0, 0, null request an auto-reset event that starts unsignaled and has
                // no name, so each successful wait consumes one signal.
                this._eventHandle = NativeMethods.CreateEventW((void*)0, 0, 0, (ushort*)0);
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    base.Dispose(true);
                }
            }
        }

        // Methods

        public void AsyncWait()
        {
            // A new thread is started only when no thread object is held; it is a background
            // thread, so it does not keep the process alive.
            if (this._asyncWaitThread == null)
            {
                this._asyncWaitThread = new Thread(new ThreadStart(this.RunAsyncWaitThread));
                this._asyncWaitThread.IsBackground = true;
                this._asyncWaitThread.Start();
            }
        }


        public override void Clear()
        {
            if (this._asyncWaitThread != null)
            {
                // The old handle is closed and a fresh unsignaled event is created, so any pending
                // signal is dropped.
                this._asyncWaitThread.Abort();
                this._asyncWaitThread = null;
            }
            if (this._eventHandle != null)
            {
                NativeMethods.CloseHandle(this._eventHandle);
            }
            this._eventHandle = NativeMethods.CreateEventW((void*)0, 0, 0, (ushort*)0);
        }

        public void ResetEventStatus()
        {
            NativeMethods.ResetEvent(this._eventHandle);
        }

        public void SignalEvent()
        {
            // On this auto-reset event a signal releases a single waiting thread, or stays set
            // until the next wait if none is waiting.
            NativeMethods.SetEvent(this._eventHandle);
        }

        public static void Sleep(int milliseconds)
        {
            void* sleepEvent = (void*)0;
            // This event is manual-reset and starts unsignaled, and nothing signals it, so the
            // wait always runs for the full timeout before the handle is closed.
            sleepEvent = NativeMethods.CreateEventW((void*)0, 1, 0, (ushort*)0);
            NativeMethods.WaitForSingleObject(sleepEvent, (uint)milliseconds);
            NativeMethods.CloseHandle(sleepEvent);
        }

        public void WaitForEvent()
        {
            uint waitResult = 0;
            // uint.MaxValue is the Win32 INFINITE timeout; a result of 0 means the event was
            // signaled, while any other result raises nothing.
            waitResult = NativeMethods.WaitForSingleObject(this._eventHandle, uint.MaxValue);
            if (waitResult == 0)
            {
                // The wait has already reset the auto-reset event, so a signal given while the
                // handlers run is kept for the next wait.
                this.OnEventOccurred(EventArgs.Empty);
            }
        }

        public void WaitForEvent(int milliseconds)
        {
            uint waitResult = 0;
            // A negative argument wraps when cast to uint; -1 becomes uint.MaxValue, which waits
            // without limit.
            waitResult = NativeMethods.WaitForSingleObject(this._eventHandle, (uint)milliseconds);
            if (waitResult == 0)
            {
                this.OnEventOccurred(EventArgs.Empty);
            }
        }

        protected virtual void OnEventOccurred(EventArgs e)
        {
            this.raise_EventOccurred(this, e);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected virtual bool IsEventReady()
        {
            // Returns false here; a subclass can override it so the polling loop raises
            // EventOccurred without a signal.
            return false;
        }

        private void RunAsyncWaitThread()
        {
            uint waitResult;
            waitResult = 0;
            // Setting the flag before the loop keeps it running until something clears the flag.
            this._executeThread = true;
            do
            {
                // Each pass waits up to 20 ms, then raises the event if the handle was signaled or
                // IsEventReady reports true, so polling checks run about every 20 ms.
                waitResult = NativeMethods.WaitForSingleObject(this._eventHandle, 20);
                if ((waitResult == 0) || this.IsEventReady())
                {
                    this.OnEventOccurred(EventArgs.Empty);
                }
            }
            while (this._executeThread);
        }

        private void DisposeUnmanagedResources()
        {
            // The finalizer path stops the thread and drops the handle pointer.
            this.StopThread();
            this._asyncWaitThread = null;
            this._eventHandle = (void*)0;
        }

        private void DisposeResources()
        {
            // Stopping the thread and closing the handle are skipped when the base already reports
            // disposal; the fields are cleared either way.
            if (!base.Disposed)
            {
                if (this._asyncWaitThread != null)
                {
                    this.StopThread();
                }
                if (this._eventHandle != null)
                {
                    NativeMethods.CloseHandle(this._eventHandle);
                }
            }
            this._asyncWaitThread = null;
            this._eventHandle = (void*)0;
        }

        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool isDisposing)
        {
            if (isDisposing)
            {
                try
                {
                    this.DisposeResources();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                // Cleanup runs in try so that base disposal in finally still happens if stopping
                // the thread throws.
                try
                {
                    this.DisposeUnmanagedResources();
                }
                finally
                {
                    base.Dispose(false);
                }
            }
        }


        // Fields

        private void* _eventHandle;
        private Thread _asyncWaitThread;
        private bool _executeThread;
    }

    internal static unsafe class NativeMethods
    {
        /// <summary>
        /// Win32 BOOL results come back as int, nonzero for success; SetLastError lets callers read
        /// the error code through Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern void* CreateEventW(void* eventAttributes, int manualReset, int initialState, ushort* name);

        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern int CloseHandle(void* handle);

        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern int ResetEvent(void* handle);

        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern int SetEvent(void* handle);

        /// <summary>
        /// Returns 0 when the object was signaled; other values report a timeout or failure.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern uint WaitForSingleObject(void* handle, uint milliseconds);
    }
}
