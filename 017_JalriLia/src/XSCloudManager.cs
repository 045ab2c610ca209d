/*
 * Keeps the strategy tree stored in the local user data file in step with a copy held in the
 * cloud. A single static instance caches the latest cloud snapshot in _coludInfo, parsed from a
 * JSON string that is passed to Login, downloaded, or taken from the data just uploaded. Login
 * either uploads local data or parses the given value. SyncVerify then compares the snapshot's
 * UpdateTime with the ModifyTime stored in the local file, and replaces the local items when the
 * cloud is newer or no time is stored. Backup uploads only when auto-trade cloud sync is on and a
 * snapshot is already cached.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Text;
using BrideMex.Common;
using BrideMex.Common.Clouds;
using BrideMex.Common.Enums;
using BrideMex.Common.StrategyTreeView;
using BrideMex.Utilities.Logger;
using BrideMex.Utilities.Storage;

namespace JalriLia
{
    public class XSCloudManager
    {
        /// <summary>
        /// 雲端資訊
        /// </summary>
        private CloudDetail<StrategyTreeItemSource> _coludInfo;
        /// <summary>
        /// Private, so XSColud is the only instance created here.
        /// </summary>
        private XSCloudManager()
        {
        }
        public void Login(string syncVal)
        {

            // An empty value means no cloud data was supplied, so local data is uploaded; on
            // success this also caches the uploaded snapshot for the check that follows.
            if (string.IsNullOrEmpty(syncVal))
            {//本機另存一份至雲端
                BackupProcess();
            }
            else
            {//重新同步本地資料
                SyncTemporary(syncVal);
            }

            //檢視健檢
            SyncVerify();
        }
        public void Logout()
        {
        }
        public bool Backup()
        {
            // With auto-trade cloud sync turned off there is nothing to back up, and true is
            // returned as success.
            if (!JalriLia.Instance.CloudSyncAutoTrade)
            {
                return true;
            }

            //備份檢查
            return BackupVerify();

        }
        public void Sync()
        {
        }

        public static XSCloudManager XSColud = new XSCloudManager();

        private void SyncTemporary(string syncVal = null)
        {
            // Without a value the data is downloaded through the app wrapper; an empty or
            // unparsable string leaves the previously cached snapshot in place.
            if (string.IsNullOrEmpty(syncVal))
            {
                XSSyncHelper.DownloadATClassifyData(JalriLia.Instance.XQAppWrapper, out syncVal);
            }

            var cloudInfo = Convert<CloudDetail<StrategyTreeItemSource>>(syncVal);
            if (cloudInfo != null)
            {
                _coludInfo = cloudInfo;
            }
        }

        private void SyncVerify()
        {
            if (_coludInfo == null)
            {
                return;
            }
            string dbPath = JalriLia.Instance.UserConfig.UserDataPath;

            // With no local data file there is nothing to compare against, so no sync happens.
            if (!File.Exists(dbPath)) return;

            VersionInfoReader reader = new VersionInfoReader(dbPath);
            string modifyTimeVal = "";
            reader.Get(VersionInfoKey.ModifyTime, out modifyTimeVal);

            // A missing stored ModifyTime is treated as older than the cloud.
            if (string.IsNullOrEmpty(modifyTimeVal))
            {//強制先刪除現有設定檔後更新
                SyncProcess();
            }
            else
            {
                // The stored value was written with JsonConvert, so it is parsed as JSON. If
                // parsing fails the result is DateTime.MinValue and any cloud time wins. A cloud
                // time one minute later than the local time triggers a sync; equal times do not.
                DateTime localModifyTime = Convert<DateTime>(modifyTimeVal);
                if (_coludInfo.UpdateTime > localModifyTime)
                {//如果雲端資料是比較新的，下載到本機
                    SyncProcess();
                }
            }
        }


        private bool BackupVerify()
        {
            // Without a cached cloud snapshot no backup is attempted and false is returned.
            if (_coludInfo == null)
            {
                return false;
            }
            string dbPath = JalriLia.Instance.UserConfig.UserDataPath;
            if (!File.Exists(dbPath))
            {//尚未有本機資料
                return false;
            }

            VersionInfoReader reader = new VersionInfoReader(dbPath);
            string modifyTimeVal = "";

            reader.Get(VersionInfoKey.ModifyTime, out modifyTimeVal);

            // Either way the local data is uploaded.
            if (string.IsNullOrEmpty(modifyTimeVal))
            {//如果並未有修改過時間
                return BackupProcess();
            }
            return BackupProcess();
        }
        private void SyncProcess()
        {
            if (_coludInfo == null)
            {
                return;
            }

            string dbPath = JalriLia.Instance.UserConfig.UserDataPath;

            // Local data is deleted before the cloud items are saved. An exception between these
            // steps restores the previous local items and is logged.
            if(File.Exists(dbPath))
            {
                // Any failure in this block, including one rethrown after the restore below, is
                // logged and swallowed, so the caller gets no exception from it.
                try
                {

                    StrategyDataStorage<StrategyTreeItemSource> storage = new StrategyDataStorage<StrategyTreeItemSource>(dbPath);
                    // The current items are loaded first so that the catch below can put them
                    // back.
                    var localSource = storage.Load();
                    try
                    {
                    //先刪除現有資料
                    storage.DeleteAll();

                    //寫入雲端資料
                    storage.SaveRange(_coludInfo.Source);

                    VersionInfoReader reader = new VersionInfoReader(dbPath);
                    // Stamping the cloud's UpdateTime means the next SyncVerify sees equal times
                    // and skips another download.
                    reader.Update(VersionInfoKey.ModifyTime , JsonConvert.SerializeObject(_coludInfo.UpdateTime));
                    }
                    catch
                    {
                        // The restore wipes whatever cloud data was partly written, reinserts the
                        // loaded local items, and then rethrows to the outer log.
                        storage.DeleteAll();
                        storage.SaveRange(localSource);
                        throw;
                    }

                }
                catch(Exception exe)
                {
                    Logger.LogUI.Info($"Sync Time:{DateTime.Now} > {exe}");
                    return;
                }
            }
        }
        private bool BackupProcess()
        {
            bool ok = false;

            string dbPath = JalriLia.Instance.UserConfig.UserDataPath;
            // Without a local file there is nothing to upload, and false is returned.
            if (!File.Exists(dbPath))
            {//出現狀況時自動跳離
                return ok;
            }

            try
            {
                StrategyDataStorage<StrategyTreeItemSource> storage = new StrategyDataStorage<StrategyTreeItemSource>(dbPath);

                var localSource = storage.Load();
                // Version is fixed at "1", and UpdateTime is the current local time.
                var cloudInfo = new CloudDetail<StrategyTreeItemSource>
                {
                    Version = "1",
                    UpdateTime = DateTime.Now,
                    Source = localSource
                };

                //上傳到後台
                string uploadCloudInfo = JsonConvert.SerializeObject(cloudInfo);
                // A return of 0 counts as success. Only then are Version and ModifyTime written
                // locally and the uploaded JSON parsed back into _coludInfo, so the local time and
                // the cached cloud time match.
                if (XSSyncHelper.UploadATClassifyData(JalriLia.Instance.XQAppWrapper , uploadCloudInfo) == 0)
                {
                    VersionInfoReader reader = new VersionInfoReader(dbPath);
                    reader.Update(VersionInfoKey.Version , JsonConvert.SerializeObject(cloudInfo.Version));
                    reader.Update(VersionInfoKey.ModifyTime , JsonConvert.SerializeObject(cloudInfo.UpdateTime));
                    SyncTemporary(uploadCloudInfo);
                    ok = true;
                }
                else
                {
                    // On a non-zero result the already serialized JSON is serialized again, so the
                    // log holds it as a quoted, escaped string.
                    Logger.LogUI.Info($"Backup Time:{DateTime.Now} > {JsonConvert.SerializeObject(uploadCloudInfo)}");
                }
            }
            catch
            {
                // An exception during load, upload or the version update reports failure instead
                // of propagating.
                ok = false;
            }

            return ok;
        }

        private T Convert<T>(string jsonCode)
        {
            // Empty input returns default without parsing, so Convert<DateTime>("") gives
            // DateTime.MinValue. Null input throws inside the try, is caught, and also returns
            // default.
            if (jsonCode == "") return default;

            T ret;
            try
            {
                UTF8Encoding UE = new UTF8Encoding();
                // The text is encoded to UTF-8 and decoded back, which yields the same string for
                // well-formed input.
                byte[] Data = System.Text.Encoding.UTF8.GetBytes(jsonCode);
                ret = JsonConvert.DeserializeObject<T>(UE.GetString(Data));
            }
            catch (Exception ex)
            {
                ret = default;
            }

            return ret;
        }
    }
}
