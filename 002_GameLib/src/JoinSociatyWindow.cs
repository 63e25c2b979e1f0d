/*
 * Runs a window with three panels: a list of recommended or searched Sociaty entries, a list of
 * invitations, and a form that creates a Sociaty. OnStart reads an optional start argument, wires
 * buttons and global event listeners, then opens the list panel through _JoinBtn;
 * CheckInvatationBtn and BuildSociatyBtn switch to the other two panels. The list panels share
 * _currentIndex, _nowDataList and _scroll. Each list panel sets _currentIndex and _scroll before
 * calling RefreshListPanel, which asks SociatySystemNet for data when needed and hands a row count
 * to the scroll list, whose rows _RefreshItem fills. OnDestroy removes the global listeners added
 * in OnStart.
 */
using System;
using System.Collections.Generic;
using HonorCore.Config;
using HonorCore.Enent;
using HonorCore.Misc;
using HonorCore.Net;
using HonorCore.Net.Erl;
using HonorCore.Time;
using HonorFore.App;
using HonorFore.GUI.AorUI.layout;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace GameLib
{
    public class JoinSociatyWindow : AorWindowBase
    {
        /// <summary>
        /// Found on this same transform in OnStart; only its StartArgs are read.
        /// </summary>
        private AorWindowBase _aorWindowBase;
        private MyScrollList _scroll;
        /// <summary>
        /// Row source for _RefreshItem; its Count decides how many rows the scroll list builds.
        /// </summary>
        private List<SociatyData> _nowDataList; //当前数据列表
        private AorButton _searchBtn;
        /// <summary>
        /// True after a search returns results; while true, RefreshListPanel on panel 0 skips the
        /// recommendation request so the search results stay shown. Invitation updates and panel
        /// switches reset it.
        /// </summary>
        private bool _isClickedSearchBtn;
        /// <summary>
        /// 0 is the join list, 1 the invitation list, 2 the create form; RefreshListPanel and
        /// _RefreshItem act only on 0 and 1.
        /// </summary>
        private int _currentIndex; //当前是0 1 2
        //菜单按钮
        private AorButton _btnCreate;
        private AorButton _btnJoin;
        private AorButton _btnJoin1;
        private AorButton _btnInvation;
        private AorButton _closeBtn;

        //注意当前可用panel
        private GameObject _objCreatePanel;
        private GameObject _objJoinPanel;
        private GameObject _objInvationPanel;

        //计时器
        private Text _txtTime;

        private AorRawImage mBG;
        private Transform mResTittleRoot;

        /// <summary>
        /// Callback passed as the first start argument; invoked once at the end of OnStart and then
        /// cleared.
        /// </summary>
        private CallBack mCall = null;

        public override void OnAwake()
        {
            base.OnAwake();
            mBG = this.transform.GetChild<AorRawImage>("Background");
            mResTittleRoot = this.transform.Find("ResTitleRoot");
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.TriggerGuideCheckExcute, 5400L);
        }

        /// <summary>
        /// Uid sent with the recommendation request. It comes from a string start argument,
        /// otherwise "0", and is set back to "0" after each reply, so later refreshes send "0".
        /// </summary>
        private string _nGetRecommondUid = "0";
        protected override void OnStart()
        {
            base.OnStart();
            
            _aorWindowBase = transform.GetComponent<AorWindowBase>();
            // Only the first start argument is inspected: a string becomes the recommendation uid,
            // a CallBack is kept in mCall, and any other type is ignored.
            if (_aorWindowBase.StartArgs != null && _aorWindowBase.StartArgs.Length > 0)
            {
                object args = _aorWindowBase.StartArgs[0];
                if (args is string)
                {
                    _nGetRecommondUid = (string)_aorWindowBase.StartArgs[0];
                }
                else if (args is CallBack)
                {
                    mCall = (CallBack) args;
                }
            }
            
            this.mBG.LoadImage("Texture/Common/bg_common_01");
            //找到UI组件
            _closeBtn = transform.Find("Background/closeBtn/close").GetComponent<AorButton>();
            // Panel switches reassign this handler: on the invitation and create panels the close
            // button returns to the join list instead of closing the window.
            _closeBtn.JustAddOneButtonEvent(OnClickCloseBtn);

            _objJoinPanel = transform.Find("Panel0").gameObject;
            _objInvationPanel = transform.Find("Panel1").gameObject;
            _objCreatePanel = transform.Find("Panel2").gameObject;
            // _scroll starts on Panel0's list; CheckInvatationBtn rebinds it to Panel1's list and
            // _JoinBtn binds it back to Panel0's.
            _scroll = transform.Find("Panel0/ScrollList").GetComponent<MyScrollList>();
            _btnCreate = transform.Find("Panel0/Grid/CreateBtn").GetComponent<AorButton>();
            _btnCreate.onClick.AddListener(BuildSociatyBtn);
            _btnInvation = transform.Find("Panel0/Grid/CheckInvatationBtn").GetComponent<AorButton>();
            _btnInvation.onClick.AddListener(CheckInvatationBtn);
            _txtTime = transform.Find("Txt_Time").GetComponent<Text>();
            //事件监听帮会邀请刷新
            AppMain.Instance.GlobalEvent.AddEvent(eName.SociatyInvitationUpdate, _SociatyInvitationUpdate);
            //帮会加入成功后的刷新面板
            AppMain.Instance.GlobalEvent.AddEvent(eName.SociatyJoinSuccessfully, _SociatyJoinSuccessfully);
            //帮会解散后的刷新面板
            AppMain.Instance.GlobalEvent.AddEvent(eName.SociatyDismiss, _SociatyDismiss);
            SociatySystemModel.Inst.MySociatyData.IconInfoData.flagRandom();

            HonorFore.App.AppMain.Instance.GlobalEvent.AddEvent(eName.OnResUpdate, UpdateGold);

            // Opens the join panel, which also sends the first list request.
            _JoinBtn();

            // Runs only after panels, buttons and listeners exist; clearing it makes it fire once.
            if (mCall != null)
            {
                mCall();
                mCall = null;
            }
        }

        /// <summary>
        /// Expects args[0] to be a ResType; only Res_Rmb changes redraw the create cost label,
        /// because that label compares the player's Res_Rmb with the cost.
        /// </summary>
        private void UpdateGold(params object[] args)
        {
            ResType resType = (ResType) args[0];
            if (resType == ResType.Res_Rmb)
            {
                InitCreatCost();
            }

        }

        private void _UpdateTimer()
        {
        }

        /// <summary>
        /// Drops any search result and reloads the list for the current panel: recommendations for
        /// 0, invitations for 1.
        /// </summary>
        private void _SociatyInvitationUpdate(params object[] args)
        {
            _isClickedSearchBtn = false;
            RefreshListPanel();
        }

        //成功加入帮会
        private void _SociatyJoinSuccessfully(params object[] args)
        {
            // Updates the model, requests ally data with an empty callback, then closes the
            // window.
            SociatySystemModel.Inst.SociatyButton(null);
            GameNetBase.getNet<SociatySystemNet>().GetSociatyAllyData((() => { }));
            OnClickCloseBtn();
        }

        //帮会解散后
        private void _SociatyDismiss(params object[] args)
        {
            string _uidNeedDismissSociaty = (string) args[0];

            RefreshListPanel();
        }

        /// <summary>
        /// 刷新列表视图
        /// </summary>
        public void RefreshListPanel()
        {
            // On panel 0 the recommendation request is sent only when no search result is showing
            // and the player has no Sociaty; otherwise the current _nowDataList is redrawn as it
            // is.
            if (_currentIndex.Equals(0))
            {
                CallBack callBack = () => { _scroll.StartUpdataDragInfo(_nowDataList.Count, _RefreshItem, "TSUprefabs/SociatySystemView/Item/SociatyRecommendItem"); };
                    if (!_isClickedSearchBtn && !SociatySystemModel.Inst.HasSociaty())
                        GameNetBase.getNet<SociatySystemNet>().GetRecommend(_nGetRecommondUid, (ErlArray erlArray) =>
                        {
                            // Resetting the uid makes every later request send "0".
                            _nGetRecommondUid = "0";
                            SociatySystemModel.Inst.SociatyRecommendList.Clear();
                            ErlArray sociatyList = (ErlArray) erlArray.Value[0];
                            // Each entry holds, in order: uid, name, NameSX, level, stage, icon id
                            // as a long, country, member count, then a nested limit array.
                            // subIndex moves one step per field, so this order must match the
                            // reply.
                            for (int i = 0; i < sociatyList.Value.Length; i++)
                            {
                                ErlArray data = (ErlArray) sociatyList.Value[i];
                                SociatyData sociatyData = new SociatyData(true);
                                int subIndex = 0;
                                sociatyData.Uid = data.Value[subIndex++].GetValueString();
                                sociatyData.Name = data.Value[subIndex++].GetValueString();
                                sociatyData.NameSX = data.Value[subIndex++].GetValueString();
                                sociatyData.Level = StringUtils.Str2Int(data.Value[subIndex++].GetValueString());
                                sociatyData.CurSociatyStage = StringUtils.Str2Int(data.Value[subIndex++].GetValueString());
                                sociatyData.IconInfoData = new IconInfo(StringUtils.Str2Long(data.Value[subIndex++].GetValueString()));
                                sociatyData.Country = StringUtils.Str2Int(data.Value[subIndex++].GetValueString());
                                sociatyData.memberCount = StringUtils.Str2Int(data.Value[subIndex++].GetValueString());
                                ErlArray limit = (ErlArray) data.Value[subIndex++];
                                sociatyData.InitSociatyLimit(limit);
                                SociatySystemModel.Inst.SociatyRecommendList.Add(sociatyData);
                            }

                            ErlArray recommondUidList = (ErlArray) erlArray.Value[1];
                            SociatySystemModel.Inst.RecommendUidList.Clear();
                            // Duplicate uids are dropped, so a reply of ["a","b","a"] stores
                            // ["a","b"].
                            for (int i = 0; i < recommondUidList.Value.Length; i++)
                            {
                                string _searchedUid = recommondUidList.Value[i].GetValueString();
                                if (!SociatySystemModel.Inst.RecommendUidList.Contains(_searchedUid))
                                    SociatySystemModel.Inst.RecommendUidList.Add(_searchedUid);
                            }

                            this._nowDataList = SociatySystemModel.Inst.SociatyRecommendList;
                            // The scroll list is rebuilt only after the model lists are filled.
                            callBack();
                        });
                    else
                        callBack();
            }
            else if (_currentIndex.Equals(1))
            {
                
                // Invitations are read from the model first; the server is asked only when the
                // model list is empty.
                _nowDataList = SociatySystemModel.Inst.GetSociatyInvitationList();
                CallBack _callBack = () =>
                {
                    _scroll.StartUpdataDragInfo(_nowDataList.Count, _RefreshItem, "TSUprefabs/SociatySystemView/Item/SociatyInvitationItem");
                };
                if (_nowDataList.Count.Equals(0))
                    GameNetBase.getNet<SociatySystemNet>().GetInitation((ErlArray erlArray) =>
                        {
                            var _initationList = new List<SociatyData>();
                            // Invitation entries use a different order than recommendations: uid,
                            // name, level, stage, member count, icon, country, with no NameSX and
                            // no limit array.
                            for (int i = 0; i < erlArray.Value.Length; i++)
                            {
                                ErlArray data = (ErlArray) erlArray.Value[i];
                                SociatyData sociatyData = new SociatyData(true);
                                int subIndex = 0;
                                sociatyData.Uid = data.Value[subIndex++].GetValueString();
                                sociatyData.Name = data.Value[subIndex++].GetValueString();
                                sociatyData.Level = StringUtils.Str2Int(data.Value[subIndex++].GetValueString());
                                sociatyData.CurSociatyStage = StringUtils.Str2Int(data.Value[subIndex++].GetValueString());
                                sociatyData.memberCount = StringUtils.Str2Int(data.Value[subIndex++].GetValueString());
                                sociatyData.IconInfoData = new IconInfo(StringUtils.Str2Long(data.Value[subIndex++].GetValueString()));
                                sociatyData.Country = StringUtils.Str2Int(data.Value[subIndex++].GetValueString());

                                _initationList.Add(sociatyData);
                            }

                            SociatySystemModel.Inst.AddInvitationList(_initationList);
                            _callBack();
                        }
                    );
                else
                    _callBack();
            }
        }

        /// <summary>
        /// 刷新填充数据
        /// </summary>
        /// <param name="t"></param>
        /// <param name="index"></param>
        private void _RefreshItem(Transform t, int index)
        {
            // Called by the scroll list for each row. index addresses _nowDataList, and the
            // component fetched must match the prefab passed for the current panel: recommendation
            // items on 0, invitation items on 1.
            if (_currentIndex.Equals(0))
            {
                var jsi = t.GetComponent<SociatyRecommendItem>();
                jsi.InitView(_nowDataList[index], this);
            }
            else if (_currentIndex.Equals(1))
            {
                var jsi = t.GetComponent<SociatyInvitationItem>();
                jsi.InitView(_nowDataList[index], this);
            }
        }

        

        private void _JoinBtn()
        {
            // Back on the join list the close button closes the whole window.
            _closeBtn.JustAddOneButtonEvent(OnClickCloseBtn);
            _currentIndex = 0;
            _UpdateTimer();
                //面板切换
            _objJoinPanel.gameObject.SetActive(true);
            _objInvationPanel.gameObject.SetActive(false);
            _objCreatePanel.gameObject.SetActive(false);
            this.mResTittleRoot.gameObject.SetActive(false);

            //按钮内容
            _searchBtn = _objJoinPanel.transform.Find("search/Btn").GetComponent<AorButton>();
            _searchBtn.onClick.RemoveAllListeners();
            _searchBtn.onClick.AddListener(() =>
            {
                // Checks run in order and stop at the first failure: spaces are stripped and
                // reported, then empty text, then length outside 3 to 15, then deny words are
                // masked in the field and shown in a popup.
                var searchContent = _objJoinPanel.transform.Find("search/InputField/Text").GetComponent<Text>();
                var input = _objJoinPanel.transform.Find("search/InputField").GetComponent<InputField>();
                if (DenyWordModel.Instance.IsExistSpace(input.text))
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("Tips_HasDenyWord_SpecialCharcter"));
                    input.text = DenyWordModel.Instance.ReplaceSpace(input.text);
                    return;
                }

                if (string.IsNullOrEmpty(searchContent.text))
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("JoinSociatyWindow_12"));
                    return;
                }
                // Lengths from 3 to 15 pass; for example 2 shows the too-short tip and 16 the
                // too-long tip.
                int length = GameUtils.GetStringInputLength(searchContent.text);
                if (length > 15)
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("JoinSociatyWindow_10"));
                    return;
                }
                else if (length < 3)
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("JoinSociatyWindow_11"));
                    return;
                }
                if (DenyWordModel.Instance.HasDenyWordIgnoreSpecialCharacter(searchContent.text))
                {
                    // Key is written back into the field as the masked text, and Value fills the
                    // popup message.
                    KeyValuePair<string,string> keyValuePair =
                        DenyWordModel.Instance.ReplaceWordIgnoreSpecialCharacterAndGetMaskWord(searchContent.text);
                    searchContent.text = keyValuePair.Key;
                    PopViewManager.Instance.ShowPopView(Lang.get("Tips_HasDenyWord_SpecWord", keyValuePair.Value));
                    return;
                }
                GameNetBase.getNet<SociatySystemNet>().Search(searchContent.text,
                    (ErlArray erlArray) =>
                    {
                        // An empty result shows a tip and leaves the current list and the search
                        // flag unchanged.
                        int resultCount = erlArray.Value.Length;
                        if (resultCount.Equals(0))
                        {
                            PopViewManager.Instance.ShowFloatView(Lang.get("JoinSociatyWindow_5"));
                            return;
                        }

                        // Results replace the recommendation list in the model and set
                        // _isClickedSearchBtn, so the following RefreshListPanel redraws them
                        // instead of requesting recommendations.
                        SociatySystemModel.Inst.SociatyRecommendList.Clear();
                        _isClickedSearchBtn = true;
                        for (int i = 0; i < resultCount; i++)
                        {
                            ErlArray data = (ErlArray) erlArray.Value[i];
                            SociatyData sociatyData = new SociatyData(true);
                            // Same nine fields as a recommendation entry, read by fixed index
                            // instead of a counter.
                            sociatyData.Uid = data.Value[0].GetValueString();
                            sociatyData.Name = data.Value[1].GetValueString();
                            sociatyData.NameSX = data.Value[2].GetValueString();
                            sociatyData.Level = StringUtils.Str2Int(data.Value[3].GetValueString());
                            sociatyData.CurSociatyStage = StringUtils.Str2Int(data.Value[4].GetValueString());
                            sociatyData.IconInfoData = new IconInfo(StringUtils.Str2Long(data.Value[5].GetValueString()));
                            sociatyData.Country = StringUtils.Str2Int(data.Value[6].GetValueString());
                            sociatyData.memberCount = StringUtils.Str2Int(data.Value[7].GetValueString());
                            ErlArray limit = (ErlArray) data.Value[8];
                            sociatyData.InitSociatyLimit(limit);
                            SociatySystemModel.Inst.SociatyRecommendList.Add(sociatyData);
                        }

                        _nowDataList = SociatySystemModel.Inst.SociatyRecommendList;
                        RefreshListPanel();
                    }
                );
            });

            //列表初始化
            _scroll = _objJoinPanel.transform.Find("ScrollList").GetComponent<MyScrollList>();
            RefreshListPanel();
        }

        //检查请求按钮
        private void CheckInvatationBtn()
        {
            // While this panel is shown the close button returns to the join list instead of
            // closing the window.
            _closeBtn.JustAddOneButtonEvent(_JoinBtn);
            _currentIndex = 1;
            // Clearing the flag means that returning to the join list requests recommendations
            // again.
            _isClickedSearchBtn = false;
            _UpdateTimer();
            //面板
            _objJoinPanel.gameObject.SetActive(false);
            _objInvationPanel.gameObject.SetActive(true);
            _objCreatePanel.gameObject.SetActive(false);
            this.mResTittleRoot.gameObject.SetActive(false);
            //列表刷新
            _scroll = _objInvationPanel.transform.Find("ScrollList").GetComponent<MyScrollList>();
            RefreshListPanel();
        }

        /// <summary>
        /// 当输入到指定长度的时候，给出提示并返回
        /// </summary>
        /// <param name="text"></param>
        /// <param name="charIndex"></param>
        /// <param name="addedChar"></param>
        /// <returns></returns>
        private char _OnValidateInput(string text, int charIndex, char addedChar)
        {
            // A typed character is rejected by returning (char)0 once the text with it would
            // exceed 15 length units, the same limit the create button checks.
            if (GameUtils.GetStringInputLength(text + addedChar) <= 15)
                return addedChar;
            else
                return (char) 0;
        }

        /// <summary>
        /// A character is kept only if CheckIsAllChienseName does not flag it and IsDigitOrNumber
        /// accepts it; anything else returns (char)0 and is dropped.
        /// </summary>
        private char _OnValidateInputSX(string text, int charIndex, char addedChar)
        {
            if (DenyWordModel.Instance.CheckIsAllChienseName(addedChar.ToString()))
                return (char) 0;

            if (!DenyWordModel.Instance.IsDigitOrNumber(addedChar.ToString()))
                return (char) 0;
            return addedChar;
        }

        void InitCreatCost()
        {
            Text _txtNum = _objCreatePanel.transform.Find("built/TextNum").GetComponent<Text>();
            // The config value is split on '+' and only the first part is the cost, so a value
            // "A+B" uses "A". The label is green when the player can pay and red otherwise.
            string[] numCost = ConfigManager.Instance.GetConfigFromDic<GlobalConfig>(101).value.Split('+');
            if (PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, StringUtils.ToInt(numCost[0])))
            {
                _txtNum.text = ColorTools.HandlerTextAddColor(ColorTools.Color_NewGreen, numCost[0]);
            }
            else
            {
                _txtNum.text = ColorTools.HandlerTextAddColor(ColorTools.Color_NewRed, numCost[0]);
            }
        }

        /// <summary>
        /// 帮会创建面板设置
        /// </summary>
        private void BuildSociatyBtn()
        {
            // The close button returns to the join list. The edit windows rerun this method, so
            // each button below clears its listeners before adding one.
            _closeBtn.JustAddOneButtonEvent(_JoinBtn);
            _currentIndex = 2;
            _UpdateTimer();
            _isClickedSearchBtn = false;
            //面板切换
            _objJoinPanel.gameObject.SetActive(false);
            _objInvationPanel.gameObject.SetActive(false);
            _objCreatePanel.gameObject.SetActive(true);
            this.mResTittleRoot.gameObject.SetActive(true);
            //构建局部变量
            Text _name = _objCreatePanel.transform.Find("inputName/InputField/Text")
                .GetComponent<Text>();
            InputField _input = _objCreatePanel.transform.Find("inputName/InputField")
                    .GetComponent<InputField>();

            Text _nameSX = _objCreatePanel.transform.Find("inputSXName/InputField/Text")
                .GetComponent<Text>();
            InputField _inputSX = _objCreatePanel.transform.Find("inputSXName/InputField")
                .GetComponent<InputField>();

            //判断是否可以直接创建帮会的消耗
            string[] numCost = ConfigManager.Instance.GetConfigFromDic<GlobalConfig>(101, null).value.Split('+');
            // These filters act while the player types; the create button still runs its own
            // checks on click.
            _input.onValidateInput = _OnValidateInput;
            _inputSX.onValidateInput = _OnValidateInputSX;
            InitCreatCost();

            // The previews show the country and flag currently held in MySociatyData.
            SociatyData.SetCountry(_objCreatePanel.transform.Find("editCountry/iconRoot"),
                SociatySystemModel.Inst.MySociatyData.Country);
            SociatyData.SetFlag(_objCreatePanel.transform.Find("editIcon/iconRoot"),
                SociatySystemModel.Inst.MySociatyData.IconInfoData, true);

            //Btn
            var editIconBtn = _objCreatePanel.transform.Find("editIcon/Btn").GetComponent<AorButton>();
            editIconBtn.onClick.RemoveAllListeners();
            editIconBtn.onClick.AddListener(() =>
            {
                // Passed to the edit window; when invoked it reruns BuildSociatyBtn so the
                // previews are redrawn.
                CallBack callBack = () =>
                {
                    BuildSociatyBtn();
                };
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.SociatyEditFlagWindow, args: callBack);
            });
            //Btn
            var editContryBtn = _objCreatePanel.transform.Find("editCountry/Btn").GetComponent<AorButton>();
            editContryBtn.onClick.RemoveAllListeners();
            editContryBtn.onClick.AddListener(() =>
            {
                CallBack callBack = () =>
                {
                    BuildSociatyBtn();
                };
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.SociatyEditCountryWindow, args: callBack);
            });


            //构建按钮
            var _btn = _objCreatePanel.transform.Find("built/Btn").GetComponent<AorButton>();
            _btn.onClick.RemoveAllListeners();
            _btn.onClick.AddListener(() =>
            {
                // Stops without a message when the feature is not open.
                if (!FunctionModel.Instance.IsOpen(FUNCTION_ID.SociatySystem))
                    return;

                if (DenyWordModel.Instance.IsExistSpace(_input.text))
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("Tips_HasDenyWord_SpecialCharcter"));
                    _input.text = DenyWordModel.Instance.ReplaceSpace(_input.text);
                    return;
                }
                
                if (DenyWordModel.Instance.IsExistSpace(_inputSX.text))
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("Tips_HasDenyWord_SpecialCharcter"));
                    _inputSX.text = DenyWordModel.Instance.ReplaceSpace(_inputSX.text);
                    return;
                }
                
                
                // Names are read from the Text children of the two input fields.
                var _nameText = _name.text;
                var _nameTextSX = _nameSX.text;
                // Nothing past this point runs unless the player has enough Res_Rmb for the first
                // cost part.
                if (PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, StringUtils.ToInt(numCost[0]), true))
                {
                    if (string.IsNullOrEmpty(_nameText))
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("JoinSociatyWindow_12"));
                        return;
                    }
                    
                    if (string.IsNullOrEmpty(_nameTextSX))
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("JoinSociatyWindow_Tips13"));
                        return;
                    }

                    int length = GameUtils.GetStringInputLength(_nameText);
                    int lengthSX = GameUtils.GetStringInputLength(_nameTextSX);

                    // The name must be 3 to 15 units and the short name exactly 3; for example, a
                    // name of length 8 with a short name of length 2 stops at the lengthSX < 3
                    // tip.
                    if (length > 15)
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("JoinSociatyWindow_3"));
                        return;
                    }

                    else if (length < 3)
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("JoinSociatyWindow_Tips15"));
                        return;
                    }
                    else if (lengthSX < 3)
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("JoinSociatyWindow_Tips14"));
                        return;
                    }else if (lengthSX > 3)
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("JoinSociatyWindow_Tips16"));
                        return;
                    }
 else if (DenyWordModel.Instance.HasDenyWordIgnoreSpecialCharacter(_nameText))
                    {
                        // Only the full name is checked for deny words, and the masked text is
                        // written back into its input.
                        KeyValuePair<string,string> keyValuePair =
                            DenyWordModel.Instance.ReplaceWordIgnoreSpecialCharacterAndGetMaskWord(_name.text);
                        _input.text = keyValuePair.Key;
                        PopViewManager.Instance.ShowPopView(Lang.get("Tips_HasDenyWord_SpecWord", keyValuePair.Value));
                        return;
                    }

                    // The coin deduction and the success tip happen only in the create callback,
                    // which also receives the new uid; the amount comes from the cost read when
                    // the form was built.
                    GameNetBase.getNet<SociatySystemNet>().Create(_nameText,_nameTextSX,SociatySystemModel.Inst.MySociatyData.Country,SociatySystemModel.Inst.MySociatyData.IconInfoData,(_uid) =>
                    {
                        SociatySystemModel.Inst.MySociatyData.CreatSuccessfully(_nameText,_nameTextSX,_uid, SociatySystemModel.Inst.MySociatyData.IconInfoData);
                        PlayerModel.Inst.UseCoinResource(ResType.Res_Rmb,StringUtils.ToInt(numCost[0]));
                        PopViewManager.Instance.ShowFloatView(Lang.get("JoinSociatyWindow_6"));
                    });
                }
            });
        }

        /// <summary>
        /// Also serves as the close handler on the join list and runs after a join succeeds.
        /// </summary>
        public void OnClickCloseBtn()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.JoinSociatyWindow);
        }

        /// <summary>
        /// 销毁协程、删除事件监听
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            //时间监听删除
            TimerManager.RemoveTimer(_UpdateTimer);
            //删除监听的事件
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.SociatyInvitationUpdate, _SociatyInvitationUpdate);
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.SociatyJoinSuccessfully, _SociatyJoinSuccessfully);
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.SociatyDismiss, _SociatyDismiss);
            
            HonorFore.App.AppMain.Instance.GlobalEvent.RemoveEvent(eName.OnResUpdate, UpdateGold);
        }
    }
}
