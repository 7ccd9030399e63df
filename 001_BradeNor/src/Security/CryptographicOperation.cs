/*
 * Carries the settings for one cryptographic run (algorithm, operation kind, source stream) along
 * with a result object that records the outcome. The result is created once in each constructor
 * and owned here, while the stream only belongs to the caller.
 */
using System.IO;

// Ignore Spelling: cryptographic

namespace BradeNor.Security;

public class CryptographicOperation : DisposableObjectBase
{
  public CryptographicOperation()
  {
    _result = new CryptographicResult();
  }

  public CryptographicOperation(CryptographicAlgorithm algorithm, CryptographicOperationType operationType)
  {
    _result = new CryptographicResult();
    _algorithm = algorithm;
    _type = operationType;
  }

  public CryptographicOperation(CryptographicAlgorithm algorithm, CryptographicOperationType operationType, Stream sourceData)
  {
    _result = new CryptographicResult();
    _algorithm = algorithm;
    _type = operationType;
    // The stream is referenced, not owned; Dispose and Clear drop it without closing it.
    _sourceData = sourceData;
  }

  private Stream _sourceData = null;
  private CryptographicResult _result = null;
  private CryptographicAlgorithm _algorithm = CryptographicAlgorithm.None;
  private CryptographicOperationType _type = CryptographicOperationType.None;

  protected override void Dispose(bool disposing)
  {
    if (!Disposed && disposing)
    {
      if (_result != null)
        _result.Dispose();
    }
    _result = null;
    _sourceData = null;
    base.Dispose(disposing);
  }

  public CryptographicAlgorithm Algorithm
  {
    get { return _algorithm; }
    set { _algorithm = value; }
  }
  public CryptographicOperationType OperationType
  {
    get { return _type; }
    set { _type = value; }
  }
  public Stream SourceData
  {
    get { return _sourceData; }
    set { _sourceData = value; }
  }
  public CryptographicResult Result
  {
    get { return _result; }
  }
  public void Clear()
  {
    // The same result instance is reset and kept, not replaced.
    _result.Clear();
    _type = CryptographicOperationType.None;
    _algorithm = CryptographicAlgorithm.None;
    _sourceData = null;
  }
}
