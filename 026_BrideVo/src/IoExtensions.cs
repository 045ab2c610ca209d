/*
 * Extension methods for asynchronous file work that check a CancellationToken between steps:
 * creating a file's parent directory, and copying, deleting and hashing a file. CopyFileToAsync
 * opens the source, creates the destination's directory through CreateDirectoryAsync, then streams
 * the data across. ComputeMd5Async reads the whole file into memory through ReadToEndAsync before
 * hashing. BufferSize is a static setting shared by every caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;

namespace BrideVo
{
    public static class IoExtensions
    {
        public static TimeSpan MaxOperationTimeout { get; set; } = new TimeSpan(0, 0, 30);
        /// <summary>
        /// The 80 KiB default is used by copy, hash and read whenever no size is passed.
        /// </summary>
        public static int BufferSize { get; set; } = 80 * 1024;
        public static async Task CreateDirectoryAsync(this string path, CancellationToken token = default)
        {
            // Takes the directory part of the full path, so the argument is a file path: for
            // C:\data\a.txt it creates C:\data.
            var dir = Path.GetDirectoryName(Path.GetFullPath(path));
            await Task.Run(() => {
                token.ThrowIfCancellationRequested();
                Directory.CreateDirectory(dir);
            }, token);
        }

        public static async Task CopyFileToAsync(this string src, string dst, CancellationToken token, int? buffer_size = null)
        {
            token.ThrowIfCancellationRequested();
            // The source is opened before anything is created, so a missing source fails without
            // making the directory or an empty target file.
            using (var istrm = File.OpenRead(src))
            {
                token.ThrowIfCancellationRequested();
                await dst.CreateDirectoryAsync(token);
                token.ThrowIfCancellationRequested();
                using (var ostrm = File.Create(dst, buffer_size ?? BufferSize, FileOptions.Asynchronous))
                {
                    token.ThrowIfCancellationRequested();
                    await istrm.CopyToAsync(ostrm, buffer_size ?? BufferSize, token);
                }
            }
        }

        public static async Task DeleteFileAsync(this string path, CancellationToken token)
        {
            // A missing file returns quietly; attributes are reset to Normal so that a read-only
            // file can also be deleted.
            if (!await Task.Run(() => {
                token.ThrowIfCancellationRequested();
                return File.Exists(path);
            }, token)) return;
            await Task.Run(() => {
                token.ThrowIfCancellationRequested();
                File.SetAttributes(path, FileAttributes.Normal);
                token.ThrowIfCancellationRequested();
                File.Delete(path);
            });
        }

        public static async Task<byte[]> ComputeMd5Async(this string path, CancellationToken token)
        {
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read, BufferSize, true))
            {
                return MD5.Create().ComputeHash(await fs.ReadToEndAsync(token));
            }
        }

        public static async Task<byte[]> ReadToEndAsync(this Stream stream, CancellationToken token)
        {
            var buffers = new List<byte[]>();
            var buffer = new byte[BufferSize];
            int read;
            // Each pass keeps only the bytes actually read, since a read can return fewer bytes
            // than the buffer holds.
            while ((read = await stream.ReadAsync(buffer, 0, buffer.Length, token)) != 0)
                buffers.Add(buffer.Take(read).ToArray());
            // Aggregate carries the target array and the write offset: chunks of 81920 and 100
            // bytes land at offsets 0 and 81920 in an array of 82020 bytes.
            return buffers.Aggregate(Tuple.Create(new byte[buffers.Sum(i => i.Length)], 0), (a, c) => {
                Buffer.BlockCopy(c, 0, a.Item1, a.Item2, c.Length);
                return Tuple.Create(a.Item1, a.Item2 + c.Length);
            }, a => a.Item1);
        }
    }
}
