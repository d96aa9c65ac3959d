/*
 * Encrypts and decrypts strings with Triple DES in CBC mode, using one key and IV fixed at
 * construction and exchanging ciphertext as Base64. Encrypt appends one random character before
 * encrypting, and Decrypt removes the last byte after decrypting, so the two round-trip only with
 * each other. With doCrypt false, both methods return their input unchanged.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace quaravan.ToolBox.Misc
{
    public class TripleDESCrypter
    {
        public TripleDESCrypter(string key, string iv, bool doCrypt)
        {
            // Lengths are counted in characters, so the UTF-8 arrays come out at 24 and 8 bytes
            // only when every character is ASCII.
            if (key.Length != 24)
            {
                throw new Exception("Key length has to be 24 bytes");
            }

            if (iv.Length != 8)
            {
                throw new Exception("Init-Vector length has to be 8 bytes");
            }

            this.key = Encoding.UTF8.GetBytes(key);
            this.iv = Encoding.UTF8.GetBytes(iv);
            this.doCrypt = doCrypt;
        }

        public string Encrypt(string plainText)
        {
            if (doCrypt)
            {
                var tripleDESCryptoServiceProvider = new TripleDESCryptoServiceProvider();
                tripleDESCryptoServiceProvider.Mode = CipherMode.CBC;
                using (var memoryStream = new MemoryStream())
                {
                    using (var cryptoStream = new CryptoStream(memoryStream, tripleDESCryptoServiceProvider.CreateEncryptor(key, iv), CryptoStreamMode.Write))
                    {
                        var randomByte = new byte[1];
                        using (var randomNumberGenerator = RandomNumberGenerator.Create())
                        {
                            randomNumberGenerator.GetBytes(randomByte);
                        }

                        // The extra character is 0 to 127, so it always encodes to exactly one
                        // UTF-8 byte, and it makes repeated encryptions of the same text differ
                        // despite the fixed IV. Example: abc becomes 4 bytes, padded to one 8-byte
                        // block, giving 12 Base64 characters.
                        var bytes = Encoding.UTF8.GetBytes(plainText + ((char)(randomByte[0] % 128)).ToString());
                        cryptoStream.Write(bytes, 0, bytes.Length);
                        // FlushFinalBlock writes the padded last block, so memoryStream holds the
                        // full ciphertext before it is read.
                        cryptoStream.FlushFinalBlock();
                        return Convert.ToBase64String(memoryStream.ToArray());
                    }
                }
            }

            return plainText;
        }

        public string Decrypt(string cipherText)
        {
            if (doCrypt)
            {
                // Null or empty input returns an empty string instead of being decoded.
                if (!string.IsNullOrEmpty(cipherText))
                {
                    var tripleDESCryptoServiceProvider = new TripleDESCryptoServiceProvider();
                    tripleDESCryptoServiceProvider.Mode = CipherMode.CBC;
                    var array = Convert.FromBase64String(cipherText);
                    using (var memoryStream = new MemoryStream(array))
                    {
                        using (var cryptoStream = new CryptoStream(memoryStream, tripleDESCryptoServiceProvider.CreateDecryptor(key, iv), CryptoStreamMode.Read))
                        {
                            // Plaintext is never longer than the ciphertext, so a buffer of the
                            // decoded length always suffices. The loop repeats because Read can
                            // return less than requested.
                            var array2 = new byte[array.Length];
                            var count = 0;
                            int read;
                            while ((read = cryptoStream.Read(array2, count, array2.Length - count)) > 0)
                            {
                                count += read;
                            }
                            // count - 1 drops the single byte that Encrypt appended.
                            return Encoding.UTF8.GetString(array2, 0, count - 1);
                        }
                    }
                }

                return string.Empty;
            }

            return cipherText;
        }

        private readonly byte[] key;

        private readonly byte[] iv;

        private readonly bool doCrypt = true;
    }
}
