/*
 * Shows the technology tree window: a tag bar picks a technology type, each unlock level of that
 * type becomes a SpecColumn, and each technology in a level becomes a SpecItem. Columns and items
 * are cloned from templates and reused across refreshes. OnStart wires the buttons, global events
 * and a one-second timer, then loads the column prefab asynchronously. Only after that load does
 * it initialise the tag bar, whose OnTagTypeChange callback drives UpdateList to refresh the
 * columns, the upgrade progress bar and the info panel. Clicking an item calls SelectSpecTech,
 * which passes a TechnologyData to the TechnologyView_Info panel, and OnDestroy removes the
 * handlers and timer that OnStart added.
 */
using DG.Tweening;
using HonorCore;
using HonorCore.Enent;
using HonorCore.Net;
using HonorCore.Time;
using HonorFore;
using HonorFore.App;
using HonorFore.GUI.AorUI.layout;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using HonorFore.GUI.AorUI;

namespace GameLib
{
    public class TechnologyTreeWindow : AorWindowBase
    {
        /// <summary>
        /// 专精列表
        /// </summary>
        public List<SpecColumn> m_kColumnList = new List<SpecColumn>();

        /// <summary>
        /// Holds the column prefab from the asynchronous load; it stays null until the load
        /// completes, and no columns can be built before then.
        /// </summary>
        private GameObject m_objTempPref;
        private GameObject m_objPrefParent;


        /// <summary>
        /// 升级中节点
        /// </summary>
        private GameObject m_objUpgrading;
        /// <summary>
        /// These widgets sit under m_objUpgrading, which ShowUpgradeState shows or hides as a
        /// group.
        /// </summary>
        private AorButton m_btnUpgradingInfo;
        private Slider m_sldUpgrading;
        private Text m_txtUpgradingTime;
        private AorRawImage image_UpgradingIcon;

        /// <summary>
        /// 详情 
        /// </summary>
        private GameObject m_objInfo;
        private TechnologyView_Info m_kInfo;

        private AorButton m_btnHide;

        /// <summary>
        /// Id of the technology shown in the info panel; UpdateList reuses it to re-select the same
        /// technology on later refreshes.
        /// </summary>
        private long m_nSelectId;
        /// <summary>
        /// Set only by OnTagTypeChange; until then it holds the enum's default value.
        /// </summary>
        private TechnologyTreeType curSelectedType;
        private PageTagManager technologyTypePtg;
        private AorText Txt_Title;

        /// <summary>
        /// 当前科技类型下的科技列表
        /// </summary>
        List<KeyValuePair<int, List<long>>> curSelectedTechList
        {
            get
            {
                // Looked up on every access; a type with no entry yields a new empty list, which
                // hides every column. Each pair holds an unlock level and the technology ids at
                // that level.
                if (TechnologyModel.Instance.AllTechnologyIds.ContainsKey(curSelectedType))
                    return TechnologyModel.Instance.AllTechnologyIds[curSelectedType];
                else
                    return new List<KeyValuePair<int, List<long>>>();
            }
        }
        public override void OnAwake()
        {
            base.OnAwake();
            this.m_objPrefParent = UIUtils.GetChild(this.gameObject, "ScrollList/Panel");
            this.m_objUpgrading = UIUtils.GetChild(this.gameObject, "Upgrading");
            this.m_btnUpgradingInfo = UIUtils.GetChild<AorButton>(this.m_objUpgrading, "Btn_Info");
            this.m_sldUpgrading = UIUtils.GetChild<Slider>(this.m_objUpgrading, "Sld_Progress");
            this.m_txtUpgradingTime = UIUtils.GetChild<Text>(this.m_objUpgrading, "Sld_Progress/Txt_Time");
            this.image_UpgradingIcon = UIUtils.GetChild<AorRawImage>(this.m_objUpgrading, "Sld_Progress/image_upgradingIcon");

            this.m_btnHide = UIUtils.GetChild<AorButton>(this.gameObject, "closeBtn/close");

            technologyTypePtg = transform.Find("technologyTypePtg").GetComponent<PageTagManager>();
            Txt_Title = transform.Find("Txt_Title").GetComponent<AorText>();

            this.m_objInfo = transform.Find("Info/TechnologyTreeWindow_Info").gameObject;
            // The info panel starts hidden; its visibility later decides whether refreshes also
            // update it.
            this.m_objInfo.SetActive(false);
        }

        protected override void OnStart()
        {
            base.OnStart();

            this.m_btnHide.onClick.AddListener(CloseView);
            this.m_btnUpgradingInfo.onClick.AddListener(OnBtnShowInfoClick);
            this.m_kInfo = new TechnologyView_Info(this.m_objInfo, this);
            // UpdateTimer runs every second for the window's lifetime and is removed in OnDestroy.
            TimerManager.AddTimer(1.0f, UpdateTimer);
            AorButton.IsDisableAllBtn = false;
            AppMain.Instance.GlobalEvent.AddEvent(eNameUI.TechnologyView_Upgrade, OnReceiveUpdate);
            AppMain.Instance.GlobalEvent.AddEvent(eName.ReachVipCanFreeSpeedTime, OnReceiveVipFreeReachUpdate);
            AppMain.Instance.GlobalEvent.AddEvent(eName.OnResUpdate, UpdateGold);

            InitLoadSpecColumn();
        }

        void InitLoadSpecColumn()
        {
            // The load is asynchronous; a null result leaves m_objTempPref unset, so no columns
            // are built.
            AorLoadObj("TSUprefabs/TechnologyTreeWindow/TechnologyTreeWindow_SpecColumn", obj =>
            {
                if (null == obj)
                {
                    return;
                }

                m_objTempPref = obj as GameObject;
                // The icon lists must follow tag index order, because OnTagTypeChange casts the
                // index directly to TechnologyTreeType; the five labels are empty strings, so the
                // tags show only icons.
                List<string> noLightName = new List<string>(){
                    GameUtils.GetTagIconName(NewTagIconType.ResourceTechnology,TagState.UnSelect),
                    GameUtils.GetTagIconName(NewTagIconType.UpLevel,TagState.UnSelect),
                    GameUtils.GetTagIconName(NewTagIconType.SoldierTechnology,TagState.UnSelect),
                    GameUtils.GetTagIconName(NewTagIconType.DevelopmentTechnology,TagState.UnSelect),
                    GameUtils.GetTagIconName(NewTagIconType.CityDefenceTechnology,TagState.UnSelect),
                };
                List<string> LightName = new List<string>(){
                    GameUtils.GetTagIconName(NewTagIconType.ResourceTechnology,TagState.Select),
                    GameUtils.GetTagIconName(NewTagIconType.UpLevel,TagState.Select),
                    GameUtils.GetTagIconName(NewTagIconType.SoldierTechnology,TagState.Select),
                    GameUtils.GetTagIconName(NewTagIconType.DevelopmentTechnology,TagState.Select),
                    GameUtils.GetTagIconName(NewTagIconType.CityDefenceTechnology,TagState.Select),
                };
                // The column list is first built only when the tag bar calls OnTagTypeChange;
                // needInitCallBack is set before InitData, which receives that callback.
                technologyTypePtg.needInitCallBack = true;
                technologyTypePtg.InitData(new List<string>() { "", "", "", "", "" },
                               noLightName,
                               LightName,
                               OnTagTypeChange,
                               null, new Vector2(3, -101), 
                               _AtlasPath:"Atlas/NewTagIcon/NewTagIconAtlas_RGB");
            });

        }
        private void OnTagTypeChange(int index, GameObject nobj, GameObject oldobj)
        {
            // The tag index is cast straight to the enum, and the title key is built from the same
            // number; for example, index 2 reads TechnologyTreeType_2.
            curSelectedType = (TechnologyTreeType)index;
            Txt_Title.text = Lang.get("TechnologyTreeType_" + (int)curSelectedType);
            UpdateList();
        }

        private void UpdateGold(params object[] args)
        {
            // With no arguments the refresh always runs; otherwise only a Res_Rmb change goes on,
            // and the info panel is updated only while it is visible.
            if (args.Length != 0)
            {
                ResType type = (ResType)args[0];
                if (type != ResType.Res_Rmb) return;
            }

            if (m_objInfo != null && m_objInfo.activeSelf)
            {
                this.m_kInfo.UpdateUpgradeState();
            }
        }


        /// <summary>
        /// 每一秒刷新一次时间
        /// </summary>
        private void UpdateTimer()
        {
            // Nothing ticks while no upgrade is running, which the model marks with
            // CurUpgradeTechId 0.
            if (TechnologyModel.Instance.CurUpgradeTechId == 0)
            {
                return;
            }
            if (this.m_objInfo != null && this.m_objInfo.activeSelf)
            {
                // The info panel's countdown is refreshed only while the panel is visible; the
                // upgrade bar below is refreshed on every tick.
                this.m_kInfo.UpdateTime();
            }
            this.UpdateUpgradeState();
        }

        /// <summary>
        /// 接收vip经时间触发可免费加速更新
        /// </summary>
        /// <param name="args"></param>
        void OnReceiveVipFreeReachUpdate(params object[] args)
        {
            // args[0] must be a MSGQueueType; only the technology queue triggers a list refresh.
            MSGQueueType type = (MSGQueueType)args[0];
            if (type == MSGQueueType.Technology)
            {
                UpdateList();
            }
        }

        void OnReceiveUpdate(params object[] args)
        {
            // Any upgrade event rebuilds the whole list for the current type.
            this.UpdateList();
        }

        private void UpdateList()
        {
            // A pending PreSelectID overrides the current selection once; it is cleared at the
            // end, so later refreshes keep the player's own choice.
            if (TechnologyModel.Instance.PreSelectID != 0)
            {
                this.m_nSelectId = TechnologyModel.Instance.PreSelectID;
            }
            this.UpdateColumnList();
            this.ShowUpgradeState();
            // Columns and the upgrade bar are refreshed first; the info panel is then refilled
            // only when a preselection arrived or the panel is already open.
            if (TechnologyModel.Instance.PreSelectID != 0 || (this.m_objInfo != null && this.m_objInfo.activeSelf))
            {
                this.SelectSpecTech(this.m_nSelectId);
            }
            TechnologyModel.Instance.PreSelectID = 0;

        }
        /// <summary>
        /// 更新专精列表
        /// </summary>
        private void UpdateColumnList()
        {
            // Events or tag callbacks that arrive before the prefab load finishes only log this
            // error.
            if (null == m_objTempPref)
            {
                Log.Error(this.GetType().Name, "m_objTempPref is null");
                return;
            }

            //按顺序生成专精列表
            for (int i = 0; i < curSelectedTechList.Count; i++)
            {
                //アイテム自体生成
                if (this.m_kColumnList.Count <= i)
                {
                    // A column is cloned only when the pool is shorter than the level list;
                    // existing columns are refilled in place.
                    GameObject objNewItem = UIUtils.AddChild(this.m_objTempPref, this.m_objPrefParent.transform);
                    SpecColumn kItem = new SpecColumn(objNewItem, this);
                    this.m_kColumnList.Add(kItem);
                }
                this.m_kColumnList[i].UpdateData(curSelectedTechList[i].Key, curSelectedTechList[i].Value);
            }

            //多余物品隐藏
            for (int i = curSelectedTechList.Count; i < this.m_kColumnList.Count; i++)
            {
                // Surplus columns left from a type with more levels are hidden, not destroyed, so
                // later refreshes can reuse them.
                this.m_kColumnList[i].HideColumn();
            }
        }

        /// <summary>
        /// 选中科技
        /// </summary>
        /// <param name="selectId"></param>
        private void SelectSpecTech(long selectId)
        {
            this.m_nSelectId = selectId;

            TechnologyData kData = null;
            // A technology missing from TechnologyDic is shown as a new level-0 TechnologyData, so
            // technologies not yet learned still open the panel.
            if (TechnologyModel.Instance.TechnologyDic.ContainsKey(this.m_nSelectId))
                kData = TechnologyModel.Instance.TechnologyDic[this.m_nSelectId];
            else
                kData = new TechnologyData(this.m_nSelectId, 0);
            this.m_kInfo.UpdateData(kData);
        }


        /// <summary>
        /// 显示升级中情况
        /// </summary>
        private void ShowUpgradeState()
        {
            // With no upgrade running, the progress bar is hidden and no icon is loaded.
            if (TechnologyModel.Instance.CurUpgradeTechId == 0)
            {
                this.m_objUpgrading.SetActive(false);
                return;
            }
            this.m_objUpgrading.SetActive(true);
            TechnologyData kData = TechnologyModel.Instance.GetTechnologyData(TechnologyModel.Instance.CurUpgradeTechId);
            // The icon is reloaded only here, when the upgrade state is shown, and not on each
            // timer tick.
            image_UpgradingIcon.LoadImage(kData.Config.icon);
            this.UpdateUpgradeState();
        }

        /// <summary>
        /// 更新升级中情况
        /// </summary>
        private void UpdateUpgradeState()
        {
            this.m_txtUpgradingTime.text = TimeUtils.GetTimeDesc(TechnologyModel.Instance.GetUpgradeRemainTime());
            // The bar shows the elapsed share: 30 left of 120 gives 1 - 0.25 = 0.75; the float
            // cast on the total keeps the division fractional.
            this.m_sldUpgrading.value = 1 - TechnologyModel.Instance.GetUpgradeRemainTime() / (float)TechnologyModel.Instance.UpgradeSumNeedTime;
        }

        private void OnBtnShowInfoClick()
        {
            // The button does nothing when no upgrade is running; otherwise it opens the info
            // panel on the technology being upgraded.
            if (TechnologyModel.Instance.CurUpgradeTechId == 0)
            {
                return;
            }
            this.SelectSpecTech(TechnologyModel.Instance.CurUpgradeTechId);
        }

        private void CloseView()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.TechnologyTreeWindow, null);
        }

        protected override void OnDestroy()
        {
            // Removes the same three handlers and the timer registered in OnStart, so none of them
            // calls back into a destroyed window.
            AppMain.Instance.GlobalEvent.RemoveEvent(eNameUI.TechnologyView_Upgrade, OnReceiveUpdate);
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.ReachVipCanFreeSpeedTime, OnReceiveVipFreeReachUpdate);
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.OnResUpdate, UpdateGold);
            TimerManager.RemoveTimer(UpdateTimer);
            base.OnDestroy();
        }


        /// <summary>
        /// 专精列
        /// </summary>
        public class SpecColumn
        {
            public GameObject m_objItem;
            public List<SpecItem> m_kItemList = new List<SpecItem>();
            TechnologyTreeWindow m_parent;
            Transform m_objItemParent;
            GameObject m_objItemTemp;
            Transform lineImg;

            public SpecColumn(GameObject obj, TechnologyTreeWindow parent)
            {
                this.m_objItem = obj;
                this.m_parent = parent;
                m_objItemParent = UIUtils.GetChild(m_objItem, "Grid").transform;
                m_objItemTemp = UIUtils.GetChild(m_objItem, "Grid/Item");
                // The Grid/Item child stays hidden and serves as the template for item clones.
                m_objItemTemp.gameObject.SetActive(false);

                // lineImg is the connector fill; its parent is the connector background, whose
                // width is set for each column.
                lineImg = m_objItem.transform.Find("imageBg/imageLine");
            }

            /// <summary>
            /// 设置等级与对应的科技列表
            /// </summary>
            /// <param name="unlockLv"></param>
            /// <param name="idList"></param>
            public void UpdateData(int unlockLv, List<long> idList)
            {
                this.m_objItem.name = unlockLv.ToString();
                // Reused columns are reactivated here, since HideColumn may have disabled them.
                this.m_objItem.SetActive(true);
                //获取上前置科技链数量
                if (idList.Count > 0)
                {
                    // Connector layout depends only on the column's first technology; an empty id
                    // list leaves the connector as it was and hides every item.
                    TechnologyData tech = TechnologyModel.Instance.GetTechnologyData(idList[0]);
                    int[][] lastTechIds = tech.Config.lastTechIds;
                    // A connector is drawn only when that technology merges several predecessors
                    // or the column holds several technologies; otherwise its background is
                    // hidden.
                    if (lastTechIds.Length > 1 || idList.Count > 1)
                    {
                        //下一级科技链数量(根据上一级配置处理)
                        int[] nextTechIds = lastTechIds.Length == 0 ? new int[] { (int)idList[0] } : TechnologyModel.Instance.GetTechnologyData(lastTechIds[0][0]).Config.nextTechIds;
                        // nextTechIds holds the first technology's own id when it has no
                        // predecessor; otherwise it holds the successors of its first predecessor,
                        // that is, the siblings branching from it.
                        GridLayoutGroup grid = m_objItemParent.GetComponent<GridLayoutGroup>();
                        bool unLock = TechnologyModel.Instance.CheckTechUnlock((int)tech.Config.id);
                        // The width spans from the first to the last of n cells: (n - 1) ×
                        // (cellSize.x + spacing.x) + 11.6, so cells 100 wide with spacing 20 and
                        // three predecessors give 2 × 120 + 11.6 = 251.6.
                        if (lastTechIds.Length > 1)
                        {
                            lineImg.parent.gameObject.SetActive(true);
                            // The fill shows only when the column's first technology is unlocked.
                            lineImg.gameObject.SetActive(unLock);
                            (lineImg.parent as RectTransform).sizeDelta = new Vector2(grid.cellSize.x * (lastTechIds.Length - 1) + grid.spacing.x * (lastTechIds.Length - 1) + 11.6f, (lineImg.parent as RectTransform).sizeDelta.y);
                        }
                        else if (nextTechIds.Length > 1)
                        {
                            lineImg.parent.gameObject.SetActive(true);
                            lineImg.gameObject.SetActive(unLock);

                            (lineImg.parent as RectTransform).sizeDelta = new Vector2(grid.cellSize.x * (nextTechIds.Length - 1) + grid.spacing.x * (nextTechIds.Length - 1) + 11.6f, (lineImg.parent as RectTransform).sizeDelta.y);
                            // In the branching case, the fill is also hidden if any sibling is
                            // still locked.
                            for (int i = 0; i < nextTechIds.Length; i++)
                            {
                                if (!TechnologyModel.Instance.CheckTechUnlock(nextTechIds[i]))
                                {
                                    lineImg.gameObject.SetActive(false);
                                    break;
                                }
                            }
                        }
                        else
                            lineImg.parent.gameObject.SetActive(false);
                    }
                    else
                    {
                        lineImg.parent.gameObject.SetActive(false);
                    }
                }

                // Items are pooled like columns: cloned when the pool is short, refilled in place,
                // and hidden when surplus.
                for (int i = 0; i < idList.Count; i++)
                {
                    //アイテム自体生成
                    if (i >= this.m_kItemList.Count)
                    {
                        GameObject objNewItem = UIUtils.AddChild(this.m_objItemTemp, this.m_objItemParent);
                        SpecItem kItem = new SpecItem(objNewItem, m_parent);
                        this.m_kItemList.Add(kItem);
                    }
                    this.m_kItemList[i].UpdateData(idList[i]);
                }

                //多余物品隐藏
                for (int i = idList.Count; i < m_kItemList.Count; i++)
                {
                    this.m_kItemList[i].HideItem();
                }
            }

            public void HideColumn()
            {
                this.m_objItem.SetActive(false);
            }
        }

        /// <summary>
        /// 专精项
        /// </summary>
        public class SpecItem
        {
            AorRawImage icon;
            GameObject m_objItem;
            TechnologyTreeWindow m_parent;
            GameObject m_objCanUpgrade;
            Image LvBar;
            AorText text_lv;
            GameObject lastArrow;
            GameObject nextArrow;
            AorImage techLevelImg;

            public SpecItem(GameObject obj, TechnologyTreeWindow parent)
            {
                this.m_objItem = obj;
                this.m_parent = parent;

                icon = m_objItem.transform.Find("icon").GetComponent<AorRawImage>();
                m_objCanUpgrade = UIUtils.GetChild(this.m_objItem, "canUpgrade");
                techLevelImg = m_objItem.transform.Find("techLevelImg").GetComponent<AorImage>();
                lastArrow = m_objItem.transform.Find("startLineBg/startLine").gameObject;
                nextArrow = m_objItem.transform.Find("endlineBg/endline").gameObject;
                LvBar = m_objItem.transform.Find("slider_bg/slider_Img").GetComponent<Image>();
                text_lv = m_objItem.transform.Find("slider_bg/text_lv").GetComponent<AorText>();
            }

            public void UpdateData(long sid)
            {
                TechnologyData kData = null;
                if (TechnologyModel.Instance.TechnologyDic.ContainsKey(sid))
                    kData = TechnologyModel.Instance.TechnologyDic[sid];
                else
                    kData = new TechnologyData(sid, 0);
                // The bar fill is the level ratio, so level 3 of 10 gives 0.3; the float cast
                // avoids integer division.
                LvBar.fillAmount = (float)kData.Lv / kData.MaxLv;
                // This marker shows only on the item whose id matches the technology currently
                // being upgraded.
                this.m_objCanUpgrade.SetActive(sid == TechnologyModel.Instance.CurUpgradeTechId);

                bool tempunlock = TechnologyModel.Instance.CheckTechUnlock((int)sid);

                // The level text is purple when CheckTechUnlock fails, white when it passes and
                // the second check with (false, true) also passes, and red otherwise.
                text_lv.text = tempunlock ? TechnologyModel.Instance.CheckTechUnlock((int)sid, false, true) ? ColorTools.HandlerTextAddColor(Color.white, $"{kData.Lv}/{kData.MaxLv}") : ColorTools.HandlerTextAddColor(ColorTools.Color_NewRed, $"{kData.Lv}/{kData.MaxLv}") : ColorTools.HandlerTextAddColor(ColorTools.Color_NewPurple, $"{kData.Lv}/{kData.MaxLv}");

                // Locked technologies are grayed out together with all their children.
                GrayManager.SetGaryWithAllChildren(m_objItem.transform, !tempunlock);

                // The incoming arrow background appears whenever the technology has predecessors;
                // its fill appears only when this technology is unlocked.
                if (kData.Config.lastTechIds.Length != 0)
                {
                    lastArrow.transform.parent.gameObject.SetActive(true);
                    lastArrow.SetActive(tempunlock);
                }
                else
                    lastArrow.transform.parent.gameObject.SetActive(false);
                // The outgoing arrow fill starts visible and is hidden as soon as any successor is
                // found locked.
                if (kData.Config.nextTechIds.Length != 0)
                {
                    nextArrow.SetActive(true);
                    nextArrow.transform.parent.gameObject.SetActive(true);
                    for (int i = 0; i < kData.Config.nextTechIds.Length; i++)
                    {
                        bool nextTempUnlock = TechnologyModel.Instance.CheckTechUnlock(kData.Config.nextTechIds[i]);
                        if (!nextTempUnlock)
                        {
                            nextArrow.SetActive(false);
                            break;
                        }
                    }
                }
                else
                    nextArrow.transform.parent.gameObject.SetActive(false);

                // Reactivated here because HideItem may have disabled this pooled item.
                this.m_objItem.SetActive(true);
                this.icon.LoadImage(kData.Config.icon);
                // The type badge sprite is named TechType plus the config's technologyType, and it
                // is resized to its native size once loaded.
                techLevelImg.LoadImage("Atlas/TechnologyTreeWindowAtlas/TechnologyTreeWindowAtlas_RGB", "TechType" + kData.Config.technologyType,
                    image =>
                    {
                        image.SetNativeSize();
                    },
                    "Atlas/TechnologyTreeWindowAtlas/TechnologyTreeWindowRGBMat");


                AorButton kButton = this.m_objItem.GetComponent<AorButton>();
                // Listeners are cleared first because pooled items are refilled again and again;
                // the new closure captures this call's kData, so a click selects the technology
                // last shown here.
                kButton.onClick.RemoveAllListeners();
                kButton.onClick.AddListener(() =>
                {
                    this.m_parent.SelectSpecTech(kData.Sid);
                });
            }

            public void HideItem()
            {
                this.m_objItem.SetActive(false);
            }
        }
    }
}
