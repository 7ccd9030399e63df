/*
 * Overwrites a file's contents many times on a background thread, then deletes it, and reports
 * progress through events. BeginEraseFile starts a single worker running RunEraseThread, and
 * EndEraseFile waits for it while pumping the Windows Forms message loop. For each of 39 pattern
 * passes, the worker opens, overwrites and closes the file. It then makes three random-byte
 * passes, repeats passes 37 and 38, and deletes the file. Every event is raised on a new thread of
 * its own, and its data is handed over through the shared _Status, _Percent and _Ex fields.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace BradeNor.IO.WipeDisk
{
    public sealed class SecureFileEraser : IDisposable
    {
        #region Fields

        #region private readonlys

        /// <summary>
        /// The path given to the constructor. It is used to open the file, to name the worker
        /// thread and to delete the file.
        /// </summary>
        private string _FileName = string.Empty;

        #endregion private readonlys

        #region private consts

        #endregion private consts

        #region private statics

        #endregion private statics

        #region privates

        /// <summary>
        /// The stream for the current pass. It is null between passes and after a failed open, and
        /// OverwriteContent checks for that before writing.
        /// </summary>
        private FileStream _File = null;
        private string _Status = string.Empty;

        #endregion privates

        #endregion Fields

        #region Properties

        #region protected and privates

        #endregion protected and privates

        #region publics

        /// <summary>
        /// The caller sets these; they appear only in the progress text, e.g. CurrentFile 2 and
        /// TotalFiles 5 give "Erasing Temporary Files (2 of 5)".
        /// </summary>
        public int CurrentFile = 0;
        public int TotalFiles = 0;

        #endregion publics

        #region overridables

        #endregion overridables

        #endregion Properties

        #region Events

        #region Inner Event Types

        #endregion Inner Event Types

        #region Events

        /// <summary>
        /// Each of these events is raised from a newly created thread, not the thread that called
        /// BeginEraseFile, so handlers that touch Windows Forms controls need to marshal to the UI
        /// thread.
        /// </summary>
        public event EventHandler EraseStart;

        public event ExceptionEventHandler EraseFailure;

        public event EventHandler EraseComplete;

        /// <summary>
        /// Fires once after each of the first 39 passes, with percentages from 0 to 95. The later
        /// random and repeated passes send no update.
        /// </summary>
        public event ProgressEventHandler Update;

        #endregion Events

        #endregion Events

        #region Construction and Destruction

        /// <summary>
        /// Only stores the path. Nothing is opened until the worker thread runs.
        /// </summary>
        public SecureFileEraser(string fileName)
        {
            _FileName = fileName;
        }

        /// <summary>
        /// Clears this instance's references and suppresses finalization. It neither waits for the
        /// worker thread nor closes a stream, so EndEraseFile has to return first if the erase must
        /// finish.
        /// </summary>
        public void Dispose()
        {
            this._File = null;
            _FileName = null;
            this._EraseThread = null;
            this._EventThread = null;

            GC.SuppressFinalize(this);
        }

        #endregion Construction and Destruction

        #region Method / Function Declarations

        #region protected and privates

        /// <summary>
        /// A non-null value means a worker was started and EndEraseFile has not reset it yet.
        /// BeginEraseFile relies on this to start at most one worker.
        /// </summary>
        private Thread _EraseThread;
        /// <summary>
        /// Holds only the most recent event thread; each launch replaces it.
        /// </summary>
        private Thread _EventThread;
        /// <summary>
        /// _Percent, like _Status and _Ex, is written by the worker and read later by an event
        /// thread when that thread runs.
        /// </summary>
        private int _Percent;
        private Exception _Ex;

        /// <summary>
        /// Returns at once. A second call before EndEraseFile does nothing, even if the first
        /// worker has already finished.
        /// </summary>
        public void BeginEraseFile()
        {
            if (_EraseThread == null)
            {
                this._EraseThread = new Thread(new ThreadStart(this.RunEraseThread));
                this._EraseThread.Name = "FileEraseThread-" + _FileName;
                this._EraseThread.Priority = ThreadPriority.Normal;
                this._EraseThread.Start();
            }
        }

        /// <summary>
        /// Blocks the caller until the worker ends, polling IsAlive and calling DoEvents so a UI
        /// thread keeps processing messages. It then clears the reference so a new erase can begin;
        /// called without a prior Begin, it only resets.
        /// </summary>
        public void EndEraseFile()
        {
            if (!(this._EraseThread == null))
            {
                while (this._EraseThread.IsAlive)
                    Application.DoEvents();
            }
            this._EraseThread = null;
        }

        /// <summary>
        /// This helper and the three below do nothing when no handler is subscribed.
        /// </summary>
        private void OnEraseStart(EventArgs e)
        {
            if (this.EraseStart != null)
                this.EraseStart(this, e);
        }

        private void OnEraseComplete(EventArgs e)
        {
            if (this.EraseComplete != null)
                this.EraseComplete(this, e);
        }

        private void OnEraseFailure(ExceptionEventArgs e)
        {
            if (this.EraseFailure != null)
                this.EraseFailure(this, e);
        }

        private void OnUpdate(ProgressEventArgs e)
        {
            if (this.Update != null)
                this.Update(this, e);
        }

        /// <summary>
        /// An IOException or a denied access is reported through the failure event, and the stream
        /// is left null. OverwriteContent then skips the pass, so the loop carries on instead of
        /// stopping.
        /// </summary>
        private void OpenFileForWriting()
        {
            try
            {
                // FileMode.Open requires the file to exist. Each pass gets a new stream at
                // position 0, so every pass overwrites from the start of the file.
                _File = new FileStream(this._FileName, FileMode.Open, FileAccess.Write);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                this._Ex = ex;
                this.LaunchExceptionEvent(ex);
                _File = null;
            }
        }

        /// <summary>
        /// Each loop writes the 65536-byte buffer, seeks back by one block and writes it again,
        /// three writes in all at the same offset, so the stream ends one block further on.
        /// lengthWritten counts one block per loop, and the loop stops only once it exceeds the
        /// original length. For example, a 100,000-byte file takes 2 loops and the stream ends at
        /// 131,072. A 65,536-byte file also takes 2 loops, and an empty file gets one block.
        /// </summary>
        private void OverwriteContent(int currentIteration)
        {
            BinaryWriter bWriter = null;
            int blockSize = 0;
            long lengthWritten = 0;
            byte[] dataContent;

            long iFileSize = 0;

            if (!(this._File == null))
            {
                try
                {
                    bWriter = new BinaryWriter(_File);
                    iFileSize = _File.Length;
                    dataContent = GetDataContentForIteration(currentIteration);

                    // Must equal the length of the buffer from GetDataContentForIteration (65536).
                    // Otherwise the backward seeks would not land on the start of the block just
                    // written.
                    blockSize = 64 * 1024;
                    do
                    {
                        bWriter.Write(dataContent);
                        bWriter.Flush();
                        _File.Seek(-1 * blockSize, SeekOrigin.Current);
                        bWriter.Write(dataContent);
                        bWriter.Flush();
                        _File.Seek(-1 * blockSize, SeekOrigin.Current);
                        bWriter.Write(dataContent);
                        bWriter.Flush();

                        lengthWritten += blockSize;
                    }
                    while (!(lengthWritten > iFileSize));
                    bWriter.Flush();
                }
                catch (IOException ex)
                {
                    this.LaunchExceptionEvent(ex);
                }
            }

            dataContent = null;
            bWriter = null;
        }

        /// <summary>
        /// Any exception from Close is swallowed. After a successful close _File is null, so the
        /// next pass opens a fresh stream.
        /// </summary>
        private void CloseFile()
        {
            if (!(this._File == null))
            {
                try
                {
                    this._File.Close();
                    this._File = null;
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Iterations 0 to 38 each map to a 3-byte pattern. Any other value returns null. The
        /// pattern repeats over the whole 65536 byte buffer.
        /// </summary>
        private byte[] GetDataContentForIteration(int iteration)
        {
            byte[] data = null;
            byte[] pattern = null;
            int counter = 0;

            switch (iteration)
            {
                case 0:
                    pattern = new byte[3];
                    break;

                case 1:
                    pattern = new byte[] { (byte)0xff, (byte)0xff, (byte)0xff };
                    break;

                case 2:
                    pattern = new byte[] { (byte)0xaa, (byte)0xaa, (byte)0xaa };
                    break;

                case 3:
                    pattern = new byte[] { (byte)0x55, (byte)0x55, (byte)0x55 };
                    break;

                case 4:
                    pattern = new byte[] { (byte)0xf0, (byte)0xf0, (byte)0xf0 };
                    break;

                case 5:
                    pattern = new byte[] { (byte)0x0f, (byte)0x0f, (byte)0x0f };
                    break;

                case 6:
                    pattern = new byte[] { (byte)0x55, (byte)0x55, (byte)0x55 };
                    break;

                case 7:
                    pattern = new byte[] { (byte)0xaa, (byte)0xaa, (byte)0xaa };
                    break;

                case 8:
                    pattern = new byte[] { (byte)0x92, (byte)0x49, (byte)0x24 };
                    break;

                case 9:
                    pattern = new byte[] { (byte)0x49, (byte)0x24, (byte)0x92 };
                    break;

                case 10:
                    pattern = new byte[] { (byte)0x24, (byte)0x92, (byte)0x49 };
                    break;

                case 11:
                    pattern = new byte[3];
                    break;

                case 12:
                    pattern = new byte[] { (byte)0x11, (byte)0x11, (byte)0x11 };
                    break;

                case 13:
                    pattern = new byte[] { (byte)0x22, (byte)0x22, (byte)0x22 };
                    break;

                case 14:
                    pattern = new byte[] { (byte)0x33, (byte)0x33, (byte)0x33 };
                    break;

                case 15:
                    pattern = new byte[] { (byte)0x44, (byte)0x44, (byte)0x44 };
                    break;

                case 16:
                    pattern = new byte[] { (byte)0x55, (byte)0x55, (byte)0x55 };
                    break;

                case 17:
                    pattern = new byte[] { (byte)0x66, (byte)0x66, (byte)0x66 };
                    break;

                case 18:
                    pattern = new byte[] { (byte)0x77, (byte)0x77, (byte)0x77 };
                    break;

                case 19:
                    pattern = new byte[] { (byte)0x88, (byte)0x88, (byte)0x88 };
                    break;

                case 20:
                    pattern = new byte[] { (byte)0x99, (byte)0x99, (byte)0x99 };
                    break;

                case 21:
                    pattern = new byte[] { (byte)0xaa, (byte)0xaa, (byte)0xaa };
                    break;

                case 22:
                    pattern = new byte[] { (byte)0xbb, (byte)0xbb, (byte)0xbb };
                    break;

                case 23:
                    pattern = new byte[] { (byte)0xcc, (byte)0xcc, (byte)0xcc };
                    break;

                case 24:
                    pattern = new byte[] { (byte)0xdd, (byte)0xdd, (byte)0xdd };
                    break;

                case 25:
                    pattern = new byte[] { (byte)0xee, (byte)0xee, (byte)0xee };
                    break;

                case 26:
                    pattern = new byte[] { (byte)0xff, (byte)0xff, (byte)0xff };
                    break;

                case 27:
                    pattern = new byte[] { (byte)0x92, (byte)0x49, (byte)0x24 };
                    break;

                case 28:
                    pattern = new byte[] { (byte)0x49, (byte)0x24, (byte)0x92 };
                    break;

                case 29:
                    pattern = new byte[] { (byte)0x24, (byte)0x92, (byte)0x49 };
                    break;

                case 30:
                    pattern = new byte[] { (byte)0x6d, (byte)0xb6, (byte)0xdb };
                    break;

                case 31:
                    pattern = new byte[] { (byte)0xb6, (byte)0xdb, (byte)0x6d };
                    break;

                case 32:
                    pattern = new byte[] { (byte)0xdb, (byte)0x6d, (byte)0xb6 };
                    break;

                case 33:
                    pattern = new byte[] { (byte)0x0f, (byte)0x0f, (byte)0x0f };
                    break;

                case 34:
                    pattern = new byte[] { (byte)0xf0, (byte)0xf0, (byte)0xf0 };
                    break;

                case 35:
                    pattern = new byte[] { (byte)0x55, (byte)0x55, (byte)0x55 };
                    break;

                case 36:
                    pattern = new byte[] { (byte)0xaa, (byte)0xaa, (byte)0xaa };
                    break;

                case 37:
                    pattern = new byte[] { (byte)0xff, (byte)0xff, (byte)0xff };
                    break;

                case 38:
                    pattern = new byte[3];
                    break;
            }
            // An iteration outside 0 to 38 leaves pattern null, and the method returns null
            // without building a buffer.
            if (!(pattern == null))
            {
                data = new byte[65535 + 1];
                // Each byte takes the pattern byte at index counter % 3. For example, byte 0 gets
                // pattern[0], byte 4 gets pattern[1], and the last byte, 65535, gets pattern[0]
                // because 65535 is a multiple of 3.
                for (counter = 0; counter < data.Length; counter++)
                    data[counter] = pattern[counter % 3];
            }
            return data;
        }

        /// <summary>
        /// Any failure is swallowed, so the completion event still fires whether or not the file
        /// was removed.
        /// </summary>
        private void DeleteFile()
        {
            try
            {
                System.IO.File.Delete(_FileName);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Opens the existing file and overwrites every byte with
        /// pseudo-random values, one byte at a time. Next(255) gives values from 0 to 254. Any
        /// failure is swallowed silently, and on an exception the stream is not closed.
        /// </summary>
        private void OverwriteWithRandomBytes()
        {
            Random rndWriter = null;
            long iFileSize = 0;
            long counter = 0;
            byte content = 0;

            // Each call creates a fresh Random seeded from Environment.TickCount.
            rndWriter = new Random(Environment.TickCount);
            try
            {
                _File = new FileStream(this._FileName, FileMode.Open, FileAccess.Write);
                iFileSize = _File.Length;
                // Writes stop at the length found on opening, unlike the pattern passes, which
                // write whole blocks.
                for (counter = 0; counter < iFileSize; counter++)
                {
                    content = (byte)(rndWriter.Next(255));
                    _File.WriteByte(content);
                }
                _File.Close();
            }
            catch

            {
            }
            rndWriter = null;
        }

        /// <summary>
        /// Worker body, run on the thread made by BeginEraseFile. The order is: start event,
        /// pattern passes, random passes, repeated passes, delete, completion event. A pass that
        /// cannot open the file is skipped, and the sequence goes on.
        /// </summary>
        private void RunEraseThread()
        {
            int iteration = 0;
            this.StartEvent();
            // Iterations 0 to 38 match exactly the cases for which GetDataContentForIteration
            // returns a buffer.
            for (iteration = 0; iteration <= 38; iteration++)
            {
                this.OpenFileForWriting();
                this.OverwriteContent(iteration);
                this.CloseFile();
                Application.DoEvents();
                // The percentage divides by 40, not 39, so the last pass reports 95 rather than
                // 100. For example, iteration = 38 gives (38 / 40) * 100 = 95.
                this.UpdateUi("Erasing Temporary Files (" + (CurrentFile) + " of " + (TotalFiles) + ")", (int)((iteration / (float)40) * 100));
            }
            // These three passes send no progress updates, and any failure in them is swallowed
            // without a failure event.
            OverwriteWithRandomBytes();
            OverwriteWithRandomBytes();
            OverwriteWithRandomBytes();
            // Repeats the patterns of iterations 37 and 38 after the random passes.
            for (iteration = 37; iteration <= 38; iteration++)
            {
                this.OpenFileForWriting();
                this.OverwriteContent(iteration);
                this.CloseFile();
            }
            // The delete comes after every overwrite, and the completion event is launched last.
            DeleteFile();
            CompleteEvent();
        }

        /// <summary>
        /// Starts a new thread for each event and does not wait for it. Events can therefore reach
        /// handlers out of order, for instance completion before the final update.
        /// </summary>
        private void LaunchEventThread(ThreadStart threadMethod)
        {
            this._EventThread = new Thread(threadMethod);
            this._EventThread.Start();
        }

        private void StartEvent()
        {
            this.LaunchEventThread(new ThreadStart(this.RunStartEvent));
        }

        private void CompleteEvent()
        {
            this.LaunchEventThread(new ThreadStart(this.RunCompleteEvent));
        }

        private void LaunchExceptionEvent(Exception ex)
        {
            // The exception is stored in a shared field that the event thread reads when it runs,
            // so a later failure can replace it before the handler sees it.
            this._Ex = ex;
            this.LaunchEventThread(new ThreadStart(this.RunExceptionEventThread));
        }

        private void UpdateUi(string status, int percentDone)
        {
            // Status and percent are stored in shared fields that RunUpdateEvent reads when its
            // thread runs, not when it is launched.
            this._Status = status;
            this._Percent = percentDone;
            this.LaunchEventThread(new ThreadStart(this.RunUpdateEvent));
        }

        private void RunExceptionEventThread()
        {
            // Wraps whatever _Exception holds at the moment this thread runs.
            ExceptionEventArgs evt = null;
            evt = new ExceptionEventArgs();
            evt.ExceptionInstance = this._Ex;
            this.OnEraseFailure(evt);
            evt = null;
        }

        private void RunUpdateEvent()
        {
            ProgressEventArgs evt = null;
            evt = new ProgressEventArgs(this._Status, this._Percent);
            this.OnUpdate(evt);
            evt = null;
        }

        private void RunStartEvent()
        {
            this.OnEraseStart(EventArgs.Empty);
        }

        private void RunCompleteEvent()
        {
            this.OnEraseComplete(EventArgs.Empty);
        }

        #endregion protected and privates

        #region overridables

        #endregion overridables

        #endregion Method / Function Declarations
    }
}
