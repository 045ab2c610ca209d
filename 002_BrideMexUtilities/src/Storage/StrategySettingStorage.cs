/*
 * Stores string settings as key/value rows in one SQLite table, by default BrideMexSettings in
 * ./BrideMex.sqlite, by delegating to StrategyDataStorage<SettingPair>.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrideMex.Common.Enums;

namespace BrideMex.Utilities.Storage
{
	public class StrategySettingStorage
	{
		private StrategyDataStorage<SettingPair> _internalStorage;

		public StrategySettingStorage(string storagePath = "./BrideMex.sqlite", string name = "BrideMexSettings")
		{
			if (string.IsNullOrEmpty(name))
				throw new ArgumentException("table name could not be null or empty");

			_internalStorage = new StrategyDataStorage<SettingPair>(storagePath, name);
		}

		public Dictionary<string, string> Load()
		{
			// Keys are the table's primary key, so ToDictionary sees no duplicates; a failed load
			// gives an empty dictionary.
			return _internalStorage.Load().ToDictionary(kv => kv.SettingKey, kv => kv.SettingValue);
		}

		public string Load(string key)
		{
			var r = _internalStorage.Load(new List<string> { key });
			var s = "";
			// null means no row came back for the key, either because none exists or because the
			// lookup failed. Otherwise the first matching row's value is returned.
			if (r.Count() == 0)
				return null;
			foreach (var d in r)
			{
				s = d.SettingValue;
				break;
			}
			return s;
		}

		public bool Save(string key, string data)
		{
			return _internalStorage.Save(new SettingPair
			{
				SettingKey = key,
				SettingValue = data,
			});
		}

		public bool Save(IEnumerable<KeyValuePair<ConfigEnum, string>> data)
		{
			// Enum members are stored under their names through ToString, and all pairs are
			// written in one transaction.
			var e = data.Select(kv => new SettingPair
			{
				SettingKey = kv.Key.ToString(),
				SettingValue = kv.Value
			});
			return _internalStorage.SaveRange(e);
		}

		public bool Delete(IEnumerable<string> keys)
		{
			return _internalStorage.DeleteRange(keys);
		}

		public bool Clear()
		{
			return false;
		}
	}
}
