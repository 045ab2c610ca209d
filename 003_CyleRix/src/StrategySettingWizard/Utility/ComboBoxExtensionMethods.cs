/*
 * Sizes a ComboBox to fit its widest item, adding the drop-down button width. It opens the
 * drop-down through the automation peer so that item containers get generated. One handler,
 * attached to both StatusChanged and DropDownOpened, waits until the containers exist. It then
 * measures each container, sets the width, detaches itself and closes the drop-down. A SizeChanged
 * handler later re-measures only the remembered widest item, using a flag so that its own width
 * change cannot re-enter it.
 */
using System;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace CyleRix.StrategySettingWizard.Utility
{
    public static class ComboBoxExtensionMethods
    {
        public static void SetWidthFromItems(this ComboBox comboBox)
        {
            //comboBoxWidth為下拉鈕的寬度
            double comboBoxWidth = 19;

            ComboBoxAutomationPeer peer = new ComboBoxAutomationPeer(comboBox);
            IExpandCollapseProvider provider =
                    (IExpandCollapseProvider)peer.GetPattern(PatternInterface.ExpandCollapse);
            object maxItem = null;
            EventHandler eventHandler = null;
            // The handler variable is assigned null first so the anonymous method can refer to
            // itself when it unsubscribes below.
            eventHandler = new EventHandler(delegate {
                // StatusChanged also fires for intermediate generator states; before containers
                // exist, ContainerFromItem has nothing to return, so the pass waits.
                if (comboBox.ItemContainerGenerator.Status !=
                    GeneratorStatus.ContainersGenerated)
                {
                    return;
                }

                double maxWidth = 0;
                foreach (object item in comboBox.Items)
                {
                    ComboBoxItem container =
                        comboBox.ItemContainerGenerator.ContainerFromItem(item) as ComboBoxItem;
                    // Measuring against infinite space gives each item its natural width,
                    // unaffected by the combo box's current Width.
                    container.Measure(new Size(
                        Double.PositiveInfinity, Double.PositiveInfinity));
                    if (container.DesiredSize.Width > maxWidth)
                    {
                        maxWidth = container.DesiredSize.Width;
                        maxItem = item;
                    }
                }

                // For example, if the widest container wants 120, the combo box becomes 139 wide.
                comboBox.Width = comboBoxWidth + maxWidth;

                // Removing both subscriptions makes the full scan a one-time pass; later
                // adjustments come only from the SizeChanged handler.
                comboBox.ItemContainerGenerator.StatusChanged -= eventHandler;
                comboBox.DropDownOpened -= eventHandler;
                provider.Collapse();
            });
            comboBox.ItemContainerGenerator.StatusChanged += eventHandler;
            comboBox.DropDownOpened += eventHandler;

            // Setting Width inside the SizeChanged handler can raise SizeChanged again; this flag
            // stops that recursion.
            bool isReentrant = false;
            comboBox.SizeChanged += new SizeChangedEventHandler(
                delegate (object o, SizeChangedEventArgs e)
                {
                    if (isReentrant)
                        return;
                    isReentrant = true;
                    // maxItem stays null until the first full scan has finished, so resizes before
                    // then change nothing.
                    if (maxItem != null)
                    {
                        // Expanding ensures a container for maxItem exists before it is measured,
                        // and collapsing afterwards hides the drop-down again.
                        provider.Expand();
                        ComboBoxItem container =
                            comboBox.ItemContainerGenerator.ContainerFromItem(maxItem) as ComboBoxItem;
                        container.Measure(
                            new Size(Double.PositiveInfinity,
                            Double.PositiveInfinity));
                        comboBox.Width = comboBoxWidth + container.DesiredSize.Width;
                        provider.Collapse();
                    }

                    isReentrant = false;
                });

            // 如果combobox處於啟用狀態，則開始進行自動選擇最大寬度
            if (comboBox.IsEnabled)
            {
                // Expanding triggers container generation and DropDownOpened, which starts the
                // first measuring pass; a disabled box waits until its drop-down is opened.
                provider.Expand();
            }
        }
    }
}
