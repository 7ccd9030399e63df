/*
 * Exposes a TextFile as an IDocument. The file name, text, load and save all pass straight to the
 * one TextFile the constructor creates, and disposal releases it. After Dispose the field is null,
 * so no member may be used afterwards.
 */
namespace BradeNor.IO
{
    public sealed class ClearTextDocument : DisposableObjectBase, IDocument
    {
        private TextFile _textFile;

        public ClearTextDocument()
            : base()
        {
            _textFile = new TextFile();
        }

        protected override void Dispose(bool disposing)
        {
            //#######################################################
            //#######################################################

            if (Disposed == false && disposing == true)
            {
                if (_textFile != null)
                    _textFile.Dispose();
            }

            // Nulled even on the finalizer path, while the TextFile itself is disposed only when
            // disposing is true.
            _textFile = null;

            //#### WARNING MUST HAVE
            base.Dispose(disposing);
        }

        //#######################################################
        //#######################################################
        public bool IsOpen
        {
            // IsOpen reflects content, not whether Load ran: it is true only while LineCount is
            // above zero.
            get { return _textFile.LineCount > 0; }
        }

        public string FileName
        {
            get { return _textFile.FileName; }
            set { _textFile.FileName = value; }
        }

        public string Text
        {
            get { return _textFile.ToString(); }
            // Replaces the whole content. Clearing first keeps old lines from surviving ahead of
            // the new text; Clear also blanks the file name, so it is put back.
            set
            {
                string fileName = _textFile.FileName;
                _textFile.Clear();
                _textFile.FileName = fileName;
                _textFile.AppendText(value);
            }
        }

        public bool Load()
        {
            return _textFile.Load();
        }

        public bool Save()
        {
            return _textFile.Save();
        }
    }
}
