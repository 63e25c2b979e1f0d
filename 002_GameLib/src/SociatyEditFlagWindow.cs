/*
 * Lets the player edit the guild flag: a background shape and an emblem, each with a colour
 * slider, previewed live on the current flag. All edits go into _iconInfo, which is taken from the
 * model's IconInfoData on start, and every change redraws the preview through SociatyData.SetFlag.
 * _InitPanel rebuilds both sliders and both part lists from _iconInfo, so it runs on start and
 * again after a random roll. On confirm, the result is sent to the server when a guild exists and
 * then stored in the model, and the caller's callback runs before the window closes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using HonorCore.Misc;
using HonorCore.Config;
using HonorCore.Net;
using HonorFore.App;

namespace GameLib
{
    public class SociatyEditFlagWindow : HonorFore.GUI.AorUI.layout.AorWindowBase
    {
        IconInfo _iconInfo;
        IconInfo _lastIconInfo;
        HonorFore.GUI.AorUI.layout.AorWindowBase _aorWindowBase;

        Transform _currentSociatyFlag;

        CallBack _callBack;
        
        Transform _itemColor;
        FlagType _flagType;

        bool _isBg { get { return _flagType == FlagType.Bg; } }
        /// <summary>
        /// These ids are static, so they are shared by every instance of this window. The row
        /// callbacks and _InitPanel write them, and the part lists read them when building rows.
        /// </summary>
        public static long bgSelectIndex { get; set; }

        public static long logoSelectIndex { get; set; }

        Transform _editPanel;
        Transform _bgRoot;
        Transform _logoRoot;

        protected override void OnStart()
        {
            base.OnStart();
            _flagType = FlagType.Bg;
            _aorWindowBase = GetComponent<HonorFore.GUI.AorUI.layout.AorWindowBase>();
            AorButton closeBtn = transform.Find("Window#/Background/closeBtn/close").GetComponent<AorButton>();
            UIUtils.JustAddOneButtonEvent(closeBtn, () => {
                ShowWindowManager.Instance.CloseUI(Def.eWindowType.SociatyEditFlagWindow);
            });
            // If the first start argument is a CallBack, it runs once the flag is applied, or when
            // it is confirmed unchanged.
            if (_aorWindowBase.StartArgs != null && _aorWindowBase.StartArgs.Length != 0)
            {
                _callBack = _aorWindowBase.StartArgs[0] as CallBack;
            }

            _currentSociatyFlag = transform.Find("Window#/EditIconPanel/SociatyFlag/iconRoot");

            _lastIconInfo = SociatySystemModel.Inst.MySociatyData.IconInfoData;
            _iconInfo = new IconInfo(0);
            _editPanel = transform.Find("Window#/EditIconPanel/EditPanel");
            _bgRoot = _editPanel.Find("EditBg");
            _logoRoot = _editPanel.Find("EditLogo");
            bgScrollList = _bgRoot.Find("ScrollList").GetComponent<MyScrollList>();
            logoScrollList = _logoRoot.Find("ScrollList").GetComponent<MyScrollList>();
            _BtnOk = transform.Find("Window#/EditIconPanel/BtnOk").GetComponent<AorButton>();
            UIUtils.JustAddOneButtonEvent(_BtnOk, _OkBtn);
            _BtnRandom = transform.Find("Window#/EditIconPanel/BtnRandom").GetComponent<AorButton>();
            UIUtils.JustAddOneButtonEvent(_BtnRandom, _RandomBtn);
            _iconInfo = SociatySystemModel.Inst.MySociatyData.IconInfoData;
            _InitPanel();
        }

        void _InitPanel()
        {
            // The selected ids are seeded from _iconInfo before the lists are built, because each
            // row reads them to pick its highlighted look.
            bgSelectIndex = _iconInfo.bg;
            logoSelectIndex = _iconInfo.logo;
            // _ShowEditIconPanel sets _flagType, which _isBg and therefore _InitSlider read. After
            // these two calls _flagType is Logo.
            _ShowEditIconPanel(FlagType.Bg);
            _ShowEditIconPanel(FlagType.Logo);
            _InitScrollList();
        }

        void _ShowEditIconPanel(FlagType type)
        {
            // _isBg reads this field, so it must be set before the group and slider are chosen.
            _flagType = type;
            var group = _isBg ? _bgRoot : _logoRoot;
            _itemColor = group.Find("itemColor");

            SociatyData.SetFlag(_currentSociatyFlag, _iconInfo, true, true);
            _InitSlider(type);
        }

        private void _OkBtn()
        {
            if (SociatySystemModel.Inst.HasSociaty())
            {
                // When the edit equals the stored flag by ==, no request is sent; the window just
                // runs the callback and closes.
                if (SociatySystemModel.Inst.MySociatyData.IconInfoData == _iconInfo)
                {
                    _callBack?.Invoke();
                    ShowWindowManager.Instance.CloseUI(Def.eWindowType.SociatyEditFlagWindow);
                    return;
                }
                // The model and the preview are updated only inside the ChangeFlag callback.
                GameNetBase.getNet<SociatySystemNet>().ChangeFlag(_iconInfo, () => {
                    SociatySystemModel.Inst.MySociatyData.IconInfoData = _iconInfo;
                    _callBack?.Invoke();
                    SociatyData.SetFlag(_currentSociatyFlag, _iconInfo, true, true);
                    ShowWindowManager.Instance.CloseUI(Def.eWindowType.SociatyEditFlagWindow);
                });
            }
            else
            {
                SociatySystemModel.Inst.MySociatyData.IconInfoData = _iconInfo;
                _callBack?.Invoke();
                SociatyData.SetFlag(_currentSociatyFlag, _iconInfo, true, true);
                ShowWindowManager.Instance.CloseUI(Def.eWindowType.SociatyEditFlagWindow);
            }

        }

        private void _RandomBtn()
        {
            // flagRandom changes _iconInfo in place, and _InitPanel then resets the selected ids,
            // sliders and lists to match it.
            _iconInfo.flagRandom();
            _InitPanel();
        }
        PageTagManager mRightPageTag;
        AorButton _BtnOk;
        AorButton _BtnRandom;

        MyScrollList bgScrollList;
        MyScrollList logoScrollList;

        void _InitSlider(FlagType type)
        {
            var group = _isBg ? _bgRoot : _logoRoot;
            var slider = group.Find("Slider").GetComponent<Slider>();

            // A fresh event drops listeners added by earlier calls, so a random roll does not
            // stack a second handler on the slider.
            slider.onValueChanged = new Slider.SliderEvent();
            slider.onValueChanged.AddListener((float value) =>
            {
                if (type == FlagType.Bg)
                {
                    // The slider value is cast to an index into the colour list. maxValue is Count
                    // - 1, so with 8 colours the slider spans 0 to 7.
                    Color bgColor = SociatySystemModel.Inst.bgColorList[(int)value];
                    _iconInfo.bgColor = bgColor;
                }
                else
                {
                    Color bgColor = SociatySystemModel.Inst.logoColorList[(int)value];
                    _iconInfo.logoColor = bgColor;
                }
                SociatyData.SetFlag(_currentSociatyFlag, _iconInfo, true, true);
            });

            if (type == FlagType.Bg)
            {
                slider.maxValue = SociatySystemModel.Inst.bgColorList.Count - 1;
                // Finds the current colour's position to set the slider. Setting Slider.value
                // fires onValueChanged when the value changes, which writes the same colour back
                // and redraws. If no colour matches, the slider keeps its old value.
                for (int i = 0; i < SociatySystemModel.Inst.bgColorList.Count; i++)
                {
                    if (SociatySystemModel.Inst.bgColorList[i].Equals(_iconInfo.bgColor))
                    {
                        slider.value = i;
                        break;
                    }
                }
            }
            else
            {
                slider.maxValue = SociatySystemModel.Inst.logoColorList.Count - 1;
                for (int i = 0; i < SociatySystemModel.Inst.logoColorList.Count; i++)
                {
                    if (SociatySystemModel.Inst.logoColorList[i].Equals(_iconInfo.logoColor))
                    {
                        slider.value = i;
                        break;
                    }
                }
            }

        }

        private List<SociatySystemIconFigureConfig> _bgConfigs;
        private List<SociatySystemIconConfig> _logoConfigs;
        void _InitScrollList()
        {

            // The config lists are read once and kept for later rebuilds, such as after a random
            // roll.
            if (_bgConfigs == null)
            {
                _bgConfigs = new List<SociatySystemIconFigureConfig>();
                ConfigManager.Instance.GetConfigDic(_bgConfigs);
            }

            bgScrollList.StartUpdataDragInfo(_bgConfigs.Count, (item, _index) =>
            {
                // A background pick updates the shared id and _iconInfo.bg, then redraws the
                // preview. The FlagEditItem rows update their own highlight through the global
                // event.
                CallBack<long> call = (selectID) =>
                {
                    bgSelectIndex = selectID;
                    _iconInfo.bg = (int)selectID;
                    SociatyData.SetFlag(_currentSociatyFlag, _iconInfo, true, true);
                };
                // Rows are reused while scrolling; GameUtils.AddComponent is used here and in the
                // emblem list.
                GameUtils.AddComponent<FlagEditItem>(item.gameObject).InitData(_bgConfigs[_index], FlagType.Bg, bgSelectIndex, call);
            });
            bgScrollList.ResetItemListShow((int)bgSelectIndex);
            if (_logoConfigs == null)
            {
                _logoConfigs = new List<SociatySystemIconConfig>();
                ConfigManager.Instance.GetConfigDic(_logoConfigs);
            }

            logoScrollList.StartUpdataDragInfo(_logoConfigs.Count, (item, _index) =>
            {
                // Works like the background list, but the pick goes to logoSelectIndex and
                // _iconInfo.logo.
                CallBack<long> call = (selectID) =>
                {
                    logoSelectIndex = selectID;
                    _iconInfo.logo = (int)selectID;
                    SociatyData.SetFlag(_currentSociatyFlag, _iconInfo, true, true);
                };
                GameUtils.AddComponent<FlagEditItem>(item.gameObject).InitData(_logoConfigs[_index], FlagType.Logo, logoSelectIndex, call);
            });
            logoScrollList.ResetItemListShow((int)logoSelectIndex);
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();
        }
    }
}
