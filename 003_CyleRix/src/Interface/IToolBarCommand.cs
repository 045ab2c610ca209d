/*
 * Describes a toolbar with three settable RelayCommands, each matched by an Action method and a
 * Can method, the execute and can-execute pair a RelayCommand is built from; ChangeSelected has
 * the sender-plus-args event handler shape.
 */
using GalaSoft.MvvmLight.Command;
using BrideMex.Common.StrategyEventArgs;

namespace CyleRix.Interface
{
    public interface IToolBarCommand
    {
        RelayCommand CreatStrategy { get; set; }
        RelayCommand IncreasedFontSize { get; set; }
        RelayCommand DecreasedFontSize { get; set; }

        void ChangeSelected(object sender, TreeItemAllSelectedEventArgs e);
        void CreatStrategyAction();
        bool CanCreatStrategy();

        void IncreasedFontSizeAction();
        bool CanIncreasedFontSize();

        void DecreasedFontSizeAction();
        bool CanDecreasedFontSize();
    }
}
