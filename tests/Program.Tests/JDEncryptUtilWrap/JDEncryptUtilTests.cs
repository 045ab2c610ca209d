using System;
using System.Text;
using JDEncryptUtilWrap;
using Xunit;

namespace Program.Tests.JDEncryptUtilWrap
{
    public class JDEncryptUtilTests
    {
        [Fact]
        public void LicensedEncryptionIsRefusedWithoutAPermission()
        {
            // With no permission granted, initialising and encrypting each throw on their own, so
            // the second call still fails after the first has thrown.
            Assert.Throws<InvalidOperationException>(() => JDEncryptUtil.SysJust_init());
            Assert.Throws<InvalidOperationException>(() => JDEncryptUtil.SysJust_Encrypt("secret"));
        }

        [Fact]
        public void AesRoundTripsWithThePasswordAndFailsWithAnother()
        {
            byte[] cipher = JDEncryptUtil.AES_Encrypt("腳本 script", "pass");
            Assert.NotEqual(Encoding.UTF8.GetBytes("腳本 script"), cipher);
            Assert.Equal("腳本 script", Encoding.UTF8.GetString(JDEncryptUtil.AES_Decrypt(cipher, "pass")));

            // A wrong password must throw InvalidOperationException rather than return other
            // bytes.
            Assert.Throws<InvalidOperationException>(() => JDEncryptUtil.AES_Decrypt(cipher, "other password"));
        }
    }
}
