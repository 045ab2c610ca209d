/*
 * Holds three fixed lookup tables, built once by the private constructor of a single shared
 * instance: main font presets with an icon size and item margin, toolbar font presets, and panel
 * scale ratios. Callers look entries up by enum level, convert between a level and its position in
 * a table, or step to a neighbouring main font preset. Positions passed in as numbers are 1-based,
 * while the indexes returned are 0-based. The tables are not changed after loading, so the order
 * in which entries are added defines what counts as next or previous.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrideMex.Common;
using BrideMex.Common.Enums;

namespace CyleRix.Utility
{
    public class XSFontInfoManager
    {
        /// <summary>
        /// The single shared instance; because the constructor is private, this field is the only
        /// way to reach the tables.
        /// </summary>
        public static XSFontInfoManager Manager = new XSFontInfoManager();
        /// <summary>
        /// Main font presets, ordered from Level3 (size 10) up to Level12 (size 28) in steps of 2;
        /// Next and Previous depend on this order.
        /// </summary>
        private List<XSFontInfo> _source;
        /// <summary>
        /// Toolbar presets, covering only Level3 to Level7.
        /// </summary>
        private List<XSFontInfo> _toolSouce;
        /// <summary>
        /// Panel ratios, ordered from Level1 to Level10.
        /// </summary>
        private List<XSRatioInfo> _panelRatioSource;

        /// <summary>
        /// All three tables are loaded here, so the null checks in the getters normally find them
        /// already filled.
        /// </summary>
        private XSFontInfoManager()
        {
            LoadFontInfoSource();
            LoadToolSource();
            LoadPanelRatioSource();
        }

        #region private method

        /// <summary>
        /// Each entry's TreeIconSize equals its FontSize, and its top and bottom margins are a
        /// quarter of the font size, e.g. size 14 gives 3.5 above and below.
        /// </summary>
        private void LoadFontInfoSource()
        {
            _source = new List<XSFontInfo>();
            _source.Add(new XSFontInfo
            {
                FontSizeType = FontSizeLevel.Level3,
                FontSize = 10,
                TreeIconSize = 10,
                ItemMargin = new System.Windows.Thickness(1, 2.5, 1, 2.5)
            });
            _source.Add(new XSFontInfo
            {
                FontSizeType = FontSizeLevel.Level4,
                FontSize = 12,
                TreeIconSize = 12,
                ItemMargin = new System.Windows.Thickness(1, 3, 1, 3)
            });
            _source.Add(new XSFontInfo
            {
                FontSizeType = FontSizeLevel.Level5,
                FontSize = 14,
                TreeIconSize = 14,
                ItemMargin = new System.Windows.Thickness(1, 3.5, 1, 3.5)
            });
            _source.Add(new XSFontInfo
            {
                FontSizeType = FontSizeLevel.Level6,
                FontSize = 16,
                TreeIconSize = 16,
                ItemMargin = new System.Windows.Thickness(1, 4, 1, 4)
            });
            _source.Add(new XSFontInfo
            {
                FontSizeType = FontSizeLevel.Level7,
                FontSize = 18,
                TreeIconSize = 18,
                ItemMargin = new System.Windows.Thickness(1, 4.5, 1, 4.5)
            });
            _source.Add(new XSFontInfo
            {
                FontSizeType = FontSizeLevel.Level8,
                FontSize = 20,
                TreeIconSize = 20,
                ItemMargin = new System.Windows.Thickness(1, 5, 1, 5)
            });
            _source.Add(new XSFontInfo
            {
                FontSizeType = FontSizeLevel.Level9,
                FontSize = 22,
                TreeIconSize = 22,
                ItemMargin = new System.Windows.Thickness(1, 5.5, 1, 5.5)
            });
            _source.Add(new XSFontInfo
            {
                FontSizeType = FontSizeLevel.Level10,
                FontSize = 24,
                TreeIconSize = 24,
                ItemMargin = new System.Windows.Thickness(1, 6, 0, 6)
            });
            _source.Add(new XSFontInfo
            {
                FontSizeType = FontSizeLevel.Level11,
                FontSize = 26,
                TreeIconSize = 26,
                ItemMargin = new System.Windows.Thickness(1, 6.5, 1, 6.5)
            });
            _source.Add(new XSFontInfo
            {
                FontSizeType = FontSizeLevel.Level12,
                FontSize = 28,
                TreeIconSize = 28,
                ItemMargin = new System.Windows.Thickness(1, 7, 1, 7)
            });
        }
        /// <summary>
        /// Each toolbar icon size is its font size plus 4 (10 gives 14, 18 gives 22), and
        /// ItemMargin is left unset.
        /// </summary>
        private void LoadToolSource()
        {
            _toolSouce = new List<XSFontInfo>();
            _toolSouce.Add(new XSFontInfo
            {
                FontSizeType = FontSizeLevel.Level3,
                FontSize = 10,
                TreeIconSize = 14      
            });
            _toolSouce.Add(new XSFontInfo
            {
                FontSizeType = FontSizeLevel.Level4,
                FontSize = 12,
                TreeIconSize = 16
            });
            _toolSouce.Add(new XSFontInfo
            {
                FontSizeType = FontSizeLevel.Level5,
                FontSize = 14,
                TreeIconSize = 18

            });
            _toolSouce.Add(new XSFontInfo
            {
                FontSizeType = FontSizeLevel.Level6,
                FontSize = 16,
                TreeIconSize = 20
            });
            _toolSouce.Add(new XSFontInfo
            {
                FontSizeType = FontSizeLevel.Level7,
                FontSize = 18,
                TreeIconSize = 22
            });
        }

        /// <summary>
        /// Ratios rise by 0.15 per level from 0.85 at Level1, with Level2 exactly 1; e.g. Level6 is
        /// 0.85 + 5 × 0.15 = 1.6.
        /// </summary>
        private void LoadPanelRatioSource()
        {
            _panelRatioSource = new List<XSRatioInfo>();
            _panelRatioSource.Add(new XSRatioInfo
            {
                LevelType = RatioLevel.Level1,
                LevelValue = 0.85
            });
            _panelRatioSource.Add(new XSRatioInfo
            {
                LevelType = RatioLevel.Level2,
                LevelValue = 1
            });
            _panelRatioSource.Add(new XSRatioInfo
            {
                LevelType = RatioLevel.Level3,
                LevelValue = 1.15
            });
            _panelRatioSource.Add(new XSRatioInfo
            {
                LevelType = RatioLevel.Level4,
                LevelValue = 1.3
            });
            _panelRatioSource.Add(new XSRatioInfo
            {
                LevelType = RatioLevel.Level5,
                LevelValue = 1.45
            });
            _panelRatioSource.Add(new XSRatioInfo
            {
                LevelType = RatioLevel.Level6,
                LevelValue = 1.6
            });
            _panelRatioSource.Add(new XSRatioInfo
            {
                LevelType = RatioLevel.Level7,
                LevelValue = 1.75
            });
            _panelRatioSource.Add(new XSRatioInfo
            {
                LevelType = RatioLevel.Level8,
                LevelValue = 1.9
            });
            _panelRatioSource.Add(new XSRatioInfo
            {
                LevelType = RatioLevel.Level9,
                LevelValue = 2.05
            });
            _panelRatioSource.Add(new XSRatioInfo
            {
                LevelType = RatioLevel.Level10,
                LevelValue = 2.2
            });
        }

        /// <summary>
        /// Lazy accessor shared by the ratio getters; it reloads the table only when the field is
        /// null.
        /// </summary>
        private List<XSRatioInfo> GetPanelRatioSource()
        {
            if (_panelRatioSource == null)
            {
                LoadPanelRatioSource();
            }
            return _panelRatioSource;
        }
        #endregion


        /// <summary>
        /// Returns the first preset whose level matches, or null for a level with no entry, such as
        /// Level0.
        /// </summary>
        public XSFontInfo GetFontInfo(FontSizeLevel type)
        {
            if (_source == null)
            {
                LoadFontInfoSource();
            }
            return _source.Find(w => w.FontSizeType == type);
        }
        /// <summary>
        /// Gives the level's 0-based position in the main table, so Level3 gives 0 and Level12
        /// gives 9, or -1 when absent; it also returns 0 when the table is null.
        /// </summary>
        public int GetIndexByXSFontInfo(FontSizeLevel type)
        {
            if (_source == null)
                return 0;
            return _source.FindIndex(w => w.FontSizeType == type);
        }
        /// <summary>
        /// Maps a 1-based position to a level: 1 gives Level3 and 10 gives Level12, while 0 or
        /// below, or anything above the count of 10, gives Level0.
        /// </summary>
        public FontSizeLevel GetFontInfoType(int num)
        {
            if (_toolSouce == null)
            {
                LoadFontInfoSource();
            }
            if (num <= 0 || num > _source.Count())
            {
                return FontSizeLevel.Level0;
            }
            else
            {
                return _source[num - 1].FontSizeType;
            }
        }

        /// <summary>
        /// Gives the 0-based position in the toolbar table: Level3 gives 0, Level7 gives 4, and a
        /// level outside the table gives -1.
        /// </summary>
        public int GetIndexByToolFontInfo(FontSizeLevel type)
        {
            if (_toolSouce == null)
                return 0;
            return _toolSouce.FindIndex(w => w.FontSizeType == type);
        }
        /// <summary>
        /// Maps a 1-based position to a toolbar level: 1 gives Level3 and 5 gives Level7, while 0
        /// or 6 gives Level0.
        /// </summary>
        public FontSizeLevel GetToolFontInfoType(int num)
        {
            if (_toolSouce == null)
            {
                LoadToolSource();
            }
            if (num <= 0 || num > _toolSouce.Count())
            {
                return FontSizeLevel.Level0;
            }
            else
            {
                return _toolSouce[num - 1].FontSizeType;
            }
        }
        /// <summary>
        /// Only Level3 to Level7 have toolbar presets; any other level gives null.
        /// </summary>
        public XSFontInfo GetToolBarFontInfo(FontSizeLevel type)
        {
            if (_toolSouce == null)
            {
                LoadToolSource();
            }
            return _toolSouce.Find(w => w.FontSizeType == type);
        }

        public XSRatioInfo GetPanelRatio(RatioLevel type)
        {
           // This local named _source holds the ratio table, not the font presets in the field of
           // the same name, which it hides inside this method.
           List<XSRatioInfo> _source = GetPanelRatioSource();
            if(_source==null)
                return null;
            return _source.Find(w => w.LevelType == type);
        }

        /// <summary>
        /// Gives a 0-based position, so Level1 gives 0 and Level10 gives 9, or -1 when the level is
        /// absent.
        /// </summary>
        public int GetIndexByPanelRatio(RatioLevel type)
        {
            List<XSRatioInfo> _source = GetPanelRatioSource();
            if (_source == null)
                return 0;
            return _source.FindIndex(w => w.LevelType == type);
        }

        /// <summary>
        /// Expects num from 1 to 10, because it indexes the list directly after subtracting one: 1
        /// gives Level1 and 10 gives Level10.
        /// </summary>
        public RatioLevel GetPanelRatioType(int num)
        {
            if (GetPanelRatioSource() == null)
            {
                return default(RatioLevel);
            }
            return _panelRatioSource[num - 1].LevelType;
        }

        /// <summary>
        /// Steps one level up the main table and stays on the last entry (Level12) rather than
        /// wrapping; null comes back as null. current is located with List.IndexOf, so it should be
        /// an entry taken from this table.
        /// </summary>
        public XSFontInfo Next(XSFontInfo current)
        {
            if (current == null)
                return current;
            if (_source == null)
            {
                LoadFontInfoSource();
            }
            int currentIndex = _source.IndexOf(current);
            if (currentIndex == (_source.Count()) - 1)
            {
                return current;
            }
            else
            {
                return _source[currentIndex + 1];
            }
        }

        /// <summary>
        /// Mirror of Next: it steps one level down, and at the first entry (Level3) it returns
        /// current unchanged.
        /// </summary>
        public XSFontInfo Previous(XSFontInfo current)
        {
            if (current == null)
                return current;
            if (_source == null)
            {
                LoadFontInfoSource();
            }
            int currentIndex = _source.IndexOf(current);
            if (currentIndex == 0)
            {
                return current;
            }
            else
            {
                return _source[currentIndex - 1];
            }
        }
    }
}
