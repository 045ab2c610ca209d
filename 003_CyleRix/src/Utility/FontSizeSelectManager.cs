/*
 * Offers a fixed list of five font-size options from 16 to 32 for a font-size combo box and keeps
 * their IsSelected flags in line with its selection. SelectionChanged is meant to be wired to a
 * FontSizeSelecter.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using BrideMex.Common;
using BrideMex.Common.Enums;
using BrideMex.Common.Events;
using CyleRix.Components.ComboBoxs;

namespace CyleRix.Utility
{
    public class FontSizeSelectManager : DependencyObject
    {
        public ObservableCollection<FontSliderInfo> Source { get; private set; }
        public FontSizeSelectManager()
        {
            this.Source = new ObservableCollection<FontSliderInfo>();
            this.InitializeData();
        }

        private void InitializeData()
        {
            this.Source.Add(new FontSliderInfo { DisplayName = "最小", FontFamily = "新細明體", FontSize = 16, FontSizeType = FontSizeLevel.VerySmall, IsSelected = false });
            this.Source.Add(new FontSliderInfo { DisplayName = "次小", FontFamily = "新細明體", FontSize = 20, FontSizeType = FontSizeLevel.Small, IsSelected = false });
            this.Source.Add(new FontSliderInfo { DisplayName = "適中", FontFamily = "新細明體", FontSize = 24, FontSizeType = FontSizeLevel.Medium, IsSelected = false });
            this.Source.Add(new FontSliderInfo { DisplayName = "略大", FontFamily = "新細明體", FontSize = 26, FontSizeType = FontSizeLevel.Large, IsSelected = false });
            this.Source.Add(new FontSliderInfo { DisplayName = "最大", FontFamily = "新細明體", FontSize = 32, FontSizeType = FontSizeLevel.VeryLarge, IsSelected = false });
        }

        /// <summary>
        /// Events from any other sender are ignored. Each option equal to the combo box's
        /// SelectedValue is marked selected, and every other option is cleared.
        /// </summary>
        public void SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            FontSizeSelecter comboBox = sender as FontSizeSelecter;
            if (comboBox == null) return;

            foreach (var item in this.Source)
            {
                if (item.Equals(comboBox.SelectedValue))
                {
                    item.IsSelected = true;
                    FontSizeChangeEventArgs eventArgs = new FontSizeChangeEventArgs();
                    eventArgs.NewFontSize = 16;
                    eventArgs.NewFontInfo = item;
                }
                else item.IsSelected = false;
            }
        }
    }
}
