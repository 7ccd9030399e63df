using System;
using System.Data;

using BradeNor.Properties;

namespace BradeNor.Data;

/// <summary>
/// Provides a default implementation for interacting with SQL Server stored procedures.
/// </summary>
public abstract class StoredProcedureBase : DisposableObjectBase
{
  /// <summary>
  /// Initializes a new instance of the <see cref="StoredProcedureBase"/> class.
  /// </summary>
  /// <param name="procedureName">Name of the procedure.</param>
  /// <param name="provider">The provider.</param>
  /// <exception cref="ArgumentNullException">
  /// procedureName or provider arguments was null or empty.
  /// </exception>
  protected StoredProcedureBase(string procedureName, IDataProvider provider)
  {
    if (procedureName == null || procedureName.Length == 0)
      throw new ArgumentNullException(Resources.ProcedureNameArgumentName);
    if (provider == null)
      throw new ArgumentNullException(Resources.ProviderArgumentName);

    _procedureName = procedureName;
    _provider = provider;
    _parameterList = new DataParameterCollection();
    CreateParameters();
  }

  /// <summary>
  /// Initializes a new instance of the <see cref="StoredProcedureBase"/> class.
  /// </summary>
  /// <param name="procedureName">Name of the procedure.</param>
  /// <param name="provider">The provider.</param>
  /// <param name="result">The result.</param>
  /// <exception cref="ArgumentNullException">
  /// procedureName or provider arguments was null or empty.
  /// </exception>
  protected StoredProcedureBase(string procedureName, IDataProvider provider, StoredProcedureResultType result)
  {
    if (procedureName == null || procedureName.Length == 0)
      throw new ArgumentNullException(Resources.ProcedureNameArgumentName);
    if (provider == null)
      throw new ArgumentNullException(Resources.ProviderArgumentName);

    _procedureName = procedureName;
    _provider = provider;
    _result = result;
    _parameterList = new DataParameterCollection();
    CreateParameters();
  }

  private DataParameterCollection _parameterList;
  private IDataProvider _provider;
  private string _procedureName = string.Empty;
  private string _modifiedFieldsList = string.Empty;
  private StoredProcedureResultType _result = StoredProcedureResultType.None;


  /// <summary>
  /// Disposes the stored procedure.
  /// </summary>
  /// <param name="disposing"></param>
  protected override void Dispose(bool disposing)
  {
    try
    {
      if (!Disposed && disposing)
      {
        if (_parameterList != null)
        {
          _parameterList.ClearAndDispose();
          _parameterList.Dispose();
        }
      }
    }
    catch
    {
      //ignored for disposal of non-managed resources
    }
    finally
    {
      _parameterList = null;
      _provider = null;
      _procedureName = null;
    }

    // Call the base class implementation.
    base.Dispose(disposing);
  }

  /// <summary>
  /// Gets or sets the data fields that have been modified and are to be used
  /// in a SQL Server UPDATE statement based on the selection of the data.
  /// </summary>
  /// <value>The modified fields list.</value>
  /// <example>
  /// SET @ModifiedFieldsList = "Field1:Field2:Field3"
  /// </example>
  public string ModifiedFieldsList
  {
    get { return _modifiedFieldsList; }
    set { _modifiedFieldsList = value; }
  }

  /// <summary>
  /// Gets or sets the name of the stored procedure to execute
  /// on the next execution.
  /// </summary>
  /// <value>The name.</value>
  public string Name
  {
    get { return _procedureName; }
    set { _procedureName = value; }
  }

  /// <summary>
  /// Gets the <see cref="DataParameterCollection"/> instance
  /// that contains all parameters used by the stored procedure.
  /// </summary>
  /// <value>The parameters.</value>
  public DataParameterCollection Parameters
  {
    get { return _parameterList; }
  }

  /// <summary>
  /// Gets or sets the expected result of the stored procedure execution.
  /// </summary>
  /// <value>The type of the result.</value>
  public StoredProcedureResultType ResultType
  {
    get { return _result; }
    set { _result = value; }
  }

  /// <summary>
  /// Gets or sets the value of the stored procedure parameter indicated by index.
  /// </summary>
  /// <value>The name.</value>
  /// <returns>
  /// The value of the stored procedure parameter.
  /// </returns>
  public object this[int index]
  {
    get
    {
      object returnValue = null;
      if (_parameterList[index] != null)
        returnValue = _parameterList[index].Value;
      return returnValue;
    }
    set
    {
      if (_parameterList[index] != null)
      {
        try
        {
          _parameterList[index].Value = value;
        }
        catch
        {
          //ignored for invalid property type conversion
        }
      }
    }
  }

  /// <summary>
  /// Gets or sets the value of the stored procedure indicated by parameterName.
  /// </summary>
  /// <value>The name.</value>
  /// <returns>
  /// The value of the stored procedure parameter.
  /// </returns>
  public object this[string parameterName]
  {
    get
    {
      object returnValue = null;
      if (_parameterList[parameterName] != null)
        returnValue = _parameterList[parameterName].Value;
      return returnValue;
    }
    set
    {
      if (_parameterList[parameterName] != null)
      {
        try
        {
          _parameterList[parameterName].Value = value;
        }
        catch
        {
          //ignored for invalid property type conversion
        }
      }
    }
  }

  /// <summary>
  /// Creates the default set of stored procedure parameters. This method is to be overriden
  /// by the stored procedure subclasses with the definition of the stored procedure in question.
  /// </summary>
  protected virtual void CreateParameters()
  {
  }
  protected virtual void OnPrepareForExecution(EventArgs e)
  {
    if (PrepareForExecution != null)
      PrepareForExecution(this, e);
  }
  public event EventHandler PrepareForExecution;

  protected virtual void OnCompleteExecution(EventArgs e)
  {
    if (CompleteExecution != null)
      CompleteExecution(this, e);
  }
  public event EventHandler CompleteExecution;

  protected virtual void OnDataException(DataExceptionEventArgs e)
  {
    if (DataException != null)
      DataException(this, e);
  }
  public event DataExceptionEventHandler DataException;

  protected virtual void OnConnectionFailure(ExceptionEventArgs e)
  {
    if (ConnectionFailure != null)
      ConnectionFailure(this, e);
  }
  public event ExceptionEventHandler ConnectionFailure;

  protected virtual void OnParameterDataRequest(SqlParameterEventArgs e)
  {
    if (ParameterDataRequest != null)
      ParameterDataRequest(this, e);
  }
  public event SqlParameterEventHandler ParameterDataRequest;

  protected virtual void OnParameterCreated(SqlParameterEventArgs e)
  {
    if (ParameterCreated != null)
      ParameterCreated(this, e);
  }
  public event SqlParameterEventHandler ParameterCreated;

  protected virtual void OnParameterRemoved(SqlParameterEventArgs e)
  {
    if (ParameterRemoved != null)
      ParameterRemoved(this, e);
  }
  public event SqlParameterEventHandler ParameterRemoved;

  protected virtual void OnTransactionRollback(ExceptionEventArgs e)
  {
    if (TransactionRollback != null)
      TransactionRollback(this, e);
  }
  public event ExceptionEventHandler TransactionRollback;


  /// <inheritdoc />
  public virtual IDataParameter AddParameter(string parameterName, DbType dataType)
  {
    return AddParameter(parameterName, dataType, true);
  }
  /// <inheritdoc />
  public virtual IDataParameter AddParameter(string parameterName, DbType dataType, bool allowNull)
  {
    IDataParameter parameter = null;
    SqlParameterEventArgs eventArgs = null;

    if (_parameterList[parameterName] == null)
    {
      parameter = _provider.CreateParameterInstance();
      parameter.ParameterName = parameterName;
      parameter.DbType = dataType;
      if (parameter is System.Data.Common.DbParameter)
        ((System.Data.Common.DbParameter)parameter).IsNullable = allowNull;
      _parameterList.Add(parameter);

      eventArgs = new SqlParameterEventArgs(parameter);
      OnParameterCreated(eventArgs);
    }
    return parameter;
  }

  /// <inheritdoc />
  public virtual StoredProcedureResult Execute(IDbConnection dataSource)
  {
    StoredProcedureResult result = null;
    IDataAdapter adapter = null;
    IDbCommand command = null;
    IDbTransaction transaction = null;
    SqlParameterEventArgs parameterEventArgs = null;

    result = new StoredProcedureResult(_result);
    OnPrepareForExecution(EventArgs.Empty);
    result.Success = TryConnect(dataSource);
    if (result.Success)
    {
      transaction = _provider.CreateTransactionInstance(dataSource);
      command = _provider.CreateCommand(dataSource);
      command.CommandText = _procedureName;
      command.CommandType = CommandType.StoredProcedure;
      command.Transaction = transaction;
      adapter = _provider.CreateAdapter(command);
      _parameterList.MoveFirst();
      while (!_parameterList.Eof)
      {
        if (!_parameterList.Value.IsNullable && _parameterList.Value.Value == null)
        {
          parameterEventArgs = new SqlParameterEventArgs(_parameterList.Value);
          OnParameterDataRequest(parameterEventArgs);
          if (parameterEventArgs.ParameterData != null)
            _parameterList.Value.Value = parameterEventArgs.ParameterData;
        }
        if (_parameterList.Value.Value == null)
          _parameterList.Value.Value = DBNull.Value;
        command.Parameters.Add(_parameterList.Value);
        _parameterList.MoveNext();
      }

      switch (_result)
      {
        case StoredProcedureResultType.DataSet:
          ExecuteForDataset(ref result, adapter, transaction);
          break;
        case StoredProcedureResultType.DataTable:
          ExecuteForDataTable(ref result, adapter, transaction);
          break;
        case StoredProcedureResultType.RowCount:
          ExecuteForRowCount(ref result, command);
          break;
        case StoredProcedureResultType.None:
          ExecuteNonQuery(ref result, command);
          break;
      }
      command.Parameters.Clear();
      TryClose(dataSource);
    }
    OnCompleteExecution(EventArgs.Empty);
    return result;
  }

  /// <inheritdoc />
  public virtual void RemoveParameter(int index)
  {
    SqlParameterEventArgs eventArgs = null;
    if (_parameterList[index] != null)
    {
      eventArgs = new SqlParameterEventArgs(_parameterList[index]);
      _parameterList.Remove(index);
      OnParameterRemoved(eventArgs);
    }
  }
  /// <inheritdoc />
  public virtual void RemoveParameter(string name)
  {
    SqlParameterEventArgs eventArgs = null;
    if (_parameterList[name] != null)
    {
      eventArgs = new SqlParameterEventArgs(_parameterList[name]);
      _parameterList.Remove(name);
      OnParameterRemoved(eventArgs);
    }
  }

  private void ExecuteForDataset(ref StoredProcedureResult result, IDataAdapter adapter, IDbTransaction transaction)
  {
    DataSet dataset = null;
    dataset = new DataSet();

    try
    {
      adapter.Fill(dataset);
      transaction.Commit();
      result.Success = true;
      result.DatasetResult = dataset;
    }
    catch (Exception exception)
    {
      transaction.Rollback();
      OnTransactionRollback(new ExceptionEventArgs(exception));
      OnDataException(new DataExceptionEventArgs(exception));
      result.Success = false;
      result.LastException = exception;
      dataset.Dispose();
    }
  }
  private void ExecuteForDataTable(ref StoredProcedureResult result, IDataAdapter adapter, IDbTransaction transaction)
  {
    DataSet dataset = null;
    DataTable returnTable = null;

    dataset = new DataSet();
    try
    {
      adapter.Fill(dataset);
      transaction.Commit();

      if (dataset.Tables.Count > 0)
      {
        returnTable = dataset.Tables[0].Copy();
      }

      result.Success = true;
      result.DataTableResult = returnTable;
    }
    catch (Exception exception)
    {
      transaction.Rollback();
      OnTransactionRollback(new ExceptionEventArgs(exception));
      OnDataException(new DataExceptionEventArgs(exception));
      result.Success = false;
      result.LastException = exception;
    }
    dataset.Dispose();
  }
  private void ExecuteForRowCount(ref StoredProcedureResult result, IDbCommand command)
  {
    int rows = 0;
    IDbTransaction transaction = null;

    try
    {
      transaction = command.Transaction;
      rows = command.ExecuteNonQuery();
      result.Success = true;
      result.RowsAffected = rows;
      transaction.Commit();
    }
    catch (Exception exception)
    {
      transaction.Rollback();
      OnTransactionRollback(new ExceptionEventArgs(exception));
      OnDataException(new DataExceptionEventArgs(exception));
      result.Success = false;
      result.LastException = exception;
    }
  }

  private void ExecuteNonQuery(ref StoredProcedureResult result, IDbCommand command)
  {
    IDbTransaction transaction = null;

    transaction = command.Transaction;
    try
    {
      command.ExecuteNonQuery();
      result.Success = true;
      transaction.Commit();
    }
    catch (Exception exception)
    {
      transaction.Rollback();
      OnTransactionRollback(new ExceptionEventArgs(exception));
      OnDataException(new DataExceptionEventArgs(exception));
      result.Success = false;
      result.LastException = exception;
    }
  }
  private bool TryConnect(IDbConnection connection)
  {
    bool success = true;

    TryWait(connection);
    if (connection.State != ConnectionState.Open)
    {
      if (connection.State == ConnectionState.Broken)
        TryClose(connection);
      try
      {
        connection.Open();
      }
      catch (Exception exception)
      {
        OnConnectionFailure(new ExceptionEventArgs(exception));
        success = false;
      }
    }

    return success;
  }
  public static void TryClose(IDbConnection connection)
  {
    if (connection != null)
    {
      try
      {
        connection.Close();
        connection.Dispose();
      }
      catch (Exception)
      {
        //ignored
      }
    }
  }

  private static void TryWait(IDbConnection connection)
  {
    int startTicks, elapsedTicks;
    if (connection != null)
    {
      startTicks = Environment.TickCount;
      elapsedTicks = startTicks;
      while ((connection.State == ConnectionState.Connecting
        || connection.State == ConnectionState.Executing
        || connection.State == ConnectionState.Fetching)
        && (elapsedTicks - startTicks) < 10000)
      {
        System.Threading.Thread.Sleep(100);
        elapsedTicks = Environment.TickCount;
      }
    }
  }
}
