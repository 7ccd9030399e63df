/*
 * Reports the outcome of a cryptographic operation: one success value, None as the zero default,
 * and numbered failure categories.
 */
namespace BradeNor.Security
{
    public enum CryptographicResultType
    {
        None =0,
        Success =1,
        InvalidParameters = 2,
        InvalidAlgorithm = 3,
        CryptographicException =4,
        SourceDataException=5,
        UnknownException = 6,
    }
}
