/*
 * Holds an observable list of trade order report rows for binding, with a delete command that
 * removes the row passed as its parameter. Deletion is gated by IsCanDelete, which the command's
 * can-execute check reads each time it is asked. The list is created empty in the constructor and
 * can be replaced through its public setter.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using BrideMex;
using BrideMex.Common;

namespace CyleRix.ViewModel
{
    public class XSTradeOrderReportViewModel : DependencyObject
    {
        #region Public 屬性
        /// <summary>
        /// ObservableCollection raises collection-change events, so bound lists update when a row
        /// is removed.
        /// </summary>
        public ObservableCollection<XSTradeOrderReportData> ReportSource { get; set; }
        #endregion

        #region Private 屬性
        RelayCommand<object> deleteCommand;
        private bool isCanDelete = true;
        #endregion

        #region Constructors and Destructors
        /// <summary>
        /// 初始化生成 XSTradeOrderReportViewModel 類的新實例
        /// </summary>
        public XSTradeOrderReportViewModel()
        {
            //初始化數據
            this.ReportSource = new ObservableCollection<XSTradeOrderReportData>();
        }

        #endregion

        #region Public Property

        /// <summary>
        /// 是否清除
        /// </summary>
        public bool IsCanDelete
        {
            // Setting this raises no notification; a bound control learns of the change only when
            // the command's CanExecute is queried again.
            get { return isCanDelete; }
            set { isCanDelete = value; }
        }

        #endregion

        #region Public Method
        public RelayCommand<object> DeleteCommand
        {
            get
            {
                if (this.deleteCommand == null)
                {
                    // Created once on first access. The can-execute check ignores its parameter
                    // and reads only the flag.
                    this.deleteCommand = new RelayCommand<object>(this.DeleteAction, (p) => this.isCanDelete);
                }

                return this.deleteCommand;
            }

            set
            {
                // Assigning a command replaces the lazily created one, including its flag check.
                this.deleteCommand = value;
            }
        }

        private void DeleteAction(object parameter)
        {
            // A parameter that is null or not a report row is ignored.
            if (!(parameter is XSTradeOrderReportData Data))
            {
                return;
            }

            //清空一筆
            this.ReportSource.Remove(Data);
        }


        #endregion

    }
}
