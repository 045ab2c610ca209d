/*
 * Wraps one item so a view can bind to it before the data arrives; setting Data or IsEnable raises
 * PropertyChanged even when the value is unchanged.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace BrideMex.Utilities.DataVirtualization
{
    public class DataWrapper<T> : INotifyPropertyChanged where T : class
    {
        T _data;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Starts true, so a wrapper counts as valid until Populate marks it otherwise.
        /// </summary>
        bool _isEnable = true;

        public DataWrapper() { }

        public DataWrapper(T data)
        {
            this._data = data;
        }

        public T Data
        {
            get { return this._data; }
            internal set
            {
                this._data = value;
                OnPropertyChanged("Data");
            }
        }

        /// <summary>
        /// 当前数据是否使用中
        /// </summary>
        public bool IsInUse
        {
            // True while any handler is attached to PropertyChanged, which is how a bound view
            // shows up; DataPage uses this to tell whether a page is still displayed.
            get { return PropertyChanged != null; }
        }

        /// <summary>
        /// 当前数据是否有效
        /// </summary>
        public bool IsEnable
        {
            get { return this._isEnable; }
            internal set
            {
                this._isEnable = value;
                OnPropertyChanged("IsEnable");
            }
        }

        void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
