using System;
using System.Security.Cryptography;

namespace BradeNor.Security;

/// <summary>
/// Provides cryptographic services to data using the DES algorithm.
/// </summary>
public class DesCryptoDevice : SymmetricCryptographicDeviceBase
{
  /// <summary>
  /// Initializes a new instance of the <see cref="DesCryptoDevice"/> class.
  /// </summary>
  public DesCryptoDevice()
  {
  }

  /// <summary>
  /// Initializes a new instance of the <see cref="DesCryptoDevice"/> class.
  /// </summary>
  /// <param name="key">The key.</param>
  /// <param name="iv">The iv.</param>
  public DesCryptoDevice(byte[] key, byte[] iv)
  {
    // Key and IV are not checked here. CanEncrypt and CanDecrypt report whether they are usable.
    this.Key = key;
    this.IV = iv;
  }

  /// <summary>
  /// Gets a value indicating whether this instance has the required data in order to
  /// successfully decrypt data.
  /// </summary>
  public override bool CanDecrypt
  {
    // Both directions need the same material, so CanEncrypt and CanDecrypt test identically.
    get { return ValidateIV(IV) && ValidateKey(Key); }
  }

  /// <summary>
  /// Gets a value indicating whether this instance has the required data in order to
  /// successfully encrypt data.
  /// </summary>
  public override bool CanEncrypt
  {
    get { return ValidateIV(IV) && ValidateKey(Key); }
  }

  /// <summary>
  /// Executes the decryption of the provided data within the operation instance.
  /// </summary>
  /// <param name="operation">The operation being performed.</param>
  protected override bool DoDecrypt(CryptographicOperation operation)
  {
    // Encrypt and decrypt build the provider the same way. A null provider means creation failed,
    // and the reason is already in operation.Result.
    return PerformSymmetricOperation(operation, SafeCreateDes(operation));
  }

  /// <summary>
  /// Executes the encryption of the provided data within the operation instance.
  /// </summary>
  /// <param name="operation">The operation being performed.</param>
  protected override bool DoEncrypt(CryptographicOperation operation)
  {
    return PerformSymmetricOperation(operation, SafeCreateDes(operation));
  }

  /// <summary>
  /// Validates whether the data provided qualifies as valid Initialization Vector (IV) data.
  /// </summary>
  /// <param name="keyData">The key data.</param>
  /// <returns>
  /// true if the data provides a valid initialization vector; otherwise false.
  /// </returns>
  protected override bool ValidateIV(byte[] keyData)
  {
    // DES uses 64-bit blocks and keys, so both IV and key must be exactly 8 bytes.
    return (keyData != null && keyData.Length == 8);
  }

  /// <summary>
  /// Validates the key data to insure that it provides a valid 'key' value used for encryption and decryption.
  /// </summary>
  /// <param name="keyData">The key data.</param>
  /// <returns></returns>
  protected override bool ValidateKey(byte[] keyData)
  {
    return (keyData != null && keyData.Length == 8);
  }

  /// <summary>
  /// Sets the algorithm.
  /// </summary>
  protected override void SetAlgorithmType()
  {
    this.Algorithm = CryptographicAlgorithm.Des;
  }

  private DESCryptoServiceProvider SafeCreateDes(CryptographicOperation operation)
  {
    DESCryptoServiceProvider returnProvider = null;
    try
    {
      returnProvider = new DESCryptoServiceProvider();
      // Assigning Key can throw CryptographicException, for instance for a known weak DES key or a
      // wrong length.
      returnProvider.Key = this.Key;
      returnProvider.IV = this.IV;
    }
    catch (CryptographicException exception)
    {
      // Failures are recorded on the operation instead of thrown, and null is returned.
      operation.Result.Success = false;
      operation.Result.ResultType = CryptographicResultType.CryptographicException;
      operation.Result.LastException = exception;
      returnProvider = null;
    }
    catch (Exception exception)
    {
      operation.Result.Success = false;
      operation.Result.ResultType = CryptographicResultType.UnknownException;
      operation.Result.LastException = exception;
      returnProvider = null;
    }
    return returnProvider;
  }
}
