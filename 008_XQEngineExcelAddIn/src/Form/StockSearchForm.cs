/*
 * Lets the user find a trading symbol, either by typing a keyword or by browsing a tree of groups,
 * and returns the clicked row in m_sStock after setting DialogResult to OK. Load creates a
 * one-second timer and subscribes to DAQEngineCommMgr events, and OnShown builds the list columns
 * and starts a background load of the group tree. Typing starts the timer; each tick compares the
 * text with the last keyword and, when it differs, runs Search, which parses the reply into three
 * shared collections and posts the tree and list to the UI thread. Selecting a tree node lists
 * that group's symbols, filtered by the current search results when there are any. Every
 * background job goes through the shared m_ctsTask/m_Task pair, and a new job cancels the previous
 * one before starting.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

using System.Collections;
using System.Collections.Specialized;

using XQEngineExcelAddIn.Properties;
using XQEngineExcelAddIn.Form;

using DAQEngineComm;
using DAQEngineComm.Data;

using System.Timers;

namespace XQEngineExcelAddIn.Form
{
	public class GroupComboBoxItem // combobox 用類別
	{
		private GroupFields m_GroupFields;
		public GroupComboBoxItem(GroupFields group)
		{
			m_GroupFields = group;
		}

		public string GroupID
		{
			get
			{
				// Trims sGroupID, so padding around the stored ID never reaches callers.
				return m_GroupFields.sGroupID.Trim();
			}
		}
		public override string ToString()
		{
			// A null name shows as an empty entry instead of throwing in the combo box.
			return m_GroupFields.sName ?? "";
		}
	}

	/// <summary>
	/// Holds either a CategoryInfo from the first constructor or a raw ID/name pair from the
	/// second. Both properties test m_CategoryInfo for null to choose which source to read.
	/// </summary>
	public class CategoryComboBoxItem // combobox 用類別
	{
		/// <summary>
		/// 依市場別查詢用
		/// </summary>
		public CategoryInfo m_CategoryInfo;
		
		/// <summary>
		/// 依產業別查詢用
		/// </summary>
		private int m_nID = -1;
		private string m_sName = "";

		public CategoryComboBoxItem(CategoryInfo info)
		{
			m_CategoryInfo = info;
		}

		/// <summary>
		/// Leaving m_CategoryInfo null makes CategoryID and ToString read m_nID and m_sName.
		/// </summary>
		public CategoryComboBoxItem(int nID, string sName)
		{
			m_CategoryInfo = null;
			m_nID = nID;
			m_sName = sName;
		}

		public int CategoryID
		{
			get
			{
				// If the first constructor was given null, this returns the -1 default; an item
				// built as (3, "x") returns 3.
				return (m_CategoryInfo == null) ? m_nID : m_CategoryInfo.CategoryID;
			}
		}
		public override string ToString()
		{
			// ?? binds tighter than ?:, so the empty-string fallback applies only to
			// m_CategoryInfo.Name; m_sName is returned as it is.
			return (m_CategoryInfo == null) ? m_sName : m_CategoryInfo.Name ?? "";
		}
	}

    public class StockSearchForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// The single slot for the running background job. InitUIData, Search and
        /// QueryStockTreeView_AfterSelect each replace it, and Search, AfterSelect and FormClosed
        /// cancel the current job first.
        /// </summary>
        private CancellationTokenSource m_ctsTask = null;
        private Task m_Task = null;
        
        /// <summary>
        /// Read by the caller after the dialog closes with OK, in the form "ID name". It stays
        /// empty unless a row passing ExchFilter.CheckSymbolValid is clicked.
        /// </summary>
        public string m_sStock = "";

        /// <summary>
        /// All (1) is passed as the group type to QueryGroupSymbolIDs. The text of SearchedSymbol
        /// is the Name of the synthetic "all results" tree node, which AfterSelect matches.
        /// </summary>
        enum GroupType
        {
            All = 1,
            Symbol = 2,
            Group = 3,
            TSSymbol = 4,
            CloudSymbol = 5,
            AlertSymbol = 6,
            SearchedSymbol = 7
        }

        private Image DeleteImage = Resources.Img_Delete;
        private Image FindImage = Resources.Img_Find;
        /// <summary>
        /// Maps symbol ID to name in the order the search reply listed them, so the list view shows
        /// results in reply order.
        /// </summary>
        private OrderedDictionary m_SearchResult = new OrderedDictionary();
        /// <summary>
        /// Maps each group ID to the set of child IDs found under it. The sorted keys fix the order
        /// of the top-level nodes in the search tree.
        /// </summary>
        private SortedDictionary<string, HashSet<string>> m_SearchGroupResult = new SortedDictionary<string, HashSet<string>>();
        /// <summary>
        /// Maps group and child IDs to display names, taken from the trailing section of the search
        /// reply. Tree building looks up every ID here.
        /// </summary>
        private Dictionary<string, string> m_SearchGroupIDNameResult = new Dictionary<string, string>();
        
        /// <summary>
        /// The keyword the timer last acted on. A tick whose text equals it does nothing.
        /// </summary>
        private string _searchKeyword = "";
        private string _StartUpSearchKeyword = "";
        /// <summary>
        /// Set when a search found nothing and the list view, columns included, was cleared. The
        /// next timer tick rebuilds the columns through InitUI.
        /// </summary>
        private bool _bZeroMatch_ReInitUI = false;
        private System.Timers.Timer _searchTimer = null;

        #region Windows Form 設計工具產生的程式碼
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.GroupBox groupBox1;
        private Label label2;
        private TextBox QueryStockNOTextBox;
        private Label SymbolListLabel;
        private ListView QueryStockListView;
        private SplitContainer splitContainer1;
        private TreeView QueryStockTreeView;
        private Button SearchSymbolBtn;
        private Label ZeroMatchLabel;
        #endregion
        public StockSearchForm()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Call before showing the form. Clearing _searchKeyword means the keyword is searched
        /// again even if it matches the previous run.
        /// </summary>
        public void SetQueryStockNOTextBox(string sKeyword)
        {
            _StartUpSearchKeyword = sKeyword;
            _searchKeyword = ""; // 清上次的搜尋內容
        }

        /// <summary>
        /// Runs after Load, so the timer already exists. Assigning the keyword fires TextChanged,
        /// which starts the timer, and that leads to the actual search.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            InitUI();
            InitUIData();
            if (_StartUpSearchKeyword.Length > 0)
                QueryStockNOTextBox.Text = _StartUpSearchKeyword;
            else
                QueryStockNOTextBox.Text = "";
            base.OnShown(e);
        }

        /// <summary>
        /// The timer must exist before OnShown sets the text. The three handlers added here are
        /// removed in StockSearchForm_FormClosed.
        /// </summary>
        private void StockSearchForm_Load(object sender, EventArgs e)
        {
            if (GlobalData.ThisApp != null)
                GlobalData.ThisApp.Init(true);
            InitSearchTimer();
            DAQEngineCommMgr.instance.OnConnectStatus += OnConnectStatus;
            DAQEngineCommMgr.instance.OnDataReadyNotify += OnDataReadyNotify;
            DAQEngineCommMgr.instance.OnSymbolCacheInitFinish += OnSymbolCacheInitFinish;
        }

        /// <summary>
        /// Requests cancellation of any running job and stops the timer, logging any exception. The
        /// event handlers are then removed outside the try, so the singleton stops calling into the
        /// closed form even if that cleanup failed.
        /// </summary>
        private void StockSearchForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            try
            {
                if(m_Task != null)
                {
                    // The first part holds in every task state, so this cancels whenever Status is
                    // anything other than RanToCompletion.
                    if ((!m_Task.IsCanceled || !m_Task.IsCompleted || !m_Task.IsFaulted) && m_Task.Status != TaskStatus.RanToCompletion)
                    {
                        m_ctsTask.Cancel();
                        m_ctsTask.Token.WaitHandle.WaitOne();
                    }
                }
                _searchTimer.Stop();
            }
            catch (Exception ex)
            {
                GlobalData.LogException(ex);
            }

            DAQEngineCommMgr.instance.OnConnectStatus -= OnConnectStatus;
            DAQEngineCommMgr.instance.OnDataReadyNotify -= OnDataReadyNotify;
            DAQEngineCommMgr.instance.OnSymbolCacheInitFinish -= OnSymbolCacheInitFinish;
        }

        /// <summary>
        /// ListView.Clear removes columns as well as items, so this rebuilds the code (80 px) and
        /// name (290 px) columns and hides the zero-match label.
        /// </summary>
        private void InitUI()
        {
            try
            {
                QueryStockListView.Clear();
                string[] SymbolList_Colum_Title = null;
                int[] SymbolList_Colum_Width = null;
                {
                    SymbolList_Colum_Title = new string[] { "代碼", "名稱" };
                    SymbolList_Colum_Width = new int[] { 80, 290 };
                    ZeroMatchLabel.Hide();
                    // Passing false leaves HeaderStyle unchanged, because InitListView sets None
                    // only when the flag is true.
                    InitListView(QueryStockListView, SymbolList_Colum_Title, SymbolList_Colum_Width, false);
                    
                }
                
            }
            catch (Exception ex)
            {
                GlobalData.LogException(ex);
            }
        }

        /// <summary>
        /// Resets the button, list and label, then fetches the top-level groups synchronously. If
        /// GetMainGroup returns null, the tree is left as it was. Otherwise a background task
        /// queries each group's children and posts a two-level tree to the UI thread.
        /// </summary>
        private void InitUIData()
        {
            try
            {
                SearchSymbolBtn.Image = FindImage;
                QueryStockListView.Items.Clear();
                SymbolListLabel.Text = Resources.SymbolList;
                GroupFields[] groupList = DAQEngineCommMgr.instance.GetMainGroup(1);
                if (groupList == null)
                    return;

                List<TreeNode> nodes = new List<TreeNode>();
                // A new source replaces m_ctsTask without cancelling the old one. ctsInit is
                // captured so this task keeps checking its own source after the field is replaced.
                m_ctsTask = new CancellationTokenSource();
                CancellationTokenSource ctsInit = m_ctsTask;
                m_Task = Task.Factory.StartNew(() =>
                {
                    // 查商品組
                    foreach (GroupFields group in groupList)
                    {
                        // Each query uses the source created for this load; a group whose
                        // sub-group query was cancelled or returned null is left out of the tree.
                        CancellationTokenSource ctsTmp = ctsInit;
                        GroupFields[] subGroupList = DAQEngineCommMgr.instance.QueryListSubGroupID(group.nGroupType, group.sGroupID, ctsTmp);
                        if (!ctsTmp.IsCancellationRequested && subGroupList != null)
                        {
                            List<TreeNode> subNodes = new List<TreeNode>();
                            foreach (GroupFields subgroup in subGroupList)
                            {
                                TreeNode subnode = new TreeNode(subgroup.sName);
                                subnode.Name = subgroup.sGroupID;
                                subNodes.Add(subnode);
                            }
                            // Node names carry group IDs, which QueryStockTreeView_AfterSelect
                            // passes to QueryGroupSymbolIDs.
                            TreeNode node = new TreeNode(group.sName, subNodes.ToArray());
                            node.Name = group.sGroupID;
                            nodes.Add(node);
                        }
                    }

                    // Unless the load was cancelled, the tree is rebuilt on the UI thread even
                    // when every group was skipped, which leaves it empty.
                    if (ctsInit.IsCancellationRequested)
                        return;
                    // The TreeView may only be changed on the UI thread. BeginUpdate/EndUpdate
                    // keep it from redrawing for each added node.
                    this.BeginInvoke(new MethodInvoker(() =>
                    {
                        QueryStockTreeView.BeginUpdate();
                        QueryStockTreeView.Nodes.Clear();
                        QueryStockTreeView.Nodes.AddRange(nodes.ToArray());
                        QueryStockTreeView.EndUpdate();
                    }));
                }, m_ctsTask.Token);
            }
            catch (Exception ex)
            {
                GlobalData.LogException(ex);
            }
        }

        /// <summary>  			
        /// 初始化 ListView 資料 		
        /// </summary>  			
        private bool InitListView(ListView view, string[] fieldName, int[] fieldWidth, bool bColumnHeadersVisible = true)
        {

            view.View = View.Details;
            view.FullRowSelect = true;
            view.Columns.Clear();

            if (bColumnHeadersVisible)
                view.HeaderStyle = ColumnHeaderStyle.None;

            for (int i = 0; i < fieldName.Length; i++)
            {
                ColumnHeader header = new ColumnHeader();
                header.Text = fieldName[i];
                header.Width = fieldWidth[i];
                view.Columns.Add(header);
            }

            return true;
        }

        /// <summary>
        /// Called from the timer thread. It ends any earlier job, posts the "searching" hint, then
        /// starts a task that queries _searchKeyword, parses the reply into the shared collections,
        /// builds nodes and rows off the UI thread, and posts them.
        /// </summary>
        private void Search()
        {
            if (m_Task != null)
            {
                if ((!m_Task.IsCanceled || !m_Task.IsCompleted || !m_Task.IsFaulted) && m_Task.Status != TaskStatus.RanToCompletion)
                {
                    m_ctsTask.Cancel();
                    // Blocks until the token's wait handle is signalled and the previous task has
                    // ended, so two runs never fill the shared results at once.
                    m_ctsTask.Token.WaitHandle.WaitOne();
                    try { m_Task.Wait(); } catch (AggregateException) { }
                }
            }
            // Posted with BeginInvoke because this method runs on the timer's thread, not the UI
            // thread.
            this.BeginInvoke(new MethodInvoker(() => {
                SymbolListLabel.Text = Resources.SearchingHint;
            }));
            

            
            m_ctsTask = new CancellationTokenSource();
            m_Task = Task.Factory.StartNew(() =>
            {

                CancellationTokenSource ctsTmp = m_ctsTask;
                Data_SearchSymbols searchResult = DAQEngineCommMgr.instance.QuerySearchSymbolGroup(_searchKeyword, 5000, ctsTmp);
                // The shared collections are cleared and refilled before the cancellation check,
                // so a cancelled search still replaces their contents.
                DisposeSearchResult(searchResult);
                if (ctsTmp.IsCancellationRequested)
                    return;

                List<TreeNode> GroupNode = new List<TreeNode>();
                // Each group ID becomes a top node with its child IDs as children. For example,
                // group A with children {A1, A2} gives a node with two children. An ID missing
                // from m_SearchGroupIDNameResult throws KeyNotFoundException, which ends the task
                // before the UI is updated.
                foreach (string group in m_SearchGroupResult.Keys)
                {
                    List<TreeNode> SubGroupNodes = new List<TreeNode>();
                    foreach (string subgroup in m_SearchGroupResult[group])
                    {
                        TreeNode subnode = new TreeNode(m_SearchGroupIDNameResult[subgroup]);
                        subnode.Name = subgroup;
                        SubGroupNodes.Add(subnode);
                    }
                    TreeNode node = new TreeNode(m_SearchGroupIDNameResult[group], SubGroupNodes.ToArray());
                    node.Name = group;
                    GroupNode.Add(node);
                }

                List<ListViewItem> symbolItems = new List<ListViewItem>();
                foreach (DictionaryEntry item in m_SearchResult)
                {
                    ListViewItem listItem = new ListViewItem(item.Key.ToString());
                    // The Tag keeps the ID; the click handler reads it through Tag.ToString().
                    listItem.Tag = item.Key;
                    ListViewItem.ListViewSubItem subItem = new ListViewItem.ListViewSubItem();
                    subItem.Text = item.Value.ToString();
                    listItem.SubItems.Add(subItem);

                    symbolItems.Add(listItem);
                }

                // InitSearchGroupTree either adds the "all results" node or shows the zero-match
                // state, then the list is replaced with the new rows.
                this.BeginInvoke(new MethodInvoker(() => {
                    InitSearchGroupTree(GroupNode);
                    QueryStockListView.Items.Clear();
                    QueryStockListView.BeginUpdate();
                    QueryStockListView.Items.AddRange(symbolItems.ToArray());
                    QueryStockListView.EndUpdate();
                }));
                
            },m_ctsTask.Token);
        }

        /// <summary>
        /// The timer starts only if it isn't already running, so a tick comes about one second
        /// after the first keystroke of a burst, not after the last one.
        /// </summary>
        private void SearchStockTextBox_TextChanged(object sender, EventArgs e)
        {
            if (_searchTimer != null && !_searchTimer.Enabled)
                _searchTimer.Start();
        }

        /// <summary>
        /// 依條件查詢將收到的資料放到ListView
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void QueryStockTreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (m_Task != null)
            {
                if ((!m_Task.IsCanceled || !m_Task.IsCompleted || !m_Task.IsFaulted) && m_Task.Status != TaskStatus.RanToCompletion)
                {
                    m_ctsTask.Cancel();
                    m_ctsTask.Token.WaitHandle.WaitOne();
                }
            }

            // Matches on the node Name "SearchedSymbol", which InitSearchGroupNode gave the
            // synthetic node.
            if(e.Node.Name.Equals(GroupType.SearchedSymbol.ToString()))
            {
                List<ListViewItem> symbolItems = new List<ListViewItem>();
                foreach (DictionaryEntry item in m_SearchResult)
                {
                    ListViewItem listItem = new ListViewItem(item.Key.ToString());
                    listItem.Tag = item.Key.ToString();
                    ListViewItem.ListViewSubItem subItem = new ListViewItem.ListViewSubItem();
                    subItem.Text = item.Value.ToString();
                    listItem.SubItems.Add(subItem);
                    symbolItems.Add(listItem);
                }

                QueryStockListView.BeginUpdate();
                QueryStockListView.Items.Clear();
                QueryStockListView.Items.AddRange(symbolItems.ToArray());
                QueryStockListView.EndUpdate();

                SymbolListLabel.Text = Resources.SearchResultHint + " : (" + m_SearchResult.Count.ToString() + ")";

                return;
            }

            m_ctsTask = new CancellationTokenSource();
            m_Task = Task.Factory.StartNew(() =>
            {


                CancellationTokenSource ctsTmp = m_ctsTask;
                // The node Name is sent as the group ID. If the result is null or empty, or a
                // later query returns nothing, the task ends and the previous list stays on
                // screen.
                string sSymbolIDList = DAQEngineCommMgr.instance.QueryGroupSymbolIDs((int)GroupType.All, e.Node.Name, ctsTmp);
                if (ctsTmp.IsCancellationRequested)
                    return;

                if (string.IsNullOrEmpty(sSymbolIDList))
                    return;

                SymbolInfo_QuoteFields[] list = DAQEngineCommMgr.instance.QuerySymbolIDs(sSymbolIDList, ctsTmp);
                if (ctsTmp.IsCancellationRequested)
                    return;

                if (list == null || list.Length == 0)
                    return;

                // Stops before BeginInvoke once the form has been disposed.
                if (this.IsDisposed)
                    return;

                List<ListViewItem> symbolItems = new List<ListViewItem>();
                // When a search is active, only symbols whose ID is a key of m_SearchResult are
                // kept. For example, if the results hold A and B and the group holds A and C, only
                // A is listed and the label shows (1).
                int SearchResultCount = m_SearchResult.Count;
                if (SearchResultCount > 0)
                {
                    // 顯示的內容請在搜尋結果裡
                    for (int i = 0; i < list.Length; i++)
                    {
                        bool bInSearchResult = false;
                        // j is not used in the lookup, so a row is kept exactly when
                        // m_SearchResult contains its ID.
                        for (int j = 0; j < SearchResultCount; j++)
                        {
                            if(m_SearchResult.Contains(list[i].SymInfo.sID))
                            {
                                bInSearchResult = true;
                                break;
                            }
                        }

                        if (bInSearchResult)
                        {
                            ListViewItem listItem = new ListViewItem(list[i].SymInfo.sID);
                            listItem.Tag = list[i].SymInfo.sID;
                            ListViewItem.ListViewSubItem subItem = new ListViewItem.ListViewSubItem();
                            subItem.Text = list[i].SymInfo.sName;
                            listItem.SubItems.Add(subItem);
                            symbolItems.Add(listItem);
                        }
                    }
                }
                else
                {
                    // 顯示全部區內商品
                    for (int i = 0; i < list.Length; i++)
                    {
                        ListViewItem listItem = new ListViewItem(list[i].SymInfo.sID);
                        listItem.Tag = list[i].SymInfo.sID;
                        ListViewItem.ListViewSubItem subItem = new ListViewItem.ListViewSubItem();
                        subItem.Text = list[i].SymInfo.sName;
                        listItem.SubItems.Add(subItem);

                        symbolItems.Add(listItem);
                    }
                }
                this.BeginInvoke(new MethodInvoker(() =>
                {
                    QueryStockListView.Items.Clear();
                    QueryStockListView.BeginUpdate();
                    QueryStockListView.Items.AddRange(symbolItems.ToArray());
                    QueryStockListView.EndUpdate();

                    // While a search is active, the count is of the rows actually shown, not of
                    // all search results.
                    if (m_SearchResult.Count > 0)
                        SymbolListLabel.Text = Resources.SearchResultHint + " : (" + symbolItems.Count.ToString() + ")";
                    else
                        SymbolListLabel.Text = Resources.SymbolList;
                }));
                
            }, m_ctsTask.Token);
        }

        /// <summary>
        /// Clearing the text fires TextChanged; the next tick sees an empty keyword and reloads the
        /// full group tree. With an empty box, the click does nothing.
        /// </summary>
        private void SearchSymbolBtn_Click(object sender, EventArgs e)
        {
            if (QueryStockNOTextBox.Text.Length > 0)
            {
                QueryStockNOTextBox.Text = "";
                QueryStockListView.Items.Clear();
                m_SearchResult.Clear();
            }
        }
        
        /// <summary>
        /// Parses a '#'-separated reply. The first nSymbolGroupCount segments are symbol records,
        /// and the rest is a table of id:name entries. Any exception ends parsing and is logged,
        /// keeping whatever was added so far.
        /// </summary>
        private void DisposeSearchResult(Data_SearchSymbols result)
        {
            try
            {
                m_SearchResult.Clear();
                m_SearchGroupResult.Clear();
                m_SearchGroupIDNameResult.Clear();
                if (result.nSymbolGroupCount == 0)
                    return;

                char[] cSep = { '#' };
                // Limiting the split to count+1 parts keeps everything after the last record in
                // the final element. For example, with 2 records, "s1#s2#g1:N1#g2:N2" gives ["s1",
                // "s2", "g1:N1#g2:N2"].
                string[] sGroupCount = result.sData.Split(cSep, result.nSymbolGroupCount + 1);
                char[] c = { ':' };
                for (int i = 0; i < result.nSymbolGroupCount; i++)
                {
                    // The limit of 4 keeps any further ':' inside the group list. Records with
                    // fewer than four parts are skipped. Too few segments throw
                    // IndexOutOfRangeException, which is caught below.
                    string[] symbolInfo = sGroupCount[i].Split(c, 4);
                    //<symbolID>:<symbolName>:<sReserved>:<groupID>,<groupName>;<groupID>,<groupName>;<groupID>,<groupName>;...
                    if (symbolInfo.Length == 4)
                    {
                        // OrderedDictionary.Add throws on a duplicate symbol ID, which stops
                        // parsing at that record.
                        m_SearchResult.Add(symbolInfo[0], symbolInfo[1]);
                        string[] groups = symbolInfo[3].Split(new char[] { ';' });
                        foreach (var item in groups)
                        {
                            // Each ';' entry must be exactly "first,second". The second part is
                            // stored as a child ID under the first, and malformed entries are
                            // skipped.
                            string[] gInfo = item.Split(new char[] { ',' });
                            if (gInfo.Length != 2)
                                continue;

                            if(!m_SearchGroupResult.ContainsKey(gInfo[0]))
                            {
                                HashSet<string> sub = new HashSet<string>();
                                sub.Add(gInfo[1]);
                                m_SearchGroupResult[gInfo[0]] = sub;
                            }
                            else
                            {
                                // The HashSet drops a child ID repeated across records, so each
                                // child appears once under its group.
                                m_SearchGroupResult[gInfo[0]].Add(gInfo[1]);
                            }                            
                        }
                    }
                }
                // Re-splits sData the same way and keeps only the trailing element, which holds
                // the id:name table.
                string[] sGroupNameList = { result.sData.Split(cSep, result.nSymbolGroupCount + 1)[result.nSymbolGroupCount] };
                string[] sGroups = sGroupNameList[0].Split(new char[] { '#' });
                foreach (var item in sGroups)
                {
                    // The limit of 2 keeps names that contain ':' intact. A later entry with the
                    // same ID overwrites the earlier name.
                    string[] gInfo = item.Split(new char[] { ':' }, 2);
                    if (gInfo.Length != 2)
                        continue;
                    m_SearchGroupIDNameResult[gInfo[0]] = gInfo[1];
                }
            }
            catch (Exception ex)
            {
                GlobalData.LogException(ex);
            }
        }

        /// <summary>
        /// Runs on the UI thread. It clears the tree, lets InitSearchGroupNode add the synthetic
        /// node or switch to the zero-match state, then adds the nodes and shows the result count,
        /// which is 0 on no match.
        /// </summary>
        private void InitSearchGroupTree(List<TreeNode> GroupNode)
        {
            try
            {
                QueryStockTreeView.BeginUpdate();
                QueryStockTreeView.Nodes.Clear();

                InitSearchGroupNode(GroupNode);
                
                

                
                QueryStockTreeView.Nodes.AddRange(GroupNode.ToArray());
                QueryStockTreeView.EndUpdate();
                SymbolListLabel.Text = Resources.SearchResultHint + " : (" + m_SearchResult.Count.ToString() + ")";
            }
            catch (Exception ex)
            {
                GlobalData.LogException(ex);
            }
        }

        /// <summary>
        /// With no matches, the list view is cleared including its columns, the zero-match label is
        /// shown, and _bZeroMatch_ReInitUI is set for the next tick; no synthetic node is added.
        /// Otherwise an "all results" node goes first in the tree.
        /// </summary>
        private void InitSearchGroupNode(List<TreeNode> GroupNode)
        {
            if (GroupNode == null)
                return;
            if (m_SearchResult.Count == 0)
            {
                _bZeroMatch_ReInitUI = true;
                QueryStockListView.Clear();
                ZeroMatchLabel.Show();
                return;
            }
            TreeNode node = new TreeNode(Resources.SearchResultAll);
            node.Name = GroupType.SearchedSymbol.ToString();
            GroupNode.Insert(0, node);
        }
        #region DAQEngineComm event
        /// <summary>
        /// Arrives from the comm manager; ignored until the form has a handle and after it is
        /// disposed. Otherwise it posts a 500 ms pause followed by a reload of the group tree.
        /// </summary>
        private void OnSymbolCacheInitFinish()
        {
            if (!this.IsHandleCreated)
                return;
            if (this.IsDisposed)
                return;

            this.BeginInvoke(new MethodInvoker(() => {
                System.Threading.Thread.Sleep(500);
                InitUIData();

            }));

        }
        
        private void OnDataReadyNotify(ResultWaiter waiter)
        {
            // BeginInvoke needs a window handle, so notifications that arrive before the handle
            // exists are dropped.
            if (!this.IsHandleCreated)
                return;
            this.BeginInvoke(new MethodInvoker(() => {

            }));
        }

        private void OnConnectStatus(bool bIsConnected)
        {
            if (!this.IsHandleCreated)
                return;
            this.BeginInvoke(new MethodInvoker(() => {

            }));
        }

        #endregion DAQEngineComm event
        #region UI event

        /// <summary>
        /// Left clicks only. An ID rejected by ExchFilter.CheckSymbolValid shows NoDDEAuth and
        /// closes with OK, leaving m_sStock as it was. A valid row with Tag "A" and name "Alpha"
        /// sets m_sStock to "A Alpha".
        /// </summary>
        private void QueryStockListView_MouseClick(object sender, MouseEventArgs e)
        {
            ListView v = sender as ListView;
            if(e.Button == MouseButtons.Left)
            {
                ListViewHitTestInfo hitInfo = v.HitTest(e.Location);
                ListViewItem selectedItem = hitInfo.Item;
                if (selectedItem == null)
                    return;
                string tag = selectedItem.Tag.ToString();
                if (string.IsNullOrEmpty(tag))
                    return;
                if (tag != null && !ExchFilter.CheckSymbolValid(tag)) // 交易所條款單商品
                {
                    MessageBox.Show(Resources.NoDDEAuth);
                    this.DialogResult = DialogResult.OK;
                    return;
                }
                else
                {
                    string name = selectedItem.SubItems[1].Text;
                    m_sStock = string.Format("{0} {1}", tag, name);
                    this.DialogResult = DialogResult.OK;
                }

            }
        }
        #endregion UI event
        #region Timer
        /// <summary>
        /// Elapsed runs on a thread-pool thread because no SynchronizingObject is set. The timer
        /// starts stopped, so only TextChanged starts it.
        /// </summary>
        private void InitSearchTimer()
        {
            // Instantiate Timer with its event handler
            _searchTimer = new System.Timers.Timer(1000);
            _searchTimer.AutoReset = true;
            _searchTimer.Elapsed += OnTimedEvent;
            _searchTimer.Stop();
        }
        /// <summary>
        /// If the text equals the last keyword, this returns before Stop, so AutoReset keeps
        /// ticking every second until the text changes. Otherwise it posts a UI reset, records the
        /// keyword, starts Search for a non-empty keyword, and stops the timer.
        /// </summary>
        private void OnTimedEvent(Object sender, ElapsedEventArgs e)
        {
            string sKeyword = "";
            if (QueryStockNOTextBox == null)
                return;
            sKeyword = QueryStockNOTextBox.Text;
            if (sKeyword.Equals(_searchKeyword))
                return;
            this.BeginInvoke(new MethodInvoker(() =>
            {
                m_SearchResult.Clear();
                m_SearchGroupIDNameResult.Clear();
                m_SearchGroupResult.Clear();

                if (_bZeroMatch_ReInitUI)
                {
                    InitUI();
                    _bZeroMatch_ReInitUI = false;
                }

                // An empty keyword rebuilds the full group tree. A non-empty one switches the
                // button to the delete image, which SearchSymbolBtn_Click uses to clear the box.
                if (sKeyword.Length == 0)
                {
                    InitUIData();
                }
                else
                {
                    SearchSymbolBtn.Image = DeleteImage;
                }
            }));

            _searchKeyword = sKeyword;
            if (_searchKeyword.Length > 0)
                Search();
            _searchTimer.Stop();
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
                _searchTimer.Close();
                _searchTimer.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion Timer
        #region Windows Form 設計工具產生的程式碼

        /// <summary>
        /// 設計工具支援所需的方法 - 不要使用程式碼編輯器修改
        /// 這個方法的內容。
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.label2 = new System.Windows.Forms.Label();
            this.SearchSymbolBtn = new System.Windows.Forms.Button();
            this.QueryStockNOTextBox = new System.Windows.Forms.TextBox();
            this.QueryStockTreeView = new System.Windows.Forms.TreeView();
            this.SymbolListLabel = new System.Windows.Forms.Label();
            this.QueryStockListView = new System.Windows.Forms.ListView();
            this.ZeroMatchLabel = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.splitContainer1);
            this.groupBox1.Location = new System.Drawing.Point(18, 18);
            this.groupBox1.Margin = new System.Windows.Forms.Padding(4);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Padding = new System.Windows.Forms.Padding(4);
            this.groupBox1.Size = new System.Drawing.Size(558, 650);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "查詢商品";
            // 
            // splitContainer1
            // 
            this.splitContainer1.Location = new System.Drawing.Point(9, 21);
            this.splitContainer1.Margin = new System.Windows.Forms.Padding(4);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.label2);
            this.splitContainer1.Panel1.Controls.Add(this.SearchSymbolBtn);
            this.splitContainer1.Panel1.Controls.Add(this.QueryStockNOTextBox);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.QueryStockTreeView);
            this.splitContainer1.Size = new System.Drawing.Size(540, 609);
            this.splitContainer1.SplitterDistance = 40;
            this.splitContainer1.SplitterWidth = 6;
            this.splitContainer1.TabIndex = 2;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(1, 22);
            this.label2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(85, 18);
            this.label2.TabIndex = 1;
            this.label2.Text = "代碼/名稱";
            // 
            // SearchSymbolBtn
            // 
            this.SearchSymbolBtn.AutoSize = true;
            this.SearchSymbolBtn.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.SearchSymbolBtn.Image = global::XQEngineExcelAddIn.Properties.Resources.Img_Find;
            this.SearchSymbolBtn.Location = new System.Drawing.Point(502, 14);
            this.SearchSymbolBtn.Margin = new System.Windows.Forms.Padding(4);
            this.SearchSymbolBtn.Name = "SearchSymbolBtn";
            this.SearchSymbolBtn.Size = new System.Drawing.Size(22, 22);
            this.SearchSymbolBtn.TabIndex = 1;
            this.SearchSymbolBtn.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.SearchSymbolBtn.UseVisualStyleBackColor = true;
            this.SearchSymbolBtn.Click += new System.EventHandler(this.SearchSymbolBtn_Click);
            // 
            // QueryStockNOTextBox
            // 
            this.QueryStockNOTextBox.Location = new System.Drawing.Point(108, 15);
            this.QueryStockNOTextBox.Margin = new System.Windows.Forms.Padding(4);
            this.QueryStockNOTextBox.Name = "QueryStockNOTextBox";
            this.QueryStockNOTextBox.Size = new System.Drawing.Size(426, 29);
            this.QueryStockNOTextBox.TabIndex = 0;
            this.QueryStockNOTextBox.TextChanged += new System.EventHandler(this.SearchStockTextBox_TextChanged);
            // 
            // QueryStockTreeView
            // 
            this.QueryStockTreeView.ItemHeight = 18;
            this.QueryStockTreeView.Location = new System.Drawing.Point(4, 4);
            this.QueryStockTreeView.Margin = new System.Windows.Forms.Padding(4);
            this.QueryStockTreeView.Name = "QueryStockTreeView";
            this.QueryStockTreeView.Size = new System.Drawing.Size(530, 563);
            this.QueryStockTreeView.TabIndex = 0;
            this.QueryStockTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.QueryStockTreeView_AfterSelect);
            // 
            // SymbolListLabel
            // 
            this.SymbolListLabel.Location = new System.Drawing.Point(606, 28);
            this.SymbolListLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.SymbolListLabel.Name = "SymbolListLabel";
            this.SymbolListLabel.Size = new System.Drawing.Size(583, 18);
            this.SymbolListLabel.TabIndex = 1;
            this.SymbolListLabel.Text = "分類商品清單";
            // 
            // QueryStockListView
            // 
            this.QueryStockListView.Location = new System.Drawing.Point(609, 63);
            this.QueryStockListView.Margin = new System.Windows.Forms.Padding(4);
            this.QueryStockListView.Name = "QueryStockListView";
            this.QueryStockListView.Size = new System.Drawing.Size(580, 589);
            this.QueryStockListView.TabIndex = 2;
            this.QueryStockListView.UseCompatibleStateImageBehavior = false;
            this.QueryStockListView.MouseClick += new System.Windows.Forms.MouseEventHandler(this.QueryStockListView_MouseClick);
            // 
            // ZeroMatchLabel
            // 
            this.ZeroMatchLabel.AutoSize = true;
            this.ZeroMatchLabel.Location = new System.Drawing.Point(808, 315);
            this.ZeroMatchLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.ZeroMatchLabel.Name = "ZeroMatchLabel";
            this.ZeroMatchLabel.Size = new System.Drawing.Size(188, 18);
            this.ZeroMatchLabel.TabIndex = 3;
            this.ZeroMatchLabel.Text = "沒有搜尋出符合的商品";
            // 
            // StockSearchForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 18F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1221, 686);
            this.Controls.Add(this.ZeroMatchLabel);
            this.Controls.Add(this.QueryStockListView);
            this.Controls.Add(this.SymbolListLabel);
            this.Controls.Add(this.groupBox1);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "StockSearchForm";
            this.ShowIcon = false;
            this.Text = "商品查詢";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.StockSearchForm_FormClosed);
            this.Load += new System.EventHandler(this.StockSearchForm_Load);
            this.groupBox1.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }

    /// <summary>
    /// A TreeNode whose Name is the group ID and whose Text is the group name. GroupID returns the
    /// ID trimmed, and ToString returns the name, or "" if it is null.
    /// </summary>
    public class TreeNodeItem : TreeNode
    {
        private GroupFields m_GroupFields;
        private GroupFields[] m_GroupChilds;
        public TreeNodeItem(GroupFields group, GroupFields[] groupChilds = null)
        {
            m_GroupFields = group;
            m_GroupChilds = groupChilds;
            this.Name = group.sGroupID;
            this.Text = group.sName;
        }
        public string GroupID
        {
            get
            {
                return m_GroupFields.sGroupID.Trim();
            }
        }
        public override string ToString()
        {
            return m_GroupFields.sName ?? "";
        }
    }
}
