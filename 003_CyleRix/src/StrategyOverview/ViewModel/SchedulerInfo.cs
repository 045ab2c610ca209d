/*
 * Plain data holder for a row's schedule display text, its scheduled flag and the command that
 * sets its time.
 */
using GalaSoft.MvvmLight.Command;
using CyleRix.StrategyOverview.Common;

namespace CyleRix.StrategyOverview.ViewModel
{
    class SchedulerInfo : ISchedulerInfo, ISchedulerData
    {
        public string DateTimeString { get; set; }
        public bool IsScheduled { get; set; }
        public RelayCommand SetScheduleTimeCommand { get; set; }
    }
}
