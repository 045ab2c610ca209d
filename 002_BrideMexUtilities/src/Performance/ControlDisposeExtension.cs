/*
 * Release helpers that either empty a WPF ContentControl's content and resources, tie a
 * disposable's lifetime to a CompositeDisposable, or dispose on the thread pool.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace BrideMex.Utilities.Performance
{
    public static class ControlDisposeExtension
    {
        public static void ClearControl(this ContentControl control)
        {
            control.Content = null;
            control.Resources = null;
        }

        public static void DisposeBy(this IDisposable toDispose, CompositeDisposable disposeInvoker)
        {
            disposeInvoker.Add(toDispose);
        }

        public static void DisposeInTask(this IDisposable toDispose)
        {
            // The task is not kept, so nothing waits for Dispose or sees an exception it throws.
            Task.Run(() => toDispose.Dispose());
        }
    }
}
