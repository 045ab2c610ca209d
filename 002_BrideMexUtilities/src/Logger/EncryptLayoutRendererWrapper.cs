/*
 * Provides an NLog wrapper renderer named Encrypt that passes the rendered inner layout to
 * LogEncryptor.EncryptData. IsEncrypt defaults to true; setting IsEncrypt=false in the layout
 * string returns the text unchanged. ThreadAgnostic lets NLog render it off the calling thread.
 */
using NLog;
using NLog.Config;
using NLog.LayoutRenderers;
using NLog.LayoutRenderers.Wrappers;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace BrideMex.Utilities.Logger
{
    [LayoutRenderer("Encrypt")]
    [AmbientProperty("Encrypt")]
    [ThreadAgnostic]
    public sealed class EncryptLayoutRendererWrapper : WrapperLayoutRendererBase
    {
        public EncryptLayoutRendererWrapper()
        {
            IsEncrypt = true;
        }

        /// <summary>
        /// 是否加密，預設為加密
        /// </summary>
        [DefaultValue(true)]
        public bool IsEncrypt { get; set; }

        protected override string Transform(string text)
        {
            if (!IsEncrypt)
                return text;

            return LogEncryptor.EncryptData(text);
        }
    }
}
