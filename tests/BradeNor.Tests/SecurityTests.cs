/*
 * Round-trips data through the symmetric algorithms, the block-wise MultiAes scheme and RSA, both
 * through the SimpleCrypt helpers and through device objects. It checks that a wrong key, or an
 * operation of another algorithm, is refused. It also checks that password-derived keys and
 * derived key sets are repeatable, that key pairs and key sets zero their key arrays on dispose,
 * and that the hash provider validates only identical content. Devices take a
 * CryptographicOperation wrapping an input stream and report through its Result, which the Run
 * helper reads back.
 */
using System;
using System.IO;
using System.Linq;
using BradeNor.Security;
using Xunit;

namespace BradeNor.Tests
{
    /// <summary>
    /// xUnit runs the tests of one named collection one at a time, never in parallel with each
    /// other.
    /// </summary>
    [Collection("RSA key container")]
    public class SecurityTests
    {
        /// <summary>
        /// These are 44 ASCII bytes, the same size the MultiAes theory below uses as its smallest
        /// case.
        /// </summary>
        private static readonly byte[] Text = System.Text.Encoding.ASCII.GetBytes("The quick brown fox jumps over the lazy dog.");

        /// <summary>
        /// Builds repeatable bytes from the index alone, so a failing case can be reproduced
        /// exactly. For example, index 3 gives 21, and index 251 gives 1757 + 1 = 1758, stored as
        /// 222.
        /// </summary>
        private static byte[] Pattern(int size)
        {
            var data = new byte[size];
            for (int i = 0; i < size; i++) data[i] = (byte)(i * 7 + i / 251);
            return data;
        }

        /// <summary>
        /// Runs one operation on a device and returns its output, or null when PerformOperation
        /// reports failure.
        /// </summary>
        private static byte[] Run(CryptographicDeviceBase device, CryptographicAlgorithm algorithm, CryptographicOperationType type, byte[] data)
        {
            using (var operation = new CryptographicOperation(algorithm, type, new MemoryStream(data)))
            {
                if (!device.PerformOperation(operation)) return null;
                var result = new MemoryStream();
                // The result stream is rewound first so CopyTo reads from its start, whatever
                // position the device left it at. The copy is made before the using block disposes
                // the operation.
                operation.Result.ResultData.Seek(0, SeekOrigin.Begin);
                operation.Result.ResultData.CopyTo(result);
                return result.ToArray();
            }
        }

        [Theory]
        [InlineData(CryptographicAlgorithm.Aes)]
        [InlineData(CryptographicAlgorithm.Des)]
        [InlineData(CryptographicAlgorithm.TripleDes)]
        [InlineData(CryptographicAlgorithm.Rc2)]
        public void SymmetricAlgorithmsRoundTripAndRefuseAWrongKey(CryptographicAlgorithm algorithm)
        {
            // The factory produces a fresh random key and IV on each run, sized for the algorithm
            // under test.
            byte[] key = CryptoKeyFactory.GenerateKey(algorithm), iv = CryptoKeyFactory.GenerateIV(algorithm);
            byte[] cipher = SimpleCrypt.SymmetricEncrypt(algorithm, key, iv, Text);

            Assert.NotNull(cipher);
            Assert.NotEqual(Text, cipher);
            Assert.Equal(Text, SimpleCrypt.SymmetricDecrypt(algorithm, key, iv, cipher));
            using (var device = SimpleCrypt.CreateDevice(algorithm))
            {
                ((SymmetricCryptographicDeviceBase)device).Key = key;
                ((SymmetricCryptographicDeviceBase)device).IV = iv;
                // Decrypting SimpleCrypt's output through a device set to the same key and IV
                // shows that both paths use one cipher format.
                Assert.Equal(Text, Run(device, algorithm, CryptographicOperationType.Decrypt, cipher));
            }
            byte[] wrongKey = CryptoKeyFactory.GenerateKey(algorithm);
            // A random wrong key gives no fixed outcome from run to run, so only a differing
            // result is asserted here.
            Assert.NotEqual(Text, SimpleCrypt.SymmetricDecrypt(algorithm, wrongKey, iv, cipher));

            // a wrong key fails on the padding, which the device records itself
            key = Pattern(key.Length);
            iv = Pattern(iv.Length);
            using (var device = SimpleCrypt.CreateDevice(algorithm))
            using (var operation = new CryptographicOperation(algorithm, CryptographicOperationType.Decrypt, new MemoryStream(SimpleCrypt.SymmetricEncrypt(algorithm, key, iv, Text))))
            {
                ((SymmetricCryptographicDeviceBase)device).Key = key.Reverse().ToArray();
                ((SymmetricCryptographicDeviceBase)device).IV = iv;
                // The device reports the failure by returning false and recording
                // CryptographicException as the result type; it does not throw.
                Assert.False(device.PerformOperation(operation));
                Assert.Equal(CryptographicResultType.CryptographicException, operation.Result.ResultType);
            }
        }

        [Fact]
        public void DevicesRefuseAnOperationOfAnotherAlgorithm()
        {
            // An AES device given a DES operation throws InvalidAlgorithmException rather than
            // returning false, and SimpleCrypt throws the same exception for RSA, which is not
            // symmetric.
            using (var device = new AesCryptoDevice(CryptoKeyFactory.GenerateAesKey(), CryptoKeyFactory.GenerateAesIV()))
                Assert.Throws<InvalidAlgorithmException>(() => Run(device, CryptographicAlgorithm.Des, CryptographicOperationType.Encrypt, Text));
            Assert.Throws<InvalidAlgorithmException>(() => SimpleCrypt.SymmetricEncrypt(CryptographicAlgorithm.Rsa, null, null, Text));
        }

        /// <summary>
        /// A size of 44 stays inside one block. 65536 fills exactly one block, and 65537 spills a
        /// single byte into a second one; the block size follows from the record lengths asserted
        /// in the next test.
        /// </summary>
        [Theory]
        [InlineData(44)]
        [InlineData(65536)]
        [InlineData(65537)]
        public void MultiAesRoundTripsAroundTheBlockSize(int size)
        {
            byte[] key = CryptoKeyFactory.GenerateKey(CryptographicAlgorithm.MultiAes), iv = CryptoKeyFactory.GenerateIV(CryptographicAlgorithm.MultiAes);
            byte[] plain = Pattern(size);

            byte[] cipher = SimpleCrypt.SymmetricEncrypt(CryptographicAlgorithm.MultiAes, key, iv, plain);
            Assert.NotNull(cipher);
            using (var device = new MultiAesCryptoDevice(key, iv))
                Assert.Equal(plain, Run(device, CryptographicAlgorithm.MultiAes, CryptographicOperationType.Decrypt, cipher));
        }

        [Fact]
        public void MultiAesEncryptsEachBlockWithItsOwnDerivedKey()
        {
            byte[] key = CryptoKeyFactory.GenerateAesKey(), iv = CryptoKeyFactory.GenerateAesIV();
            // 131072 zero bytes make exactly two 65536-byte blocks of identical plaintext.
            byte[] cipher = SimpleCrypt.SymmetricEncrypt(CryptographicAlgorithm.MultiAes, key, iv, new byte[131072]);

            // two records of a length and 65552 encrypted bytes; the same plain block gives two cipher blocks
            Assert.Equal(2 * (4 + 65552), cipher.Length);
            // The second record's data starts at 4 + 65552 + 4 = 65560.
            Assert.NotEqual(cipher.Skip(4).Take(65552), cipher.Skip(65560).Take(65552));

            // a wrong key fails on the first record's padding, which the device records itself
            cipher = SimpleCrypt.SymmetricEncrypt(CryptographicAlgorithm.MultiAes, Pattern(32), Pattern(16), Text);
            // The device gets Pattern(32) reversed, which differs from the key used to encrypt,
            // together with the right IV.
            using (var device = new MultiAesCryptoDevice(Pattern(32).Reverse().ToArray(), Pattern(16)))
            using (var operation = new CryptographicOperation(CryptographicAlgorithm.MultiAes, CryptographicOperationType.Decrypt, new MemoryStream(cipher)))
            {
                Assert.False(device.PerformOperation(operation));
                Assert.Equal(CryptographicResultType.CryptographicException, operation.Result.ResultType);
            }
        }

        [Fact]
        public void RsaRoundTripsThroughSimpleCryptAndTheDevice()
        {
            byte[] plain = Pattern(100);
            // The 100 bytes are encrypted without naming a key, and the fresh RsaCryptoDevice
            // below decrypts them, so both paths reach the same key pair.
            byte[] cipher = SimpleCrypt.RsaEncrypt(plain);

            Assert.Equal(plain, SimpleCrypt.RsaDecrypt(cipher));
            using (var device = new RsaCryptoDevice())
            {
                Assert.Equal(plain, Run(device, CryptographicAlgorithm.Rsa, CryptographicOperationType.Decrypt, cipher));
            }
        }

        [Fact]
        public void PasswordKeysAndDerivedKeySetsAreRepeatable()
        {
            // Password keys come out at AES sizes, 32 bytes of key and 16 of IV. They are the same
            // for the same password and differ when only one letter's case changes.
            Assert.Equal(32, CryptoKeyFactory.PasswordToAesKey("secret").Length);
            Assert.Equal(16, CryptoKeyFactory.PasswordToAesIV("secret").Length);
            Assert.Equal(CryptoKeyFactory.PasswordToAesKey("secret"), CryptoKeyFactory.PasswordToAesKey("secret"));
            Assert.Equal(CryptoKeyFactory.PasswordToAesIV("secret"), CryptoKeyFactory.PasswordToAesIV("secret"));
            Assert.NotEqual(CryptoKeyFactory.PasswordToAesKey("secret"), CryptoKeyFactory.PasswordToAesKey("secreT"));
            Assert.NotEqual(CryptoKeyFactory.PasswordToAesIV("secret"), CryptoKeyFactory.PasswordToAesIV("secreT"));

            // CreateKeySetForPassword must match, entry by entry, a set derived from the
            // password's own key and IV.
            using (var sets = CryptoKeyFactory.CreateKeySetForPassword("secret", 6))
            using (var again = KeyVariantFactory.CreateAesDerivedKeySet(CryptoKeyFactory.PasswordToAesKey("secret"), CryptoKeyFactory.PasswordToAesIV("secret"), 6))
            {
                Assert.Equal(6, sets.Count);
                // Six distinct ToString values show that the derived sets differ from one another.
                Assert.Equal(6, sets.Cast<DerivedKeySet>().Select(s => s.ToString()).Distinct().Count());
                for (int i = 0; i < 6; i++)
                {
                    Assert.Equal(again[i].Key, sets[i].Key);
                    Assert.Equal(again[i].IV, sets[i].IV);
                }
                // Encrypting with an entry of one set and decrypting with the matching entry of
                // the other shows the keys work in use, not only that they compare equal.
                Assert.Equal(Text, SimpleCrypt.SymmetricDecrypt(CryptographicAlgorithm.Aes, again[5].Key, again[5].IV,
                    SimpleCrypt.SymmetricEncrypt(CryptographicAlgorithm.Aes, sets[5].Key, sets[5].IV, Text)));
            }
        }

        [Fact]
        public void KeyPairsAndDerivedKeySetsFeedTheDevicesAndAreClearedOnDispose()
        {
            var pair = new SymmetricKeyPair(CryptographicAlgorithm.TripleDes);
            // Keeping a reference to the key array lets the test see that Dispose zeroes that same
            // array in place.
            byte[] key = pair.Key;
            byte[] cipher = SimpleCrypt.SymmetricEncrypt(pair.Algorithm, pair.Key, pair.IV, Text);
            Assert.Equal(Text, SimpleCrypt.SymmetricDecrypt(CryptographicAlgorithm.TripleDes, key, pair.IV, cipher));
            pair.Dispose();
            Assert.All(key, b => Assert.Equal(0, b));

            var sets = KeyVariantFactory.CreateAesDerivedKeySet(CryptoKeyFactory.GenerateAesKey(), CryptoKeyFactory.GenerateAesIV(), 2);
            DerivedKeySet set = sets[1];
            // A derived AES set also supplies a TripleDes key and IV, checked here by a round
            // trip.
            byte[] desKey = set.ToDesKey(true), desIV = set.ToDesIV();
            Assert.Equal(Text, SimpleCrypt.SymmetricDecrypt(CryptographicAlgorithm.TripleDes, desKey, desIV,
                SimpleCrypt.SymmetricEncrypt(CryptographicAlgorithm.TripleDes, desKey, desIV, Text)));
            byte[] aesKey = set.Key;
            // Disposing the collection zeroes the keys of the sets it holds.
            sets.Dispose();
            Assert.All(aesKey, b => Assert.Equal(0, b));
        }

        [Fact]
        public void ChainedHashValidatesOnlyTheSameContent()
        {
            byte[] data = Pattern(1000);
            using (var hash = new HashProvider())
            {
                hash.ComputeHash(data);
                // A clone is passed so the check depends on equal content, not on the same array.
                // Flipping one bit of byte 500 then makes validation fail.
                Assert.True(hash.ValidateContent((byte[])data.Clone()));
                data[500] ^= 1;
                Assert.False(hash.ValidateContent(data));
            }
        }
    }
}
