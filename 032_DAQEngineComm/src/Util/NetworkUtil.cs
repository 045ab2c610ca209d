/*
 * Converts between byte arrays and struct values by copying through unmanaged memory of
 * Marshal.SizeOf bytes. Field layout therefore follows the struct's marshalling attributes, not
 * its managed layout.
 */
using System;
using System.Runtime.InteropServices;

namespace DAQEngineComm.Util
{
    public class NetworkUtil
    {

        public static T Deserialize<T>(byte[] array, int nStartIdx = 0) where T : struct
        {
            int size = Marshal.SizeOf(typeof(T));
            IntPtr i = Marshal.AllocHGlobal(size);
            // The array must hold size bytes starting at nStartIdx, or Marshal.Copy throws.
            Marshal.Copy(array, nStartIdx, i, size);
            T s = (T)Marshal.PtrToStructure(i, typeof(T));
            Marshal.FreeHGlobal(i);
            return s;
        }
        public static T[] DeserializeArray<T>(byte[] array, int nCount, int nStartIdx = 0) where T : struct
        {
            T[] ts = new T[nCount];
            int size = Marshal.SizeOf(typeof(T));
            for (int i = 0; i < nCount; i++)
            {
                IntPtr p = Marshal.AllocHGlobal(size);
                // Element i starts size * i bytes after nStartIdx. For example, size 8, start 4
                // and i = 2 give offset 20.
                int nSourceIdx = nStartIdx + size * i;
                Marshal.Copy(array, nSourceIdx, p, size);
                ts[i] = (T)Marshal.PtrToStructure(p, typeof(T));
                Marshal.FreeHGlobal(p);
            }
            return ts;
        }

        public static byte[] Serialize<T>(T s) where T : struct
        {
            int size = Marshal.SizeOf(typeof(T));
            byte[] bytes = new byte[size];
            IntPtr p = Marshal.AllocHGlobal(size);
            // The buffer is freshly allocated and holds no old structure, so there is nothing to
            // delete first.
            Marshal.StructureToPtr(s, p, false);
            Marshal.Copy(p, bytes, 0, size);
            Marshal.FreeHGlobal(p);
            return bytes;
        }
    }
}
