/*
 * Sequential-layout struct pairing a reflected MemberInfo with a field flag and a Type.
 */
namespace DJLitJson
{
    using System;
    using System.Reflection;
    using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Sequential)]
    internal struct PropertyMetadata
    {
        public MemberInfo Info;
        /// <summary>
        /// MemberInfo covers both fields and properties, so this flag records which kind Info is.
        /// </summary>
        public bool IsField;
        public System.Type Type;
    }
}
