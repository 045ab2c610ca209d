/*
 * Holds the shared view settings for the session: a single static instance wraps a
 * ConfigParameter, exposes get/set by ConfigEnum, and persists through Save. Login recreates the
 * parameters, which reloads them from their sources, and Logout saves and then drops them. While
 * the parameters are null, reads return empty, writes return false, and the Push methods do
 * nothing. The Push methods store a new font or ratio level and then raise the matching event.
 * XSFontInfoChange also feeds XSFontInfoSequence, a replayed stream that starts from the stored
 * text size and maps each level to an XSFontInfo.
 */
using System;
using BrideMex.Common;
using BrideMex.Common.Enums;
using System.Reactive.Linq;
using BrideMex.Common.Events;
using CyleRix.Utility;

namespace CyleRix.ViewConfig
{
    public class ViewSettingManager
    {
        /// <summary>
        /// The constructor is private; the static ViewSetting field below is the only instance.
        /// </summary>
        private ViewSettingManager()
        {
            _parameter = new ConfigParameter();

            InitializeSequence();
        }

        #region Public Method

        /// <summary>
        /// 管理員本人登入時的動作
        /// </summary>
        public void Login()
        {
            if (_parameter == null)
            {
                // A new ConfigParameter reloads code, JSON and stored values, so settings saved at
                // logout come back here.
                _parameter = new ConfigParameter();
            }
        }

        /// <summary>
        /// 管理員本人登出時的動作
        /// </summary>
        public void Logout()
        {
            // Saving happens before the parameters are dropped; in the opposite order, Save would
            // find null and write nothing.
            Save();
            _parameter = null;
        }

        public string GetParameterValue(ConfigEnum key)
        {
            if (_parameter == null)
            {
                return string.Empty;
            }
            return _parameter.GetSettingValue(key);
        }

        public bool SetParameterValue(ConfigEnum key, string value)
        {
            if (_parameter == null) { return false; }
            // Changes only the in-memory table; nothing is written to storage until Save or
            // Logout.
            return _parameter.RenewParameter(key, value);
        }

        /// <summary>
        /// 過程發生字型大小的改變，則立即儲存
        /// </summary>
        public void Save()
        {
            if (_parameter == null) { return; }

            _parameter.StorageSave();
        }


        #endregion

        #region XSFontInfo相關
        //------ 字體大小相關屬性 begin ------

        /// <summary>
        /// 共用的設定管理實例
        /// </summary>
        public static ViewSettingManager ViewSetting = new ViewSettingManager();
        /// <summary>
        /// Each event starts with an empty handler, so raising it never finds null even when
        /// nothing is subscribed.
        /// </summary>
        public event FontSizeChangeEventHandler FontSizeChange = (a, b) => { };
        public event XSFontInfoChangeEventHandler XSFontInfoChange = (a, b) => { };
        public event XSFontInfoChangeEventHandler XSToolFontInfoChange = (a, b) => { };
        public event XSFontInfoChangeEventHandler XSTreeFontInfoChange = (a, b) => { };
        public event XSRatioChangeEventHandler XSRatioChange = (a, b) => { };
        
        /// <summary>
        /// Emits the stored text-size font first and then one font for each PushXSFontInfoChange.
        /// Tool, tree and ratio changes are not part of this stream.
        /// </summary>
        public IObservable<XSFontInfo> XSFontInfoSequence { get; private set; }
        #endregion

        #region Private Method
         private void InitializeSequence()
        {
            // The local name shadows the event, but nameof(this.XSFontInfoChange) still names the
            // event, which is the one observed.
            var XSFontInfoChange = Observable
                .FromEventPattern<XSFontInfoChangeEventArgs>(this, nameof(this.XSFontInfoChange))
                .Select(e => e.EventArgs.NewValue);
            // The lambda runs when the stream is first subscribed, not here in the constructor,
            // where the static ViewSetting is still unassigned. An unknown or empty stored value
            // falls back to Middle.
            var XSFontInfoSequence = Observable.Return(true)
                .Select(_ =>
                {
                    bool success = Enum.TryParse(ViewSetting.GetParameterValue(ConfigEnum.XFontSize), out FontSizeLevel level);
                    if (!success)
                    {
                        level = FontSizeLevel.Middle;
                    }
                    return level;
                });

            // Replay(1) gives late subscribers the current font at once, and RefCount keeps one
            // shared subscription while anyone is listening; after all unsubscribe, the next
            // subscriber reads the stored level again.
            this.XSFontInfoSequence = Observable.Merge(XSFontInfoSequence, XSFontInfoChange)
                .Select(level => XSFontInfoManager.Manager.GetFontInfo(level))
                .Replay(1)
                .RefCount();
        }

        /// <summary>
        /// 設定文字字型
        /// </summary>
        /// <param name="level"></param>
        public void PushXSFontInfoChange(object sender, XSFontInfoChangeEventArgs args)
        {
            if (_parameter == null)
            {
                return;
            }
            //把值放入設定檔
            var result = SetParameterValue(ConfigEnum.XFontSize, args.NewValue.ToString());
            if (result)
            {
                this.XSFontInfoChange?.Invoke(sender, args);
            }
        }
        /// <summary>
        /// 設定首頁字型
        /// </summary>
        /// <param name="level"></param>
        public void PushXSToolFontSizeChange(object sender, XSFontInfoChangeEventArgs args)
        {
            if (_parameter == null)
            {
                return;
            }
            //把值放入設定檔
            var result = SetParameterValue(ConfigEnum.XToolSize, args.NewValue.ToString());
            if (result)
            {
                this.XSToolFontInfoChange?.Invoke(sender, args);
            }
        }
        /// <summary>
        /// 設定文策略功能選單字型
        /// </summary>
        /// <param name="level"></param>
        public void PushXSTreeFontSizeChange(object sender, XSFontInfoChangeEventArgs args)
        {
            if (_parameter == null)
            {
                return;
            }
            //把值放入設定檔
            var result = SetParameterValue(ConfigEnum.XTreeSize, args.NewValue.ToString());
            if (result)
            {
                this.XSTreeFontInfoChange?.Invoke(sender, args);
            }
        }


        /// <summary>
        /// Stores the ratio level under XRatio and then raises XSRatioChange; the new value stays
        /// in memory until Save.
        /// </summary>
        public void PushXSRatioChange(object sender, XSRatioChangeEventArgs args)
        {
            if (_parameter == null)
            {
                return;
            }
            var result = SetParameterValue(ConfigEnum.XRatio, args.NewValue.ToString());
            if (result)
            {
                this.XSRatioChange?.Invoke(sender, args);
            }
        }
        //------ 字體大小相關屬性 end ------
        #endregion

        private ConfigParameter _parameter;
    }
}
