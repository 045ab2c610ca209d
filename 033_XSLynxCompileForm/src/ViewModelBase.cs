/*
 * Base class for view models. OnPropertyChanged takes the caller's member name by default and
 * raises PropertyChanged. InvokeOnUI queues a delegate on the application dispatcher without
 * waiting for it.
 */
using System;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Windows;

namespace XSLynxCompileForm
{
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            // The name is null only when a caller passes null explicitly, since CallerMemberName
            // fills it otherwise.
            if (propertyName == null) throw new ArgumentNullException(nameof(propertyName));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected virtual void InvokeOnUI(Delegate action, params object[] args)
        {
            Application.Current.Dispatcher.BeginInvoke(action, args);
        }
    }
}
