/*
 * Base class whose every method throws NotImplementedException, so a subclass must override each
 * operation it supports for filter conditions, rank conditions and BS conditions stored in a
 * database file. Calling a method that a subclass leaves alone fails at once instead of quietly
 * doing nothing. Table names come in as parameters, so one implementation can serve each region by
 * being passed the matching TableName_* value.
 */
using System;
using System.Collections.Generic;

namespace BrideVo.Common
{
    public class IFilterConditionHelper
    {
        /// <summary>
        /// Plain settable property, the only member that does not throw in this base class.
        /// </summary>
        public virtual string DbFile { get; set; }

        /// <summary>
        /// Throws until overridden; Close is its counterpart.
        /// </summary>
        public virtual void Open()
        {
            throw new NotImplementedException("IFilterConditionHelper::Open is not impelmented");
        }

        public virtual void Close()
        {
            throw new NotImplementedException("IFilterConditionHelper::Close is not impelmented");
        }

        /// <summary>
        /// The table name selects which region's condition table is searched by GUID.
        /// </summary>
        public virtual FilterCondition FindFilterConditionByGUID(string sGUID, string sFCTableName)
        {
            throw new NotImplementedException("IFilterConditionHelper::FindFilterConditionByGUID is not impelmented");
        }

        /// <summary>
        /// One FindAll method per region (TW, HK, CN, US), matching the four TableName properties
        /// on FilterCondition; each throws until overridden.
        /// </summary>
        public virtual List<FilterCondition> FindAllFilterCondition_TW()
        {
            throw new NotImplementedException("IFilterConditionHelper::FindAllFilterCondition_TW is not impelmented");
        }

        public virtual List<FilterCondition> FindAllFilterCondition_HK()
        {
            throw new NotImplementedException("IFilterConditionHelper::FindAllFilterCondition_HK is not impelmented");
        }

        public virtual List<FilterCondition> FindAllFilterCondition_CN()
        {
            throw new NotImplementedException("IFilterConditionHelper::FindAllFilterCondition_CN is not impelmented");
        }

        public virtual List<FilterCondition> FindAllFilterCondition_US()
        {
            throw new NotImplementedException("IFilterConditionHelper::FindAllFilterCondition_US is not impelmented");
        }

        /// <summary>
        /// Like FindFilterConditionByGUID but for rank conditions, again with the table passed in.
        /// </summary>
        public virtual RankCondition FindRankConditionByGUID(string sGUID, string sTableName)
        {
            throw new NotImplementedException("IFilterConditionHelper::FindRankConditionByGUID is not impelmented");
        }

        /// <summary>
        /// One method per region, mirroring the FilterCondition set but returning a lazy-friendly
        /// IEnumerable instead of a List.
        /// </summary>
        public virtual IEnumerable<RankCondition> FindAllRankCondition_TW()
        {
            throw new NotImplementedException("IFilterConditionHelper::FindAllRankCondition_TW is not impelmented");
        }

        public virtual IEnumerable<RankCondition> FindAllRankCondition_HK()
        {
            throw new NotImplementedException("IFilterConditionHelper::FindAllRankCondition_HK is not impelmented");
        }

        public virtual IEnumerable<RankCondition> FindAllRankCondition_CN()
        {
            throw new NotImplementedException("IFilterConditionHelper::FindAllRankCondition_CN is not impelmented");
        }

        public virtual IEnumerable<RankCondition> FindAllRankCondition_US()
        {
            throw new NotImplementedException("IFilterConditionHelper::FindAllRankCondition_US is not impelmented");
        }

        /// <summary>
        /// Looks up a category by name in the given table; throws until overridden.
        /// </summary>
        public virtual BSConditionCategory FindBSConditionCategory(string sCategory, string sBCTableName)
        {
            throw new NotImplementedException("IFilterConditionHelper::FindAllBSConditionCategory is not impelmented");
        }

        /// <summary>
        /// Takes both a condition table and an index table, matching the split between
        /// FilterCondition and the per-frequency rows FilterConditionIndex.Convert builds from it.
        /// </summary>
        public virtual void InsertFilterCondition(FilterCondition fc, string sFCTableName, string sIndexTableName)
        {
            throw new NotImplementedException("IFilterConditionHelper::InsertFilterCondition is not impelmented");
        }

        public virtual void InsertBSCondition(BSCondition bc, string sBCTableName)
        {
            throw new NotImplementedException("IFilterConditionHelper::InsertFilterCondition is not impelmented");
        }

        public virtual void InsertBSConditionCategory(BSCondition bc, string sFCTableName)
        {
            throw new NotImplementedException("IFilterConditionHelper::InsertFilterCondition is not impelmented");
        }

        /// <summary>
        /// Same two-table shape as InsertFilterCondition, pairing RankCondition with
        /// RankConditionIndex rows.
        /// </summary>
        public virtual void InsertRankCondition(RankCondition rc, string sRCTableName, string sIndexTableName)
        {
            throw new NotImplementedException("IFilterConditionHelper::InsertRankCondition is not impelmented");
        }

        /// <summary>
        /// Receives the index table as well, since changing FreqField changes which index rows
        /// belong to the condition.
        /// </summary>
        public virtual void UpdateFilterCondition(FilterCondition fc, string sFCTableName, string sIdxTableName)
        {
            throw new NotImplementedException("IFilterConditionHelper::UpdateFilterCondition is not impelmented");
        }

        public virtual void UpdateRankCondition(RankCondition rc)
        {
            throw new NotImplementedException("IFilterConditionHelper::UpdateRankCondition is not impelmented");
        }

        /// <summary>
        /// Given both the condition table and its index table, so rows in both can be removed for
        /// one GUID.
        /// </summary>
        public virtual void RemoveFilterConditionByGUID(string sGUID, string sFCTableName, string sIdxTableName)
        {
            throw new NotImplementedException("IFilterConditionHelper::RemoveFilterConditionByGUID is not impelmented");
        }

        public virtual void RemoveAllFilterCondition()
        {
            throw new NotImplementedException("IFilterConditionHelper::RemoveAllFilterCondition is not impelmented");
        }

        /// <summary>
        /// Table name passed in, so any of the region tables can be emptied through the same call.
        /// </summary>
        public virtual void TruncateTable(string sTableName)
        {
            throw new NotImplementedException("IFilterConditionHelper::TruncateTable is not impelmented");
        }

        /// <summary>
        /// Throws until overridden; EndTransaction is its counterpart.
        /// </summary>
        public virtual void BeginTransaction()
        {
            throw new NotImplementedException("IFilterConditionHelper::BeginTransaction is not impelmented");
        }

        public virtual void EndTransaction()
        {
            throw new NotImplementedException("IFilterConditionHelper::EndTransaction is not impelmented");
        }
    }
}
