/*
 * Holds one stored record: an agent, an optional date, a type and an account, plus its text
 * content. It turns those keys into relative backslash-separated paths that locate the record's
 * file or its folder.
 */
using System;
using ZentaVio;
namespace JalsaZo
{
    public class ALNOLIXClientData
    {
        public string AgentName = string.Empty;
        public string Date = string.Empty;
        public string Type = string.Empty;
        public string Account = string.Empty;
        public string Data = string.Empty;

        /// <summary>
        /// Copies the five string fields into a new instance, so a caller can change one key
        /// without touching the source record.
        /// </summary>
        public ALNOLIXClientData Clone()
        {
            ALNOLIXClientData cloneData = new ALNOLIXClientData();
            cloneData.AgentName = this.AgentName;
            cloneData.Date = this.Date;
            cloneData.Type = this.Type;
            cloneData.Account = this.Account;
            cloneData.Data = this.Data;
            return cloneData;
        }
        /// <summary>
        /// With AgentName "a", Date "d", Type "t" and Account "x" this gives "a\d\t\x". An empty or
        /// null Date drops that level and gives "a\t\x".
        /// </summary>
        public string GetFileFullName()
        {
            string nameString = string.Empty;
            if (string.IsNullOrEmpty(this.Date))
            {
                nameString = string.Format("{0}\\{1}\\{2}", this.AgentName, this.Type, this.Account);
            }
            else
            {
                nameString = string.Format("{0}\\{1}\\{2}\\{3}",
                     this.AgentName, this.Date, this.Type, this.Account);
            }
            return nameString;
        }
        /// <summary>
        /// Works like GetFileFullName but leaves out the account and ends with a backslash, e.g.
        /// "a\d\t\".
        /// </summary>
        public string GetFilePath()
        {
            string nameString = string.Empty;
            if (string.IsNullOrEmpty(this.Date))
            {
                nameString = string.Format("{0}\\{1}\\", this.AgentName, this.Type);
            }
            else
            {
                nameString = string.Format("{0}\\{1}\\{2}\\",
                     this.AgentName, this.Date, this.Type);
            }
            return nameString;
        }
    }
}
