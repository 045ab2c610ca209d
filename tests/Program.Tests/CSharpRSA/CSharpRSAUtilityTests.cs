using System.IO;
using System.Linq;
using CSharpRSA;
using Xunit;

namespace Program.Tests.CSharpRSA
{
    public class CSharpRSAUtilityTests
    {
        [Fact]
        public void StringAndFileRoundTripWithGeneratedKeys()
        {
            var rsa = new CSharpRSAUtility();
            var keys = rsa.CSharpRSA_GenerateRSAKeys();
            Assert.DoesNotContain("<D>", keys.Item1);
            Assert.Contains("<D>", keys.Item2);

            string cipher = rsa.CSharpRSA_Encrypt(keys.Item1, "策略 strategy");
            Assert.NotEqual("策略 strategy", cipher);
            Assert.Equal("策略 strategy", rsa.CSharpRSA_Decrypt(keys.Item2, cipher));

            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            try
            {
                string raw = Path.Combine(dir, "raw.txt"), enc = Path.Combine(dir, "raw.enc"), dec = Path.Combine(dir, "raw.dec");
                File.WriteAllText(raw, "account=12345");
                rsa.CSharpRSA_EncryptFile(keys.Item1, raw, enc);
                Assert.NotEqual(File.ReadAllBytes(raw), File.ReadAllBytes(enc));
                rsa.CSharpRSA_DecryptFile(keys.Item2, enc, dec);
                Assert.Equal("account=12345", File.ReadAllText(dec));
            }
            finally { Directory.Delete(dir, true); }
        }

        [Fact]
        public void FileLongerThanOneKeyBlockRoundTrips()
        {
            var rsa = new CSharpRSAUtility();
            var keys = rsa.CSharpRSA_GenerateRSAKeys();
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            try
            {
                string raw = Path.Combine(dir, "raw.txt"), enc = Path.Combine(dir, "raw.enc"), dec = Path.Combine(dir, "raw.dec");
                string text = string.Join(";", Enumerable.Range(1, 100).Select(i => "account=" + i));
                File.WriteAllText(raw, text);
                rsa.CSharpRSA_EncryptFile(keys.Item1, raw, enc);
                rsa.CSharpRSA_DecryptFile(keys.Item2, enc, dec);
                Assert.Equal(text, File.ReadAllText(dec));
            }
            finally { Directory.Delete(dir, true); }
        }
    }
}
