/*
 * Loads every DLL name returned by GetSystemDlls in order, keeping a whole-number percentage in
 * Progress and raising ProgressUpdate for handlers that refresh a user interface. Cancel sets a
 * flag that the loop checks before each file, so a load already running finishes first. Disposing
 * resets the flag and the progress through ResetState.
 */
using System;
using System.Collections.Specialized;
using BradeNor;

namespace BradeNor.IO
{
    public partial class SystemCacher : IDisposable
    {

        public event EventHandler ProgressUpdate;
        protected virtual void OnProgressUpdate(EventArgs e)
        {
            raise_ProgressUpdate(this, e);
        }
        protected void raise_ProgressUpdate(object value0, EventArgs value1)
        {
            EventHandler progressUpdateEvent = null;

            unchecked
            {
                progressUpdateEvent = ProgressUpdate;
                if ((object)progressUpdateEvent != null)
                {
                    progressUpdateEvent(value0, value1);
                }

            }
        }

        /// <summary>
        /// Once set, the flag is not cleared by CacheSystemDlls. Later calls load nothing until
        /// ResetState runs during Dispose.
        /// </summary>
        bool _cancelFlag;
        int _progress;

        public SystemCacher()
            : base()
        {

            _cancelFlag = false;
            _progress = 0;
        }
        private void ResetState()
        {
            _cancelFlag = false;
            _progress = 0;
        }
        public int Progress
        {
            get
            {
                return _progress;
            }
        }

        public void Cancel()
        {
            _cancelFlag = true;
        }
        public void CacheSystemDlls()
        {
            StringCollection collection = null;
            int i;
            string fileName = null;
            collection = null;
            fileName = null;

            i = (int)(0);
            int count = (int)(0);
            collection = GetSystemDlls();
            // An empty collection skips the loop, so Progress and the event are left untouched.
            count = collection.Count;

            while ((i < count) && (!_cancelFlag))
            {

                fileName = collection[(int)(i)];

                LoadDll(fileName);

                //calc our progress
                _progress = (int)(((double)((float)(i + 1)) / (double)((float)count)) * (100d));

                // Progress counts the files finished, this one included, so it reads 100 after
                // the last.
                i++;

                //raise our event every 5 files; external handlers  will invoke code to update their
                //user interfaces
                if ((i % 5 == 0))
                {
                    // The event fires only when the finished count is a multiple of 5. For
                    // example, with 7 files it fires once, after file 5 at Progress 71, and the
                    // last two files raise nothing.
                    OnProgressUpdate(EventArgs.Empty);
                }

            }

            // The collection is emptied after the loop whether it ran to the end or stopped at
            // Cancel.
            collection.Clear();
            if (collection is IDisposable)
            {
                ((IDisposable)collection).Dispose();
            }
            collection = null;
            fileName = null;
        }
        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool __disposing)
        {
            if ((__disposing))
            {
                ResetState();
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

    }


}
