using System;
using System.IO;
using System.Text;
using quaravan.ToolBox.Misc;
using Xunit;

namespace ToolBox.Tests
{
    public class CrypterTests
    {
        [Fact]
        public void SecretsAndIppTokensComeBackAsWritten()
        {
            var crypter = new Crypter();
            var secret = "pässwörd/+=?";
            var stored = crypter.Encrypt(secret);
            Assert.NotEqual(secret, stored);
            Assert.Equal(secret, crypter.Decrypt(stored));
            Assert.Equal(string.Empty, crypter.Encrypt(string.Empty));
            Assert.Equal(string.Empty, crypter.Decrypt(null));

            var token = crypter.EncryptUserNameForIppQueue("DOMAIN\\jane.doe");
            Assert.Matches("^[A-Za-z0-9_-]+$", token);
            Assert.Equal("DOMAIN\\jane.doe", crypter.DecryptUserNameForIppQueue(token));
        }

        [Fact]
        public void SpoolFileWrittenEncryptedIsReadBackWithItsPlainName()
        {
            var dir = Path.Combine(Path.GetTempPath(), "toolbox-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                var path = Path.Combine(dir, "scan.pdf.enc");
                var content = Encoding.UTF8.GetBytes(new string('x', 5000) + "%%EOF");
                FileStream fileStream;
                using (var encrypt = Crypter.GetCsEncrypt(path, out fileStream))
                {
                    encrypt.Write(content, 0, content.Length);
                }
                Assert.NotEqual(content, File.ReadAllBytes(path));

                var file = Crypter.DecryptCsFile(path);
                Assert.Equal("scan", file.FileName);
                Assert.Equal(".pdf", file.ExtensionName);
                Assert.Equal("scan.pdf", file.FileNameWithExtension);
                using (var plain = Crypter.GetDecryptedCryptoStreamAsMemoryStream(file.CryptoStream))
                {
                    Assert.Equal(content, plain.ToArray());
                }
                file.CryptoStream.Dispose();

                using (var inMemory = Crypter.EncryptFileAES(new MemoryStream(content)))
                {
                    Assert.Equal(File.ReadAllBytes(path), inMemory.ToArray());
                }
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void TripleDesRoundTripAndNoCryptBranch()
        {
            var crypter = new TripleDESCrypter("0123456789abcdefghijklmn", "12345678", true);
            var cipher = crypter.Encrypt("bridge message");
            Assert.NotEqual("bridge message", cipher);
            Assert.Equal("bridge message", crypter.Decrypt(cipher));
            Assert.Equal(string.Empty, crypter.Decrypt(string.Empty));

            var plain = new TripleDESCrypter("0123456789abcdefghijklmn", "12345678", false);
            Assert.Equal("bridge message", plain.Encrypt("bridge message"));
            Assert.Equal("bridge message", plain.Decrypt("bridge message"));

            Assert.Throws<Exception>(() => new TripleDESCrypter("short", "12345678", true));
        }
    }
}
