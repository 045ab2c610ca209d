/*
 * Holds an OAuth login state: tokens, expiry tick, paper flag, selected account, the account list
 * and subscriptions. It is persisted as UTF-8 JSON through LitJson's JsonMapper. Load returns null
 * when the name is empty, the file is absent or reading or parsing fails, so callers must handle
 * null. Save creates a missing directory and logs failures instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Text;
using LitJson;
using ZentaVio;

namespace CyreLia
{
	/// <summary>
	/// One entry of TalteVelOAuthState.Accounts; flags are ints defaulting to 0.
	/// </summary>
	public class TalteVelOAuthAccount
	{
		public int IsPaper
		{
			get;
			set;
		} = 0;

		public int IsFin
		{
			get;
			set;
		} = 0;
		
		public string Account
		{
			get;
			set;
		} = "";

	}
	
	public class TalteVelOAuthState
	{
		public long LiveSessionTokenExpireTick
		{
			get;
			set;
		} = 0;
		
		public int IsPaper
		{
			get;
			set;
		} = 0;
		
		public string Account
		{
			get;
			set;
		} = "";
		
		public string SelectAccount
		{
			get;
			set;
		} = "";
		
		public List<TalteVelOAuthAccount> Accounts = new List<TalteVelOAuthAccount>();
		
		public int Authenticated
		{
			get;
			set;
		} = 0;
		
		public string AccessToken
		{
			get;
			set;
		} = "";
		
		public string AccessTokenSecret
		{
			get;
			set;
		} = "";
		public string LiveSessionToken
		{
			get;
			set;
		} = "";
		public string Session
		{
			get;
			set;
		} = "";
		/// <summary>
		/// Not touched by Reset, so its value survives a Reset.
		/// </summary>
		public int SubIdAdd
		{
			get;
			set;
		} = 0;

		public Dictionary<string, string> Subscriptions = new Dictionary<string, string>();

		/// <summary>
		/// Collections are emptied in place, so existing references to Accounts and Subscriptions
		/// stay valid.
		/// </summary>
		public void Reset()
		{
			LiveSessionTokenExpireTick = 0;
			IsPaper = 0;
			Account  = string.Empty;
			SelectAccount = string.Empty;
			Authenticated = 0;
			AccessToken = string.Empty;
			AccessTokenSecret = string.Empty;
			LiveSessionToken = string.Empty;
			Session = string.Empty;
			Accounts.Clear();
			Subscriptions.Clear();
		}

		public static TalteVelOAuthState Load(string filename)
		{
			TalteVelOAuthState state = null;
			// An empty name skips all file access and yields null.
			if (!string.IsNullOrEmpty(filename))
			{
				try
				{
					if (System.IO.File.Exists(filename))
					{
						string data = System.IO.File.ReadAllText(filename, System.Text.Encoding.UTF8);
						// Any read or parse exception is caught below and logged; state stays
						// null.
						state = JsonMapper.ToObject<TalteVelOAuthState>(data);
					}
				}
				catch(Exception ex)
				{
					StringBuilder mesg = new StringBuilder();
					mesg.AppendFormat("TalteVelOAuthState::Load() Error {0}", ex.Message);
					FenroDex.LogException(mesg, ex, 10, null);
				}
			}
			return state;
		}
	
		public void Save(string filename)
		{
			if (!string.IsNullOrEmpty(filename))
			{
				try
				{
					// GetDirectoryName returns empty for a bare filename. No directory is then
					// created and the file is written relative to the current directory.
					string dir = System.IO.Path.GetDirectoryName(filename);
					if (!string.IsNullOrEmpty(dir) && !System.IO.Directory.Exists(dir)) { System.IO.Directory.CreateDirectory(dir); }
					string data = JsonMapper.ToJson(this);
					System.IO.File.WriteAllText(filename, data, System.Text.Encoding.UTF8);
				}
				catch(Exception ex)
				{
					StringBuilder mesg = new StringBuilder();
					mesg.AppendFormat("TalteVelOAuthState::Save() Error {0}", ex.Message);
					FenroDex.LogException(mesg, ex, 10, null);
				}
			}
		}
		

	}
}
