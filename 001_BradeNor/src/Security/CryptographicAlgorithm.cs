/*
 * Identifies cryptographic algorithms by number, with None as the zero default for no choice.
 */
namespace BradeNor.Security
{
    public enum CryptographicAlgorithm
    {
        None = 0,
        Des = 1,
        TripleDes = 2,
        Aes = 3,
        MultiAes = 4,
        Rc2 = 5,
        Rc4 = 6,
        Blowfish = 7,
        Rsa = 8,
    }
}
