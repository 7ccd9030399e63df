/*
 * Pairs a name with an untyped value, such as one result of a WMI query. Dispose and Clear both
 * drop the stored value, and OriginalData lets callers read or replace it.
 */
namespace BradeNor.SysTools
{
    public class WmiQueryResult : AiObjectBase
    {
        private object _originalData;

        #region Construction and Destruction
        public WmiQueryResult(string name, object value)
        {
            Name = name;
            _originalData = value;
        }

        /// <summary>
        /// The value is cleared on every call, whether or not the object was already disposed or is
        /// being disposed explicitly.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!base.Disposed)
            {
                if (disposing)
                {
                }
            }
            _originalData = null;

            base.Dispose(disposing);
        }
        #endregion

        public object OriginalData
        {
            get { return _originalData; }
            set { _originalData = value; }
        }

        /// <summary>
        /// Only the stored value is cleared; Name is left as it is.
        /// </summary>
        public override void Clear()
        {
            _originalData = null;
        }
    }
}
