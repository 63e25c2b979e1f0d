/*
 * Drives a city-defence panel: it lists every defence type from the model's config dictionary,
 * lets the player select one and choose how many units to build with a slider or +/- buttons, and
 * shows the resource cost, build time and immediate-finish price. The outer class owns the widgets
 * and the shared selection state (m_nSelectId, mBuildingNumber, mMaxBuildingNumber), read together
 * with the CityDefenceModel singleton. List entries (SpecCityDefence) call back into
 * UpdateSelectItem, which refreshes the info panel (Instrument_Info), the cost rows and the
 * idle-or-upgrading view. The cost row prefab loads asynchronously in the constructor, and cost
 * rows are cloned from it, so they are only built once that load has completed. OnUpdate is called
 * from outside to advance the progress bar and the finish-now cost while a build runs.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using HonorFore.Asset;
using HonorCore.Misc;
using HonorCore.Config;
using HonorFore.App;

namespace GameLib
{
    public class CityDefence_Instrument
    {
        /// <summary>
        /// Root of this panel; UpdateList activates it and Hide deactivates it.
        /// </summary>
        private GameObject m_objWgt;
        /// <summary>
        /// Owning window, used to load the cost prefab and as the parent transform of the help
        /// popup.
        /// </summary>
        private CityDefenceWindow m_parent;

        /// <summary>
        /// Hidden template that each list entry is cloned from.
        /// </summary>
        private GameObject m_objTempPref;
        private GridLayoutGroup m_gridPrefParent;

        // 装置信息
        private GameObject m_objInfo;
        private Instrument_Info m_kInfo;

        // 未升级状态
        private GameObject m_objFree; // 免费(空闲状态)
        private AorButton m_btnUpgradeNow_Free;  // 立即升级免费
        private Text m_txtBtnUpgradeNow_Free;   //时间为0时描述
        private Text m_txtUpgradeNow_Free;      // 立即升级免费
        private AorButton m_btnUpgrade;          // 升级
        private Text m_txtBtnUpgrade;            //正常升级描述
        private Text m_txtUpgate_Time;          // 升级
        private AorImage m_imgUpgradingNow;      // 升级中...
        private Slider mSlider;
        private Text mText;
        private AorButton mAddBtn;
        private AorButton mRemBtn;

        /// <summary>
        /// Upper bound for the slider and the add button, computed in SetBuildingCount from the
        /// remaining capacity and the per-build cap.
        /// </summary>
        private int mMaxBuildingNumber;
        /// <summary>
        /// Chosen build count; it feeds the cost rows, the time and price texts, and the upgrade
        /// requests.
        /// </summary>
        private int mBuildingNumber = 0;
        /// <summary>
        /// cost1 holds the two fixed ResCostItem entries; cost2 holds the pooled per-resource rows
        /// built in UpdateRes.
        /// </summary>
        private Transform costResGrid1;
        private Transform costResGrid2;

        /// <summary>
        /// Shows the build-queue hint; it stays null until the prefab load in InitLoadCostItem has
        /// finished.
        /// </summary>
        private ResCostItem upgradeCostItem;
        private ResCostItem needLvCostItem;

        private GameObject m_objUpgrading; // 升级状态
        private GameObject m_objCostFab;
        private GameObject m_CostPanel;
        private AorButton m_btnUpgradeNow_NotFree;       // 立即升级(有coindown时间) 
        private AorButton m_btnUpgradeNow_ItemSpeed;//道具加速
        private Text m_btnUpgradeNow_NotFreeBtnWriting;
        private Text m_txtUpgradeNow_NotFree;          // 立即升级(有coindown时间)
        private AorButton m_btnCancel;                  // 取消
        private Slider m_sldTime;                       // 升级进度条
        private Text m_txtCurTime;                      // 升级时间
        /// <summary>
        /// Config of the type being built, resolved lazily in OnUpdate.
        /// </summary>
        private CityDefenceConfig config;
        /// <summary>
        /// Pooled list entries, index-aligned with m_nDataList; the pool only grows, and surplus
        /// entries are hidden.
        /// </summary>
        List<SpecCityDefence> m_kTechList = new List<SpecCityDefence>();
        /// <summary>
        /// Pooled cost rows under cost2, reused by index across refreshes.
        /// </summary>
        List<ResCostItem> m_kCostList = new List<ResCostItem>();

        /// <summary>
        /// Snapshot of the model's BaseDataDic values taken in the constructor; list order follows
        /// that dictionary's enumeration.
        /// </summary>
        private List<CityDefenceConfig> m_nDataList = new List<CityDefenceConfig>();
        /// <summary>
        /// Selected type id; 0 means none, and UpdateList replaces 0 with the first listed type.
        /// </summary>
        private long m_nSelectId = 0;
        /// <summary>
        /// Star of the selected type, 0 when the player has no data for it; it picks between the
        /// first-build and the upgrade button texts.
        /// </summary>
        private int m_nSelectStar = 0;
        private float mOneOffice;
        /// <summary>
        /// Name of the type currently being built, or empty when nothing is building.
        /// </summary>
        private string m_nCurUpName = "";
        private GameObject m_UpTips;

        private CityDefenceModel m_kModel;
        private SociatyAllyHelpInfo info;

        //提示显示状态
        private const float mHasItemCanclePos = -160f;
        private const float mHasItemItemSpeedPos = 20.1f;
        private const float mHasItemRmbSpeedPos = 173.4f;
        private const float mNoItemCanclePos = -110;
        private const float mNoItemRmbSpeedPos = 118f;
        //帮助信息
        private AorButton mAllyinfoBtn;
        private Text m_TextUpgradeNow;

        /// <summary>
        /// Finds each child widget by its hierarchy path, wires the button and slider listeners,
        /// and snapshots the config list; a missing path would fail at the first use of that
        /// widget.
        /// </summary>
        public CityDefence_Instrument(GameObject obj, CityDefenceWindow parent)
        {
            m_objWgt = obj;
            m_parent = parent;
            m_gridPrefParent = UIUtils.GetChild<GridLayoutGroup>(m_objWgt, "ListPanel/ScrollList/Panel");

            // 升级
            m_objFree = UIUtils.GetChild(m_objWgt, "Free");
            m_btnUpgradeNow_Free = UIUtils.GetChild<AorButton>(m_objFree, "rightBtn/rightBtn");
            m_btnUpgradeNow_Free.onClick.AddListener(OnBtnUpgradeImmeditalyClick);
            m_btnUpgrade = UIUtils.GetChild<AorButton>(m_objFree, "leftBtn/leftBtn");
            m_btnUpgrade.onClick.AddListener(OnBtnUpgradeClick);

            m_txtUpgradeNow_Free = UIUtils.GetChild<Text>(m_objFree, "rightBtn/Cost");
            m_txtBtnUpgradeNow_Free = UIUtils.GetChild<Text>(m_objFree, "rightBtn/rightBtn/Desc");
            m_txtUpgate_Time = UIUtils.GetChild<Text>(m_objFree, "leftBtn/Cost");
            m_txtBtnUpgrade = UIUtils.GetChild<Text>(m_objFree, "leftBtn/leftBtn/Desc");
            costResGrid1 = m_objWgt.transform.Find("costPanel/Panel/view/content/cost1");
            costResGrid2 = m_objWgt.transform.Find("costPanel/Panel/view/content/cost2");
            m_UpTips = UIUtils.GetChild(m_objWgt, "costPanel/uping");
            m_CostPanel = UIUtils.GetChild(m_objWgt, "costPanel/Panel");
            mSlider = UIUtils.GetChild<Slider>(m_objFree, "num_Sld/Slider");
            // Keeps slider values integral, so the float-to-int cast in OnSliderBuildingCount
            // loses nothing.
            mSlider.wholeNumbers = true;
            mText = UIUtils.GetChild<Text>(m_objFree, "num_Sld/Num");
            mAddBtn = UIUtils.GetChild<AorButton>(m_objFree, "num_Sld/Btn_Add");
            mRemBtn = UIUtils.GetChild<AorButton>(m_objFree, "num_Sld/Btn_Sub");
          
            // 升级中...
             m_objUpgrading = UIUtils.GetChild(m_objWgt, "Upgrading");
            m_btnUpgradeNow_NotFree = UIUtils.GetChild<AorButton>(m_objUpgrading, "BtnPanel/Btn_UpgradeImmediate/rightBtn");               
            m_btnUpgradeNow_NotFree.onClick.AddListener(OnBtnUpgradeImmediatelyCurTechClick);               
            m_btnUpgradeNow_ItemSpeed = UIUtils.GetChild<AorButton>(m_objUpgrading, "BtnPanel/Btn_ItemUpgradeSpeed/leftBtn");          
            m_btnUpgradeNow_ItemSpeed.onClick.AddListener(OnBtnUpgradeItemSpeedItem);     
            m_btnCancel = UIUtils.GetChild<AorButton>(m_objUpgrading, "Sld_Progress/Btn_Cancel/leftBtn");
            m_btnUpgradeNow_NotFreeBtnWriting = UIUtils.GetChild<Text>(m_objUpgrading, "BtnPanel/Btn_UpgradeImmediate/rightBtn/Desc");              
            m_btnCancel.onClick.AddListener(OnBtnCancelClick);    
            m_txtUpgradeNow_NotFree = UIUtils.GetChild<Text>(m_objUpgrading, "BtnPanel/Btn_UpgradeImmediate/Cost");
                m_sldTime= UIUtils.GetChild<Slider>(m_objUpgrading, "Sld_Progress");
            m_txtCurTime = UIUtils.GetChild<Text>(m_objUpgrading, "Sld_Progress/Txt_Time");

             m_TextUpgradeNow = UIUtils.GetChild<Text>(m_objUpgrading, "count");

            // 装置信息
             m_objInfo = UIUtils.GetChild(m_objWgt, "ItemInfoPanel");
            m_kInfo = new Instrument_Info(m_objInfo);

            // 模板
            m_objTempPref = UIUtils.GetChild(m_objWgt, "ListPanel/Item");
            // The template stays inactive; clones are turned on by SpecCityDefence.UpdateData.
            m_objTempPref.SetActive(false);

            mAllyinfoBtn= UIUtils.GetChild<AorButton>(m_objWgt, "AllyinfoBtn");


            m_kModel = CityDefenceModel.Instance;
            m_nDataList = new List<CityDefenceConfig>(m_kModel.BaseDataDic.Values);

            // Wired only after every widget above has been found, because the handlers touch
            // mText, mSlider and the cost grids.
            mSlider.onValueChanged.AddListener(OnSliderBuildingCount);
            mAddBtn.onClick.AddListener(AddBtnClick);
            mRemBtn.onClick.AddListener(RemoveBtnClick);
            mAllyinfoBtn.onClick.AddListener(AllyHelpInfoClick);

            InitLoadCostItem();
        }
        /// <summary>
        /// Loads the ResCostItem prefab through the parent window; the callback keeps the prefab
        /// for later cloning and places two items under cost1, with the second kept hidden.
        /// </summary>
        void InitLoadCostItem()
        {
            m_parent.AorLoadObj("CommRes/Common/Items/ResCostItem", (item) =>
            {
                if (this == null)
                {
                    return;
                }
                // Every later cost row in UpdateRes is cloned from this prefab.
                m_objCostFab = item as GameObject;
                m_objCostFab.SetActive(false);
               upgradeCostItem = UIUtils.AddChild(m_objCostFab, costResGrid1).GetComponent<ResCostItem>();
                needLvCostItem = UIUtils.AddChild(m_objCostFab, costResGrid1).GetComponent<ResCostItem>();
                needLvCostItem.gameObject.SetActive(false);
            }, ELoadType.Default);
        }

        /// <summary>
        /// Refreshes the upgrading view's progress bar, remaining time and finish-now price; it
        /// does nothing while no type is being built.
        /// </summary>
        public void OnUpdate()
        {
            if (config == null)
            {
                // Looked up only while config is null, so once found it stays cached for later
                // calls.
                config = ConfigManager.Instance.GetConfigFromDic<CityDefenceConfig>(m_kModel.CurUpgradeId);
            }
            if (config == null || !m_kModel.CityDefenceDic.ContainsKey(m_kModel.CurUpgradeId))
            {
                return;
            }
            // unitTime is the build time of one unit, curTime is the time already spent on the current
            // unit, and progress is the progress fraction. For example, with 60 per unit and 15 elapsed,
            // progress is 0.25 and 45 is shown as remaining.
            int unitTime = m_kModel.GetUpgradeNeedTime(m_nSelectId, 1);
            int curTime = (int)m_kModel.GetUpgradeMTime(unitTime);
            float progress = (float)curTime / (float)unitTime;
            // An elapsed time of 0 marks the start of a unit, so the info panel is refreshed to
            // show the updated counts.
            if (curTime == 0 && m_kModel.CityDefenceDic.ContainsKey(m_nSelectId))
            {
                m_kInfo.UpdateData(m_kModel.CityDefenceDic[m_nSelectId]);
            }
            // curTime is reused from here on to hold the remaining seconds rather than the elapsed
            // ones.
            curTime = unitTime - curTime;
            m_sldTime.value = progress;
            m_txtCurTime.text = TimeUtils.GetTimeDesc(curTime,3);

            // The finish-now price covers every unit still queued, not only the current one.
            // Example: unitTime 60, BuildingCount 5, BuildingNumber 2 gives need_Time 180; with 15
            // elapsed, tarTime is 165, which is then converted to a price.
            if (m_kModel.CurUpgradeId != 0 && m_kModel.CurUpgradeId == m_nSelectId)
            {
                CityDefenceData data = m_kModel.CityDefenceDic[m_nSelectId];
                int need_Time = unitTime *(data.BuildingCount-data.BuildingNumber);
                int tarTime = need_Time - (int)m_kModel.GetUpgradeMTime(unitTime);
                //升级立即使用需要的元宝
                int cost = GameUtils.GetTimeAndResChangeRmb(tarTime);
                m_txtUpgradeNow_NotFree.gameObject.SetActive(true);
                m_btnUpgradeNow_NotFreeBtnWriting.text = Lang.Get("Common_RMBSpeed");
                m_txtUpgradeNow_NotFree.text = cost.ToString();
                // Blue when the bag holds at least cost of item 90101, red otherwise.
                m_txtUpgradeNow_NotFree.color = BagManager.Inst.CheckItemCountEnough(90101L, cost, false) ? ColorTools.LabelColor_Blue : ColorTools.LabelColor_Red;
            }
            else
            {
                // When the selected type is not the one building, only the queue hint is
                // refreshed: count 1 and a false flag while another type occupies the queue, 0 and
                // true when the queue is free.
                upgradeCostItem.InitWritingAndHint(Lang.Get("CityDefence_Queue", m_kModel.CurUpgradeId != 0 ? 1 : 0), m_kModel.CurUpgradeId == 0);
            }
        }

        /// <summary>
        /// Shows the panel, makes sure one entry exists per config (reusing pooled ones), hides any
        /// surplus, then resolves and applies the selection.
        /// </summary>
        public void UpdateList()
        {
            m_objWgt.SetActive(true);

            for (int i = 0; i < m_nDataList.Count; i++)
            {
                // Creates an entry only when the pool is shorter than the data, so repeated calls
                // do not duplicate items.
                if (m_kTechList.Count <= i)
                {
                    var go = UIUtils.AddChild(m_objTempPref, m_gridPrefParent.transform);
                    var spec = new SpecCityDefence(go, this);
                    m_kTechList.Add(spec);
                }

                RefreshItem(m_kTechList[i], i);
            }

            for (int i = m_nDataList.Count; i < m_kTechList.Count; i++)
            {
                m_kTechList[i].HideItem();
            }

            // A preselected id from the model overrides the current selection; it is cleared below
            // so that it applies only once.
            if (m_kModel.PreSelectID != 0)
            {
                m_nSelectId = m_kModel.PreSelectID;
            }
            if (m_nSelectId == 0)
            {
                // Throws when the config list is empty.
                m_nSelectId = m_nDataList[0].id;
            }
            UpdateSelectItem(m_nSelectId);
            m_kModel.PreSelectID = 0;
        }

        public void Hide()
        {
            m_objWgt.SetActive(false);
        }

        /// <summary>
        /// Fills one list entry; the selection flag uses m_nSelectId as it stands now, which
        /// UpdateList resolves only after this loop, but UpdateSelectItem then resets every mask.
        /// </summary>
        private void RefreshItem(SpecCityDefence pref, int index)
        {
            long sid = 0;
            sid = m_nDataList[index].id;

            // Types with player data are refreshed from that data. Any other item is filled from
            // its config.
            if (m_kModel.CityDefenceDic.ContainsKey(sid))
            {
                CityDefenceData data = m_kModel.CityDefenceDic[sid];
                pref.UpdateData(data, sid == m_nSelectId);
            }
            else
            {
                pref.UpdateData(m_nDataList[index], sid == m_nSelectId);
            }
        }

        /// <summary>
        /// Takes the id from the clicked object's name; int.Parse throws FormatException for a
        /// non-numeric name.
        /// </summary>
        private void OnItemClick(GameObject o, PointerEventData P)
        {
            m_nSelectId = int.Parse(o.name);
            UpdateSelectItem(m_nSelectId);
        }

        /// <summary>
        /// Applies a selection: it updates the masks on every entry, the counts, the info panel,
        /// the costs and the idle-or-upgrading view.
        /// </summary>
        private void UpdateSelectItem(long SelectId)
        {
            m_nSelectId = SelectId;

            for (int i = 0; i < m_kTechList.Count; i++)
            {
                m_kTechList[i].SetSelectMask(m_kTechList[i].m_nSid == m_nSelectId);
            }
            if (m_kModel.CityDefenceDic.ContainsKey(m_nSelectId))
            {
                CityDefenceData data = m_kModel.CityDefenceDic[m_nSelectId];
                // SetBuildingCount already runs UpdateBuildingCount, which runs UpdateRes and
                // UpdateUpgradeState, but at that point m_nSelectStar still holds the previous
                // type's star; the calls below redo both with the new star.
                SetBuildingCount(data);
                m_kInfo.UpdateData(data);
                UpdateRes(data.Sid, mBuildingNumber);
                m_nSelectStar = data.Star;
            }
            else
            {
                // Types without player data fall back to their config, with a count of 0 and the
                // count controls disabled.
                CityDefenceConfig config = m_kModel.GetConfig(m_nSelectId);
                m_kInfo.UpdateData(config);
                UpdateRes(config.id, 0);
                SetBuildingCount(null);
                m_nSelectStar = 0;
            }
            UpdateUpgradeState(SelectId);
        }
   
        /// <summary>
        /// Re-evaluates the idle-or-upgrading view for the current selection, for callers outside
        /// this class.
        /// </summary>
        public void Refresh()
        {
            UpdateUpgradeState(m_nSelectId);
        }

        private void UpdateUpgradeState(long SelectId)
        {
            //把升级状态放入本地服务器
            UpdateUpgradingStateInLocalServer(SelectId);
        }

        /// <summary>
        /// Shows the upgrading view when the selected type is the one being built, otherwise the
        /// idle view with its costs and button texts.
        /// </summary>
        private void UpdateUpgradingStateInLocalServer(long SelectId)
        {
            if (m_kModel.CurUpgradeId != 0)
            {
                CityDefenceConfig cityDefenceHData = m_kModel.GetConfig(m_kModel.CurUpgradeId);
                m_nCurUpName = cityDefenceHData.name;
            }
            else
            {
                m_nCurUpName = "";
            }

            if (m_kModel.CurUpgradeId != 0 && m_kModel.CurUpgradeId == m_nSelectId)
            {
                m_objFree.SetActive(false);

                CityDefenceData data = m_kModel.CityDefenceDic[m_nSelectId];
                // Holds the build time of one unit, the same value OnUpdate calls unitTime.
                int sumStar = m_kModel.GetUpgradeNeedTime(m_nSelectId, 1);

                
               
                int timewRate = m_kModel.UpgradeSumNeedTime / sumStar;
                // Progress count shown as built/total for the running batch, e.g. "2/5".
                m_TextUpgradeNow.text = data.BuildingNumber + "/" + data.BuildingCount;

          
                // Remaining time of the current unit, drawn immediately so the text is correct
                // before OnUpdate next runs.
                int tarTime = sumStar - (int)m_kModel.GetUpgradeMTime(sumStar);
                m_txtCurTime.text = TimeUtils.GetTimeDesc(tarTime,3);
                m_objUpgrading.SetActive(true);
                m_UpTips.SetActive(true);
                m_CostPanel.SetActive(false);
              
                m_objFree.SetActive(false);
            }
            else
            {
                m_objFree.SetActive(true);
                m_CostPanel.SetActive(true);
                m_objUpgrading.SetActive(false);
                m_UpTips.SetActive(false);
                //立即升级消耗
                int cost = m_kModel.GetUpgradeImmediatelyCost(m_nSelectId, mBuildingNumber);         
              m_txtUpgradeNow_Free.text = cost.ToString();
                m_txtUpgradeNow_Free.color = BagManager.Inst.CheckItemCountEnough(90101L, cost, false) ? ColorTools.LabelColor_Blue : ColorTools.LabelColor_Red;

                //需要时间
                int needTime = m_kModel.GetUpgradeNeedTime(m_nSelectId,mBuildingNumber);
                m_txtUpgate_Time.text = TimeUtils.GetTimeDesc(needTime,3);
                CityDefenceConfig cd = m_kModel.GetConfig(m_nSelectId);
                m_btnUpgradeNow_Free.gameObject.SetActive(true);
                m_btnUpgrade.gameObject.SetActive(true);
   
                // Star 0 means the type has never been built, so the first-build texts are used;
                // otherwise the upgrade texts.
                if (m_nSelectStar == 0)
                {
                    m_txtBtnUpgrade.text = Lang.Get("CityDefence_Btn_Upgrade_1");                 
                    m_txtBtnUpgradeNow_Free.text = Lang.Get("CityDefence_Btn_UpgradeImmediate_1");
                    
                }
                else 
                {
                    m_txtBtnUpgrade.text = Lang.Get("CityDefence_Btn_Upgrade_2");                  
                    m_txtBtnUpgradeNow_Free.text = Lang.Get("CityDefence_Btn_UpgradeImmediate_2");
                }
                upgradeCostItem.InitWritingAndHint(Lang.Get("CityDefence_Queue", m_kModel.CurUpgradeId != 0 ? 1 : 0), m_kModel.CurUpgradeId == 0);
            }
        }

        /// <summary>
        /// Setting mSlider.value inside UpdateBuildingCount raises this event again; the equality
        /// check ends that loop.
        /// </summary>
        public void OnSliderBuildingCount(float value)
        {
            if (mBuildingNumber == value)
            {
                return;
            }
            UpdateBuildingCount((int)value);
        }
        /// <summary>
        /// Clamps the requested count and pushes it to the slider, the cost rows, the time and
        /// price texts, the label and the +/- buttons. Example: with a max of 3, a value of 5
        /// becomes 3, shown as "3/3", and add is greyed.
        /// </summary>
        public void UpdateBuildingCount(int value)
        {
            value = Mathf.Clamp(value, 0, mMaxBuildingNumber);
            mBuildingNumber = value;
            mSlider.value = value;
            // The selected id must have an entry in CityDefenceDic here, because the indexer is
            // used directly.
            CityDefenceData data = m_kModel.CityDefenceDic[m_nSelectId];
            UpdateRes(data.Sid, mBuildingNumber);
            UpdateUpgradeState(m_nSelectId);
            mText.text = mBuildingNumber + "/" + mMaxBuildingNumber;
            // Remove is greyed at 0 and add at the maximum; SetChangeCountBtnState also blocks
            // clicks on them.
            UIUtils.SetButtonGray(mRemBtn, mBuildingNumber < 1);
            UIUtils.SetButtonGray(mAddBtn, mBuildingNumber >= mMaxBuildingNumber);
            SetChangeCountBtnState(mBuildingNumber);
        }
        private void SetChangeCountBtnState(int count)
        {
            mAddBtn.interactable = count < mMaxBuildingNumber;
            mRemBtn.interactable = count > 0;
        }
        /// <summary>
        /// Each row of GetUpgradeCost is read as [item id, amount], and the amount is cast to int;
        /// a null result counts as zero rows.
        /// </summary>
        private void UpdateRes(long sid, int num)
        {
            long[][] ret = m_kModel.GetUpgradeCost(sid, num);
            int rowCount = 0;
            if (ret != null)
            {
                rowCount = ret.Length;
            }
            for (int i = 0; i < rowCount; i++)
            {
                if (m_kCostList.Count <= i)
                {                   
                        // Cloned without a parent, then attached with worldPositionStays false so
                        // the row keeps its local layout inside cost2.
                        ResCostItem costItem = UIUtils.AddChild(m_objCostFab, null).GetComponent<ResCostItem>();
                         costItem.transform.SetParent(costResGrid2,false);

                    m_kCostList.Add(costItem);
                }
                ItemData kItemData = ItemData.GetNewItemData(ret[i][0], null, (int)(ret[i][1]));
                m_kCostList[i].InitCostData(kItemData, true);
            }
            for (int i = rowCount; i < m_kCostList.Count; i++)
            {
                m_kCostList[i].gameObject.SetActive(false);
            }

            // Hides the whole cost2 container when the count needs no resources.
            costResGrid2.parent.gameObject.SetActive(rowCount > 0);
        }
        private void UpdateBuilding(CityDefenceConfig data,int lv)
        {
           
        }
        /// <summary>
        /// Sets the count range and the default count for a type. Example: MaxCount 10, Count 4 and
        /// MaxBuildCount 5 give lastCount 6, capped to a max of 5; if resources allow 3, the
        /// default count is 3.
        /// </summary>
        public void SetBuildingCount(CityDefenceData data)
        {
            if (data == null)
            {
                mText.text = "0/0";
                mBuildingNumber = 0;

                // With no data, the count is forced to 0 and every count control is locked.
                mSlider.interactable = false;
                mAddBtn.interactable = false;
                mRemBtn.interactable = false;
                return;
            }
            // Enabled first; UpdateBuildingCount then disables whichever button sits at a bound.
            mSlider.interactable = true;
            mAddBtn.interactable = true;
            mRemBtn.interactable = true;

            int lastCount = data.MaxCount - data.Count;
            mMaxBuildingNumber = lastCount > data.MaxBuildCount ? data.MaxBuildCount : lastCount;
            int buildCount = mMaxBuildingNumber;
            //开局时资源点最大可建造数量
            int resourceNum = m_kModel.GetResourceCanBuildNumber(data.Sid);
            mBuildingNumber = buildCount < resourceNum ? buildCount : resourceNum;

            // The slider range is set before UpdateBuildingCount assigns its value, so that value
            // is not clamped against the previous type's range; the max is at least 1, so the
            // range is never empty when the cap is 0.
            mSlider.maxValue = mMaxBuildingNumber < 1 ? 1 : mMaxBuildingNumber;
            mSlider.minValue = 0;
            UpdateBuildingCount(mBuildingNumber);
            mText.text = mBuildingNumber + "/" + mMaxBuildingNumber;
        }

        /// <summary>
        /// 建造数量按钮
        /// </summary>
        private void AddBtnClick()
        {
            GameAudioManager.Inst.PlayAudioByID(103);
            // Capped here and clamped again in UpdateBuildingCount.
            mBuildingNumber++;
            if (mBuildingNumber > mMaxBuildingNumber)
            {
                mBuildingNumber = mMaxBuildingNumber;
            }
            UpdateBuildingCount(mBuildingNumber);

        }

        /// <summary>
        /// Lowers the build count by one, down to a floor of 0, then refreshes as for the add
        /// button.
        /// </summary>
        private void RemoveBtnClick()
        {
            GameAudioManager.Inst.PlayAudioByID(103);
            mBuildingNumber--;
            if (mBuildingNumber < 0)
            {
                mBuildingNumber = 0;
            }
            UpdateBuildingCount(mBuildingNumber);

        }

        // 联盟帮助说明
        private void AllyHelpInfoClick()
        {
            string tittle = Lang.Get("CityDefence_HelpTittle");
            string content = Lang.Get("CityDefence_HelpContent");
            if (info == null)
            {
                ResourceTool.CreatObj("TSUprefabs/SociatySystemView/SociatyAllyHelpInfo", delegate (GameObject obj)
                {
                    obj.transform.SetParent(m_parent.gameObject.transform, false);
                    info = obj.GetComponent<SociatyAllyHelpInfo>();
                    info.InitDataWithPanelPos(tittle, content, new Vector3(423.9f, 160.8f));
                }, ELoadType.Default, true);
            }
            else
            {
                info.gameObject.SetActive(true);
            }
        }

        // 按钮响应
        private void OnBtnUpgradeImmeditalyClick()
        {
            // Requests an immediate build of the selected count; the sound in the callback depends
            // on whether the type id is 1.
            m_kModel.SendUpgradeImmediately(m_nSelectId,mBuildingNumber, () =>
            {
                GameAudioManager.Inst.PlayAudioByID(m_nSelectId == 1L ? 10032 : 10033);
            });
        }

        private void OnBtnUpgradeClick()
        {
            // Requests a timed build; the callback calls OnUpdate so the progress view fills at
            // once, then plays the same sounds as the finish-now request.
            m_kModel.SendUpgrade(m_nSelectId, mBuildingNumber, () =>
            {
                OnUpdate();
                GameAudioManager.Inst.PlayAudioByID(m_nSelectId == 1L ? 10032 : 10033);
            });
        }

        private void OnBtnUpgradeImmediatelyCurTechClick()
        {
            // The confirmation shows the price text OnUpdate last wrote; confirming sends a finish
            // request without parameters.
            GameUtils.UseRmbTips(Lang.Get("Tip_CostRmbSpeedUp2", m_txtUpgradeNow_NotFree.text, Lang.Get("Armament_Btn_Upgrade_2")), Lang.Get("Common_Title"), "", (objs) =>
            {
                m_kModel.SendGoldUpgradeFinish();
            });
        }

        private void OnBtnUpgradeItemSpeedItem()
        {
            // Hands off to the guide for speeding up the defensive wall building queue.
            FunctionGuide.Instance.GuideBuildingQueueSpeed(BuildingSID.DefensiveWall, BuildingSpeedOnType.BuildingFunction);
        }

        private void OnBtnCancelClick()
        {
            // Requests cancellation of the running build; the view updates only when Refresh or
            // UpdateSelectItem runs next.
            m_kModel.SendCancelUpgrade();
        }
        private void OnBtnBuildingReqClick()
        {
            // Hands off to the guide for upgrading the defensive wall building.
            FunctionGuide.Instance.GuideBuildingUpgrade(BuildingSID.DefensiveWall);
        }
        // 装置信息
        public class Instrument_Info
        {
            /// <summary>
            /// Instrument_Info draws the name and a dynamic list of rows cloned from Attr_1 under
            /// Info/Grid; m_gridInfo and m_AttrRoot point at the same node.
            /// </summary>
            private GameObject m_objWgt;

            private GameObject m_gridInfo;
            private Text m_txtName;

            //装置因为是动态组建的,不用管有几条属性,只需要把策划配置的属性写到列表里面
            private GameObject m_AttrPrefab;
            private Transform m_AttrRoot;

            public Instrument_Info(GameObject obj)
            {
                m_objWgt = obj;

                m_gridInfo = UIUtils.GetChild(m_objWgt, "Info/Grid");
                m_txtName = UIUtils.GetChild<Text>(m_objWgt, "Txt_Name");

                //动态添加属性信息
                m_AttrPrefab = UIUtils.GetChild(m_objWgt, "Info/Attr_1");
                m_AttrRoot = UIUtils.GetChild<Transform>(m_objWgt, "Info/Grid");
            }


            /// <summary>
            /// UpdateAttrList clears and rebuilds the attribute rows; the count and lineup rows are
            /// then appended after them, so they stay until the next refresh clears the grid.
            /// </summary>
            public void UpdateData(CityDefenceData data)
            {
                m_txtName.text = data.BaseData.name;
                UpdateAttrList(data.BaseData, data.Star);
                GameObject attrRow = UIUtils.AddChild(m_AttrPrefab);
                attrRow.transform.SetParent(m_AttrRoot, false);
                attrRow.SetActive(true);
                attrRow.transform.GetComponentInChildren<AorText>().text = Lang.Get("CityDefence_Tip10", data.Count + " / " + data.MaxCount);
               attrRow = UIUtils.AddChild(m_AttrPrefab);
                attrRow.transform.SetParent(m_AttrRoot, false);
                attrRow.SetActive(true);
                attrRow.transform.GetComponentInChildren<AorText>().text = Lang.Get("CityDefence_Tip11", data.AddLineupCount);
            }
            /// <summary>
            /// Same layout for a type without player data, with star 0 and zero values in the count
            /// and lineup rows.
            /// </summary>
            public void UpdateData(CityDefenceConfig data)
            {
                m_txtName.text = data.name;
                UpdateAttrList(data, 0);
                GameObject attrRow = UIUtils.AddChild(m_AttrPrefab);
                attrRow.transform.SetParent(m_AttrRoot, false);
                attrRow.SetActive(true);
                attrRow.transform.GetComponentInChildren<AorText>().text = Lang.Get("CityDefence_Tip10", "0/0");
                attrRow = UIUtils.AddChild(m_AttrPrefab);
                attrRow.transform.SetParent(m_AttrRoot, false);
                attrRow.SetActive(true);
                attrRow.transform.GetComponentInChildren<AorText>().text = Lang.Get("CityDefence_Tip11", 0);
            }
            /// <summary>
            /// 动态创建属性
            /// </summary>
            private void UpdateAttrList(CityDefenceConfig config,int curStar)
            {
                // Only each pair's Key is shown, with the localized "hp" text inside it replaced
                // by the Team_76 text for id 1 and by Team_77 otherwise.
                List<KeyValuePair<string, string>> list = CityDefenceModel.Instance.GetAttrDesc(config, curStar);
                // Cleared first so that repeated refreshes do not pile up rows.
                UIUtils.ClearChildren(m_AttrRoot);
                GameObject attrRow = null;
                string hp = Lang.Get("hp");
                for (int i = 0; i < list.Count; i++)
                {
                   attrRow = UIUtils.AddChild(m_AttrPrefab);
                    attrRow.transform.SetParent(m_AttrRoot, false);
                    attrRow.SetActive(true);
                    attrRow.transform.GetComponentInChildren<AorText>().text =list[i].Key.Replace(hp, Lang.Get(config.id == 1L ? "Team_76" : "Team_77")) ;
                }
            }

            /// <summary>
            /// Wraps a row with an "Origin" text; Update shows the row and writes only originAttr
            /// into it.
            /// </summary>
            private class SpecAttrItem
            {
                private GameObject m_objItem;

                private Text m_txtOrigin;

                public SpecAttrItem(GameObject obj)
                {
                    m_objItem = obj;

                    m_txtOrigin = UIUtils.GetChild<Text>(obj, "Origin");
                }

                public void Update(string originAttr, string newAttr)
                {
                    m_objItem.SetActive(true);
                    m_txtOrigin.text = originAttr;
                }

                public void Hide()
                {
                    m_objItem.SetActive(false);
                }
            }
        }

        /// <summary>
        /// SpecCityDefence is one list entry with a selected and an unselected icon and a click
        /// that selects its type in the parent.
        /// </summary>
        private class SpecCityDefence
        {
            /// <summary>
            /// Icons load from this folder: UiIcon for the selected state and "Un" + UiIcon for the
            /// unselected state.
            /// </summary>
            public const string Icon_Path = "Texture/CityDefenceWindowTexture/";

            private GameObject m_objItem;
            private CityDefence_Instrument m_parent;
            private AorRawImage m_SelectIcon = null;
            private AorRawImage m_UnSelectIcon = null;
            private AorButton m_Btn = null;
            private AorImage m_imgRank;
            private GameObject m_objUpgrading;
            private Text m_txtUpgrading;

            private RedPointPref mRedPointPref;
            private AorText m_Count;

            /// <summary>
            /// Public so the parent can compare it with the selection; HideItem resets it to 0 so a
            /// hidden entry no longer matches a real id.
            /// </summary>
            public long m_nSid = 0;
            private int m_nStar = 0;

            public SpecCityDefence(GameObject obj, CityDefence_Instrument parent)
            {
                m_objItem = obj;
                m_parent = parent;
                m_SelectIcon = UIUtils.GetChild<AorRawImage>(m_objItem, "ItemPref/select");
                m_UnSelectIcon = UIUtils.GetChild<AorRawImage>(m_objItem, "ItemPref/Unselect");
                // The button sits on the unselected icon, which is inactive while the entry is
                // selected, so only unselected entries take clicks.
                m_Btn = m_UnSelectIcon.GetComponent<AorButton>();

                m_imgRank = UIUtils.GetChild<AorImage>(m_objItem, "Img_Rank");

                m_objUpgrading = UIUtils.GetChild(m_objItem, "Img_Upgrading");
                m_txtUpgrading = UIUtils.GetChild<Text>(m_objItem, "Img_Upgrading/Txt_State");

               mRedPointPref = UIUtils.GetChild<RedPointPref>(m_objItem, "RedPointPref");
                m_Btn.onClick.AddListener(OnItemClick);
              m_Count = UIUtils.GetChild<AorText>(m_objItem, "ItemPref/Count");
            }

            /// <summary>
            /// Unlike the config overload, this one also ties the red point to the type's Sid.
            /// </summary>
            public void UpdateData(CityDefenceData data, bool bSelect)
            {
                m_objItem.SetActive(true);
                m_nSid = data.Sid;
                m_nStar = data.Star;
                m_SelectIcon.LoadImage(Icon_Path + data.BaseData.UiIcon);
                m_UnSelectIcon.LoadImage(Icon_Path + "Un" + data.BaseData.UiIcon);
                m_SelectIcon.gameObject.SetActive(bSelect);
                m_UnSelectIcon.gameObject.SetActive(!bSelect);
                m_imgRank.gameObject.SetActive(false);
                m_Count.text = "";
                int star = GameUtils.GetCurStarBySumStar(m_nStar);
                //此方法必调参数为科技的Sid,
                mRedPointPref.Init(RedPointType.CityDefenceItemRed, data.Sid);
            }
            public void UpdateData(CityDefenceConfig data, bool bSelect)
            {
                m_objItem.SetActive(true);
                m_nSid = data.id;
                m_nStar = 0;
                m_SelectIcon.LoadImage(Icon_Path + data.UiIcon);
                m_UnSelectIcon.LoadImage(Icon_Path + "Un" + data.UiIcon);
                m_SelectIcon.gameObject.SetActive(bSelect);
                m_UnSelectIcon.gameObject.SetActive(!bSelect);
                m_imgRank.gameObject.SetActive(false);
            
                m_Count.text = "";
            }

            /// <summary>
            /// Shows or hides the "upgrading" badge, with first-build wording at star 0 and upgrade
            /// wording otherwise.
            /// </summary>
            public void ShowUpgrading(bool bUpgrading)
            {
                m_objUpgrading.SetActive(bUpgrading);
                if (bUpgrading)
                {
                    if (m_nStar == 0)
                    {
                        m_txtUpgrading.text = Lang.Get("CityDefence_Upgradeing_1");
                    }
                    else
                    {
                        m_txtUpgrading.text = Lang.Get("CityDefence_Upgradeing_2");
                    }
                }
            }

            public void SetSelectMask(bool bSelect)
            {
                m_SelectIcon.gameObject.SetActive(bSelect);
                m_UnSelectIcon.gameObject.SetActive(!bSelect);
            }

            public void HideItem()
            {
                m_objItem.SetActive(false);
                m_nSid = 0;
            }

            /// <summary>
            /// Calls the outer class's private UpdateSelectItem, which a nested class may access,
            /// then plays the click sound.
            /// </summary>
            private void OnItemClick()
            {
                m_parent.UpdateSelectItem(m_nSid);
                 GameAudioManager.Inst.PlayAudioByID(103);
            }
        }
    }
}
