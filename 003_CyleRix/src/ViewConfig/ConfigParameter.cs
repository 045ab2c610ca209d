/*
 * Builds one in-memory table of display settings from three sources applied in order: values set
 * in code, then an optional JSON file in the system config folder, then the user's saved values
 * from the settings storage, each later source overwriting earlier keys. Every source writes
 * through RenewParameter, so the last writer wins for any key. Callers read values with
 * GetSettingValue and change them with RenewParameter. StorageSave writes the whole table back to
 * storage. If the app-info manager is absent, the table stays empty, nothing is loaded, and saving
 * does nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Interop;
using BrideMex;
using BrideMex.Common;
using BrideMex.Common.Enums;
using BrideMex.Utilities.Storage;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CyleRix.ViewConfig
{
    public class ConfigParameter
    {
        /// <summary>
        /// Stays null when the app-info manager is missing at construction; SetDefaultValueBySQL
        /// and StorageSave both check for this and return early.
        /// </summary>
        private StrategySettingStorage _sqlStorage;
        /// <summary>
        /// Keyed by ConfigEnum with every value kept as a string; enum-valued settings are stored
        /// by name, for example "Larger".
        /// </summary>
        private Dictionary<ConfigEnum, string> _parameters;

        #region Public Method
        public ConfigParameter()
        {
            _parameters = new Dictionary<ConfigEnum, string>();
            // Without the app-info manager, no loading happens at all, so GetSettingValue returns
            // an empty string for every key.
            if (BrideMexMgr.Instance.XQAppInfoManager != null)
            {
                string path = BrideMexMgr.Instance.UserConfig.UserDataPath;
                // The storage must exist before SetDefaultValueBySQL runs below, or that step
                // returns without loading anything.
                _sqlStorage = new StrategySettingStorage(path, "BrideMexSettings");
                //使用程式碼的方式定義啟始值
                SetDefaultValueByCode();

                //使用來自專案檔的方式
                string jsonFile = BrideMexMgr.Instance.XQAppInfoManager.GetSettingValue("System.SYSTEMCONFIGFOLDER");
                // This runs after the code defaults and before the stored user values, so a JSON
                // entry overrides a code default but is itself overridden by a saved user value.
                SetDefaultValueByJSON(jsonFile);

                //以數據表的方式讀入使用者的設定值
                SetDefaultValueBySQL();
            }
        }

        /// <summary>
        /// 依程式碼的方式定義設定啟始值
        /// </summary>
        private void SetDefaultValueByCode()
        {
            //字型大小          預設值為16
            RenewParameter(ConfigEnum.FontSize, "16");
            //文字大小
            RenewParameter(ConfigEnum.XFontSize, FontSizeLevel.Larger.ToString());
            //規則樹字型大小 
            RenewParameter(ConfigEnum.XTreeSize, FontSizeLevel.Larger.ToString());
            //首頁或檔次工具功能字體大小
            RenewParameter(ConfigEnum.XToolSize, FontSizeLevel.Largest.ToString());
            //寬度佔比
            RenewParameter(ConfigEnum.XRatio, RatioLevel.Seven.ToString());
            //預設策略監控員每個工作區為2
            RenewParameter(ConfigEnum.StrategyMonitorWorkAreaCount, "2");
            //策略監控員的ColumnFilter記錄 當filter為空時 放空字串
            RenewParameter(ConfigEnum.StrategyMonitorColumnFilter, string.Empty);
            //高解析度螢幕時改用另一種寬度佔比
            using (var source = new HwndSource(new HwndSourceParameters()))
            {
                // TransformToDevice.M22 is the vertical scale from device-independent units to
                // physical pixels, so the product below is the screen height in real pixels.
                var matrix = source.CompositionTarget.TransformToDevice;
                // For example, a height of 1080 units at scale 1.5 gives 1620, which is at least
                // 1440, so XRatio becomes Three; at scale 1.0, 1080 stays below the limit and
                // Seven is kept. The JSON and storage steps can still override either value.
                if (SystemParameters.PrimaryScreenHeight * matrix.M22 >= 1440)
                {
                    RenewParameter(ConfigEnum.XRatio, RatioLevel.Three.ToString());
                }
            }
        }

        private void SetDefaultValueByJSON(string filePath)
        {
            // The parameter is a folder, and the fixed file name is appended to it.
            filePath = Path.Combine(filePath, "XSStrategySetting.json"); 

            // Null means the file is missing, empty, or could not be deserialized into ConfigEnum
            // keys; in each of these cases the whole file is skipped.
            var dict = JsonLoadByField<ConfigEnum,string>(filePath);
            if (dict == null)
            {
                return;
            }

            foreach (var key in dict.Keys)
            {
                RenewParameter(key, dict[key]);
            }
        }

        /// <summary>
        /// 從儲存區的方式取出設定數值
        /// </summary>
        private void SetDefaultValueBySQL()
        {
            if (_sqlStorage == null) { return; }

            // Each stored key is matched to ConfigEnum by exact, case-sensitive name; keys with no
            // matching member are dropped silently.
            foreach (KeyValuePair<string, string> item in _sqlStorage.Load())
            {
                if (Enum.IsDefined(typeof(ConfigEnum), item.Key))
                {
                    var e = (ConfigEnum)Enum.Parse(typeof(ConfigEnum), item.Key);
                    RenewParameter(e, item.Value);
                }
            }
        }

        /// <summary>
        /// 寫入儲存區記憶
        /// </summary>
        public void StorageSave()
        {
            if (_sqlStorage == null) { return; }

            // Every current entry is saved, including code and JSON defaults the user never
            // changed, so on the next load they come back from storage and win over a changed JSON
            // file.
            List<KeyValuePair<ConfigEnum, string>> inputParameters = _parameters.ToList();
            _sqlStorage.Save(inputParameters);
        }

        /// <summary>
        /// 輸出為String
        /// </summary>
        /// <returns></returns>
        public string OutputToJson()
        {
            // After construction the dictionary is never null; the usual empty-string result comes
            // from a failed serialization. Keys serialize as enum names.
            if (_parameters == null) { return string.Empty; }

            try
            {
                //以Json輸出為字串 
                return JsonConvert.SerializeObject(_parameters, Formatting.Indented);
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// 重新設定第key筆資料為val
        /// </summary>
        /// <param name="key">要設定的參數名稱</param>
        /// <param name="val">要設定的參數內容</param>
        /// <returns></returns>
        public bool RenewParameter(ConfigEnum key, string val)
        {
            //不存在則新增
            if (!_parameters.ContainsKey(key))
            {
                // Works as an upsert: a new key is added, and an existing key's value is replaced.
                _parameters.Add(key, val);
            }
            //存在則修改
            else
            {
                _parameters[key] = val;
            }
            // The result is always true; ViewSettingManager still checks it before raising change
            // events.
            return true;
        }

        /// <summary>
        /// 更新SQL中的設定值
        /// </summary>
        /// <param name="key">要更新的Sql的欄位</param>
        /// <param name="value">要更新的內容</param>
        /// <returns></returns>
        private bool UpdataBySql(string key, string value)
        {
            return true;
        }

        /// <summary>
        /// 取得指定的設定值
        /// </summary>
        public string GetSettingValue(ConfigEnum key)
        {
            // A missing key and a key stored as an empty string, such as the default
            // StrategyMonitorColumnFilter, both return an empty string.
            if (!_parameters.ContainsKey(key))
            {
                return string.Empty;
            }
            return _parameters[key];
        }

        #endregion
        #region Private Method

        #region 新的讀寫方式
        /// <summary>
        /// 把特定資料 轉換為json字串
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        private string ConvertToJson(object source)
        {
            return JsonConvert.SerializeObject(source);
        }

        /// <summary>
        /// 讀取並轉換特定資料
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="jsonCode"></param>
        /// <returns></returns>
        public T JsonLoadByString<T>(string jsonCode)
        {
            // Only an exact empty string is short-circuited here; any text that fails to parse is
            // handled by the catch below.
            if (jsonCode == "") { return default(T); }

            try
            {
                UTF8Encoding encoder = new UTF8Encoding();

                //JToken method
                //以Linq為特定欄位進行物件轉換(String)
                byte[] bytes = Encoding.UTF8.GetBytes(jsonCode);
                //因不再使用空字串，使用kvp所以固定為JArray格式
                return JsonConvert.DeserializeObject<JArray>(encoder.GetString(bytes))
                                    .ToObject<T>();
            }
            catch (Exception)
            {
                return default(T);
            }
        }

        /// <summary>
        /// 寫入檔案儲存
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="filePath"></param>
        /// <param name="source"></param>
        /// <returns></returns>
        public bool JsonSave<T>(string filePath, T source)
        {
            // File.CreateText creates the file or overwrites it. Write errors propagate to the
            // caller rather than producing false, so the method only ever returns true.
            using (StreamWriter file = File.CreateText(filePath))
            {
                JsonSerializer serializer = new JsonSerializer();
                serializer.Serialize(file, source);
            }
            return true;
        }

        /// <summary>
        /// 讀取檔案並轉換
        /// </summary>
        /// <typeparam name="TKey"></typeparam>
        /// <typeparam name="TValue"></typeparam>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public Dictionary<TKey,TValue> JsonLoadByField<TKey, TValue>(string filePath)
        {
            // Returns null for a missing file, empty content, or any read or parse error, so
            // callers need only a single null check.
            if (!File.Exists(filePath)) { return null; }
            try
            {
                string json = File.ReadAllText(filePath, Encoding.UTF8);
                if (string.IsNullOrEmpty(json))
                {
                    return null;
                }
                return JsonConvert.DeserializeObject<Dictionary<TKey, TValue>>(json);
            }
            catch (Exception)
            {
                return null;
            }
        }
        #endregion

        #endregion
    }
}
