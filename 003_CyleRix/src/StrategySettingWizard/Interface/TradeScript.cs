/*
 * Observable model of the chosen trade script: its name, total-bar settings, parameter items and a
 * dirty flag. PosfixDescription is derived from IsEmpty and IsDirty, and both ScriptName and
 * IsDirty raise its change notification. Marking the script dirty discards its parameters.
 * Equality compares only the script name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight;
using BrideMex.Common.Script;
using CyleRix.Properties;
using CyleRix.StrategySettingWizard.ViewModel.ScriptParameter;

namespace CyleRix.StrategySettingWizard.Interface
{
    public class TradeScript : ObservableObject, IEquatable<TradeScript>
    {
        private string _scriptName = "";
        private bool _scriptHasSetTotalBar;
        private bool _isDirty;
        private TotalBarCondition _focusCondition;
        private IEnumerable<IParameterItem> _parameters;
        private int _totalBarCount;
        private DateTime _totalBarDate;

        public string ScriptName
        {
            get { return _scriptName; }
            set
            {
                if (Set(ref _scriptName, value))
                {
                    RaisePropertyChanged(() => PosfixDescription);
                }
            }
        }


        /// <summary>
        /// Example: with no ScriptImplementation the NotChosen text is returned whatever IsDirty
        /// is; with an implementation and IsDirty true the NotCompiled text is returned; otherwise
        /// "".
        /// </summary>
        public string PosfixDescription
        {
            get
            {
                if (IsEmpty)
                    return Resources.NotChosen;
                return IsDirty ? Resources.NotCompiled : "";
            }
        }


        public TotalBarCondition TotalBarCondition
        {
            get { return _focusCondition; }
            set { Set(ref _focusCondition, value); }
        }

        public int TotalBarCount
        {
            get { return _totalBarCount; }
            set { Set(ref _totalBarCount, value); }
        }

        public DateTime TotalBarDate
        {
            get { return _totalBarDate; }
            set { Set(ref _totalBarDate, value); }
        }

        public IEnumerable<IParameterItem> Parameters
        {
            get { return _parameters; }
            set
            {
                // Unlike the Set-based properties, this raises a change notification on every
                // assignment, even when the same sequence is assigned again.
                _parameters = value;
                RaisePropertyChanged(nameof(Parameters));
            }
        }

        public bool IsDirty
        {
            get { return _isDirty; }
            set
            {
                if (Set(ref _isDirty, value))
                {
                    // Becoming dirty replaces the parameters with an empty sequence (not null);
                    // going back to clean leaves Parameters untouched, so fresh parameters must be
                    // assigned separately.
                    if (value)
                    {
                        Parameters = Enumerable.Empty<IParameterItem>();
                    }
                    RaisePropertyChanged(() => PosfixDescription);
                }
            }
        }

        public XQScript ScriptImplementation { get; set; }

        /// <summary>
        /// Emptiness depends only on ScriptImplementation, not on ScriptName; ScriptImplementation
        /// is an auto-property and raises no notification, so PosfixDescription is not re-raised
        /// when it alone changes.
        /// </summary>
        public bool IsEmpty
        {
            get { return ScriptImplementation == null; }
        }

        public static TradeScript GetEmpty()
        {
            // The result has ScriptName "", Parameters null and no implementation, so IsEmpty is
            // true.
            return new TradeScript();
        }

        public bool Equals(TradeScript other)
        {
            // Uses ordinal, case-sensitive string equality on the names; other settings are
            // ignored.
            return ScriptName == other.ScriptName;
        }
    }
}
