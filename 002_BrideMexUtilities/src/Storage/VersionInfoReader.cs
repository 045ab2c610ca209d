/*
 * Reads and writes version strings as key/value rows in the VersionInfo table at storagePath, by
 * default ./BrideMex.sqlite, keyed by the VersionInfoKey member name from ToString("G"). Get gives
 * false and an empty value when no row matches, otherwise the first row's value, and Update passes
 * Save's result through.
 */
using System.Linq;
using BrideMex.Common.Enums;

namespace BrideMex.Utilities.Storage
{
    public class VersionInfoReader
    {
        private const string _sqlTableName = "VersionInfo";

        private StrategyDataStorage<SettingPair> _versionStorage;

        public VersionInfoReader(string storagePath = "./BrideMex.sqlite")
        {
            _versionStorage = new StrategyDataStorage<SettingPair>(storagePath, _sqlTableName);
        }

        public bool Get(VersionInfoKey key, out string value)
        {
            value = string.Empty;
            var ret = _versionStorage.Load(new[] { key.ToString("G") });
            if (ret.Count() > 0)
            {
                value = ret.First().SettingValue;
                return true;
            }
            return false;
        }

        public bool Update(VersionInfoKey key, string value)
        {
            return _versionStorage.Save(new SettingPair { SettingKey = key.ToString("G"), SettingValue = value });
        }
    }
}
