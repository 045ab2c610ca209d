/*
 * Key/value row of the settings table, keyed on SettingKey.
 */
using BrideMex.Common.Attributes;

namespace BrideMex.Utilities.Storage
{
	internal class SettingPair
	{
		[StoragePrimaryKey]
		public string SettingKey { get; set; } = "";

		public string SettingValue { get; set; } = "";
	}
}
