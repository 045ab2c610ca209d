/*
 * Reads and writes the user's push-notification settings as key/value strings in the
 * UserConfiguration table of a SQLite file through StrategySettingStorage. Load pulls the whole
 * table into a dictionary and converts entries with typed getters that fall back to defaults. Save
 * writes the two settings back one key at a time.
 */
using System.Collections.Generic;
using BrideMex.Common;
using BrideMex.Common.Enums;
using BrideMex.Utilities.Storage;

namespace BrideMex
{
    internal class UserConfigLoader
    {
        /// <summary>
        /// data table name
        /// </summary>
        private const string _dataTableName = "UserConfiguration";

        private Dictionary<string, string> _dictConfig;

        /// <summary>
        /// sqlite db file path
        /// </summary>
        private string _dataPath = System.IO.Path.Combine("./", "BrideMex.sqlite");

        internal UserConfigLoader(string dataPath)
        {
            _dataPath = dataPath;
        }

        internal UserConfiguration Load()
        {
            UserConfiguration userConfiguration = new UserConfiguration();
            StrategySettingStorage storage = new StrategySettingStorage(_dataPath, _dataTableName);
            // The getters read _dictConfig, so they only work after this call; before it the field
            // is null.
            _dictConfig = storage.Load();
            userConfiguration = new UserConfiguration
            {
                UserDataPath = _dataPath,
                EnableMobilePush = GetBoolVal("EnableMobilePush", false),
                EnableMSNPush = GetBoolVal("EnableMSNPush", false)
            };
            return userConfiguration;
        }

        internal void Save(UserConfiguration config)
        {
            StrategySettingStorage storage = new StrategySettingStorage(_dataPath, _dataTableName);
            // bool.ToString writes "True" or "False", which the bool.TryParse call in GetBoolVal
            // reads back.
            storage.Save("EnableMobilePush", config.EnableMobilePush.ToString());
            storage.Save("EnableMSNPush", config.EnableMSNPush.ToString());
        }

        private bool GetBoolVal(string key, bool defaultVal = true)
        {
            string val = string.Empty;
            bool result = defaultVal;
            // A missing key or unparsable text such as "yes" returns defaultVal, while "true"
            // parses in any letter case.
            if (_dictConfig.TryGetValue(key, out val) && bool.TryParse(val, out result))
            {
                return result;
            }
            return defaultVal;
        }

        private string GetStringVal(string key, string defaultVal = "")
        {
            string val = defaultVal;
            if (!_dictConfig.TryGetValue(key, out val))
                val = defaultVal;
            return val;
        }

        private int GetIntVal(string key, int defaultVal = 0)
        {
            string val = string.Empty;
            int result = defaultVal;
            if (_dictConfig.TryGetValue(key, out val) && int.TryParse(val, out result))
            {
                return result;
            }
            return defaultVal;
        }
    }
}
