/*
 * Holds one strategy's identity (name, guid, system type and item type) plus loose per-page data
 * used while its tab or page is shown. Only Name raises PropertyChanged, and it raises it for
 * ShowText, so bindings to ShowText refresh whenever the name changes.
 */
using System.Collections.Generic;
using System.ComponentModel;
using BrideMex.Common.StrategyTreeView;

namespace CyleRix.Interface
{
    public class StrategyInfo : INotifyPropertyChanged
    { 
        string _name;

        public StrategyInfo()
        {
            TemporaryDataList = new List<object>();
        }

        /// <summary>
        /// Copies the identity fields and the position-loaded flag from another instance.
        /// </summary>
        public StrategyInfo(StrategyInfo info)
        {
            Name = info.Name;
            Guid = info.Guid;
            SystemType = info.SystemType;
            ItemType = info.ItemType;
            IsPositionLoaded = info.IsPositionLoaded;
        }
        
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                // ShowText is computed from Name, so the notification goes out under ShowText's
                // name rather than Name's.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ShowText)));
            }
        }

        /// <summary>
        /// 所有显示的页面的名称子类都会加点前缀或后缀 统一一个名称
        /// </summary>
        public string PageName { get; set; }

        public string Guid { get; set; }
        public TreeViewSystemType SystemType { get; set; }
        public TreeViewItemType ItemType { get; set; }

        public object TemporaryData { get; set; }

        public List<object> TemporaryDataList { get; set; }

        public string ShowText => Name;

        /// <summary>
        /// 是否持仓加载过了
        /// </summary>
        public bool IsPositionLoaded { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
