/*
 * Runs the trade dock conversion window, which has two panels driven by
 * TradeDockModel.Inst.FromType. Panel1 lists the convertible resources; tapping one sets FromType,
 * and _RefreshView then switches to Panel2. Panel2 has one slider for each other resource, filling
 * slide panels 1 to 3 in order. Slider moves pass target amounts to TradeDockModel.SetNum, capped
 * by NumLimit and NumLimit2. The convert button hands the model a callback that redraws the view,
 * and a cross-day event resets the remaining conversion count.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using HonorCore.Misc;
using HonorFore.App;
using HonorFore.GUI.AorUI;
using HonorFore.GUI.AorUI.layout;

namespace GameLib
{
    /// <summary>
    /// 交易商行窗口
    /// </summary>
    public class TradeDockWindow : AorWindowBase
    {
        #region 界面
        /// <summary>
        /// Help overlay, opened by _HelpBtnOnClick and closed by tapping the overlay itself.
        /// </summary>
        private Transform _panelHelp;
        private AorButton _btnCloseHelp;
        //转换部分
        private Transform _panel1;
        private Transform _panel2;
        private AorButton _closeBtn;
        private AorText _buildingLvText;
        private AorText _text1;
        private AorText _text2;
        private AorText _text3;
        private Transform _slide1;
        private Transform _slide2;
        private Transform _slide3;
        private AorButton _addBtn1;
        private AorButton _addBtn2;
        private AorButton _addBtn3;
        private List<AorButton> _addBtnList;
        private AorButton btnConvert;
        private AorButton btnCancel;
        private Transform _resItem;
        private Transform _resGrid;
        private AorRawImage _costIma;
        private AorText _costText;
        private AorButton _helpBtn;
        #endregion
        /// <summary>
        /// Shared by all sliders. It turns false after a limit popup, which stops repeat popups and
        /// grays the add buttons. It turns true again only once a slider sits below both limits.
        /// </summary>
        private bool IsSohwFloatView = true;
        private List<UnityEngine.UI.Slider> _sliderList = new List<UnityEngine.UI.Slider>();    //滑动条（可转换资源的列表）
        /// <summary>
        /// Maps each resource type to its cloned row in the grid; it is filled once in OnStart.
        /// </summary>
        private Dictionary<ResType, Transform> _transDic = new Dictionary<ResType, Transform>();
        /// <summary>
        /// The same list object as TradeDockModel._resList, assigned in OnStart.
        /// </summary>
        private List<ResType> _resList;             //可转换资源列表
        public override void OnAwake()
        {
            base.OnAwake();
            var win = transform.Find("Window#");
            _closeBtn = win.Find("Background/closeBtn/close").GetComponent<AorButton>();
            _buildingLvText = win.Find("Lv/Txt_Level").GetComponent<AorText>();

            _panel1 = win.Find("Panel1");

            _panelHelp = win.Find("HelpPanel");
            // The whole help panel acts as its close button.
            _btnCloseHelp = _panelHelp.GetComponent<AorButton>();
            _btnCloseHelp.onClick.AddListener(() =>
            {
                GameAudioManager.Inst.PlayAudioByID(102);
                _panelHelp.gameObject.SetActive(false);
            });

            _text1 = win.Find("info/info_1/title/Text").GetComponent<AorText>();
            _text2 = win.Find("info/info_2/title/Text").GetComponent<AorText>();
            _text3 = win.Find("info/info_3/title/Text").GetComponent<AorText>();

            _helpBtn = win.Find("HelpBtn").GetComponent<AorButton>();
            _resGrid = _panel1.Find("resGrid");
            _resItem = _panel1.Find("resGrid/resItem");
            //转换信息界面
            _panel2 = win.Find("Panel2");
            _costIma = _panel2.Find("CostInfo/iconImage").GetComponent<AorRawImage>();
            _costText = _panel2.Find("CostInfo/numText").GetComponent<AorText>();
            _slide1 = _panel2.Find("SlidePanel1");
            _addBtn1 = _slide1.Find("addBtn").GetComponent<AorButton>();
            _slide2 = _panel2.Find("SlidePanel2");
            _addBtn2 = _slide2.Find("addBtn").GetComponent<AorButton>();
            _slide3 = _panel2.Find("SlidePanel3");
            _addBtn3 = _slide3.Find("addBtn").GetComponent<AorButton>();
            // The add buttons of all three slide panels, grayed together in _InitSlider's _call.
            _addBtnList = new List<AorButton>() { _addBtn1, _addBtn2, _addBtn3 };
            btnConvert = _panel2.Find("BtnConvert").GetComponent<AorButton>();
            btnCancel = _panel2.Find("BtnCancel/BtnCancel").GetComponent<AorButton>();
            // The cross-day subscription is made in OnAwake and removed in OnDestroy.
            _SetEvent();
        }
        protected override void OnStart()
        {
            base.OnStart();
            // Must be set before the row loop below and before any _RefreshView call.
            _resList = TradeDockModel._resList;

            _panelHelp.gameObject.SetActive(false);

            //BtnConvert点击事件
            UIUtils.JustAddOneButtonEvent(btnConvert, _BtnConvertOnClick);
            UIUtils.JustAddOneButtonEvent(_helpBtn, _HelpBtnOnClick);
            //关闭交易商界面事件
            UIUtils.JustAddOneButtonEvent(_closeBtn, () =>
            {
                // Clearing the source and the chosen amounts before closing means the window opens
                // next time on Panel1.
                TradeDockModel.Inst.FromType = ResType.Null;
                TradeDockModel.Inst.ResDicClean();
                ShowWindowManager.Instance.CloseUI(Def.eWindowType.TradeDockWindow);
            });
            //取消按钮事件
            UIUtils.JustAddOneButtonEvent(btnCancel, () =>
            {
                GameAudioManager.Inst.PlayAudioByID(113);
                // Clearing FromType sends _RefreshView back to Panel1.
                TradeDockModel.Inst.FromType = ResType.Null;
                TradeDockModel.Inst.ResDicClean();
                _RefreshView();
            });

            //设置资源物品界面
            //清空字典
            _transDic.Clear();
            // Clones the template row once per resource; a repeated type in _resList would make
            // Dictionary.Add throw.
            for (var index = 0; index < _resList.Count; index++)
            {
                Transform tempTrans = UIUtils.AddChild(_resItem.gameObject).transform;
                tempTrans.SetParent(_resGrid);
                tempTrans.localScale = Vector3.one;
                tempTrans.gameObject.SetActive(true);
                _transDic.Add(_resList[index], tempTrans);
                //点击显示扣除物品界面
                ResType _fromType = _resList[index];
                AorButton image = _transDic[_resList[index]].Find("resImage").GetComponent<AorButton>();
                UIUtils.JustAddOneButtonEvent(image, () =>
                {
                    GameAudioManager.Inst.PlayAudioByID(113);
                    // With no conversions left, a notice is shown but the source is still selected
                    // and Panel2 still opens.
                    if (TradeDockModel.Inst.Data.ConvertTimes <= 0)
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("TradeDock_1"), 0.5f, 0, false);
                    }
                    TradeDockModel.Inst.FromType = _fromType;
                    _RefreshView();
                });
            }
            _RefreshView();
        }

        /// <summary>
        /// 刷新窗口信息
        /// </summary>
        private void _RefreshView(params object[] objs)
        {
            // The model's per-resource amounts are cleared on every refresh, which matches
            // _InitSlider putting every slider back to 0.
            TradeDockModel.Inst.ResDicClean();
            _text1.text = TradeDockModel.Inst.Data.GetConvertRatio().ToString();
            _text2.text = string.Format("{0} / {1}", GameUtils.NumToFormatString(TradeDockModel.Inst.Data.ConvertNum),
                GameUtils.NumToFormatString(TradeDockModel.Inst.Data.GetConvertLimit()));
            _text3.text = string.Format("{0} / {1}", TradeDockModel.Inst.Data.ConvertTimes, TradeDockModel.Inst.Data.GetConvertTimes());
            _buildingLvText.text = Lang.get("Common_Level", TradeDockModel.Inst.Data.LV);
            // ResType.Null means no source resource is chosen yet.
            if (TradeDockModel.Inst.FromType == ResType.Null)
            {
                _RefreshPanel1();
            }
            else
            {
                _RefreshPanel2();
            }
        }
        /// <summary>
        /// 刷新界面1
        /// </summary>
        private void _RefreshPanel1()
        {
            _panel1.gameObject.SetActive(true);
            _panel2.gameObject.SetActive(false);
            for (int index = 0; index < _resList.Count; index++)
            {
                var _txt = _transDic[_resList[index]].Find("Text").GetComponent<AorText>();
                var _img = _transDic[_resList[index]].Find("resImage").GetComponent<AorRawImage>();
                var type = _resList[index];
                long num = PlayerModel.Inst.GetCoinCount(type);
                // Zero or negative holdings show red text and a grayed button.
                bool isGray = num <= 0;
                _txt.color = isGray ? Color.red : Color.white;
                _txt.text = GameUtils.NumToFormatString(num);
                _img.LoadImage(GameUtils.GetIconPathByType(type));

                var _button = _img.GetComponent<AorButton>();
                UIUtils.SetButtonGray(_button, isGray, !isGray);
            }
        }
        /// <summary>
        /// 刷新界面2
        /// </summary>
        private void _RefreshPanel2()
        {
            _panel1.gameObject.SetActive(false);
            _panel2.gameObject.SetActive(true);
            _costIma.LoadImage(GameUtils.GetIconPathByType(TradeDockModel.Inst.FromType));
            // Shows the model's ChangeLimitNum over the player's count of the source resource.
            _costText.text = string.Format("{0} / {1}", GameUtils.NumToFormatString(TradeDockModel.Inst.ChangeLimitNum())
                , GameUtils.NumToFormatString(PlayerModel.Inst.GetCoinCount(TradeDockModel.Inst.FromType)));
            // Counts only non-source resources, so they fill slide panels 1, 2 and 3 in list
            // order; a fourth one logs an error.
            int index = 0;
            for (int jdex = 0; jdex < _resList.Count; jdex++)
            {
                if (_resList[jdex] != TradeDockModel.Inst.FromType)
                {
                    ResType type = _resList[jdex];
                    Transform slide = null;
                    switch (index)
                    {
                        case 0:
                            slide = _slide1;
                            break;
                        case 1:
                            slide = _slide2;
                            break;
                        case 2:
                            slide = _slide3;
                            break;
                        default:
                            Debug.LogError("错误_RefreshPanel2");
                            break;
                    }
                    _InitSlider(slide, type);
                    index++;
                }
            }
        }
        /// <summary>
        /// 初始化滑动条
        /// </summary>
        /// <param name="slideTrans">滑动条界面节点</param>
        /// <param name="type">资源类型</param>
        private void _InitSlider(Transform slideTrans, ResType type)
        {
            Slider slider = slideTrans.Find("Slider").GetComponent<Slider>();
            AorText text = slideTrans.Find("numText").GetComponent<AorText>();
            AorButton add = slideTrans.Find("addBtn").GetComponent<AorButton>();
            AorButton reduceBtn = slideTrans.Find("reduceBtn").GetComponent<AorButton>();
            AorRawImage resImage = slideTrans.Find("iconImage").GetComponent<AorRawImage>();

            // Recomputes the button states. Reduce is grayed at 0. Every add button is grayed
            // while popups are suppressed, or when this slider is within 0.1 of its max. This
            // slider's add button is re-enabled if popups are allowed and it is below max.
            CallBack _call = () =>
            {
                bool disable = slider.value == 0;
                UIUtils.SetButtonGray(reduceBtn, disable, !disable);
                for (int index = 0; index < _addBtnList.Count; index++)
                {
                    UIUtils.SetButtonGray(_addBtnList[index], !IsSohwFloatView, IsSohwFloatView);
                }
                if (slider.value >= slider.maxValue - 0.1f)
                {
                    for (int jdex = 0; jdex < _addBtnList.Count; jdex++)
                    {
                        UIUtils.SetButtonGray(_addBtnList[jdex], true, false);
                    }
                }

                if (IsSohwFloatView && slider.value < slider.maxValue)
                {
                    UIUtils.SetButtonGray(add, false, true);
                }
            };
            // The slider range is the whole conversion limit; the real per-resource caps are
            // applied in onValueChanged.
            long maxConvertNum = TradeDockModel.Inst.Data.GetConvertLimit();
            slider.maxValue = maxConvertNum;
            slider.value = 0;
            text.text = GameUtils.NumToFormatString((long)slider.value);
            resImage.LoadImage(GameUtils.GetIconPathByType(type));

            // Listeners are cleared because _InitSlider runs again on the same slide objects at
            // every Panel2 refresh; without this, handlers would pile up.
            add.onClick.RemoveAllListeners();
            add.onClick.AddListener(() =>
            {
                GameAudioManager.Inst.PlayAudioByID(113);
                // A step of 1 goes through onValueChanged, so the limits below still apply.
                slider.value += 1;
            });

            reduceBtn.onClick.RemoveAllListeners();
            reduceBtn.onClick.AddListener(() =>
            {
                GameAudioManager.Inst.PlayAudioByID(113);
                slider.value -= 1;

            });

            slider.onValueChanged.RemoveAllListeners();
            slider.onValueChanged.AddListener((float valueNum) =>
            {
                // Truncated to a whole amount before it is checked and stored.
                long value = (long)valueNum;
                long numLimit = TradeDockModel.Inst.NumLimit(type);
                if (value > numLimit)
                {
                    if (IsSohwFloatView)
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("TradeDock_ConvertNumLimit"), 0.5f, 0, false);
                        IsSohwFloatView = false;
                    }
                    // Setting the value raises onValueChanged again with the capped value, and
                    // that second pass stores it, so this pass only returns.
                    slider.value = numLimit;
                    return;
                }
                long numLimit2 = TradeDockModel.Inst.NumLimit2(type);
                if (value > numLimit2)
                {
                    if (IsSohwFloatView)
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("TradeDock_ConvertResLimit"), 0.5f, 0, false);
                        IsSohwFloatView = false;
                    }
                    slider.value = numLimit2;
                    return;
                }
                // The popup flag resets only when the value is strictly below both limits.
                if (slider.value < numLimit && slider.value < numLimit2)
                {
                    IsSohwFloatView = true;
                }
                // Stores the target amount for this resource, then redraws the cost line and the
                // converted-amount line from the model.
                TradeDockModel.Inst.SetNum(type, value);
                text.text = GameUtils.NumToFormatString(value);
                _costText.text = string.Format("{0} / {1}", GameUtils.NumToFormatString(TradeDockModel.Inst.ChangeLimitNum()),
                    GameUtils.NumToFormatString(PlayerModel.Inst.GetCoinCount(TradeDockModel.Inst.FromType)));
                _text2.text = string.Format("{0} / {1}", GameUtils.NumToFormatString(TradeDockModel.Inst.Data.ConvertNum), GameUtils.NumToFormatString(TradeDockModel.Inst.Data.GetConvertLimit()));
                _call();
            });
            // Sets the initial button states for value 0.
            _call();
        }
        #region 按钮回调
        /// <summary>
        /// 转换资源
        /// </summary>
        private void _BtnConvertOnClick()
        {
            CallBack action = () =>
            {
                _RefreshView();
            };
            // The model decides when to call action; the callback redraws the whole window.
            TradeDockModel.Inst.Convert(action);
        }

        /// <summary>
        /// 帮助按钮
        /// </summary>
        private void _HelpBtnOnClick()
        {
            GameAudioManager.Inst.PlayAudioByID(113);
            _panelHelp.gameObject.SetActive(true);
            _panelHelp.Find("Text").GetComponent<AorText>().text = Lang.get("TradeDockHelp_describe");
        }
        #endregion

        private void _SetEvent()
        {
            Main.Inst.GlobalEvent.AddEvent(eName.OnAcrossDay, _CrossDay);
        }

        private void _CrossDay(params object[] objs)
        {
            // A new day refills the remaining conversion count from the VIP config.
            TradeDockModel.Inst.Data.ConvertTimes = TradeDockModel.Inst.Data.GetConvertTimes();
            _RefreshView();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.OnAcrossDay, _CrossDay);
        }
    }
}
