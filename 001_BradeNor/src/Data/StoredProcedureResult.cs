/*
 * Holds the outcome of a stored procedure run: a row count, a DataTable, a DataSet or an
 * exception, tagged by ResultType and Success. The typed constructors set the matching ResultType
 * and set Success to true. The exception and Boolean constructors leave ResultType at None. Every
 * property is writable, so nothing keeps ResultType, Success and the held value in agreement.
 */
using System;
using System.Data;

namespace BradeNor.Data
{
    public class StoredProcedureResult : DisposableObjectBase
	{
		/// <summary>
		/// None until a typed constructor or the setter changes it.
		/// </summary>
		private StoredProcedureResultType _resultType = StoredProcedureResultType.None;
        private System.Exception _lastException;
        private DataSet _datasetResult;
        private DataTable _dataTableResult;
        private Boolean _success;
        private Int32 _rowsAffected;

        public StoredProcedureResult() : base()
		{
        }

		public StoredProcedureResult(StoredProcedureResultType resultType) : base()
		{
			_resultType = resultType;
        }

        public StoredProcedureResult(Int32 rowsAffected) : base()
        {
			_resultType = StoredProcedureResultType.RowCount;
            _success = true;
            _rowsAffected = rowsAffected;
        }

        public StoredProcedureResult(DataTable results) : base()
        {
			_resultType = StoredProcedureResultType.DataTable;
            _success = true;
            _dataTableResult = results;
        }

        public StoredProcedureResult(DataSet results) : base()
        {
			_resultType = StoredProcedureResultType.DataSet;
            _success = true;
            _datasetResult = results;
        }

        /// <summary>
        /// Success stays false and ResultType stays None; the exception can be reached only through
        /// LastException.
        /// </summary>
        public StoredProcedureResult(Exception storedProcException) : base()
        {
            _lastException = storedProcException;
        }

        public StoredProcedureResult(Boolean success) : base()
        {
            _success = success;
        }

        #region Dispose logic

        /// <summary>
        /// Drops the references to the exception, DataSet and DataTable without disposing them.
        /// Anyone else holding those objects can still use them, and disposing them is left to that
        /// holder.
        /// </summary>
        protected override void Dispose(Boolean disposing)
        {
            _lastException = null;
            _datasetResult = null;
            _dataTableResult = null;

            base.Dispose(disposing);
        }

        #endregion

        #region Property definitions

        public Exception LastException
        {
            get { return _lastException; }
            set { _lastException = value; }
        }

        public DataSet DatasetResult
        {
            get { return _datasetResult; }
            set { _datasetResult = value; }
        }

        public DataTable DataTableResult
        {
            get { return _dataTableResult; }
            set { _dataTableResult = value; }
        }

        public Boolean Success
        {
            get { return _success; }
            set { _success = value; }
        }

        public Int32 RowsAffected
        {
            get { return _rowsAffected; }
            set { _rowsAffected = value; }
        }

		public StoredProcedureResultType ResultType
		{
			get { return _resultType; }
			set { _resultType = value; }
		}

        #endregion
    }
}
