/*
 * Gives view models per-property validation errors through INotifyDataErrorInfo and mirrors each
 * announced change into a Reactive subject that drives observable error streams. Errors live in a
 * dictionary of sets. Every add, replace or remove goes through RaiseErrorsChanged, which
 * recomputes HasErrors and then either announces the property or queues it, depending on
 * ErrorNotify. Disabled hides errors from GetErrors and queues changes; switching back to Enabled
 * replays them. NonRetrospective announces new changes without any replay.
 */
using GalaSoft.MvvmLight;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Reactive.Subjects;
using System.Reactive.Linq;

namespace BrideMex.Utilities.MVVM
{
    /// <summary>
    /// ViewModel 的基底類別。實作 INotifyDataErrorInfo 使其支援驗證。
    /// </summary>
    public class ValidatedViewModelBase : ViewModelBase, INotifyDataErrorInfo
    {
        private bool _isErrorNotifying = true;
        /// <summary>
        /// A property has an entry only while its set is non-empty. AddError, ReplaceErrors,
        /// RemoveError and ClearAllErrors keep that rule, so HasErrors only needs to test whether
        /// any entry exists.
        /// </summary>
        private Dictionary<string, HashSet<string>> _errosByPropertyName =
            new Dictionary<string, HashSet<string>>();
        private ErrorNotifyState _errorNotify = ErrorNotifyState.Enabled;

        /// <summary>
        /// Receives one property name for each announced change; GetErrorSequence and
        /// HasErrorSequence are built on it.
        /// </summary>
        private Subject<string> _errorPropertyNameSequence = new Subject<string>();

        /// <summary>
        /// Names changed while notifications were Disabled, waiting to be replayed on the switch to
        /// Enabled.
        /// </summary>
        private HashSet<string> _pendingErrorNames = new HashSet<string>();

        #region 檢查錯誤
        private bool _hasErrors;
        public bool HasErrors
        {
            get { return _hasErrors; }
            // MvvmLight's Set raises PropertyChanged only when the value really changes.
            private set { Set(ref _hasErrors, value); }
        }
        #endregion // 檢查錯誤

        #region 介面實作
        /// <summary>
        /// 當屬性 Error 資訊有所變更時會觸發此事件。
        /// </summary>
        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        /// <summary>
        /// 取得指定屬性的集合。
        /// </summary>
        /// <param name="propertyName">屬性名稱。如果傳入的值 null 則傳回為 null。如果屬性不存在集合則傳回空的集合。</param>
        /// <returns>指定屬性的集合。</returns>
        public IEnumerable GetErrors(string propertyName)
        {
            if (propertyName == null)
            {
                return null;
            }
            // While Disabled, the view sees no errors even though they are still stored.
            if (!IsErrorNotifying)
            {
                return Enumerable.Empty<string>();
            }

            if (!_errosByPropertyName.TryGetValue(propertyName, out var errors))
            {
                return Enumerable.Empty<string>();
            }

            // Returns the stored set itself, so later changes to this property's errors show
            // through it.
            return errors;
        }
        #endregion // 介面實作

        #region 錯誤操作
        /// <summary>
        /// 對屬性強制放送驗證結果。
        /// </summary>
        /// <param name="propertyName">屬性名稱。</param>
        protected void Refresh([CallerMemberName] string propertyName = null)
        {
            // Announces the property whatever ErrorNotify is, without recomputing HasErrors or
            // feeding the subject.
            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
        }

        /// <summary>
        /// 對屬性增加驗證失敗的訊息。
        /// </summary>
        /// <param name="error">錯誤訊息。</param>
        /// <param name="propertyName">屬性名稱。</param>
        protected void AddError(string error, [CallerMemberName] string propertyName = default)
        {
            // A null error or a null property name is ignored, with no notification.
            if (propertyName == null || error == null)
            {
                return;
            }

            if (!_errosByPropertyName.TryGetValue(propertyName, out var errors))
            {
                errors = _errosByPropertyName[propertyName] = new HashSet<string>();
            }

            // A message that is already present leaves the set unchanged but still raises a
            // notification.
            errors.Add(error);

            RaiseErrorsChanged(propertyName);
        }

        /// <summary>
        /// 清除指定屬性的錯誤。
        /// </summary>
        /// <param name="propertyName">屬性名稱。</param>
        protected void RemoveErrors([CallerMemberName] string propertyName = default)
        {
            ReplaceErrors(null, propertyName);
        }

        /// <summary>
        /// 取代對屬性的驗證錯誤。
        /// </summary>
        /// <param name="errors">錯誤列表。如果設定為 null 則等效為清除錯誤。</param>
        /// <param name="propertyName">屬性名稱。</param>
        protected void ReplaceErrors(IEnumerable<string> errors, [CallerMemberName] string propertyName = default)
        {
            if (propertyName == null)
            {
                return;
            }

            if (errors == null)
            {
                _errosByPropertyName.Remove(propertyName);
            }
            else
            {
                // Copies the input into a new set, so duplicates collapse and later changes to the
                // caller's sequence are not seen. An empty sequence removes the entry.
                _errosByPropertyName[propertyName] = new HashSet<string>(errors);
                if (_errosByPropertyName[propertyName].Count == 0)
                {
                    _errosByPropertyName.Remove(propertyName);
                }
            }

            // Raises even when the property had no errors before, so removing nothing still
            // notifies.
            RaiseErrorsChanged(propertyName);
        }

        /// <summary>
        /// 移除對屬性的驗證失敗訊息。
        /// </summary>
        /// <param name="error">錯誤訊息</param>
        /// <param name="propertyName">屬性名稱。</param>
        protected void RemoveError(string error, [CallerMemberName] string propertyName = default)
        {
            HashSet<string> errors = null;
            if (_errosByPropertyName.TryGetValue(propertyName, out errors))
            {
                if (error != null || errors.Contains(error))
                {
                    errors.Remove(error);
                }

                // Removing the last message drops the entry to keep HasErrors accurate.
                if (!errors.Any())
                {
                    _errosByPropertyName.Remove(propertyName);
                }

                // Only a property that had an entry is announced; an unknown name raises nothing.
                RaiseErrorsChanged(propertyName);
            }
        }

        /// <summary>
        /// 清除所有屬性對應的錯誤訊息。
        /// </summary>
        public virtual void ClearAllErrors()
        {
            // Keys are copied before clearing so that each property that had errors is announced
            // afterwards. HasErrors turns false at the first announcement.
            var names = _errosByPropertyName.Keys.ToArray();
            _errosByPropertyName.Clear();

            foreach (var name in names)
            {
                RaiseErrorsChanged(name);
            }
        }
        #endregion

        #region IObservable implements
        /// <summary>
        /// 取得目前 ViewModel 底下所有的錯誤訊息。
        /// </summary>
        public IEnumerable<string> Errors => _errosByPropertyName
                .Select(i => i.Value)
                .SelectMany(i => i);

        /// <summary>
        /// 取得指定屬性的錯誤訊息序列。
        /// </summary>
        /// <param name="propertyName">屬性名稱。</param>
        /// <returns>錯誤訊息序列。</returns>
        public IObservable<IEnumerable<string>> GetErrorSequence([CallerMemberName] string propertyName = null)
        {
            // Emits the property's current errors once on subscription, then again each time its
            // name is announced. Changes made while Disabled appear only when they are replayed.
            // Each emission is the live stored set or an empty sequence.
            var empty = _errorPropertyNameSequence
                .Where(i => i == propertyName)
                .Select(i => true);

            return Observable
                .Return(true)
                .Concat(empty)
                .Select(_ =>
                {
                    // Looked up at emission time, so a property whose entry was removed yields an
                    // empty sequence.
                    if (_errosByPropertyName.TryGetValue(propertyName, out var errors))
                    {
                        return errors;
                    }

                    return Enumerable.Empty<string>();
                });
        }

        /// <summary>
        /// 取得一個值，此值表示目前 ViewModel 是否包含錯誤的訊息序列。
        /// </summary>
        public IObservable<bool> HasErrorSequence => _errorPropertyNameSequence
            .ToBool()
            .StartWith(() => true)
            .Select(_ => HasErrors)
            .DistinctUntilChanged();
        #endregion

        #region 錯誤通知
        private void RaiseErrorsChanged(string propertyName)
        {
            // HasErrors is kept current in every mode, even when the announcement itself is held
            // back.
            HasErrors = _errosByPropertyName
                .Any();

            if (IsErrorNotifying)
            {
                ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
                _errorPropertyNameSequence.OnNext(propertyName);
            }
            else
            {
                // Queued names form a set, so a property changed several times while Disabled is
                // replayed once.
                _pendingErrorNames.Add(propertyName);
            }
        }

        private void ErrorNotifyChanged()
        {
            switch (ErrorNotify)
            {
                // Example: while Disabled, AddError("bad", "A") and RemoveErrors("B") queue A and
                // B. Switching to Enabled announces A and B once each, plus any other property
                // that still has errors.
                case ErrorNotifyState.Enabled:
                    // Switching to Enabled replays every property that has errors or changed while
                    // Disabled, so bindings pick up those changes. NonRetrospective gets no such replay.
                    foreach (var name in _errosByPropertyName.Keys.Union(_pendingErrorNames).ToArray())
                    {
                        // Announcing while Enabled goes straight to handlers and the subject,
                        // never back into the pending set.
                        RaiseErrorsChanged(name);
                    }
                    // Names queued while Disabled survive a switch to NonRetrospective and stay
                    // pending until a later switch to Enabled.
                    _pendingErrorNames.Clear();

                    break;

                case ErrorNotifyState.Disabled:
                case ErrorNotifyState.NonRetrospective:
                default:
                    break;
            }
        }
        
        private bool ContainError(string propertyName)
        {
            return _errosByPropertyName.TryGetValue(propertyName, out var errors) &&
                errors.Any();
        }

        /// <summary>
        /// NonRetrospective counts as notifying. Disabled, or any value other than these two, holds
        /// announcements back.
        /// </summary>
        private bool IsErrorNotifying =>
            new[] { ErrorNotifyState.Enabled, ErrorNotifyState.NonRetrospective }.Contains(ErrorNotify);

        /// <summary>
        /// 取得或設定錯誤通知狀態。
        /// </summary>
        public virtual ErrorNotifyState ErrorNotify
        {
            get { return _errorNotify; }
            set
            {
                // The replay in ErrorNotifyChanged runs only when the value actually changes, so
                // setting Enabled twice replays once.
                if (Set(ref _errorNotify, value))
                {
                    ErrorNotifyChanged();
                }
            }
        }
        #endregion
    }
}
