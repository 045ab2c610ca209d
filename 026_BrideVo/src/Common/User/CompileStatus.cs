/*
 * Pairs a script with a TaskCompletionSource that every script sharing this compile can await.
 * Equality compares the script and its XS value, which List.Remove relies on when statuses are
 * removed.
 */
using BrideVo.Script;
using System;
using System.Threading.Tasks;

namespace BrideVo.Common.User
{
    /// <summary>
    /// 編譯腳本的狀態
    /// </summary>
    public class CompileStatus : IEquatable<CompileStatus>
    {
        /// <summary>
        /// 編譯哪一個腳本
        /// </summary>
        public ScriptDoc Script { get; set; } = null;

        /// <summary>
        /// 編譯腳本的非同步工作
        /// </summary>
        public TaskCompletionSource<Object> Tcs { get; set; } = new TaskCompletionSource<object>();

        /// <summary>
        /// Passing null throws NullReferenceException rather than returning false.
        /// </summary>
        public bool Equals(CompileStatus other)
        {
            return Script.Equals(other.Script) && Script.XS.Equals(other.Script.XS);
        }

        public override int GetHashCode()
        {
            return (Script.ID + Script.XS).GetHashCode();
        }

        public override string ToString()
        {
            return Script.ToString();
        }
    }
}
