/*
 * View model for a symbol group under execution, carrying validation errors against its
 * DisplayName. The group ID also serves as the account ID, and emptiness is judged only by whether
 * that ID has text.
 */
using BrideMex.Common.Enums;
using BrideMex.Utilities.MVVM;

namespace CyleRix.StrategySettingWizard.Interface.IExecutingSymbolServiceTypes
{
    public class ExecutingSymbolData : ValidatedViewModelBase
    {
        private string _displayName;
        public string SymbolGroupID { get; set; }

        //名称
        public string DisplayName
        {
            get { return _displayName; }
            set { Set(ref _displayName, value, false); }
        }

        public SymbolGroupType SymbolGroupType { get; set; }

        public Enums.SymbolState SymbolState { get; set; }

        public bool EnabledExecuteWhenAddNewSymbol { get; set; }

        //账户
        public string AccountID
        {
            // No separate storage: AccountID always reads SymbolGroupID.
            get { return SymbolGroupID; }
        }

        public int SymbolCount { get; set; }

        public void ReplaceError(string inputError)
        {
            // A null or empty message is passed as null instead of an error entry; a non-empty one
            // becomes a one-item array, both keyed to DisplayName.
            var errors = string.IsNullOrEmpty(inputError) ? null : new[] { inputError };
            ReplaceErrors(errors, "DisplayName");
        }

        public static ExecutingSymbolData GetEmpty()
        {
            return new ExecutingSymbolData
            {
                SymbolGroupID = "",
            };
        }

        /// <summary>
        /// True for both null and "", so a freshly constructed instance and GetEmpty's result both
        /// count as empty.
        /// </summary>
        public bool IsEmpty
        {
            get { return string.IsNullOrEmpty(SymbolGroupID); }
        }
    }
}
