namespace DallaRa
{
    using System;

    public class ALNOLIXData
    {
        public string AgentName = string.Empty;
        public string Date = string.Empty;
        public string Type = string.Empty;
        public string Account = string.Empty;
        public string Data = string.Empty;

        /// <summary>
        /// All fields are strings, so the copy can be changed without touching the source.
        /// </summary>
        public ALNOLIXData Clone()
        {
            return new ALNOLIXData()
            {
                AgentName = this.AgentName,
                Date = this.Date,
                Type = this.Type,
                Account = this.Account,
                Data = this.Data
            };
        }
        /// <summary>
        /// Example: AgentName "a", Date "d", Type "t", Account "x" gives "a\d\t\x". An empty Date
        /// drops its segment, giving "a\t\x".
        /// </summary>
        public string GetFileFullName()
        {
            string name = string.Empty;
            if (string.IsNullOrEmpty(this.Date))
            {
                name = string.Format("{0}\\{1}\\{2}", this.AgentName, this.Type, this.Account);
            }
            else
            {
                name = string.Format("{0}\\{1}\\{2}\\{3}", this.AgentName, this.Date, this.Type, this.Account);
            }
            return name;
        }
        /// <summary>
        /// Same layout as GetFileFullName without Account, plus a trailing separator: "a\d\t\" or
        /// "a\t\".
        /// </summary>
        public string GetFilePath()
        {
            string name = string.Empty;
            if (string.IsNullOrEmpty(this.Date))
            {
                name = string.Format("{0}\\{1}\\", this.AgentName, this.Type);
            }
            else
            {
                name = string.Format("{0}\\{1}\\{2}\\", this.AgentName, this.Date, this.Type);
            }
            return name;
        }        
    }
}
