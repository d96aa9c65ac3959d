using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace quaravan.ToolBox.Misc
{
    /// <summary>
    /// Encryption of stored secrets (passwords, tokens), of the user token in IPP queue URLs and of
    /// spool and upload files. One AES key for all programs, so that a file written by one program
    /// (DataManager, PrinterManager) can be read by the other. Files are AES-CBC streams without header.
    /// </summary>
    public class Crypter
    {
        private const string KeySeed = "quaravan.ToolBox.Misc.Crypter/spool-and-secrets";

        private static readonly byte[] Key;

        private static readonly byte[] IV;

        static Crypter()
        {
            using (var sha = SHA256.Create())
            {
                Key = sha.ComputeHash(Encoding.UTF8.GetBytes(KeySeed));
            }
            using (var md5 = MD5.Create())
            {
                IV = md5.ComputeHash(Encoding.UTF8.GetBytes(KeySeed + "/iv"));
            }
        }

        private static Aes CreateAes()
        {
            var aes = Aes.Create();
            aes.Key = Key;
            aes.IV = IV;
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            return aes;
        }

        /// <summary>
        /// Base64 of the encrypted UTF-8 text; empty in, empty out.
        /// </summary>
        public string Encrypt(string plainText)
        {
            if (string.IsNullOrEmpty(plainText))
            {
                return string.Empty;
            }
            return Convert.ToBase64String(Transform(Encoding.UTF8.GetBytes(plainText), true));
        }

        /// <summary>
        /// The text given to Encrypt; empty in, empty out.
        /// </summary>
        public string Decrypt(string cipherText)
        {
            if (string.IsNullOrEmpty(cipherText))
            {
                return string.Empty;
            }
            return Encoding.UTF8.GetString(Transform(Convert.FromBase64String(cipherText), false));
        }

        /// <summary>
        /// The user name as a token fit for a URL path (base64url, no padding).
        /// </summary>
        public string EncryptUserNameForIppQueue(string userName)
        {
            return Encrypt(userName).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        public string DecryptUserNameForIppQueue(string token)
        {
            if (string.IsNullOrEmpty(token))
            {
                return string.Empty;
            }
            var base64 = token.Replace('-', '+').Replace('_', '/');
            base64 += new string('=', (4 - base64.Length % 4) % 4);
            return Decrypt(base64);
        }

        private static byte[] Transform(byte[] data, bool encrypt)
        {
            using (var aes = CreateAes())
            using (var transform = encrypt ? aes.CreateEncryptor() : aes.CreateDecryptor())
            {
                return transform.TransformFinalBlock(data, 0, data.Length);
            }
        }

        /// <summary>
        /// Creates (or truncates) the file and returns a stream that encrypts what is written into it.
        /// Closing the returned stream closes the file.
        /// </summary>
        public static CryptoStream GetCsEncrypt(string path, out FileStream fileStream)
        {
            fileStream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.Read);
            return new CryptoStream(fileStream, CreateAes().CreateEncryptor(), CryptoStreamMode.Write);
        }

        /// <summary>
        /// Opens the encrypted file and returns a stream that reads it decrypted.
        /// </summary>
        public static CryptoStream GetCsDecrypt(string path, out FileStream fileStream)
        {
            fileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            return new CryptoStream(fileStream, CreateAes().CreateDecryptor(), CryptoStreamMode.Read);
        }

        /// <summary>
        /// Reads the decrypting stream to its end into memory, positioned at the start.
        /// </summary>
        public static MemoryStream GetDecryptedCryptoStreamAsMemoryStream(Stream cryptoStream)
        {
            var memoryStream = new MemoryStream();
            cryptoStream.CopyTo(memoryStream);
            memoryStream.Position = 0;
            return memoryStream;
        }

        /// <summary>
        /// Opens an encrypted file "name.ext.enc" (or "name.ext") for reading, with its plain name.
        /// </summary>
        public static CryptoFile DecryptCsFile(string path)
        {
            FileStream fileStream;
            var cryptoStream = GetCsDecrypt(path, out fileStream);
            var plainPath = path.EndsWith(".enc", StringComparison.OrdinalIgnoreCase) ? path.Substring(0, path.Length - 4) : path;
            var fileName = Path.GetFileName(plainPath.Replace('\\', Path.DirectorySeparatorChar));
            return new CryptoFile
            {
                CryptoStream = cryptoStream,
                FileName = Path.GetFileNameWithoutExtension(fileName),
                ExtensionName = Path.GetExtension(fileName),
                FileNameWithExtension = fileName
            };
        }

        /// <summary>
        /// The stream encrypted in the format of GetCsEncrypt, in memory and positioned at the start.
        /// </summary>
        public static MemoryStream EncryptFileAES(MemoryStream input)
        {
            var output = new MemoryStream();
            var cryptoStream = new CryptoStream(output, CreateAes().CreateEncryptor(), CryptoStreamMode.Write);
            input.Position = 0;
            input.CopyTo(cryptoStream);
            cryptoStream.FlushFinalBlock();
            var result = new MemoryStream(output.ToArray());
            cryptoStream.Dispose();
            return result;
        }

        /// <summary>
        /// An encrypted file opened for reading, with the name it has when decrypted.
        /// </summary>
        public class CryptoFile
        {
            public CryptoStream CryptoStream { get; set; }

            public string FileName { get; set; }

            /// <summary>
            /// The extension with its dot (".pdf").
            /// </summary>
            public string ExtensionName { get; set; }

            public string FileNameWithExtension { get; set; }
        }
    }
}
