/*
 * Shows a list of script parameters as a rounded card in which each key/value pair sits in its own
 * padded, underlined cell. Add replaces the card's content: it clears the inner DockPanel, builds
 * one cell per ScriptParameterItem through GenerateBorder and docks each cell to the top, so the
 * cells stack in input order. The card and its panel are built once in the constructor, and the
 * brush fields are shared by every cell.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CyleRix.Components.ScriptSetting
{
    public class ParameterTextBlock:Border
    {
        /// <summary>
        /// Sole child of this Border; every parameter cell is added here and removed by CleanValue.
        /// </summary>
        private DockPanel _dockPanel;
        private readonly Brush _borderColor = (SolidColorBrush)new BrushConverter().ConvertFrom("#F2F2F2");
        private readonly Brush _borderUnderlineColor = (SolidColorBrush)new BrushConverter().ConvertFrom("#D9D9D9");
        /// <summary>
        /// Padding in device-independent units, applied on all four sides of each parameter cell.
        /// </summary>
        private readonly double _borderPadding = 8;

        private readonly Brush _parameterColor = (SolidColorBrush)new BrushConverter().ConvertFrom("#999999");
        private readonly Brush _valueColor = (SolidColorBrush)new BrushConverter().ConvertFrom("#666666");

        public ParameterTextBlock()
        {
            Initialize();
        }

        private void Initialize()
        {
            Background = _borderColor;
            CornerRadius = new CornerRadius(4);
            VerticalAlignment = VerticalAlignment.Stretch;
            HorizontalAlignment = HorizontalAlignment.Stretch;

            // With LastChildFill set, the final docked cell stretches over any leftover height
            // while earlier cells keep their natural height.
            _dockPanel = new DockPanel
            {        
                LastChildFill = true,
                VerticalAlignment = VerticalAlignment.Stretch,
                HorizontalAlignment = HorizontalAlignment.Stretch
            };
            Child = _dockPanel;
        }

        public void CleanValue()
        {
            _dockPanel.Children.Clear();
        }

        /// <summary>
        /// Clears first, so calling it with null or an empty sequence leaves the card blank.
        /// </summary>
        public void Add(IEnumerable<ScriptParameterItem> parameters)
        {
            CleanValue();

            if (parameters == null || !parameters.Any())
            {
                return;
            }

            // Materialized once so the sequence is enumerated a single time and Last can be
            // compared against each entry.
            var items = parameters.ToList();
            foreach (var parameter in items)
            {
                var border = GenerateBorder(parameter.Key, parameter.Value);

                // This is a reference comparison: the final entry drops its underline so no line
                // is drawn under the last cell, and if the same object appears more than once in
                // the list, every occurrence of it matches.
                if (items.Last() == parameter)
                {
                    border.BorderThickness = new Thickness(0);
                }

                // Docking every cell to Top stacks them in the order given; for example, three
                // items give rows one, two and three from top to bottom.
                DockPanel.SetDock(border, Dock.Top);
                _dockPanel.Children.Add(border);
            }
        }

        /// <summary>
        /// Generate Border
        /// </summary>
        /// <param name="parameter"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        private Border GenerateBorder(string parameter, string value)
        {
            // The bottom-only border of 1 draws the separator under the cell; Add zeroes it for
            // the last cell.
            var border = new Border
            {
                Padding = new Thickness(_borderPadding),
                BorderBrush = _borderUnderlineColor,
                BorderThickness = new Thickness(0, 0, 0, 1)
            };

            // The key is trimmed with an ellipsis when it is too wide, and a tooltip carrying the
            // same text shows it in full.
            var parameterTextBlock = new TextBlock
            {
                Text = parameter,
                TextTrimming = TextTrimming.CharacterEllipsis,
                Foreground = _parameterColor,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch,
                TextAlignment = TextAlignment.Left,
                ToolTip = new TextBlock
                {
                    Text = parameter,
                    TextTrimming = TextTrimming.CharacterEllipsis,
                    Foreground = _parameterColor,
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    VerticalAlignment = VerticalAlignment.Stretch,
                    TextAlignment = TextAlignment.Left
                }
            };

            // The value sits below the key with a top margin of 8, trimmed with an ellipsis and
            // backed by a tooltip that holds the full text.
            var valueTextBlock = new TextBlock
            {
                Text = value,
                TextTrimming = TextTrimming.CharacterEllipsis,
                Foreground = _valueColor,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch,
                TextAlignment = TextAlignment.Left,
                Margin = new Thickness(0, 8, 0, 0),
                ToolTip = new TextBlock
                {
                    Text = value,
                    TextTrimming = TextTrimming.CharacterEllipsis,
                    Foreground = _parameterColor,
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    VerticalAlignment = VerticalAlignment.Stretch,
                    TextAlignment = TextAlignment.Left
                }
            };

            var panel = new StackPanel
            {
                Orientation = Orientation.Vertical
            };
            panel.Children.Add(parameterTextBlock);
            panel.Children.Add(valueTextBlock);


            border.Child = panel;
            return border;
        }
    }

    /// <summary>
    /// Plain key/value pair that Add turns into one cell, with the key on the first line and the
    /// value on the second.
    /// </summary>
    public class ScriptParameterItem
    {
        public string Key { get; set; }

        public string Value { get; set; }
    }
}
