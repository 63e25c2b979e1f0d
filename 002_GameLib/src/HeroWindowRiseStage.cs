/*
 * Drives a hero's rise-stage panel, which shows up to six stage cells for the current stage, an
 * extra cell for the stage rise itself, and a one-key button whose action depends on the hero's
 * state. The constructor builds the six cell slots and line effects once, and OnShowRole rebinds
 * them to the role's data every time the panel is refreshed. Activating cells goes through
 * RiseStageCell and raising the stage goes through RiseStage; both send a HeroNet request and,
 * from its reply, refresh resources, update m_RoleData and redraw through OnShowRole.
 * m_strFloatText is shared between these paths and is reset by each caller before a request
 * starts.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using HonorCore;
using DG.Tweening;
using HonorCore.Config;
using HonorCore.Misc;
using HonorCore.Net;
using System.Runtime.CompilerServices;
using System.Text;
using HonorCore.Net.Erl;
using HonorFore.App;
using HonorFore.Asset;
using HonorFore.View;

namespace GameLib
{
    class HeroWindowRiseStage : HeroChildPanel
    {
        GameObject m_objWgt;
        HeroWindow m_parent;
        Transform m_Grid;
        GameObject m_StageCellPrefab;
        internal RoleData m_RoleData;
        RedPointPref m_kRedPoint_RiseStage;
        AorButton m_OneKeyRiseStageBtn;

        Transform m_riseStageEffectRoot;

        UpStageAttributeWidgets mAttributeWidgets;

        List<Transform> _rootList = new List<Transform>();
        /// <summary>
        /// One line effect per grid slot, found under "Line" by the child names "0" to "5" and
        /// indexed the same way as _rootList.
        /// </summary>
        Transform[] m_effectArray = new Transform[6];
        /// <summary>
        /// Rebuilt on each OnShowRole call: first one wrapper per condition cell, then one wrapper
        /// for the rise-stage cell, so Close reaches every cell that is currently shown.
        /// </summary>
        List<StageCell> m_StageCell = new List<StageCell>();
        private Vector3 m_nPosArmy;
        private AorRawImage m_backImage;
        /// <summary>
        /// Collects the float-text lines for cell activation and is shown once a reply arrives;
        /// callers replace it with a new builder before each request so earlier text does not carry
        /// over.
        /// </summary>
        private StringBuilder m_strFloatText = new StringBuilder();
        private List<Vector2> m_nPosStage = new List<Vector2>();
        /// <summary>
        /// While true, RiseStageCell replies skip the OnShowRole refresh; only OneKeyRiseStageBtn1
        /// sets it, and the completion it passes to RiseStage clears it.
        /// </summary>
        private bool m_onekey = false;

        private int m_oldFighting = 0;

        private AorButton mInfoBtn;
        private Transform mEffectRoot;

        /// <summary>
        /// Set when a stage-rise request starts and cleared only in the success window's confirm
        /// callback, so it stays true while that window is open.
        /// </summary>
        private bool m_isRisingStage = false;

        /// <summary>
        /// Looks up its child widgets by fixed paths under obj, so the prefab must contain all of
        /// them or Find returns null and the following GetComponent calls throw.
        /// </summary>
        public HeroWindowRiseStage(GameObject obj, HeroWindow parent)
        {
            m_objWgt = obj;
            m_parent = parent;
            m_backImage = m_objWgt.transform.Find("upStageBG").GetComponent<AorRawImage>();
            m_riseStageEffectRoot = m_objWgt.transform.Find("buttom/effectRoot");
            m_Grid = m_objWgt.transform.Find("StageCellRoot/Grid");
            m_StageCellPrefab = m_objWgt.transform.Find("StageCellPrefab").gameObject;
            mInfoBtn = m_objWgt.transform.Find("buttom/InfoBtn").GetComponent<AorButton>();
            mEffectRoot = m_objWgt.transform.Find("buttom/OneKeyRiseStageCellBtn/Effect");
            // Only clones of the template are shown; the template itself stays hidden so it does
            // not appear as an extra cell.
            m_StageCellPrefab.gameObject.SetActive(false);
            _rootList.Clear();
            mInfoBtn.onClick.AddListener(OpenInfoWidgets);
            // Places one clone in each of the first six Grid children; the grid must have at least
            // six children, and OnShowRole indexes these clones by condition position.
            for (int i = 0; i < 6; i++)
            {
                GameObject pref = UIUtils.AddChild(m_StageCellPrefab, m_Grid.GetChild(i), true);
                _rootList.Add(pref.transform);
                pref.transform.localScale = Vector3.one * 0.9f;
                pref.transform.localPosition = Vector3.zero;
            }

            Transform tmpEffect = m_objWgt.transform.Find("Line");
            for (int i = 0; i < 6; ++i)
            {
                m_effectArray[i] = tmpEffect.Find("" + i);
            }
            // Five points, 28 units apart, on the row y = -290: x runs -510, -482, -454, -426,
            // -398.
            for (int i = 0; i < 5; i++)
            {
                m_nPosStage.Add(new Vector2(-510 + (float)i * 28, -290));
            }
            this.m_nPosArmy = new Vector3(-666, 206, -20);
            this.m_backImage.LoadImage("Texture/Hero/UpStageBG");
        }

        /// <summary>
        /// If root has no child yet, showing starts an async load of the effect and hiding does
        /// nothing; once the effect exists, the root and its first child are toggled directly and
        /// nothing is loaded again.
        /// </summary>
        void CreatActionEffect(Transform root, bool isShow)
        {
            if (root.childCount <= 0)
            {
                if (isShow)
                {
                    root.gameObject.SetActive(true);
                    ResourceTool.CreatObj("Effect/uiEffect/UI_qianghuachenggong01_effect/UI_qianghuachenggong01_effect", effect =>
                    {
                        effect.transform.SetParent(root, false);
                        var particleHideCtrl = effect.GetComponent<ParticleHideController>();
                        // Gives the effect's ParticleHideController the root name "HeroWindow" so
                        // it is tied to this window.
                        particleHideCtrl.rootName = "HeroWindow";
                    }, ELoadType.Default);
                }
            }
            else
            {
                root.gameObject.SetActive(isShow);
                root.GetChild(0).gameObject.SetActive(isShow);
            }
        }

        /// <summary>
        /// The first call loads the attribute widget asynchronously under the parent window; later
        /// calls reactivate the same instance and pass it the current m_RoleData again, so it
        /// always reflects the hero being shown.
        /// </summary>
        void OpenInfoWidgets()
        {
            GameAudioManager.Inst.PlayAudioByID(113);
            if (mAttributeWidgets == null)
            {
                ResourceTool.CreatObj("TSUprefabs/HeroWindow_RiseStage/UpStageAttributeWidgets", mItem =>
                {
                    mItem.transform.SetParent(m_parent.transform, false);
                    mAttributeWidgets = mItem.GetComponent<UpStageAttributeWidgets>();
                    mAttributeWidgets.InitData(m_RoleData);
                }, ELoadType.Default);
            }
            else
            {
                mAttributeWidgets.gameObject.SetActive(true);
                mAttributeWidgets.InitData(m_RoleData);
            }
        }

        //显示界面
        public void OnShowRole(long sid, string uid)
        {
            m_RoleData = BagManager.Inst.GetRoleDataByUid(uid);
            m_oldFighting = m_RoleData.Fighting;
            int curRiseStageLevel = m_RoleData.Stage;
            // Clamps the stage to MaxStage before reading config, e.g. Stage 7 with MaxStage 6
            // reads the config for stage 6.
            curRiseStageLevel = curRiseStageLevel > m_RoleData.MaxStage ? m_RoleData.MaxStage : curRiseStageLevel;
            var _RiseStageConfig = m_RoleData.GetCurRiseStageConfig(curRiseStageLevel);
            if (_RiseStageConfig == null)
            {
                Log.Error("RiseStageConfig没有找到对应阶级为" + curRiseStageLevel + "的配置");
                return;
            }
            m_StageCell.Clear();
            // Condition indexes both _rootList and m_effectArray, which each hold six entries, so
            // a stage config may list at most six cells.
            for (int i = 0; i < _RiseStageConfig.Condition.Length; ++i)
            {
                _rootList[i].gameObject.SetActive(true);
                m_effectArray[i].gameObject.SetActive(false);
                RiseStageCellConfig _RiseStageCellConfig = ConfigManager.Instance.GetConfigFromDic<RiseStageCellConfig>(_RiseStageConfig.Condition[i]);
                // Copies the loop index so the async effect callback parents the effect to this
                // slot and not to whatever value i has when the load ends.
                var tmpIndex = i;
                StageCell tmpStageCell = new StageCell(_rootList[i].gameObject);
                m_StageCell.Add(tmpStageCell);
                tmpStageCell.SetStageCellSid(_RiseStageConfig.Condition[i]);
                string cellNameStr = Lang.get("StarCell") + (i + 1) + ":";
                bool canActiveCell = m_RoleData.CanActiveStageCell(_RiseStageCellConfig.id);  //是否可以激活
                bool isActived = m_RoleData.IsStageCellActived(_RiseStageCellConfig.id);      //是否已经激活
                if (isActived)
                {
                    m_effectArray[i].gameObject.SetActive(true);
                    // Loads the lightning effect only when the slot has none, so repeated redraws
                    // do not stack copies.
                    if (m_effectArray[i].childCount == 0)
                    {
                        ResourceTool.CreatObj("Effect/uiEffect/UI_shengjie_shandian_effect/UI_shengjie_shandian_effect", (obj) =>
                        {
                            obj.transform.SetParent(m_effectArray[tmpIndex], false);
                            obj.transform.localPosition = new Vector3(0, 0, 0);
                            obj.transform.localScale = Vector3.one;
                        }, ELoadType.Default);
                    }    
                }
                tmpStageCell.InitView(_RiseStageCellConfig.icon, cellNameStr, _RiseStageCellConfig.desc, _RiseStageCellConfig.Attribute, canActiveCell, isActived);
                tmpStageCell.ShowRedPoint(m_RoleData, _RiseStageCellConfig.id);
                tmpStageCell.ShowActived(isActived);
                tmpStageCell.ShowRoot(false);
                // At max stage the cell shows the current stage, otherwise the next one.
                tmpStageCell.SetBack(m_RoleData.IsMaxStage() ? m_RoleData.Stage : m_RoleData.Stage + 1);
                tmpStageCell.SetClick(go =>
                {
                    if (m_RoleData.IsMaxStage())
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("HeroView_RiseStar_1"), 0.5f, 0, false);
                        return;
                    }
                    // After the activation panel confirms, only this one cell is sent; the null
                    // completion makes RiseStageCell pop a float view per attribute instead of
                    // collecting the lines for a later summary.
                    ActiveStageCellModel.Instance.OpenPanel(m_RoleData, _RiseStageCellConfig, new CallBack(() =>
                    {
                        List<long> tmpSidList = new List<long>();
                        tmpSidList.Add(_RiseStageCellConfig.id);
                        m_strFloatText = new StringBuilder();
                        RiseStageCell(tmpSidList, null,true);
                    }));
                });
            }

            Transform gridTrans = m_objWgt.transform.Find("buttom/RiseStageRoot");
            GameObject latestGridCellObj = null;
            // The rise-stage cell is cloned into RiseStageRoot on the first show only; later calls
            // reuse child 0.
            if (gridTrans.childCount.Equals(0))
            {
                latestGridCellObj = UIUtils.AddChild(m_StageCellPrefab, gridTrans, true);
            }
            else
            {
                latestGridCellObj = gridTrans.GetChild(0).gameObject;
            }
            StageCell tmpStageCellTS = new StageCell(latestGridCellObj);
            m_StageCell.Add(tmpStageCellTS);
            tmpStageCellTS.InitView(m_RoleData.baseConfig.icon, "", "", _RiseStageConfig.Attribute, false, false);
            tmpStageCellTS.CanRiseStage(m_RoleData.CanRiseStage(true));
            if (m_RoleData.IsMaxStage())
            {
                tmpStageCellTS.SetIconGray(false);
            }
            tmpStageCellTS.SetBack(m_RoleData.IsMaxStage() ? m_RoleData.Stage : m_RoleData.Stage + 1);
            tmpStageCellTS.SetClick(go =>
            {
                if (m_RoleData.IsMaxStage())
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("HeroView_RiseStar_1"), 0.5f, 0, false);
                    return;
                }
                CallBack callBack = new CallBack(RiseStageTS);
                // Opens the rise window with this stage config and RiseStageTS as its callback, so
                // the request itself is made there.
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.RiseStageWindow, ELoadType.Default, _RiseStageConfig, callBack, m_RoleData);
            });

            Transform riseBtnTrans = m_objWgt.transform.Find("buttom/RiseStageBtn");
            Text text = riseBtnTrans.transform.Find("Text").GetComponent<Text>();
            // Shows the next stage on the button, kept within 1..MaxStage: Stage 0 gives 1, and
            // Stage equal to MaxStage stays at MaxStage.
            int showStage = Mathf.Clamp(m_RoleData.Stage + 1, 1, m_RoleData.MaxStage);
            text.text = GameUtils.CommonRoleNameFormat(m_RoleData.baseConfig, showStage, true);

            m_kRedPoint_RiseStage = UIUtils.GetChild<RedPointPref>(riseBtnTrans.gameObject, "RedPointPref", true);
            m_kRedPoint_RiseStage.InitHeroRiseStage_Op(m_RoleData);

            m_OneKeyRiseStageBtn = m_objWgt.transform.Find("buttom/OneKeyRiseStageCellBtn").GetComponent<AorButton>();
            UpdateOneKeyRiseStageBtn();
        }

        /// <summary>
        /// One-key handler for the state where the stage itself can be raised.
        /// </summary>
        void OneKeyRiseStageBtn1()
        {
            if (m_RoleData.IsMaxStage())
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("HeroView_RiseStar_1"), 0.5f, 0, false);
                return;
            }
            m_strFloatText = new StringBuilder();
            m_strFloatText.AppendLine(Lang.get("Tips_AllRiseStageSucceed"));
            m_onekey = m_RoleData.CanOneKeyRiseStage(true);
            // The completion clears m_onekey and rebuilds the button once the success window is
            // confirmed.
            RiseStage(() => { m_onekey = false; UpdateOneKeyRiseStageBtn(); });
        }

        /// <summary>
        /// One-key handler that activates every cell the role reports as ready in a single request;
        /// an empty list sends nothing.
        /// </summary>
        void OneKeyRiseStageBtn2()
        {
            List<long> tmpSidList = m_RoleData.GetActiveStageCellList();
            if (tmpSidList.Count == 0)
            {
                return;
            }
            m_strFloatText = new StringBuilder();
            m_strFloatText.AppendLine(Lang.get("Tips_AllRiseStageSucceed"));
            RiseStageCell(tmpSidList, () => 
            {
                // Drops the last character of the collected text, which belongs to the line break
                // that AppendLine added to the final line.
                string strResult = m_strFloatText.ToString().Substring(0, m_strFloatText.ToString().Length - 1);
                PopViewManager.Instance.ShowFloatView_Alone(strResult, false, true);
                GameAudioManager.Inst.PlayAudioByID(10043);
                UpdateOneKeyRiseStageBtn();
            }, true);
            
        }

        /// <summary>
        /// Handler for the state where neither action is available; it only maps the role's limit
        /// type to one of four float messages and sends no request.
        /// </summary>
        void OneKeyRiseStageBtn3()
        {
            RiseStageLimitType _RiseStageLimitType = m_RoleData.GetRiseStageLimitType();
            if (_RiseStageLimitType == RiseStageLimitType.Material)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("Receive_error_card_lib_up_star_money"), 0.5f, 0, false);
            }
            else if (_RiseStageLimitType == RiseStageLimitType.HeroLevel)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("Receive_error_equipment_lib_put_equipment_card_level"), 0.5f, 0, false);
            }
            else if (_RiseStageLimitType == RiseStageLimitType.PlayerLevel)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("HeroView_RiseStar_1"), 0.5f, 0, false);
            }
            else
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("Receive_error_exchange_db_exchange_prop"), 0.5f, 0, false);
            }
        }

        /// <summary>
        /// Picks the one-key button's label, handler and glow from the role's state, checking a
        /// stage rise first and cell activation second, so the rise wins when both are possible.
        /// </summary>
        void UpdateOneKeyRiseStageBtn()
        {
            // 培养
            if (m_RoleData.IsCanRiseStage())
            {
                m_OneKeyRiseStageBtn.gameObject.SetActive(true);
                AorText Text = m_OneKeyRiseStageBtn.transform.Find("Text").GetComponent<AorText>();
                Text.text = Lang.get("HeroWindow_RiseStage_1");
                UIUtils.JustAddOneButtonEvent(m_OneKeyRiseStageBtn, OneKeyRiseStageBtn1);
                CreatActionEffect(mEffectRoot, true);
            }
            // 激活
            else if (m_RoleData.CanActiveStageCell())
            {
                m_OneKeyRiseStageBtn.gameObject.SetActive(true);
                AorText Text = m_OneKeyRiseStageBtn.transform.Find("Text").GetComponent<AorText>();
                Text.text = Lang.get("HeroView_RiseStar_6");
                UIUtils.JustAddOneButtonEvent(m_OneKeyRiseStageBtn, OneKeyRiseStageBtn2);
                CreatActionEffect(mEffectRoot, true);
            }
            // 不能升阶
            else
            {
                // In this state the button's active flag is left unchanged; only its handler and
                // effect are switched.
                UIUtils.JustAddOneButtonEvent(m_OneKeyRiseStageBtn, OneKeyRiseStageBtn3);
                CreatActionEffect(mEffectRoot, false);
            }
        }

        /// <summary>
        /// Sends the listed cell sids in one request; the reply applies them to the role, builds
        /// the attribute text and redraws. A null callBack pops the text directly, while a non-null
        /// one only collects it for the callback to show.
        /// </summary>
        void RiseStageCell(List<long> _remainSidList, CallBack callBack,bool showTip)
        {
            // RoleUpdateStageOrStar brackets the request: 0 is dispatched before sending and 1
            // once the reply arrives.
            AppMain.Instance.GlobalEvent.DispatchEvent(eName.RoleUpdateStageOrStar, 0);
            
            int totalCost = 0;
            List<NeedItem> TotalNeedItem = new List<NeedItem>();
            StringBuilder _strBui = new StringBuilder();
            for (int i = 0; i < _remainSidList.Count; i++)
            {
                RiseStageCellConfig _RiseStageCellConfig = ConfigManager.Instance.GetConfigFromDic<RiseStageCellConfig>(_remainSidList[i]);
                totalCost += _RiseStageCellConfig.Money;
                for (int j = 0; j < _RiseStageCellConfig.CostPropArray.Length; j++)
                {
                    long _targetSid = _RiseStageCellConfig.CostPropArray[j][0];
                    // Merges costs by item sid, e.g. two cells each costing item 5, three and two
                    // units, give one entry for item 5 needing five.
                    if (TotalNeedItem.Exists(v => v.sid == _targetSid))
                    {
                        NeedItem _NeedItem = TotalNeedItem.Find(v => v.sid == _targetSid);
                        _NeedItem.NeedCount += (int)_RiseStageCellConfig.CostPropArray[j][1];
                        
                    }
                    else
                    {
                        NeedItem _NeedItem = new NeedItem
                        {
                            sid = _targetSid,
                            NeedCount = (int)_RiseStageCellConfig.CostPropArray[j][1]
                        };
                        TotalNeedItem.Add(_NeedItem);
                    }
                }
                _strBui.Append(_remainSidList[i].ToString());
                _strBui.Append(",");
            }
            if (_strBui.Length > 0)
            {
                // Drops the trailing comma, so sids 11 and 12 are sent as "11,12"; an empty list
                // gives an empty string.
                _strBui.Remove(_strBui.Length - 1, 1);
            }
            GameNetBase.getNet<HeroNet>().RiseStageCell(m_RoleData.uid, _strBui.ToString(), (arr) =>
            {
                ErlArray bin = arr as ErlArray;
                // The reply is read as a two-element array: activated sids first, then resource
                // data.
                ErlArray sidBin = bin.Value[0] as ErlArray;
                ErlArray propBin = bin.Value[1] as ErlArray;
                ResourceUtils.RefreshResource(propBin);
                AppMain.Instance.GlobalEvent.DispatchEvent(eName.RoleUpdateStageOrStar, 1);
                // Applies the sids the server returned, which is not necessarily the requested
                // list.
                for (int i = 0; i < sidBin.Value.Length; ++i)
                {
                    long sid = StringUtils.ToLong(sidBin.Value[i].GetValueString());
                    m_RoleData.OnAddStageCell(sid);//激活阶位后的属性加成
                }
                if (showTip)
                {
                    m_RoleData.OnUpdateProp(RoleData.PropModelType.Stage, true);
                }
                // 处理升阶获取属性相加
                Dictionary<string, double> useDic = new Dictionary<string, double>();
                // Sums attribute gains per attribute key over the requested cells, e.g. two cells
                // giving 10 and 15 of one attribute produce one "+25" line.
                for (int i = 0; i < _remainSidList.Count; i++)
                {
                    RiseStageCellConfig _RiseStageCellConfig = ConfigManager.Instance.GetConfigFromDic<RiseStageCellConfig>(_remainSidList[i]);
                    for (int j = 0; j < _RiseStageCellConfig.Attribute.Length; j++)
                    {
                        string tmpTxt = _RiseStageCellConfig.Attribute[j][0];
                        double tmpValue = GameUtils.GetValue(_RiseStageCellConfig.Attribute[j][1]);

                        if (useDic.ContainsKey(tmpTxt))
                        {
                            useDic[tmpTxt] += tmpValue;
                        }
                        else
                        {
                            useDic.Add(tmpTxt, tmpValue);
                        }
                    }
                }

                // 构造获取提示
                foreach (var item in useDic.Keys)
                {
                    string tmpShowText = Lang.get(item) + Lang.get("SociatyColor_Green", " +" + useDic[item]);
                    if (callBack != null)
                    {
                        m_strFloatText.AppendLine(tmpShowText);
                    }
                    else
                    {
                        // Without a completion, each key appends to the shared builder and pops
                        // the whole builder so far, so each later popup includes the earlier lines
                        // too.
                        m_strFloatText.Append(tmpShowText);
                        PopViewManager.Instance.ShowFloatView_Alone(m_strFloatText.ToString(), false, true);
                        GameAudioManager.Inst.PlayAudioByID(10043);
                    }
                }
                // Skipped during a one-key stage rise, whose own confirm callback redraws the
                // panel.
                if (!m_onekey)
                {
                    OnShowRole(m_RoleData.sid, m_RoleData.uid);
                }
                // Sent after the redraw, carrying the requested sid list rather than the sids
                // returned by the server.
                AppMain.Instance.GlobalEvent.DispatchEvent(eName.RoleStageCellUpdate, _remainSidList);
                if (callBack != null)
                {
                    callBack();
                }
            });
        }

        /// <summary>
        /// Raises the role by one stage, using the stage config read with the same clamp as
        /// OnShowRole.
        /// </summary>
        void RiseStage(CallBack callBack)
        {
            m_isRisingStage = true;

            AppMain.Instance.GlobalEvent.DispatchEvent(eName.RoleUpdateStageOrStar, 0);
            
            int totalCost = 0;
            List<NeedItem> TotalNeedItem = new List<NeedItem>();
            int curRiseStageLevel = m_RoleData.Stage;
            curRiseStageLevel = curRiseStageLevel > m_RoleData.MaxStage ? m_RoleData.MaxStage : curRiseStageLevel;
            RiseStageConfig _RiseStageConfig = m_RoleData.GetCurRiseStageConfig(curRiseStageLevel);

            totalCost += _RiseStageConfig.Money;

            int tmpMoney = 0;
            // Sends the request; on reply it plays a sound, refreshes resources and the effect,
            // then opens the success window, whose confirm callback commits the new stage.
            System.Action _confirmAction = () => 
            {
                GameNetBase.getNet<HeroNet>().RiseStage(m_RoleData.uid, (array) =>
                {
                    GameAudioManager.Inst.PlayAudioByID(10021);
                    ErlArray val = array as ErlArray;
                    // The reply carries the new stage at index 0 and resource data at index 1.
                    int stage = StringUtils.ToInt(val.Value[0].GetValueString());
                    ErlArray prop = val.Value[1] as ErlArray;
                    ResourceUtils.RefreshResource(prop);
                    CallBack onConfirm = new CallBack(() =>
                    {
                        if (this == null)
                        {
                            return;
                        }
                        // The new stage is written only when the success window confirms, so until
                        // then m_RoleData.Stage keeps the old value.
                        m_RoleData.Stage = stage;
                        AppMain.Instance.GlobalEvent.DispatchEvent(TaskChangeEvent.RefreshTaskModel); //完成任务
                        AppMain.Instance.GlobalEvent.DispatchEvent(eName.RoleUpdateStageOrStar, 1);
                        if (callBack != null)
                        {
                            // Cleared after the first call so the caller's completion runs at most
                            // once even if the success window invokes onConfirm again.
                            callBack.Invoke();
                            callBack = null;
                        }
                        PopViewManager.Instance.ShowFloatView(Lang.get("Tips_RiseStageSucceed"), 0.5f, 0, false);
                        // Redraws after the caller's completion has run, so the panel reflects
                        // both the new stage and any state that completion reset.
                        OnShowRole(m_RoleData.sid, m_RoleData.uid);
                        m_isRisingStage = false;
                    });
                    ShowEffect();

                    ShowWindowManager.Instance.OpenUI(Def.eWindowType.HeroUpStageSuccessShowWindow,ELoadType.Default, m_RoleData, onConfirm);
                    
                });
            };
            // The confirm dialog is shown first only when tmpMoney is positive; otherwise the
            // request goes out right away.
            if (tmpMoney > 0)
            {
                PopViewManager.Instance.ShowConfirmView(Lang.get("HeroView_RiseStar_5", tmpMoney), "", "", true, (objs) =>
                 {
                     _confirmAction();
                 });
            }
            else
            {
                _confirmAction();
            }
        }

        /// <summary>
        /// Clears old effects under the root before loading, so only one stage-rise effect plays at
        /// a time.
        /// </summary>
        void ShowEffect()
        {
            m_riseStageEffectRoot.gameObject.SetActive(true);
            UIUtils.ClearChildren(m_riseStageEffectRoot);
            ResourceTool.CreatObj("Effect/Ui_effect/wujiang_effect/wujiang_shenxing_effect", effect =>
            {
                // If the panel is already gone when the load finishes, the new effect is destroyed
                // instead of parented.
                if (this == null && null != effect)
                {
                    GameObject.Destroy(effect.gameObject);
                    return;
                }
                if (null == effect)
                {
                    return;
                }
                effect.transform.SetParent(m_riseStageEffectRoot);
                effect.transform.localRotation = Quaternion.Euler(Vector3.zero);  //特效没有旋转
                effect.transform.localScale = Vector3.one;                 //scale调整为 1
                // Puts the effect at z = -10 relative to the root, with no rotation and unit
                // scale.
                effect.transform.localPosition = new Vector3(0, 0, -10);
            });
        }

        public override void ShowWgt()
        {
            m_objWgt.SetActive(true);
        }

        /// <summary>
        /// Hiding also stops the rise effect and clears standalone float texts so they do not stay
        /// on screen after the panel closes.
        /// </summary>
        public override void HideWgt()
        {
            m_objWgt.SetActive(false);
            m_riseStageEffectRoot.gameObject.SetActive(false);
            PopViewManager.Instance.ClearAloneShowFloatText();
        }

        /// <summary>
        /// Unlike HideWgt, also closes every StageCell from the last OnShowRole, and it leaves the
        /// panel's active state as it is.
        /// </summary>
        public void Close()
        {
            for (int i = 0; i < m_StageCell.Count; i++)
            {
                this.m_StageCell[i].Close();
            }
            m_riseStageEffectRoot.gameObject.SetActive(false);
            PopViewManager.Instance.ClearAloneShowFloatText();
        }

        /// <summary>
        /// Callback from the rise window; it checks the rise condition again before sending, and
        /// passes null so no one-key completion runs after the stage is committed.
        /// </summary>
        private void RiseStageTS()
        {
            if (!m_RoleData.CanRiseStage(true))
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("Receive_error_consume_enough"), 0.5f, 0, false);
                return;
            }
            m_strFloatText = new StringBuilder();
            RiseStage(null);
        }
    }
}
