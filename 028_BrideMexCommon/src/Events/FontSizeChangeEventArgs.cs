using System;

namespace BrideMex.Common.Events
{
    public delegate void FontSizeChangeEventHandler(object sender, FontSizeChangeEventArgs e);

    /// <summary>
    /// A font size chosen in the strategy centre: the size and the slider entry it came from.
    /// </summary>
    public class FontSizeChangeEventArgs : EventArgs
    {
        public double NewFontSize { get; set; }
        public FontSliderInfo NewFontInfo { get; set; }
    }
}
