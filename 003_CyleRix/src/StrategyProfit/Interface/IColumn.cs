/*
 * Declares the profit view's action header states and its column setting contracts; here the edit
 * service deals in IColumnSetting lists, offering GetDefault and a Try-style edit that returns
 * settings through out.
 */
using System.Collections.Generic;
using System.ComponentModel;
using GalaSoft.MvvmLight.Command;

namespace CyleRix.StrategyProfit.Interface
{
    /// <summary>
    /// Text is first, so it is value 0 and the default.
    /// </summary>
    public enum ActionHeaderState
    {
        Text,
        Combobox,
        StopAllbutton,
        ExecAllButton
    }

    public interface IColumnEditService
    {
        IList<IColumnSetting> GetInitColumnSettings();
        IList<IColumnSetting> GetDefault();

        bool TryEditColumns(out IList<IColumnSetting> columnSettings);
    }

    public interface IColumnEditStorage
    {
        bool TryLoad(out IList<IColumnSetting> val);
        IList<IColumnSetting> GetDefault();

        void Save(IList<IColumnSetting> toSave);
    }

    public interface IColumnSetting
    {
        string Description { get; }
        bool IsChecked { get; }
        bool IsEnabled { get; }
        bool IsVisibleInPopup { get; }
        int OrderIndex { get; }
    }
}
