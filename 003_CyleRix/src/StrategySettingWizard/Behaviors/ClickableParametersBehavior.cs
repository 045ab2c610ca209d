/*
 * A behavior on a FlowDocument that rebuilds the document whenever Parameters changes. It clears
 * all blocks; if the list has items, it adds one block of parameter links wired to Command and
 * sets a tooltip built from the same list. An empty list clears the tooltip. A change made before
 * attachment finds no document and does nothing, so OnAttached replays the current list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interactivity;
using GalaSoft.MvvmLight.Command;
using CyleRix.StrategySettingWizard.Utility;

namespace CyleRix.StrategySettingWizard.Behaviors
{
    public class ClickableParametersBehavior : Behavior<FlowDocument>
    {
        public static readonly DependencyProperty ParametersProperty
            = DependencyProperty.Register("Parameters", typeof(IEnumerable<string>), typeof(ClickableParametersBehavior), new
                UIPropertyMetadata(Enumerable.Empty<string>(), PropertyChanged));

        public IEnumerable<string> Parameters
        {
            get { return (IEnumerable<string>)GetValue(ParametersProperty); }
            set { SetValue(ParametersProperty, value); }
        }

        public const string ParametersPropertyName = "Parameters";

        /// <summary>
        /// The default command does nothing, so links can be built even when no Command is bound.
        /// One default instance is shared by every behavior.
        /// </summary>
        public static readonly DependencyProperty CommandProperty
            = DependencyProperty.Register("Command", typeof(ICommand), typeof(ClickableParametersBehavior), new
                UIPropertyMetadata(new RelayCommand(() => { })));

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }
        public const string CommandPropertyName = "Command";

        protected override void OnAttached()
        {
            base.OnAttached();
            // The replay happens only when there is something to show. A document attached with an
            // empty list keeps its existing blocks and tooltip.
            if (Parameters != null && Parameters.Any())
                PropertyChanged(this, new DependencyPropertyChangedEventArgs(ParametersProperty, null, Parameters));
        }

        /// <summary>
        /// Command is read when Parameters changes, so the links use whatever Command holds at that
        /// moment. Changing Command alone does not rebuild them, because CommandProperty has no
        /// change callback.
        /// </summary>
        private static void PropertyChanged(DependencyObject dpo, DependencyPropertyChangedEventArgs e)
        {
            ClickableParametersBehavior obj = dpo as ClickableParametersBehavior;
            FlowDocument doc = obj.AssociatedObject;
            if (doc == null)
                return;
            IEnumerable<string> enu = e.NewValue as IEnumerable<string>;
            ICommand command = obj.Command;
            // Clearing first means each change replaces the content and never appends to it.
            doc.Blocks.Clear();
            if (enu.Any())
            {
                doc.Blocks.Add(TradeParameterTranslator.GenerateParameterLinks(enu, command));
                doc.ToolTip = TradeParameterTranslator.GenerateToolTips(enu);
            }
            else
            {
                doc.ToolTip = null;
            }
        }
    }
}
