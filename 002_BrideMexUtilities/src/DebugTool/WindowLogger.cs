/*
 * Appends debug text to a text box, one line per message. WithCaption returns a delegate that adds
 * a prefix, so WithCaption("Net")("up") appends "【Net】up" and a newline. Dispose releases the
 * composite disposable.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Reactive.Disposables;

namespace BrideMex.Utilities.DebugTool
{
    public class WindowLogger : IDisposable
    {
        CompositeDisposable _disposer;
        private TextBox _box;
        
        public static WindowLogger Create()
        {
            return new WindowLogger();
        }

        public void Dispose()
        {
            _disposer.Dispose();
        }

        public void Add(string message)
        {
            _box.Text += message + "\n";
        }

        public Action<string> WithCaption(string caption)
        {
            return s => this.Add($"【{caption}】{s}");
        }

        private void ClearText()
        {
            _box.Clear();
        }
    }
}
