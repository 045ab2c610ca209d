namespace BrideMex.Common.Enums
{
    /// <summary>
    /// The Item_ members parallel plain names but have their own values, so the two forms never
    /// compare equal.
    /// </summary>
    public enum ScriptArgUIType
    {
        Account = 0,
        DateTime = 1,
        DropListBool = 2,
        DropListEnum = 3,
        DropListString = 4,
        Item_ComboBox_BOOL = 5,
        Item_ComboBox_Num = 6,
        Item_ComboBox_Text = 7,
        Item_DateEdit_CalendarBtn = 8,
        Item_Error = 9,
        Item_NumRange = 10,
        Item_Str_Edit = 11,
        Item_Str_Edit_Special = 12,
        Item_SymbolGroup = 13,
        KType = 14,
        NoEditDropListString = 15,
        NumberEdit = 16,
        StringEdit = 17,
        StringEditSpecial = 18,
        SymbolGroup = 19
    }
}
