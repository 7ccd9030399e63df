/*
 * Tells which cryptographic action is requested, with None as the zero default.
 */
namespace BradeNor.Security
{
    public enum CryptographicOperationType
    {
        None = 0,
        Encrypt = 1,
        Decrypt = 2,
        GenerateHash = 3,
        Validatation = 4,
    }
}
