/*
 * Filters and sorts an ICollectionView whose items are MatchOrderRowData rows. AppendCondition
 * stores one condition per MatchOrderRecordFieldEnum key and installs a predicate that runs Filter
 * on each row. The predicate reads the dictionary at evaluation time, so stored conditions apply
 * at the next refresh. Sort replaces the view's sort descriptions with a single one named after
 * the enum member, and falls back to the default stored by SetDefaultSort when the direction is
 * neither Ascending nor Descending.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using BrideMex.Common.Enums;
using CyleRix.MatchOrderInfo.Enums;

namespace CyleRix.MatchOrderInfo.Utility
{
    public class OrderReportFilter
    {

        private ICollectionView _collection;

        /// <summary>
        /// Holds one value per field; a repeated key overwrites the earlier condition instead of
        /// adding a second one.
        /// </summary>
        private Dictionary<MatchOrderRecordFieldEnum, object> _filterDict;

        /// <summary>
        /// This struct keeps a null PropertyName until SetDefaultSort stores an ascending or
        /// descending entry, and Sort checks for that before using it.
        /// </summary>
        private SortDescription _defaultSort;
        public OrderReportFilter(ICollectionView collection)
        {
            _filterDict = new Dictionary<MatchOrderRecordFieldEnum, object>();
            _collection = collection;
        }

        public void AppendCondition(MatchOrderRecordFieldEnum key, object val)
        {
            if (_filterDict == null)
            {
                return;
            }
            if (_filterDict.ContainsKey(key))
            {
                _filterDict[key] = val;
            }
            else
            {
                _filterDict.Add(key, val);
            }

            CollectionFilter();
        }

        public void FilterRefresh()
        {
            _collection.Refresh();
        }

        public void CollectionFilter()
        {
            // The cast assumes every item in the view is a MatchOrderRowData; any other item type
            // throws InvalidCastException during filtering.
            _collection.Filter = delegate (object source)
            {
                var item = (MatchOrderRowData)source;
                return Filter(item);
            };
        }

        public void StopFilter()
        {
            _collection.Filter = null;
        }

        public void SetDefaultSort(MatchOrderRecordFieldEnum sortType, SortDirection sortState, bool isSort = false)
        {
            // Enum.GetName returns null for a value outside the enum, which turns the call into a
            // no-op. The member name is also the row property sorted on, so OrderTime sorts by a
            // property named OrderTime.
            var temp = Enum.GetName(typeof(MatchOrderRecordFieldEnum), sortType);
            if (string.IsNullOrEmpty(temp))
            {
                return;
            }

            // Any direction other than Ascending or Descending leaves the earlier default
            // unchanged.
            switch (sortState)
            {
                case SortDirection.Ascending:
                    _defaultSort = new SortDescription(temp, ListSortDirection.Ascending);
                    break;
                case SortDirection.Descending:
                    _defaultSort = new SortDescription(temp, ListSortDirection.Descending);
                    break;              
            }

            // For example, SetDefaultSort(OrderTime, Descending, true) both stores OrderTime
            // descending and applies it to the view at once.
            if (isSort)
            {
                Sort(sortType, sortState);
            }       
        }

        public void Sort(HeaderInfo info)
        {
            if (info == null)
            {
                return;
            }
            Sort(info.ColumnType, info.SortState);
        }

        public void Sort(MatchOrderRecordFieldEnum sortType, SortDirection sortState)
        {
            var temp = Enum.GetName(typeof(MatchOrderRecordFieldEnum), sortType);
            if (string.IsNullOrEmpty(temp))
            {
                return;
            }
            // Clearing first keeps at most one sort key on the view. For example, after
            // SetDefaultSort(OrderTime, Descending), calling Sort(Symbol, None) removes the Symbol
            // sort and restores OrderTime descending.
            _collection.SortDescriptions.Clear();
            switch (sortState)
            {
                case SortDirection.Ascending:
                    _collection.SortDescriptions.Add(new SortDescription(temp, ListSortDirection.Ascending));
                    break;
                case SortDirection.Descending:
                    _collection.SortDescriptions.Add(new SortDescription(temp, ListSortDirection.Descending));
                    break;
                default:
                    if (!string.IsNullOrEmpty(_defaultSort.PropertyName))
                    {
                        _collection.SortDescriptions.Add(_defaultSort);
                    }                   
                    break;
            }
            _collection.Refresh();
        }

        public bool Filter(MatchOrderRowData data)
        {
            var isPass = true;
            // A row must pass every stored condition, and the loop returns false at the first one
            // that fails. Only Symbol and State conditions can reject a row; every other key
            // passes.
            foreach (var item in _filterDict)
            {
                switch (item.Key)
                {
                    case MatchOrderRecordFieldEnum.Symbol:
                        isPass = SymbolFilter(data, item.Value);
                        break;
                    case MatchOrderRecordFieldEnum.State:
                        isPass = StateFilter(data, item.Value);
                        break;
                    case MatchOrderRecordFieldEnum.OrderTime:
                    case MatchOrderRecordFieldEnum.MatchTime:
                    case MatchOrderRecordFieldEnum.OrderType:
                    case MatchOrderRecordFieldEnum.BuySell:
                    case MatchOrderRecordFieldEnum.OriginalOrder:
                    case MatchOrderRecordFieldEnum.Matched:
                    case MatchOrderRecordFieldEnum.UnMatched:
                    case MatchOrderRecordFieldEnum.OrderPrice:
                    case MatchOrderRecordFieldEnum.MatchPrice:
                    default:
                        isPass = true;
                        break;
                }
                if (!isPass)
                {
                    return isPass;
                }
            }

            return isPass;
        }

        private bool SymbolFilter(MatchOrderRowData data, object val)
        {
            var mysearch = val.ToString();          
            // An empty search text matches every row; otherwise the text may appear anywhere in
            // either the symbol or the stock name.
            if ((mysearch == "") || 
                TextSearch(data.Symbol, mysearch) || 
                TextSearch(data.StockName, mysearch))
            {
                return true;
            }       
            return false;
        }

        private bool TextSearch(string text, string search)
        {
            if (text == null || search == null)
            {
                return false;
            }
            // Both sides are upper-cased, which makes this a case-insensitive substring test:
            // searching ab finds XAB1.
            return text.ToUpper().IndexOf(search.ToUpper()) >= 0;
        }

        private bool StateFilter(MatchOrderRowData data, object val)
        {
            // Enum.Parse throws if the value's text names no StateFilterEnum member, so a stored
            // State condition has to be a StateFilterEnum value or the name of one.
            StateFilterEnum type = EnumConvert<StateFilterEnum>(val);
            if (type == StateFilterEnum.None)
            {
                return true;
            }

            // Trading keeps rows whose State is Trading or WaitingCancel; any filter value other
            // than None or Trading rejects every row.
            if (type == StateFilterEnum.Trading)
            {
                if (data.State == TradeOrderState.Trading || 
                    data.State == TradeOrderState.WaitingCancel)
                {
                    return true;
                }
            }

            return false;
        }

        private T EnumConvert<T>(Object o)
        {
            return (T)Enum.Parse(typeof(T), o.ToString());
        }
    }
    
}
