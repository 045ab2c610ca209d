using System;
using System.Runtime.InteropServices;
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
            Assert.Throws<InvalidOperationException>(() => JDEncryptUtil.SysJust_init());
            Assert.Throws<InvalidOperationException>(() => JDEncryptUtil.SysJust_Encrypt("secret"));
        }

        [Fact]
        public void AesRoundTripsWithThePasswordAndFailsWithAnother()
        {
            byte[] cipher = JDEncryptUtil.AES_Encrypt("腳本 script", "pass");
            Assert.NotEqual(Encoding.UTF8.GetBytes("腳本 script"), cipher);
            Assert.Equal("腳本 script", Encoding.UTF8.GetString(JDEncryptUtil.AES_Decrypt(cipher, "pass")));

            Assert.Throws<InvalidOperationException>(() => JDEncryptUtil.AES_Decrypt(cipher, "other password"));
        }

        [Fact]
        public void MessageEncryptedToTextDecryptsBackAndBadTextIsRefused()
        {
            IntPtr ptr = IntPtr.Zero;
            Assert.True(JDEncryptUtil.EncryptMessage("column value", ref ptr));
            string encoded = Marshal.PtrToStringAnsi(ptr);
            JDEncryptUtil.FreeBuffer(ptr);
            Assert.NotEqual("column value", encoded);

            IntPtr back = IntPtr.Zero;
            Assert.True(JDEncryptUtil.DecryptMessage(encoded, ref back));
            Assert.Equal("column value", Marshal.PtrToStringAnsi(back));
            JDEncryptUtil.FreeBuffer(back);

            IntPtr none = IntPtr.Zero;
            Assert.False(JDEncryptUtil.DecryptMessage("not hex", ref none));
        }
    }
}
