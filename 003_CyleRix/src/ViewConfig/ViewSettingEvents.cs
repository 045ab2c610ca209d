using System;
using BrideMex.Common.Enums;

namespace CyleRix.ViewConfig
{
    /// <summary>
    /// A font size level change of the program, the tool bar or the tree.
    /// </summary>
    public class XSFontInfoChangeEventArgs : EventArgs
    {
        public FontSizeLevel NewValue { get; set; }
        public FontSizeLevel OldValue { get; set; }
    }

    /// <summary>
    /// A change of the window's display ratio.
    /// </summary>
    public class XSRatioChangeEventArgs : EventArgs
    {
        public RatioLevel NewValue { get; set; }
        public RatioLevel OldValue { get; set; }
    }

    public delegate void XSFontInfoChangeEventHandler(object sender, XSFontInfoChangeEventArgs args);
    public delegate void XSRatioChangeEventHandler(object sender, XSRatioChangeEventArgs args);
    public delegate void FontSizeChangeEventHandler(object sender, XSFontInfoChangeEventArgs args);
}
