/*
 * Keeps per-TSID trade report waiting times in memory, backed by a local storage file and, when
 * cloud sync is on, by a cloud user file. Login fills the in-memory list, either from the local
 * file alone or by merging the local and cloud copies, then writes the merged result back. Modify
 * changes one entry, saves it locally and uploads it when sync is on. Each local save stamps a
 * version value with the current time, and Login compares that stamp with the cloud copy's
 * UpdateTime to decide which side wins for a TSID present in both. Login must run first, since it
 * creates the storage that saves need.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using BrideMex.Common.Attributes;
using BrideMex.Common.Clouds;
using BrideMex.Common.Enums;
using BrideMex.Interface.Manager;
using BrideMex.Utilities.Logger;
using BrideMex.Utilities.Storage;

namespace JalriLia
{
    public class XSTradeReportWaitingTimeManager
    {
        /// <summary>
        /// Returned by GetTradeReportWaitingTime for any TSID that has no setting.
        /// </summary>
        public readonly int DefaultTradeReportWaitingTime = 30;

        private StrategyDataStorage<TradeReportWaitingTimeSetting> _persistStorage;
        private IXQAppInfoManager _xqApp;
        /// <summary>
        /// The working copy every lookup reads; Login rebuilds it, Modify edits it in place, and
        /// saves always write the whole list.
        /// </summary>
        private List<TradeReportWaitingTimeSetting> _tradeReportWaitingTimeSettings = new List<TradeReportWaitingTimeSetting>();

        public XSTradeReportWaitingTimeManager(IXQAppInfoManager xqApp)
        {
            this._xqApp = xqApp;
        }

        public void Login()
        {
            bool cloudSyncAutoTrade = JalriLia.Instance.CloudSyncAutoTrade;
            // Cleared first so a repeated Login does not stack entries onto the previous session's
            // list.
            _tradeReportWaitingTimeSettings.Clear();
            var dbFilePath = JalriLia.Instance.UserConfig.UserDataPath;
            if (File.Exists(dbFilePath))
            {
                _persistStorage = new StrategyDataStorage<TradeReportWaitingTimeSetting>(dbFilePath);
            }
            else
            {
                // With no file the list stays empty and _persistStorage keeps whatever it held
                // before, so after a first Login it is still null and later saves fail.
                Logger.LogManager.Error("XSTradeReportWaitingTimeManager Login : sqlfile not Found!");
                return;
            }
            VersionInfoReader versionReader = new VersionInfoReader(dbFilePath);
            string dbVerStr = "";
            // An empty version is treated as no local data: every branch below loads local rows
            // only when it is set.
            versionReader.Get(VersionInfoKey.ATTradeReportWaitingTimeVer, out dbVerStr);
            if (cloudSyncAutoTrade)
            {
                CloudDetail<TradeReportWaitingTimeSetting> coludInfo;
                // On a failed download the local rows are used as they are, and nothing is saved
                // or uploaded.
                if (!this.DownLoadFromCloud(out coludInfo))
                {
                    Logger.LogManager.Error("XSTradeReportWaitingTimeManager Login : DownLoadFromCloud failed!");
                    if (!string.IsNullOrEmpty(dbVerStr))
                    {
                        _tradeReportWaitingTimeSettings.AddRange(_persistStorage.Load());
                    }
                    return;
                }
                List<TradeReportWaitingTimeSetting> cloudTradeReportWaitingTimeSettings = new List<TradeReportWaitingTimeSetting>();
                // A successful download yields null here when the cloud page was empty, which is
                // handled like a cloud file with no settings.
                if (coludInfo != null)
                {
                    cloudTradeReportWaitingTimeSettings = coludInfo.Source.ToList();
                }
                if (string.IsNullOrEmpty(dbVerStr) && cloudTradeReportWaitingTimeSettings.Count == 0)
                {
                    //準備版次、資料都沒有，直接返回。
                    //DBVersion or DBDataCount empty, nothing to do.
                    return;
                }
                // Saving here also writes a fresh version stamp, so the next Login takes the merge
                // path; the cloud is not re-uploaded.
                if (string.IsNullOrEmpty(dbVerStr))
                {
                    //DBVersion empty,Download Cloud settings, save db file and version.
                    _tradeReportWaitingTimeSettings.AddRange(cloudTradeReportWaitingTimeSettings);
                    SaveMemToDB();
                    return;
                }
                if (cloudTradeReportWaitingTimeSettings.Count == 0)
                {
                    //雲端無設定檔，依資料庫的資料更新雲端檔。
                    //DBVersion not empty and cloud is empty,Update Cloud.
                    _tradeReportWaitingTimeSettings.AddRange(_persistStorage.Load());
                    UploadMemToCloud();//資料庫OK，更新到雲端
                    return;
                }
                List<TradeReportWaitingTimeSetting> dbTradeReportWaitingTimeSettings = new List<TradeReportWaitingTimeSetting>();
                dbTradeReportWaitingTimeSettings.AddRange(_persistStorage.Load());
                // This is the stamp written by SaveMemToDB; if it fails to parse, Convert yields
                // DateTime.MinValue, so matched TSIDs take the cloud value unless the cloud
                // UpdateTime is also MinValue.
                DateTime cloudPersonTimeStamp = Convert<DateTime>(dbVerStr);
                //兩個都有資料，合併資料
                //合併設定檔Data
                foreach (TradeReportWaitingTimeSetting dbItem in dbTradeReportWaitingTimeSettings)
                {
                    // Cloud entries with the same TSID; if there are several, only the first is
                    // kept below, but all of them are removed.
                    var calData = cloudTradeReportWaitingTimeSettings.Where(i => i.TSID == dbItem.TSID).ToList();
                    if (calData == null || calData.Count == 0)
                    {
                        //找不到雲端跟本地資料比對，以本地為主
                        //Not found in cloud data, keep local.
                        _tradeReportWaitingTimeSettings.Add(dbItem);
                        continue;
                    }
                    // One pair of timestamps decides every matched TSID, not per-entry times.
                    // Example: TSID A is 30 locally and 45 in the cloud; if the local save is
                    // later than the cloud upload, 30 is kept, otherwise 45. Equal times favor
                    // local.
                    if (cloudPersonTimeStamp >= coludInfo.UpdateTime)
                    {
                        //Cloud is old,Nothing to do!
                        _tradeReportWaitingTimeSettings.Add(dbItem);
                    }
                    else
                    {
                        //以雲端為主
                        //Cloud is New,update memory data.
                        _tradeReportWaitingTimeSettings.Add(calData.First());
                    }
                    // Removing matched entries leaves only cloud TSIDs absent locally, which are
                    // appended next.
                    foreach (var delItem in calData)
                    {
                        cloudTradeReportWaitingTimeSettings.Remove(delItem);//移除已經比對的設定檔
                    }
                }
                _tradeReportWaitingTimeSettings.AddRange(cloudTradeReportWaitingTimeSettings);//將新的資料加入
                // Upload only after a successful save, so the cloud does not receive a merge that
                // failed to persist locally.
                if (SaveMemToDB())
                {
                    UploadMemToCloud();
                }
                else
                {
                    Logger.LogManager.Error("Login SaveMemToDB error");
                }
            }
            else
            {
                // Without cloud sync, local rows are the only source.
                if (!string.IsNullOrEmpty(dbVerStr))
                {
                    _tradeReportWaitingTimeSettings.AddRange(_persistStorage.Load());
                }
            }
        }

        /// <summary>
        /// Updates or adds the entry, saves the whole list, and uploads only if the save worked and
        /// sync is on; it returns true whatever the save or upload result.
        /// </summary>
        public bool Modify(string tsID, int reportWaitingTime)
        {
            SaveToMem(tsID, reportWaitingTime);

            if (SaveMemToDB() && JalriLia.Instance.CloudSyncAutoTrade)
            {
                UploadMemToCloud();
            }
            return true;
        }

        /// <summary>
        /// Reports success only when the call returned 0 and the page was either parsed or empty.
        /// Example: 0 with an empty page succeeds with coludInfo null; 0 with unparsable text
        /// fails; a thrown error leaves ret at 1 and fails.
        /// </summary>
        public bool DownLoadFromCloud(out CloudDetail<TradeReportWaitingTimeSetting> coludInfo)
        {
            coludInfo = null;
            int ret = 1;
            string outPage;
            try
            {
                ret = XSSyncHelper.DownloadUserFile(this._xqApp, "ATTradeReportWaitingTime", out outPage);
            }
            catch (Exception ex)
            {
                // Keeps outPage definitely assigned after a throw; the empty text then converts to
                // null.
                outPage = string.Empty;
                Logger.LogManager.Error("ATTradeReportWaitingTime DownloadUserFile error:{0}", ex.ToString());
            }
            var analystInfo = Convert<CloudDetail<TradeReportWaitingTimeSetting>>(outPage);
            if (analystInfo != null)
            {
                coludInfo = analystInfo;
            }
            else
            {
                Logger.LogManager.Debug("ATTradeReportWaitingTime source null");
            }
            return ret == 0 && (coludInfo != null || string.IsNullOrEmpty(outPage));
        }

        public int GetTradeReportWaitingTime(string tsID)
        {
            // First entry whose TSID matches, compared case-sensitively.
            var item = _tradeReportWaitingTimeSettings.FirstOrDefault(s => s.TSID.Equals(tsID));
            if(item != null)
            {
                return item.TradeReportWaitingTime;
            }

            return DefaultTradeReportWaitingTime;
        }

        /// <summary>
        /// An existing entry is changed in place, so the list keeps the same object; a new TSID is
        /// appended.
        /// </summary>
        private void SaveToMem(string tsID, int tradeReportWaitingTime)
        {
            var item = _tradeReportWaitingTimeSettings.FirstOrDefault(s => s.TSID.Equals(tsID));
            if(item != null)
            {
                item.TradeReportWaitingTime = tradeReportWaitingTime;
            }
            else
            {
                var newItem = new TradeReportWaitingTimeSetting() {TSID = tsID, TradeReportWaitingTime = tradeReportWaitingTime };
                _tradeReportWaitingTimeSettings.Add(newItem);
            }
        }

        /// <summary>
        /// Writes the full list, then stamps the version key with the current time as JSON, which
        /// Login reads back through Convert&lt;DateTime&gt;. The stamp is written only after a
        /// successful save, so a failed save keeps the previous version.
        /// </summary>
        private bool SaveMemToDB()
        {
            if (_persistStorage == null)
            {
                Logger.LogManager.Error("SaveMemToDB : _persistStorage null!");
                return false;
            }
            var ret = _persistStorage.SaveRange(_tradeReportWaitingTimeSettings);
            if (ret)
            {
                VersionInfoReader versionReader = new VersionInfoReader(JalriLia.Instance.UserConfig.UserDataPath);
                versionReader.Update(VersionInfoKey.ATTradeReportWaitingTimeVer, JsonConvert.SerializeObject(DateTime.Now));
            }
            else
            {
                Logger.LogManager.Error("SaveMemToDB : Save Error!");
            }
            return ret;
        }

        private bool UploadMemToCloud()
        {
            // The UpdateTime set here is what a later Login compares against the local version
            // stamp; the file name matches the one DownLoadFromCloud reads.
            CloudDetail<TradeReportWaitingTimeSetting> sdt = new CloudDetail<TradeReportWaitingTimeSetting>();
            sdt.Version = "1";
            sdt.UpdateTime = DateTime.Now;
            sdt.Source = _tradeReportWaitingTimeSettings;
            var json = JsonConvert.SerializeObject(sdt);
            int ret = XSSyncHelper.UploadUserFile(this._xqApp, "ATTradeReportWaitingTime", json);
            if (ret != 0)
            {
                Logger.LogManager.Error("UploadMemToCloud : UploadUserFile Error!");
            }
            return ret == 0;
        }
        /// <summary>
        /// Returns default(T) for empty text or any deserialization failure, including null input,
        /// which makes GetBytes throw. The text passes through a UTF-8 encode and decode before
        /// parsing.
        /// </summary>
        private T Convert<T>(string jsonCode)
        {
            if (jsonCode == "")
                return default(T);
            try
            {
                UTF8Encoding utf8 = new UTF8Encoding();
                byte[] encodedString = Encoding.UTF8.GetBytes(jsonCode);
                return JsonConvert.DeserializeObject<T>(utf8.GetString(encodedString));
            }
            catch (Exception)
            {
                return default(T);
            }
        }
    }
    public class TradeReportWaitingTimeSetting
    {
        /// <summary>
        /// TSID is marked as the storage key, and the manager's lookups match entries on it as
        /// well.
        /// </summary>
        [StoragePrimaryKey]
        public string TSID { get; set; }
        public int TradeReportWaitingTime { get; set; }
    }
}
