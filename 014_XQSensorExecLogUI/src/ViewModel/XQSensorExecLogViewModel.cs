/*
 * Drives a WPF sensor execution-log viewer. It fills type, date and sensor filter lists, loads
 * pages of log rows from the log service into Rows, and keeps that window bounded as the user
 * scrolls or new logs arrive. Init registers service events and builds the lists with _init
 * cleared, then runs one SendQuery; later filter changes re-query through their setters. Queries
 * run on pool threads and post rows to the UI dispatcher, while the ScrollViewer's Tag carries a
 * ScrollAction that paging code sets and AddRow reads. Live rows are filtered, buffered and
 * flushed on a DiagAddMsg notification, and Export writes matching logs to CSV.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Threading;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using XQSensorExecLog.Common.Enums;
using XQSensorExecLog.Common.Events;
using XQSensorExecLog.Common.RowData;
using XQSensorExecLogMgr;
using XQSensorExecLog.Common;
using System.Threading.Tasks;
using XQSensorExecLogUI.Common;
using XQSensorExecLogMgrInstance = XQSensorExecLogMgr.XQSensorExecLogMgr;

namespace XQSensorExecLogUI.ViewModel
{
    /// <summary>
    /// Every loading path writes into the one Rows collection. AtTopDo uses the first row's SeqNum
    /// and AtEndDo the last row's SeqNum as paging cursors, so paging relies on Rows keeping the
    /// order in which pages were appended or inserted.
    /// </summary>
    public class XQSensorExecLogViewModel : ViewModelBase
    {
        // ------- Init --------
        private bool _init = false;
        /// <summary>
        /// Executing-sensor ID string as last returned by GetExecutingSensorID.
        /// Is_RowData_In_Conditions tests arriving row IDs against it with a substring check. It is
        /// refreshed by the status-change handler and by every query made under the Executing
        /// filter.
        /// </summary>
        private string _executingSensors;
        /// <summary>
        /// FormattedDate of Dates[0], refreshed by InitDateCombo. A live log carrying a larger date
        /// causes the date list to be rebuilt.
        /// </summary>
        private long _latestDate = 0;
        /// <summary>
        /// Set through SetScrollViewerCommand, and SendQuery does nothing until it is set. The
        /// paging and trim methods read and write its Tag as a ScrollAction and use it without a
        /// null check.
        /// </summary>
        private ScrollViewer _scrollViewer;

        // ------- Database --------
        public ObservableRangeCollection<SensorLogRowData> Rows { get; set; } = new ObservableRangeCollection<SensorLogRowData>();

        // ------- Combobox --------
        private Type _selectedType = null;
        /// <summary>
        /// Each filter setter raises the change and re-queries at once. While _init is false,
        /// SendQuery returns immediately, which lets the init paths assign selections without one
        /// query per list.
        /// </summary>
        public Type SelectedType
        {
            get => _selectedType;
            set
            {
                _selectedType = value;
                RaisePropertyChanged("SelectedType");
                SendQuery();
            }
        }

        /// <summary>
        /// InitTypeCombo replaces this with a new instance and raises a change for Types, so
        /// bindings follow the new collection.
        /// </summary>
        public ObservableCollection<Type> Types { get; set; } = new ObservableCollection<Type>();

        private Date _selectedDate = null;
        public Date SelectedDate
        {
            get => _selectedDate;
            set
            {
                _selectedDate = value;
                RaisePropertyChanged("SelectedDate");
                SendQuery();
            }
        }

        /// <summary>
        /// Replaced wholesale by InitDateCombo, in newest-first order with the All entry last.
        /// </summary>
        public ObservableCollection<Date> Dates { get; set; } = new ObservableCollection<Date>();

        private Sensor _selectedSensor = null;
        public Sensor SelectedSensor
        {
            get => _selectedSensor;
            set
            {
                _selectedSensor = value;
                RaisePropertyChanged("SelectedSensor");
                SendQuery();
            }
        }

        public ObservableCollection<Sensor> Sensors { get; set; } = new ObservableCollection<Sensor>();

        // ------- Buffer attributes --------
        private List<SensorLogRowData> _logArrivalBuffer = new List<SensorLogRowData>();


        // ------- Commands --------
        public ICommand AtEndCommand { get => _atEndCommand; set { _atEndCommand = value; RaisePropertyChanged("AtEndCommand"); } }
        private ICommand _atEndCommand;
        public ICommand AtTopCommand { get => _atTopCommand; set { _atTopCommand = value; RaisePropertyChanged("AtTopCommand"); } }
        private ICommand _atTopCommand;
        public ICommand SetScrollViewerCommand { get => _setScrollViewerCommand; set { _setScrollViewerCommand = value; RaisePropertyChanged("SetScrollViewerCommand"); } }
        private ICommand _setScrollViewerCommand;
        public ICommand ExportCommand { get => _exportCommand; set { _exportCommand = value; RaisePropertyChanged("ExportCommand"); } }
        private ICommand _exportCommand;
        public ICommand ResetGoEndCommand { get => _resetGoEnd; set { _resetGoEnd = value; RaisePropertyChanged("ResetGoEndCommand"); } }
        private ICommand _resetGoEnd;
        public ICommand ResetGoTopCommand { get => _resetGoTop; set { _resetGoTop = value; RaisePropertyChanged("ResetGoTopCommand"); } }
        private ICommand _resetGoTop;

        // ------- Constructor --------
        public XQSensorExecLogViewModel()
        {
            // Init command
            #region
            SetScrollViewerCommand = new RelayCommand<ScrollViewer>((ScrollViewer) => { SetScrollViewer(ScrollViewer); });
            #endregion

            #region
            // AtEnd and AtTop load one page beyond the current bottom or top row. The two Reset
            // commands instead replace Rows with the newest or oldest page.
            AtEndCommand = new RelayCommand(() => { AtEndDo(); });
            #endregion

            #region
            AtTopCommand = new RelayCommand(() => { AtTopDo(); });
            #endregion

            #region
            ResetGoEndCommand = new RelayCommand(() => { ResetGoEndDo(); });
            #endregion

            #region
            ResetGoTopCommand = new RelayCommand(() => { ResetGoTopDo(); });
            #endregion

            #region
            ExportCommand = new RelayCommand(() => { Export(); });
            #endregion

            // Init dispatcher
            DispatcherHelper.Initialize();
        }

        // ------- Event Subscription and show data --------
        #region
        private void XQSensorSvcWrapper_XQSensorStatusChangeEvent()
        {
            // Every service-event handler returns while _init is false, so events arriving during
            // Init or a list rebuild are dropped rather than acting on half-built lists.
            if (!_init) return;

            // Only the Executing filter uses the cached ID string, so it is refetched on a status
            // change only when that filter is selected.
            if (SelectedSensor?.ID == Properties.Resources.Sensor_Executing)
                _executingSensors = XQSensorExecLogMgrInstance.Instance.XQSensorSvcWrapper.GetExecutingSensorID();
        }

        private void XQSensorSvcWrapper_XQSensorListChangeEvent(ChangeAction action)
        {
            if (!_init) return;

            // Only additions and deletions rebuild the combo. _init is cleared around the
            // synchronous Invoke so the rebuild's selection changes issue no queries. It is set
            // again after the rebuild finishes, so the current rows stay as they were.
            if (action == ChangeAction.Add || action == ChangeAction.Delete)
            {
                _init = false;
                DispatcherHelper.UIDispatcher?.Invoke(() =>
                {
                    ReInitSensorCombo();
                });
                _init = true;
            }
        }

        /// <summary>
        /// Appends a batch delivered by the log service through AddRows, which settles row names
        /// and posts the append to the UI thread.
        /// </summary>
        private void XSSensorLogSvcWrapper_GetSensorLogEvent(List<SensorLogRowData> sensorLogRowDatas)
        {
            if (!_init) return;

            AddRows(sensorLogRowDatas);
        }

        /// <summary>
        /// Handles one live log row in three steps. It refreshes the date list when the row's date
        /// is newer than _latestDate, adds the row's sensor to the combo when it is missing, and
        /// hands the row to AddRow only if it matches all three filters.
        /// </summary>
        private void XSSensorLogSvcWrapper_LogArrivalEvent(SensorLogRowData rowData, SENSOREXEC_STATE state, SENSOREXEC_STATUSCODE statusCode, long lDate)
        {
            if (!_init) return;

            if (lDate > _latestDate)  // update
            {
                // InitDateCombo selects Dates[0] while _init is still true, so the setter also
                // runs SendQuery. The view then switches to the newest day and Rows is cleared and
                // reloaded.
                DispatcherHelper.UIDispatcher?.Invoke(() =>
                {
                    InitDateCombo();
                });
            }

            string id = rowData.ID;
            // IsSensorComboExist skips the All and Executing entries, and AddSensorCombo returns
            // without change when the sensor service no longer knows the ID.
            if (!IsSensorComboExist(id)) // if combobox is notexist adding sensor
                AddSensorCombo(id);

            // Get if satisfied conditions
            if (Is_RowData_In_Conditions(rowData, state, statusCode, lDate))
                AddRow(rowData);
        }

        /// <summary>
        /// Rebuilds the date list after an added log while keeping the chosen day. The old
        /// FormattedDate is saved, the list is rebuilt with queries suppressed, and the same day is
        /// reselected by FormattedDate, falling back to Dates[0]. That final assignment runs with
        /// _init true, so it issues exactly one query.
        /// </summary>
        private void XSSensorLogSvcWrapper_AddLogEvent()
        {
            if (!_init) return;

            DispatcherHelper.UIDispatcher?.Invoke(() =>
            {
                // To preserve selected date
                long OldFormattedDate = SelectedDate.FormattedDate;
                _init = false;
                InitDateCombo();
                _init = true;
                SelectedDate = Dates.FirstOrDefault(d => d.FormattedDate == OldFormattedDate) ?? Dates[0];
            });
        }

        /// <summary>
        /// Rebuilds every list after a log removal. Any exception thrown by the rebuild is caught
        /// and discarded, so it never reaches the event source.
        /// </summary>
        private void XSSensorLogSvcWrapper_RemoveLogEvent()
        {
            try
            {
                ReInitUI();
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// DiagAddMsg is the notification type AddRow posts after buffering a live row, and
        /// receiving it flushes the buffer into Rows. Other notification types are ignored here.
        /// </summary>
        private void JDMsgNotifyWrapper_JDMsgNotifyEvent(JDMsgDataNotify type, string msg)
        {
            if (type == JDMsgDataNotify.DiagAddMsg) AddRowsByJdMsg();
        }


        #endregion

        // ------- Initialization --------
        #region
        public void Init()
        {
            // The order matters. Events are registered first, then the three lists are built with
            // _init false so their selection setters do not query. After that a single SendQuery
            // runs, and it still returns early if no ScrollViewer has been set; in that case
            // SetScrollViewer issues the first query.
            _init = false;
            RegisterEvent();
            InitTypeCombo();
            InitDateCombo();
            InitSensorCombo();
            _init = true;
            SendQuery();
        }

        public void ReInitUI()
        {
            // Follows the same sequence as Init without event registration, run synchronously on
            // the UI thread because it clears and refills bound collections. ReInitSensorCombo
            // keeps the selected sensor when its ID is still listed.
            DispatcherHelper.UIDispatcher?.Invoke(() =>
            {
                _init = false;
                InitTypeCombo();
                InitDateCombo();
                ReInitSensorCombo();
                _init = true;
                SendQuery();
            });
        }

        private void RegisterEvent()
        {
            // Handlers are attached with += on each call, so calling Init twice on one instance
            // would make every event run its handler twice. AddIXQSensorSvcEvent runs before the
            // sensor-service handlers and AddEvent after the log-service handlers.
            XQSensorExecLogMgrInstance.Instance.XQSensorSvcWrapper.AddIXQSensorSvcEvent();
            XQSensorExecLogMgrInstance.Instance.XQSensorSvcWrapper.XQSensorStatusChangeEvent += XQSensorSvcWrapper_XQSensorStatusChangeEvent;
            XQSensorExecLogMgrInstance.Instance.XQSensorSvcWrapper.XQSensorListChangeEvent += XQSensorSvcWrapper_XQSensorListChangeEvent;
            XQSensorExecLogMgrInstance.Instance.XSSensorLogSvcWrapper.GetSensorLogEvent += XSSensorLogSvcWrapper_GetSensorLogEvent;
            XQSensorExecLogMgrInstance.Instance.XSSensorLogSvcWrapper.LogArrivalEvent += XSSensorLogSvcWrapper_LogArrivalEvent;
            XQSensorExecLogMgrInstance.Instance.XSSensorLogSvcWrapper.AddLogEvent += XSSensorLogSvcWrapper_AddLogEvent;
            XQSensorExecLogMgrInstance.Instance.XSSensorLogSvcWrapper.RemoveLogEvent += XSSensorLogSvcWrapper_RemoveLogEvent;
            XQSensorExecLogMgrInstance.Instance.XSSensorLogSvcWrapper.AddEvent();
            XQSensorExecLogMgrInstance.Instance.JDMsgNotifyWrapper.JDMsgNotifyEvent += JDMsgNotifyWrapper_JDMsgNotifyEvent;
        }

        private void InitTypeCombo()
        {
            Types.Clear();

            List<Type> TypeList = new List<Type>();
            TypeList.Add(new Type(XQSENSORLOGSVC_FILTER.TRIGGER, Properties.Resources.Type_TriggerOnly));
            TypeList.Add(new Type(XQSENSORLOGSVC_FILTER.ORDER, Properties.Resources.Type_Order));
            TypeList.Add(new Type(XQSENSORLOGSVC_FILTER.ORDERSTATUS, Properties.Resources.Type_OrderStatus));
            TypeList.Add(new Type(XQSENSORLOGSVC_FILTER.ORDEREXECUTE, Properties.Resources.Type_OrderExecute));
            TypeList.Add(new Type(XQSENSORLOGSVC_FILTER.ORDERSAFETY, Properties.Resources.Type_OrderSafety));
            TypeList.Add(new Type(XQSENSORLOGSVC_FILTER.PUSH, Properties.Resources.Type_Push));
            TypeList.Add(new Type(XQSENSORLOGSVC_FILTER.EXECUTION, Properties.Resources.Type_ExecutionOnly));
            TypeList.Add(new Type(XQSENSORLOGSVC_FILTER.ALL, Properties.Resources.Type_All));

            // Types was cleared above and is now swapped for a new collection. The change
            // notification that follows is what rebinds the combo.
            Types = new ObservableCollection<Type>(TypeList);
            RaisePropertyChanged("Types");

            // The trigger-only entry becomes the default. With _init false this only stores the
            // value and issues no query.
            SelectedType = Types[0];
        }

        private void InitDateCombo()
        {
            Dates.Clear();

            // If the service call fails or returns no dates, Dates stays empty and ends up holding
            // only the All entry added below.
            if (XQSensorExecLogMgrInstance.Instance.XSSensorLogSvcWrapper.GetSensorLogDate(out var dateList) == ResultCode.SUCCESS)
            {
                if (dateList.Count > 0)
                {
                    var DatesList = new List<Date>();
                    for (int i = dateList.Count - 1; i >= 0; i--)   // From latest date
                    {
                        // Walking the service list backwards makes its last entry Dates[0].
                        // SendQuery and ResetGoEndDo start from that entry when All is selected.
                        DatesList.Add(new Date(dateList[i]));
                    }
                    Dates = new ObservableCollection<Date>(DatesList);
                    RaisePropertyChanged("Dates");
                }
            }

            // To update
            if (Dates.Count > 0) _latestDate = Dates[0].FormattedDate;
            // The All entry is appended last on every call. So Dates.Count <= 1 means no real day
            // exists, and Dates[Count - 2] is the last real entry, the one ResetGoTopDo uses.
            var allDateItem = new Date(Properties.Resources.Date_All);
            Dates.Add(allDateItem);
            // Because the All entry is always present, Dates[0] exists. It is the first real day,
            // or All when the service returned none.
            SelectedDate = Dates[0];
        }

        private void InitSensorCombo()
        {
            Sensors.Clear();

            // The All and Executing entries are recreated first on every call, with their resource
            // strings used as both ID and name. The filter code recognises them by comparing IDs
            // against those same resources.
            Sensors.Add(new Sensor(Properties.Resources.Sensor_All, Properties.Resources.Sensor_All, "", XQSensorType.SYSTEM, true));
            Sensors.Add(new Sensor(Properties.Resources.Sensor_Executing, Properties.Resources.Sensor_Executing, "", XQSensorType.SYSTEM, true));

            // List sensor history
            if (XQSensorExecLogMgrInstance.Instance.XSSensorLogSvcWrapper.QuerySensorID(out var sensorIDList) == ResultCode.SUCCESS)
            {
                // SortSensor drops historical IDs whose sensor no longer exists before they are
                // listed.
                if (sensorIDList != null && sensorIDList.Count > 0)
                {
                    SortSensor(sensorIDList, out var sensorList);
                    FormatDisplaySensorName(ref sensorList);

                    foreach (var sensor in sensorList)
                    {
                        Sensors.Add(sensor);
                    }
                }
            }

            // Selects All. ReInitSensorCombo then restores the earlier choice when its ID is still
            // present.
            SelectedSensor = Sensors[0];
        }

        private void ReInitSensorCombo()
        {
            // Captured before InitSensorCombo runs, because that call resets the selection to All.
            string selectedSensorID = SelectedSensor?.ID;

            InitSensorCombo();

            // An ID that disappeared from the list falls back to Sensors[0], the All entry.
            SelectedSensor = Sensors.FirstOrDefault(s => s.ID == selectedSensorID) ?? Sensors[0];
        }

        #endregion

        // ------- Utilities --------
        private void AddSensorCombo(string newSensorID)
        {
            // if sensorID is not existed, then exits
            if(!XQSensorExecLogMgrInstance.Instance.XQSensorSvcWrapper.IsXQSensorExist(newSensorID))
                return;

            // Called from the log-arrival handler, so the new list is prepared here and only the
            // swap into the bound Sensors collection runs on the UI thread.
            string selectedSensorID = SelectedSensor?.ID;

            Sensor newSensor = ToSensor(newSensorID);

            // The special entries are left out so the sort covers real sensors only. They are
            // re-added at the head below, which keeps All and Executing first.
            List<Sensor> sensorList = Sensors.Where(s => !s.IsSpecial).ToList();

            sensorList.Add(newSensor);

            sensorList = sensorList.OrderBy(s => s.Type).ThenBy(s => s.Folder).ThenBy(s => s.Name).ToList();

            // The label is built only for the new entry; existing entries keep the label
            // FormatDisplaySensorName gave them. The sort uses Type, Folder and Name, so setting
            // the label after sorting does not change the order.
            string folder = newSensor.Type == XQSensorType.SYSTEM 
                ? Properties.Resources.Folder_System : Properties.Resources.Folder_User;
            newSensor.DisplayName = "[" + folder + "] " + newSensor.Name + " (" +
                Properties.Resources.Folder_Category + ":" + newSensor.Folder + ")";

            DispatcherHelper.UIDispatcher?.Invoke(() => {
                Sensors.Clear();

                Sensors.Add(new Sensor(Properties.Resources.Sensor_All, Properties.Resources.Sensor_All, "", XQSensorType.SYSTEM, true));
                Sensors.Add(new Sensor(Properties.Resources.Sensor_Executing, Properties.Resources.Sensor_Executing, "", XQSensorType.SYSTEM, true));

                foreach (var sensor in sensorList)
                {
                    Sensors.Add(sensor);
                }

                // Restores the previous selection by ID. The setter re-queries because _init is
                // true here, which clears and reloads Rows.
                SelectedSensor = Sensors.FirstOrDefault(s => s.ID == selectedSensorID) ?? Sensors[0];
            });
        }

        /// <summary>
        /// Decides whether a live row fits the current filters. For the sensor, Executing needs the
        /// row ID inside the cached executing string, All accepts any ID, and anything else needs
        /// an exact ID match. For the type, each filter admits a fixed set of states, and ALL has
        /// no case so it admits everything. For the date, the row's date must equal the selected
        /// day unless All is selected. For example, under ORDER a TRIGGERED row fails while
        /// ORDER_EXITORDER passes.
        /// </summary>
        private bool Is_RowData_In_Conditions(SensorLogRowData rowData, SENSOREXEC_STATE state, SENSOREXEC_STATUSCODE statusCode, long lDate)
        {
            // Falls back to the All entry when nothing is selected.
            Sensor selectedSensor = SelectedSensor ?? Sensors[0];

            // Sensor
            #region
            if (selectedSensor.ID == Properties.Resources.Sensor_Executing)
            {
                string id = rowData.ID;
                // An empty row ID never matches. The cache holds whatever the last
                // GetExecutingSensorID call returned.
                if (id.Length == 0 || !_executingSensors.Contains(id))
                    return false;
            }

            // if selectedSensorID is not [All] and not same as arrived sensorID, false.
            else if (selectedSensor.ID != Properties.Resources.Sensor_All &&
                    selectedSensor.ID != rowData.ID)
                return false;
            #endregion

            // State
            #region
            bool isSatisfied = true;
            switch (SelectedType.Filter)
            {
                case XQSENSORLOGSVC_FILTER.TRIGGER:
                    if (SENSOREXEC_STATE.TRIGGERED != state) isSatisfied = false;
                    break;
                case XQSENSORLOGSVC_FILTER.EXECUTION:
                    if (SENSOREXEC_STATE.TRIGGERED == state) isSatisfied = false;
                    break;
                case XQSENSORLOGSVC_FILTER.ORDER:
                    if (SENSOREXEC_STATE.ORDER_SENTORDER != state && SENSOREXEC_STATE.ORDER_EXITORDER != state && SENSOREXEC_STATE.ORDER_SENTSAFETYORDER != state ) isSatisfied = false;
                    break;
                case XQSENSORLOGSVC_FILTER.ORDERSTATUS:
                    if (SENSOREXEC_STATE.ORDER_SENTSAFETYORDER != state) isSatisfied = false;
                    break;
                case XQSENSORLOGSVC_FILTER.ORDEREXECUTE:
                    if (SENSOREXEC_STATE.ORDER_SENTORDER != state) isSatisfied = false;
                    break;
                case XQSENSORLOGSVC_FILTER.ORDERSAFETY:
                    if (SENSOREXEC_STATE.ORDER_EXITORDER != state) isSatisfied = false;
                    break;
                case XQSENSORLOGSVC_FILTER.PUSH:
                    if (SENSOREXEC_STATE.PUSH_JDSENDSUCCESS != state && SENSOREXEC_STATE.PUSH_JDSENDFAILED != state
                        && SENSOREXEC_STATE.PUSH_CMSENDSUCCESS != state && SENSOREXEC_STATE.PUSH_CMSENDFAILED != state) isSatisfied = false;
                    break;
            }
            #endregion

            // Date
            #region
            if (SelectedDate == null) isSatisfied = false;
            else if (lDate != SelectedDate.FormattedDate && SelectedDate.DisplayString != Properties.Resources.Date_All) isSatisfied = false;
            #endregion

            return isSatisfied;
        }

        #region
        /// <summary>
        /// Reloads Rows from scratch for the current filters, returning early while initialising or
        /// until the ScrollViewer and all three selections exist. All maps to an empty sensor ID
        /// and Executing to the service's executing-ID string. An All date queries from Dates[0]
        /// with getAllDay set. The Earlier query with int.MaxValue as the sequence bound asks for
        /// FetchCount rows, which are named on the pool thread and appended on the UI thread.
        /// </summary>
        private void SendQuery()
        {
            if (!_init
                || SelectedSensor == null
                || SelectedType == null
                || SelectedDate == null
                || _scrollViewer == null) return;

            // Rows is cleared synchronously, but the replacement arrives later through
            // InvokeAsync, so the list is briefly empty.
            Rows.Clear();


            // Preprocess range
            #region
            string selectedSensorID = SelectedSensor.ID;
            if (selectedSensorID == Properties.Resources.Sensor_All)
            {
                selectedSensorID = "";
            }
            else if (selectedSensorID == Properties.Resources.Sensor_Executing)
            {
                // For the executing filter, the query ID becomes the executing-sensor ID string
                // from the service, and the same value is cached for Is_RowData_In_Conditions; an
                // empty result means nothing is executing, so no query runs.
                _executingSensors = selectedSensorID = XQSensorExecLogMgrInstance.Instance.XQSensorSvcWrapper.GetExecutingSensorID();
                if (selectedSensorID.Length == 0) return;
            }

            // Date
            Date selectedDate = SelectedDate;
            bool getAllDay = false;
            if (SelectedDate.DisplayString == Properties.Resources.Date_All)
            {
                // Only the All entry exists, so there is no day to start from. Nothing is queried
                // and Rows stays cleared.
                if (Dates.Count <= 1) return;
                selectedDate = Dates[0];
                getAllDay = true;
            }
            #endregion


            // Execute query
            Task.Run(() =>
            {
                List<SensorLogRowData> newRows = new List<SensorLogRowData>();
                // SelectedType is read when the task runs, whereas the sensor ID and the date were
                // copied into locals beforehand.
                XQSensorExecLogMgrInstance.Instance.XSSensorLogSvcWrapper.GetSensorLogByDateAndSeqNumAndCountEarlier(selectedSensorID,
                                                                                                                        "",
                                                                                                                        Convert.ToInt32(SelectedType.Filter),
                                                                                                                        selectedDate.FormattedDate,
                                                                                                                        int.MaxValue,
                                                                                                                        CommonParameter.FetchCount,
                                                                                                                        getAllDay,
                                                                                                                        out newRows);

                foreach (var row in newRows)
                {
                    // Each name is looked up in the sensor config by ID. Unlike AddRows, there is
                    // no step that keeps the name stored with the row.
                    row.Name = XQSensorExecLogMgrInstance.Instance.XQSensorSvcWrapper.GetXQSensorName(row.ID);
                }

                DispatcherHelper.UIDispatcher?.InvokeAsync(() => {
                    Rows.AddRange(newRows);
                });
            });
        }

        /// <summary>
        /// Writes matching logs to the CSV in pages of exportCount rows using the Latter query. The
        /// first page starts from int.MinValue, and each later page starts from the SeqNum of the
        /// last row written. For example, if the service returns 50000, 50000 and then 20000 rows,
        /// three pages are written and the short third page stops the loop. When Rows is empty it
        /// returns at once, leaving only the header in the file.
        /// </summary>
        private void ExportSendQuery(StreamWriter sw)
        {
            if (Rows.Count <= 0) return;

            List<SensorLogRowData> newRows = new List<SensorLogRowData>();

            bool retryCheck = true;
            int exportCount = 50000;

            while (retryCheck)
            {
                // Preprocess range
                #region
                string seqnum = newRows.Count <= 0 ? int.MinValue.ToString() : newRows.LastOrDefault()?.SeqNum;

                string selectedSensorID = SelectedSensor.ID;
                if (selectedSensorID == Properties.Resources.Sensor_All)
                {
                    selectedSensorID = "";
                }
                else if (selectedSensorID == Properties.Resources.Sensor_Executing)
                {
                    _executingSensors = selectedSensorID = XQSensorExecLogMgrInstance.Instance.XQSensorSvcWrapper.GetExecutingSensorID();
                    if (selectedSensorID.Length == 0) return;
                }

                // Date
                bool getAllDay = false;
                long formattedDate = SelectedDate.FormattedDate;
                if (SelectedDate.DisplayString == Properties.Resources.Date_All)
                {
                    // With All selected, the day comes from a row rather than from the Date entry.
                    // The first page uses the first row on screen, and each later page uses the
                    // last exported row, so paging continues from the day already reached.
                    string time = newRows.Count <= 0 ? Rows.FirstOrDefault().Date : newRows.LastOrDefault()?.Date;
                    char[] dateSeparators = { '/', ' ' };
                    // Splits on '/' and space into at most four parts: year, month, day and the
                    // rest of the timestamp. Fewer than four parts ends the export.
                    string[] dateParts = time.Split(dateSeparators, 4);
                    if (dateParts.Length < 4) return;
                    // The three parts are padded to four, two and two digits and concatenated into
                    // one number, so a month part of 3 becomes 03. A non-numeric part makes
                    // long.Parse throw, and Export shows that error.
                    formattedDate = long.Parse("" + long.Parse(dateParts[0]).ToString("D4") + long.Parse(dateParts[1]).ToString("D2") + long.Parse(dateParts[2]).ToString("D2"));
                    getAllDay = true;
                }
                #endregion

                newRows.Clear();
                XQSensorExecLogMgrInstance.Instance.XSSensorLogSvcWrapper.GetSensorLogByDateAndSeqNumAndCountLatter(selectedSensorID,
                                                                                                                        "",
                                                                                                                        Convert.ToInt32(SelectedType.Filter),
                                                                                                                        formattedDate,
                                                                                                                        long.Parse(seqnum),
                                                                                                                        exportCount,
                                                                                                                        getAllDay,
                                                                                                                        out newRows);

                // A page shorter than exportCount ends the loop, and a full page triggers another
                // request.
                retryCheck = newRows.Count >= exportCount ? true : false;

                foreach (var newRow in newRows)
                {
                    foreach (PropertyInfo pi in newRow.GetType().GetProperties())
                    {
                        // Each remaining public property is written in reflection order, with a
                        // comma after every value, including the last.
                        if (pi.Name == "SeqNum" || pi.Name == "ID" || pi.Name == "Time_ms") continue;
                        sw.Write(pi.GetValue(newRow, null).ToString() + ",");
                    }
                    sw.WriteLine();
                }
            }
        }

        /// <summary>
        /// Turns IDs into Sensor entries, keeping only IDs the sensor service still reports as
        /// existing. The result is ordered by type, then folder, then name.
        /// </summary>
        private void SortSensor(List<string> sensorIDList, out List<Sensor> sensorList)
        {
            sensorList = new List<Sensor>();
            foreach (var id in sensorIDList)
            {
                if(XQSensorExecLogMgrInstance.Instance.XQSensorSvcWrapper.IsXQSensorExist(id))
                {
                    Sensor newSensor = ToSensor(id);
                    sensorList.Add(newSensor);
                }
            }
            sensorList = sensorList.OrderBy(s => s.Type).ThenBy(s => s.Folder).ThenBy(s => s.Name).ToList();
        }

        private Sensor ToSensor(string id)
        {
            string name = XQSensorExecLogMgrInstance.Instance.XQSensorSvcWrapper.GetXQSensorName(id);
            string folder = XQSensorExecLogMgrInstance.Instance.XQSensorSvcWrapper.GetXQSensorClassifyFolder(id);
            // The service's type value is cast directly to XQSensorType. The entry is built with
            // false as its last argument, unlike the All and Executing entries, which use true.
            XQSensorType type = (XQSensorType)XQSensorExecLogMgrInstance.Instance.XQSensorSvcWrapper.GetXQSensorType(id);

            return new Sensor(id, name, folder, type, false);
        }

        /// <summary>
        /// Labels each sensor as the System or User label in brackets, then the name, then the
        /// category label and folder in parentheses. AddSensorCombo builds the same format for a
        /// single new sensor.
        /// </summary>
        private void FormatDisplaySensorName(ref List<Sensor> sensorList)
        {
            foreach (var sensor in sensorList)
            {
                string folder = sensor.Type == XQSensorType.SYSTEM
                    ? Properties.Resources.Folder_System : Properties.Resources.Folder_User;
                sensor.DisplayName = "[" + folder + "] " + sensor.Name + " (" +
                    Properties.Resources.Folder_Category + ":" + sensor.Folder + ")";
            }
        }

        /// <summary>
        /// Appends a page at the bottom after settling each row's name. The first pass resolves
        /// each ID once, taking the config name when it is non-empty and differs from the stored
        /// one, and reuses it for later rows with that ID. The second pass then sets every row's
        /// name from GetXQSensorName. The append is posted with InvokeAsync, so when called on the
        /// UI thread it runs after the caller's current work.
        /// </summary>
        private void AddRows(List<SensorLogRowData> newRowDatas)
        {
            // An empty batch posts nothing to the dispatcher.
            if (newRowDatas.Count <= 0) return;

            Dictionary<string, string> snNameTable = new Dictionary<string, string>();

            // ID, name conversion by what is save in db
            foreach (var rowData in newRowDatas)
            {
                if (snNameTable.ContainsKey(rowData.ID))
                {
                    if (rowData.Name != snNameTable[rowData.ID]) rowData.Name = snNameTable[rowData.ID];
                }
                else
                {
                    string nameInDB = rowData.Name;
                    string nameInCfg = XQSensorExecLogMgrInstance.Instance.XQSensorSvcWrapper.GetXQSensorName(rowData.ID);
                    if(nameInCfg.Length > 0 && nameInDB != nameInCfg)
                    {
                        rowData.Name = nameInCfg;
                    }
                    snNameTable.Add(rowData.ID, rowData.Name);
                }
            }

            // ID, name conversion by latest being in config
            foreach (var rowData in newRowDatas)
            {
                rowData.Name = XQSensorExecLogMgrInstance.Instance.XQSensorSvcWrapper.GetXQSensorName(rowData.ID);
            }

            // Update UI
            DispatcherHelper.UIDispatcher?.InvokeAsync(() => {
                Rows.AddRange(newRowDatas);
            });
        }

        /// <summary>
        /// A live row is kept only while the Tag is End_MAX or None; under any other ScrollAction
        /// it is dropped.
        /// </summary>
        private void AddRow(SensorLogRowData rowData)
        {
            DispatcherHelper.UIDispatcher?.InvokeAsync(() => {
                if((ScrollAction)_scrollViewer.Tag == ScrollAction.End_MAX || (ScrollAction)_scrollViewer.Tag == ScrollAction.None) // Only work when end destination
                {
                    _logArrivalBuffer.Add(rowData);
                    // The row is not added to Rows here. It waits in _logArrivalBuffer, and a
                    // DiagAddMsg notification is posted; the JDMsgNotifyEvent handler flushes the
                    // buffer when such a notification arrives.
                    XQSensorExecLogMgrInstance.Instance.JDMsgNotifyWrapper.DoJDAddMsgDataNotify(JDMsgDataNotify.DiagAddMsg, "");
                }
            });
        }

        /// <summary>
        /// Moves every buffered row to the bottom of Rows in arrival order and empties the buffer.
        /// Past MaxRowCount the oldest TrimCount rows are removed, with Tag End_MAX so live rows
        /// keep being accepted.
        /// </summary>
        private void AddRowsByJdMsg()
        {
            if (_logArrivalBuffer.Count <= 0) return;

            foreach (var rowData in _logArrivalBuffer)
            {
                Rows.Add(rowData);
            }
            _logArrivalBuffer.Clear();

            if (Rows.Count > CommonParameter.MaxRowCount)
            {
                TrimTopDo(true);
            }
        }

        /// <summary>
        /// Prepends a page through InsertTop. Names go through only the first pass of AddRows: for
        /// each new ID the config name replaces the stored one when it is non-empty and different,
        /// and later rows with that ID reuse it. For example, rows stored as A whose config name is
        /// empty keep A.
        /// </summary>
        private void InsertTopRows(List<SensorLogRowData> newRowDatas)
        {
            if (newRowDatas.Count <= 0) return;

            Dictionary<string, string> snNameTable = new Dictionary<string, string>();

            // ID, name conversion by what is save in db
            foreach (var rowData in newRowDatas)
            {
                if (snNameTable.ContainsKey(rowData.ID))
                {
                    if (rowData.Name != snNameTable[rowData.ID]) rowData.Name = snNameTable[rowData.ID];
                }
                else
                {
                    string nameInDB = rowData.Name;
                    string nameInCfg = XQSensorExecLogMgrInstance.Instance.XQSensorSvcWrapper.GetXQSensorName(rowData.ID);
                    if (nameInCfg.Length > 0 && nameInDB != nameInCfg)
                    {
                        rowData.Name = nameInCfg;
                    }
                    snNameTable.Add(rowData.ID, rowData.Name);
                }
            }

            // Update UI
            DispatcherHelper.UIDispatcher?.InvokeAsync(() => {
                Rows.InsertTop(newRowDatas);
            });
        }

        /// <summary>
        /// Checks real sensors only, skipping the special All and Executing entries.
        /// </summary>
        private bool IsSensorComboExist(string sensorID) => Sensors.Any(s => s.ID == sensorID && !s.IsSpecial);

        /// <summary>
        /// The view calls this through SetScrollViewerCommand. SendQuery is posted rather than
        /// called, and its ScrollViewer check now passes, so this issues the first query when the
        /// view binds after Init.
        /// </summary>
        private void SetScrollViewer(ScrollViewer scrollViewer)
        {
            _scrollViewer = scrollViewer;
            DispatcherHelper.UIDispatcher?.InvokeAsync(() => {
                SendQuery();
            });
        }

        /// <summary>
        /// Drops the last TrimCount rows, the ones farthest from a page just loaded at the top.
        /// With 10 rows and a TrimCount of 3, indexes 7 to 9 are removed.
        /// </summary>
        private void TrimEndDo()
        {
            List<SensorLogRowData> removeRows = new List<SensorLogRowData>();
            int index = Rows.Count - 1;
            for (int i = index - CommonParameter.TrimCount + 1; i <= index; i++)
            {
                removeRows.Add(Rows.ElementAt(i));
            }
            _scrollViewer.Tag = ScrollAction.DoNotThing;
            Rows.RemoveRange(removeRows);
        }

        /// <summary>
        /// Drops the first TrimCount rows; its callers in this class call it only after Rows
        /// exceeds MaxRowCount. Passing true, as the live flush does, sets End_MAX so AddRow keeps
        /// accepting arrivals.
        /// </summary>
        private void TrimTopDo(bool update)
        {
            List<SensorLogRowData> removeRows = new List<SensorLogRowData>();
            for (int i = 0; i < CommonParameter.TrimCount; i++)
            {
                removeRows.Add(Rows.ElementAt(i));
            }
            if (update)
                _scrollViewer.Tag = ScrollAction.End_MAX;
            else
                _scrollViewer.Tag = ScrollAction.ResetScrollBar_End;            // To avoid trimming repeatly
            Rows.RemoveRange(removeRows);
        }

        /// <summary>
        /// Replaces Rows with the first page from the Latter query starting at int.MinValue. With
        /// All selected the day is Dates[Count - 2], the last real entry. Rows is swapped for a new
        /// collection and announced with RaisePropertyChanged instead of being cleared, and the Tag
        /// becomes GoTop.
        /// </summary>
        private void ResetGoTopDo()
        {
            // Preprocess range
            #region
            string selectedSensorID = SelectedSensor.ID;
            if (selectedSensorID == Properties.Resources.Sensor_All)
            {
                selectedSensorID = "";
            }
            else if (selectedSensorID == Properties.Resources.Sensor_Executing)
            {
                _executingSensors = selectedSensorID = XQSensorExecLogMgrInstance.Instance.XQSensorSvcWrapper.GetExecutingSensorID();
                if (selectedSensorID.Length == 0) return;
            }

            // Date
            Date selectedDate = SelectedDate;
            bool getAllDay = false;
            if (SelectedDate.DisplayString == Properties.Resources.Date_All)
            {
                if (Dates.Count <= 1) return;
                selectedDate = Dates[Dates.Count - 2];
                getAllDay = true;
            }
            #endregion


            // Execute query
            Task.Run(() =>
            {
                List<SensorLogRowData> newRows = new List<SensorLogRowData>();

                XQSensorExecLogMgrInstance.Instance.XSSensorLogSvcWrapper.GetSensorLogByDateAndSeqNumAndCountLatter(selectedSensorID,
                                                                                                                        "",
                                                                                                                        Convert.ToInt32(SelectedType.Filter),
                                                                                                                        selectedDate.FormattedDate,
                                                                                                                        int.MinValue,
                                                                                                                        CommonParameter.FetchCount,
                                                                                                                        getAllDay,
                                                                                                                        out newRows);
                DispatcherHelper.UIDispatcher?.InvokeAsync(() =>
                {
                    _scrollViewer.Tag = ScrollAction.GoTop;
                    Rows = new ObservableRangeCollection<SensorLogRowData>(newRows);
                    RaisePropertyChanged("Rows");
                });
            });
        }

        /// <summary>
        /// Counterpart of ResetGoTopDo for the other end. It uses the Earlier query from
        /// int.MaxValue, Dates[0] for an All date, and sets the Tag to GoEnd_MAX before swapping in
        /// the new collection.
        /// </summary>
        private void ResetGoEndDo()
        {
            // Preprocess range
            #region
            string selectedSensorID = SelectedSensor.ID;
            if (selectedSensorID == Properties.Resources.Sensor_All)
            {
                selectedSensorID = "";
            }
            else if (selectedSensorID == Properties.Resources.Sensor_Executing)
            {
                _executingSensors = selectedSensorID = XQSensorExecLogMgrInstance.Instance.XQSensorSvcWrapper.GetExecutingSensorID();
                if (selectedSensorID.Length == 0) return;
            }

            // Date
            Date selectedDate = SelectedDate;
            bool getAllDay = false;
            if (SelectedDate.DisplayString == Properties.Resources.Date_All)
            {
                if (Dates.Count <= 1) return;
                selectedDate = Dates[0];
                getAllDay = true;
            }
            #endregion


            // Execute query
            Task.Run(() =>
            {
                List<SensorLogRowData> newRows = new List<SensorLogRowData>();
                XQSensorExecLogMgrInstance.Instance.XSSensorLogSvcWrapper.GetSensorLogByDateAndSeqNumAndCountEarlier(selectedSensorID,
                                                                                                                        "",
                                                                                                                        Convert.ToInt32(SelectedType.Filter),
                                                                                                                        selectedDate.FormattedDate,
                                                                                                                        int.MaxValue,
                                                                                                                        CommonParameter.FetchCount,
                                                                                                                        getAllDay,
                                                                                                                        out newRows);

                DispatcherHelper.UIDispatcher?.InvokeAsync(() =>
                {
                    _scrollViewer.Tag = ScrollAction.GoEnd_MAX;
                    Rows = new ObservableRangeCollection<SensorLogRowData>(newRows);
                    RaisePropertyChanged("Rows");
                });
            });
        }

        /// <summary>
        /// Loads the page after the bottom row using the Latter query bounded by the last row's
        /// SeqNum. A full page sets the Tag to Fetch_MAX, and a short one sets End_MAX, the state
        /// in which AddRow accepts live rows. Past MaxRowCount the top is trimmed, and End_MAX is
        /// kept when it was set.
        /// </summary>
        private void AtEndDo()
        {
            // An empty Rows has no cursor row, so nothing is loaded.
            if (Rows.Count == 0) return;

            List<SensorLogRowData> rows = Rows.ToList();
            string seqnum = rows.LastOrDefault()?.SeqNum;

            // Preprocess range
            #region
            string selectedSensorID = SelectedSensor.ID;
            if (selectedSensorID == Properties.Resources.Sensor_All)
            {
                selectedSensorID = "";
            }
            else if (selectedSensorID == Properties.Resources.Sensor_Executing)
            {
                _executingSensors = selectedSensorID = XQSensorExecLogMgrInstance.Instance.XQSensorSvcWrapper.GetExecutingSensorID();
                if (selectedSensorID.Length == 0) return;
            }

            // Date
            bool getAllDay = false;
            long formattedDate = SelectedDate.FormattedDate;
            if (SelectedDate.DisplayString == Properties.Resources.Date_All)
            {
                // With All selected, the day is parsed from the last row's Date text as in
                // ExportSendQuery. Text with fewer than four parts stops the load.
                string time = rows.LastOrDefault().Date;
                char[] dateSeparators = { '/', ' ' };
                string[] dateParts = time.Split(dateSeparators, 4);
                if (dateParts.Length < 4) return;
                formattedDate = long.Parse("" + long.Parse(dateParts[0]).ToString("D4") + long.Parse(dateParts[1]).ToString("D2") + long.Parse(dateParts[2]).ToString("D2"));
                getAllDay = true;
            }
            #endregion


            // Execute query
            Task.Run(() =>
            {
                List<SensorLogRowData> newRows = new List<SensorLogRowData>();
                XQSensorExecLogMgrInstance.Instance.XSSensorLogSvcWrapper.GetSensorLogByDateAndSeqNumAndCountLatter(selectedSensorID,
                                                                                                                        "",
                                                                                                                        Convert.ToInt32(SelectedType.Filter),
                                                                                                                        formattedDate,
                                                                                                                        long.Parse(seqnum),
                                                                                                                        CommonParameter.FetchCount,
                                                                                                                        getAllDay,
                                                                                                                        out newRows);

                DispatcherHelper.UIDispatcher?.InvokeAsync(() =>
                {

                    _scrollViewer.Tag = newRows.Count >= CommonParameter.FetchCount ? _scrollViewer.Tag = ScrollAction.Fetch_MAX : ScrollAction.End_MAX;
                    AddRows(newRows);

                    if (Rows.Count > CommonParameter.MaxRowCount)
                    {
                        if((ScrollAction)_scrollViewer.Tag == ScrollAction.End_MAX)
                            TrimTopDo(true);
                        else
                            TrimTopDo(false);
                    }
                });
            });
        }

        /// <summary>
        /// Loads the page before the top row using the Earlier query bounded by the first row's
        /// SeqNum, and inserts it at the top. A full page sets AtTop_MAX and a short one Top_MAX.
        /// Past MaxRowCount the bottom is trimmed, so the newly loaded top rows stay.
        /// </summary>
        private void AtTopDo()
        {
            if (Rows.Count == 0) return;

            List<SensorLogRowData> rows = Rows.ToList();
            // "0" is used when the first row's SeqNum is null.
            string seqNum = rows.FirstOrDefault()?.SeqNum ?? "0";

            // Preprocess range
            #region
            string selectedSensorID = SelectedSensor.ID;
            if (selectedSensorID == Properties.Resources.Sensor_All)
            {
                selectedSensorID = "";
            }
            else if (selectedSensorID == Properties.Resources.Sensor_Executing)
            {
                _executingSensors = selectedSensorID = XQSensorExecLogMgrInstance.Instance.XQSensorSvcWrapper.GetExecutingSensorID();
                if (selectedSensorID.Length == 0) return;
            }

            // Date
            bool getAllDay = false;
            long formattedDate = SelectedDate.FormattedDate;
            if (SelectedDate.DisplayString == Properties.Resources.Date_All)
            {
                // Same date parsing as AtEndDo, using the first row instead of the last.
                string time = rows.FirstOrDefault().Date;
                char[] dateSeparators = { '/', ' ' };
                string[] dateParts = time.Split(dateSeparators, 4);
                if (dateParts.Length < 4) return;
                formattedDate = long.Parse("" + long.Parse(dateParts[0]).ToString("D4") + long.Parse(dateParts[1]).ToString("D2") + long.Parse(dateParts[2]).ToString("D2"));
                getAllDay = true;
            }
            #endregion


            // Execute query
            Task.Run(() =>
            {
                List<SensorLogRowData> newRows = new List<SensorLogRowData>();
                XQSensorExecLogMgrInstance.Instance.XSSensorLogSvcWrapper.GetSensorLogByDateAndSeqNumAndCountEarlier(selectedSensorID,
                                                                                                                        "",
                                                                                                                        Convert.ToInt32(SelectedType.Filter),
                                                                                                                        formattedDate,
                                                                                                                        long.Parse(seqNum),
                                                                                                                        CommonParameter.FetchCount,
                                                                                                                        getAllDay,
                                                                                                                        out newRows);
                DispatcherHelper.UIDispatcher?.InvokeAsync(() =>
                {
                    _scrollViewer.Tag = newRows.Count >= CommonParameter.FetchCount ? _scrollViewer.Tag = ScrollAction.AtTop_MAX : _scrollViewer.Tag = ScrollAction.Top_MAX;
                    InsertTopRows(newRows);

                    if (Rows.Count > CommonParameter.MaxRowCount) TrimEndDo();
                });
            });
        }
        #endregion

        // ------- Export files --------
        #region
        private void Export()
        {
            // Export is ignored until Init has finished.
            if (!_init) return;

            // The Windows Forms dialog is shown modally on the calling thread. Only the writing
            // moves to a pool thread, which reads dialog.FileName after the dialog has closed.
            System.Windows.Forms.SaveFileDialog dialog = new System.Windows.Forms.SaveFileDialog();
            dialog.Filter = "csv files (*.csv)|*.csv|All files (*.*)|*.*";
            dialog.FileName = FormatExportFilename();
            dialog.DefaultExt = "csv";

            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                Task.Run(() => {
                    try {
                        string filename = Path.GetFullPath(dialog.FileName);
                        // Encoding.UTF8 writes a byte-order mark at the start of the file, and the
                        // false argument overwrites any existing file.
                        using (StreamWriter writer = new StreamWriter(filename, false, Encoding.UTF8))
                        {
                            // Ten header columns, each followed by a comma in the same way as the
                            // data cells ExportSendQuery writes.
                            writer.Write(Properties.Resources.Header_Name + ",");
                            writer.Write(Properties.Resources.Header_Date + ",");
                            writer.Write(Properties.Resources.Header_Product + ",");
                            writer.Write(Properties.Resources.Header_Action + ",");
                            writer.Write(Properties.Resources.Header_Price + ",");
                            writer.Write(Properties.Resources.Header_RecDate + ",");
                            writer.Write(Properties.Resources.Header_Volume + ",");
                            writer.Write(Properties.Resources.Header_PriceChange + ",");
                            writer.Write(Properties.Resources.Header_PriceChangeRatio + ",");
                            writer.Write(Properties.Resources.Header_Message + ",");
                            writer.WriteLine();

                            // The rows come from the service, not from Rows, so the file covers
                            // every matching log and not just the loaded window. Rows is consulted
                            // only for emptiness and, with an All date, for the starting day.
                            ExportSendQuery(writer);
                            
                            writer.Close();
                        }
                    }
                    catch (IOException ioEx)
                    {
                        // This catch runs on the pool thread, so the message box is posted to the
                        // UI thread. IOException and every other exception show the same dialog.
                        DispatcherHelper.UIDispatcher?.InvokeAsync(() => {
                            MessageBox.Show(ioEx.Message, Properties.Resources.Export_DlgTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                        });
                    }
                    catch (Exception ex)
                    {
                        DispatcherHelper.UIDispatcher?.InvokeAsync(() => {
                            MessageBox.Show(ex.Message, Properties.Resources.Export_DlgTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                        });
                    }
                });
            }
        }

        /// <summary>
        /// Builds the default file name from the selected sensor: the All or Executing resource
        /// text as it is, otherwise the configured sensor name. Characters invalid in file names
        /// are removed by splitting on them and joining the pieces, so A:B becomes AB. An empty
        /// result falls back to a fixed name, and today's date in yyyyMMdd form follows an
        /// underscore.
        /// </summary>
        private string FormatExportFilename()
        {
            string id = SelectedSensor?.ID;

            string sensor = id == Properties.Resources.Sensor_All ||
                            id == Properties.Resources.Sensor_Executing ?
                            id : XQSensorExecLogMgrInstance.Instance.XQSensorSvcWrapper.GetXQSensorName(id);

            string filename = string.Concat(sensor.Split(Path.GetInvalidFileNameChars()));
            if (string.IsNullOrEmpty(filename)) filename = "SensorLogExport";
            string date = DateTime.Now.ToString("yyyyMMdd");
            return filename + "_" + date;
        }
        #endregion
    }
}
