/*
 * Key/value setting record whose SettingKey is marked as the storage key.
 */
using BrideMex.Common.Attributes;

namespace BrideMex.Common
{
    public class UserSetting
    {
        [StoragePrimaryKey]
        public string SettingKey { get; set; }
        public string SettingValue { get; set; }
    }
}
