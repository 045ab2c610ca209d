/*
 * Declares P/Invoke entry points for the Windows CryptoAPI functions in advapi32.dll. The usual
 * order is CryptAcquireContext for a provider handle, CryptCreateHash and CryptHashData to hash
 * the secret material, CryptDeriveKey to turn that hash into a session key, CryptEncrypt or
 * CryptDecrypt on the data, and then CryptDestroyKey, CryptDestroyHash and CryptReleaseContext to
 * free the handles in reverse order.
 */
using System;
using System.Runtime.InteropServices;

namespace ZentaVio
{
    /// <summary>
    /// Each function returns false on failure; only CryptEncrypt, CryptDecrypt and CryptDeriveKey
    /// declare SetLastError, so Marshal.GetLastWin32Error gives dependable error codes only after
    /// those three.
    /// </summary>
    public class DJAdvapi32
    {
        //对数据进行加密解密的函数
        [DllImport("advapi32.dll", SetLastError = true)] //CryptEncrypt是advapi32.dll中的一个函数
        public static extern bool CryptEncrypt(IntPtr hKey,
                  IntPtr hHash, //hHash设置成0
                  bool Final, //如果这是您最后打算加密的部分，设为true；如果还有数据需要加密就设为false。
                  int dwFlags,  //设为0
                  byte[] pbData,  //待处理
                  ref int pdwDataLen,  //待处理数据的长度
                  int dwBufLen); //pbData数组的长度

        //对数据进行加密解密的函数
        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool CryptDecrypt(IntPtr hKey,
                  IntPtr hHash, //hHash设置成0
                  bool Final, //如果这是您最后打算解密的部分，设为true；如果还有数据需要解密就设为false。
                  int dwFlags,  //设为0
                  byte[] pbData,  //待处理
                  ref int pdwDataLen); //待处理数据的长度

        //创建加密算法的密钥（对称密钥）的函数，但是仅创建密钥，没有随机数据用于对称密钥的创建
        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool CryptDeriveKey(IntPtr hProv,    //在CryptAcquireContext函数的第一个参数hCryptProv中返回
                  int Algid,  //定义密钥特性的函数，DJWindowsEncryption中定义的CALG_RC4：密钥长度可以变化的，数据加密的快速流密码算法
                  IntPtr hHash,  //hHash设置成0
                  int dwFlags, //指定创建密钥的秘密特性
                  ref IntPtr hKey);//初始化为零的句柄变量，用它返回指向新创建的密钥的句柄
        //not working if declared as byte[] hKey

        //释放该密钥句柄
        [DllImport("advapi32.dll")]
        public static extern bool CryptDestroyKey(IntPtr hKey); //待释放的密钥句柄

        //获得某容器内密钥的句柄的函数
        [DllImport("advapi32.dll")]
        public static extern bool CryptAcquireContext(ref IntPtr hProv, //返回的指向某个容器的一个句柄
                  string pszContainer, //设为NULL
                  string pszProvider,  //设为NULL
                  uint dwProvType, //设为 PROV_RSA_FULL
                  uint dwFlags);//设为0
        //检定密钥容器是否存在,存在的话，返回该容器的一个句柄：
        //若该密钥容器不存在，调用CryptAcquireContext函数时在参数dwFlags中指定CRYPT_NEW_KEYSET标志来创建密钥容器。

        //创建散列对象
        [DllImport("advapi32.dll")]
        public static extern bool CryptCreateHash(IntPtr hProv,  //指向某个容器的一个句柄
                  int Algid, //"密钥特性"的函数指定我们打算使用的散列算法
                  IntPtr hKey, //必须设为0
                  int dwFlags, //必须设为0
                  ref IntPtr phHash);//返回新创建的散列对象句柄

        //将散列函数应用于指定的字节长度
        [DllImport("advapi32.dll")]
        public static extern bool CryptHashData(IntPtr hHash, //将被创建的散列和密钥的句柄
                  byte[] pbData,  //密钥块
                  int dwDataLen,  //密钥块的长度
                  int dwFlags); //dwFlags必须设置为0

        //释放散列对象
        [DllImport("advapi32.dll")]
        public static extern bool CryptDestroyHash(IntPtr hHash);

        //释放某个容器的句柄
        [DllImport("advapi32.dll")]
        public static extern bool CryptReleaseContext(IntPtr hProv, int dwFlags);

        /// <summary>
        /// Reads a property of a hash object, such as its value or its size, into pbData; dwDataLen
        /// carries the buffer size in and the number of bytes written out, and passing a null
        /// buffer returns the size needed.
        /// </summary>
        [DllImport("advapi32.dll")]
        public static extern bool CryptGetHashParam(IntPtr hHash, uint dwParam, byte[] pbData, ref Int32 dwDataLen, Int32 dwFlags);
    }
}
