/*
 * Shows a confirm popup for one map army action: normal speed-up, team speed-up or recall, chosen
 * by the State passed in. OnStart unpacks the start arguments, picks the cost item from the mall
 * goods that match the state's item type, draws the view and starts a one-second timer. The timer
 * reloads the army's queue entry to update the progress slider and closes the window once that
 * entry is gone or its state no longer matches. If the bag lacks the cost item, RefreshCostABtn
 * switches the price to the shop's currency; the confirm button then hands the chosen item to the
 * caller's callback. Bag and resource events redo the cost, and OnDestroy removes those handlers
 * and the timer.
 */
using HonorCore;
using HonorCore.Config;
using HonorCore.Enent;
using HonorCore.Misc;
using HonorCore.Time;
using HonorCore.Net;
using HonorFore.Asset;
using HonorFore.GUI.AorUI.layout;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using HonorFore.App;

namespace GameLib
{
    public class MapArmyFuncWindow : AorWindowBase
    {
        /// <summary>
        /// Picks which item child type pays for the action and which rows are shown; GoBack hides
        /// the VIP, effect and limit rows and closes the window after a confirm.
        /// </summary>
        public enum State
        {
            NormalSpeedUp,//加速

            GoBack,//返回

            TeamSpeedUp//小队加速
        }
        //UI 类型
        private AorText m_Title;

        private AorText m_TargetName;
        private AorText m_TargetLv;
        private AorText m_Position;
        private AorButton m_PositionBtn;

        private Slider m_TimeSlider;
        private AorText m_TimeLabel;

        private AorText m_EffectTitle;
        private AorText m_EffectLabel;
        private AorText m_LimitValue;
        private AorText m_VipTips;
        private AorButton m_VipBtn;
        private AorButton m_BtnSure;
        private AorText m_BtnSureText;
        private Transform m_CostPoint;
        private AorText m_CostText;

        private AorText m_GoBackTips;
        private State NowState;

        private MapArmyData ShowData;

        /// <summary>
        /// Called with the final cost item, which is either the speed item or the currency that
        /// replaces it; the caller carries out the action.
        /// </summary>
        private CallBack<ItemData> SureDo;
        /// <summary>
        /// Built once in OnStart and kept as the preferred cost; RefreshCostABtn only swaps it for
        /// currency when the bag falls short.
        /// </summary>
        private ItemData costData;
        /// <summary>
        /// Read once in OnAwake from the VIP level at that moment; the limit text and
        /// GetNextVipForSpeedUp compare against this snapshot.
        /// </summary>
        private VipConfig nowVipConfig;

        private string tagetName;
        private ItemPrefBase m_CostItem;

        private Transform mEffectRoot;
        /// <summary>
        /// Last speed effect spawned, kept so a new one can replace it and OnDestroy can remove it.
        /// </summary>
        private Transform mEffectObj;
     


        public override void OnAwake()
        {
            base.OnAwake();

            AorButton closeBtn = transform.Find("Confirm/btn_close").GetComponent<AorButton>();
            closeBtn.onClick.AddListener(delegate
            {
                Close();
            });

            m_Title = transform.Find("Confirm/Title/Text").GetComponent<AorText>();
            m_TargetName = transform.Find("Confirm/Info/targetInfo/title/name").GetComponent<AorText>();
            m_TargetLv = transform.Find("Confirm/Info/targetInfo/title/name/lv").GetComponent<AorText>();
            m_Position = transform.Find("Confirm/Info/targetInfo/title/name/lv/postion/pos").GetComponent<AorText>();
            m_PositionBtn = transform.Find("Confirm/Info/targetInfo/title/name/lv/postion").GetComponent<AorButton>();
            // Closes the window first, then moves the map to the army's end position.
            m_PositionBtn.onClick.AddListener(delegate
            {
                if (ShowData == null)
                {
                    return;
                }
                Close();
                FunctionGuide.Instance.GuideMapView_Pos((int)ShowData.endPos.x, (int)ShowData.endPos.y, null, MapJumpType.JustShowSelect);
            });

            m_TimeSlider = transform.Find("Confirm/Info/timeInfo/Slider").GetComponent<Slider>();
            mEffectRoot = m_TimeSlider.transform.Find("effect");
            m_TimeLabel = transform.Find("Confirm/Info/timeInfo/Slider/TimeValue").GetComponent<AorText>();

            m_EffectTitle = transform.Find("Confirm/Info/effectInfo/title").GetComponent<AorText>();
            m_EffectLabel = transform.Find("Confirm/Info/effectInfo/value").GetComponent<AorText>();
            m_LimitValue = transform.Find("Confirm/Info/limitInfo/value").GetComponent<AorText>();
            m_VipTips = transform.Find("Confirm/Info/vipTips/title").GetComponent<AorText>();
            m_VipBtn = transform.Find("Confirm/Info/vipTips/btn_vip").GetComponent<AorButton>();
            m_BtnSure = transform.Find("Confirm/btnPanel/Btn_Sure").GetComponent<AorButton>();
            m_BtnSureText = transform.Find("Confirm/btnPanel/Btn_Sure/Text").GetComponent<AorText>();
            m_CostPoint = transform.Find("Confirm/btnPanel/CostPoint/IconPoint");
            m_CostText = transform.Find("Confirm/btnPanel/CostPoint/Text").GetComponent<AorText>();
            m_GoBackTips = transform.Find("Confirm/Info/goback/value").GetComponent<AorText>();

            // Loaded in OnAwake, before OnStart runs RefreshView, so the VIP comparison there has
            // a baseline.
            nowVipConfig = ConfigManager.Instance.GetConfigFromDic<VipConfig>((long)PlayerModel.Inst.VipLv);
            m_VipBtn.onClick.AddListener(delegate
            {
                // If no higher VIP level raises ArmySpeedTime, a tip is shown in place of the
                // recharge jump.
                if (GetNextVipForSpeedUp() == null)
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("Map_ArmyFunc_Tip8"));
                    return;
                }
                Close();
                FunctionGuide.Instance.GuideRecharge(false, ELoadType.Default,true);               
            });
        }



        public void Close()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.MapArmyFuncWindow);
        }



        protected override void OnStart()
        {
            base.OnStart();
            // The caller must pass, in order: [0] State, [1] MapArmyData, [2] confirm label, [3]
            // callback, [4] target name.
            object[] showArgs = GetComponent<AorWindowBase>().StartArgs;
            NowState = (State)showArgs[0];
            ShowData = showArgs[1] as MapArmyData;
            m_BtnSureText.text = showArgs[2] as string;
            SureDo = showArgs[3] as CallBack<ItemData>;
            tagetName = showArgs[4] as string;
            // costData has to exist before RefreshView, because RefreshCostABtn reads it; OnTimer
            // then draws the first tick and schedules the next.
            costData = GetCostData();
            RefreshView();
            OnTimer();

            Main.Inst.GlobalEvent.AddEvent(eName.OnBagItemDelOutBagList, RefreshCostABtn);
            Main.Inst.GlobalEvent.AddEvent(eName.OnResUpdate, RefreshCostABtn);
            Main.Inst.GlobalEvent.AddEvent(eName.OnShowSpeedCostEffect, OnShowSpeedEffect);
        }

        /// <summary>
        /// Destroys any earlier effect so repeated events leave one at a time; each spawned effect
        /// also removes itself after 5 seconds.
        /// </summary>
        private void OnShowSpeedEffect(params object[] args)
        {
            if( mEffectObj != null ) { GameObject.Destroy(mEffectObj.gameObject);}
            ResourceTool.CreatObj("Effect/uiEffect/UI_xingjunjiasu_effect/UI_xingjunjiasu_effect", (obj) =>
            {
                if( obj == null){return;}
                // Unity's null check is true for a destroyed window, so an effect that finishes
                // loading after close is thrown away.
                if (this == null) {GameObject.Destroy(obj); return;}
                mEffectObj = obj.transform;
                obj.AddComponent<ES_DelayDestroy>().delayTime = 5f;
                obj.transform.SetParent(mEffectRoot);
                obj.transform.localPosition = Vector3.zero;
                obj.transform.localScale = Vector3.one;
            }, ELoadType.Default);
        }

        public void RefreshView()
        {
            m_Title.text = Lang.get("MapArmyFuncWindow_01", StringUtils.GetChineseNumDesc(ShowData.armySid));

            m_TargetName.text = tagetName;
            m_Position.text = Lang.get("Common_PositionShow", ShowData.endPos.x, ShowData.endPos.y);

            // The VIP row and the recall row are exclusive: speed-up states show the first, GoBack
            // shows the second.
            bool needvipTips = NowState == State.NormalSpeedUp || NowState == State.TeamSpeedUp;
            m_VipTips.transform.parent.gameObject.SetActive(needvipTips);

            if (needvipTips)
            {
                VipConfig nextVipConfig = GetNextVipForSpeedUp();
                // With no higher level to point to, the tip falls back to the current level's
                // values.
                VipConfig configToShow = nextVipConfig == null ? nowVipConfig : nextVipConfig;
                m_VipTips.text = Lang.get("Map_ArmyFunc_Tip7",configToShow.id, configToShow.ArmySpeedTime);
            }
            m_GoBackTips.transform.parent.gameObject.SetActive(!needvipTips);
            m_GoBackTips.text = NowState != State.GoBack ? "" : Lang.get("Map_ArmyFunc_Tip6");

            RefreshCostABtn();

        }

        public void UpdateInfosForTimer()
        {
            // Hidden first and shown again only for speed-up states, so GoBack always ends with
            // this row hidden.
            m_EffectTitle.transform.parent.gameObject.SetActive(false);
            if (NowState == State.NormalSpeedUp || NowState == State.TeamSpeedUp)
            {
                m_EffectTitle.transform.parent.gameObject.SetActive(true);
         
                if (ShowData.UseSpeedItemCount == 0)
                {
                    m_EffectTitle.text = Lang.get("Map_ArmyFunc_Tip9");
                    m_EffectLabel.text = Lang.get("Map_ArmyFunc_Tip3");
                }
                else
                {
                    m_EffectTitle.text = Lang.get("Map_ArmyFunc_Tip10");
                    // The count is scaled by 100 before formatting, e.g. 2 items used passes 200.
                    m_EffectLabel.text = Lang.get("Map_ArmyFunc_Tip4",  ShowData.UseSpeedItemCount * 100);
                }
            }

            m_LimitValue.transform.parent.gameObject.SetActive(!(NowState == State.GoBack));
            // Shows items used against the snapshot's ArmySpeedTime, e.g. 1 and 3.
            m_LimitValue.text = NowState == State.GoBack ? "" : Lang.get("Map_WallHp_Desc", ShowData.UseSpeedItemCount, nowVipConfig.ArmySpeedTime);

        }

        /// <summary>
        /// When the bag cannot cover costData, the price becomes an item of the shop's priceType,
        /// in the amount from OnNeedToCost. The label shows "needed/owned" and turns red when
        /// needed is greater, e.g. 50 needed with 30 owned gives a red "50/30".
        /// </summary>
        private void RefreshCostABtn(params object[] args)
        {
            ItemData finalCoatData = costData;
            if (!BagManager.Inst.CheckItemCountEoungh(costData))
            {
                ShopGoodsData shopData = GetCostShopData();
                long emoneyType = shopData.Config.priceType;
                int emoneyAccount = 0;
                emoneyAccount = ShopModel.Instance.ShopDic[Def.ShopType.Mall]
                    .OnNeedToCost(shopData.id, true);

                finalCoatData = ItemData.GetNewItemData(emoneyType, null, emoneyAccount);
            }

            int fromBag = BagManager.Inst.GetItemDataCountBySid(finalCoatData.baseData.id);
         
            SetCostItem(finalCoatData);
            m_CostText.text = ColorTools.HandlerTextAddColor(finalCoatData.count>fromBag ? ColorTools.Color_NewRed : Color.white
                , finalCoatData.count + "/" + fromBag);
            BriefTextPicHandler.ShowLabel(m_CostText);
            // Swapping in a new event object drops the listener from the previous refresh, so a
            // click fires only once with the current cost.
            m_BtnSure.onClick = new Button.ButtonClickedEvent();
            m_BtnSure.onClick.AddListener(delegate
            {
                // Checked again at click time because the bag may have changed since the refresh;
                // a shortfall stops the action.
                if (!BagManager.Inst.CheckItemCountEoungh(finalCoatData, true))
                {
                    return;
                }

                SureDo(finalCoatData);

                // Speed-up windows stay open so more items can be used while the timer keeps
                // updating; a recall closes right away.
                if (NowState == State.GoBack)
                {
                    Close();
                }

            });
        }

        /// <summary>
        /// The first call loads the item prefab asynchronously and fills it when it arrives; later
        /// calls reuse the loaded component.
        /// </summary>
        private void SetCostItem(ItemData item)
        {
            if (m_CostItem == null)
            {               
                ResourceTool.CreatObj("CommRes/Common/Items/ItemPref", (obj) =>
                {
                    if (obj == null) { return; }
                    if (this == null || this.gameObject == null)
                    {
                        GameObject.Destroy(obj);
                        return;
                    }

                    // Passing false keeps the prefab's local layout under the cost anchor.
                    obj.transform.SetParent(m_CostPoint, false);
                    m_CostItem = obj.GetComponent<ItemPrefBase>();             
                    m_CostItem.SetData(item.baseData.quality,item.baseData.icon,null);
                 });
            }else
            {
                m_CostItem.SetData(item.baseData.quality, item.baseData.icon, null);
            }
        }

        /// <summary>
        /// Reschedules itself after each tick, so one chain runs until the window closes or is
        /// destroyed.
        /// </summary>
        private void OnTimer()
        {
            if (this == null || gameObject == null)
            {
                return;
            }
      
            MSGQueueItemData armyData = MSGQuequeManager.Inst.GetMSGQueue(ShowData.armySid,ShowData.QueueType);
            // A missing queue entry or a changed army state means this action no longer applies,
            // so the window closes.
            if (armyData == null || ShowData.State != ((MapArmyData)armyData.Arg).State )
            {
                Close();
                return;
            }

            m_TimeSlider.maxValue = armyData.NeedTime;
            m_TimeSlider.value = armyData.SpendTime;
            m_TimeLabel.text = TimeUtils.GetTimeDesc(armyData.LeftTime);
            // ShowData is replaced only after the state check, so the check compares against the
            // data from the previous tick.
            ShowData = armyData.Arg as MapArmyData;

            UpdateInfosForTimer();

            TimerManager.AddTimer(1, OnTimer, true, false);
        }

        /// <summary>
        /// Scans levels from current+1 up to below MaxVIPLV and returns the first whose
        /// ArmySpeedTime beats the snapshot, or null. Example: current 3 at 2, level 4 at 2, level
        /// 5 at 3 returns level 5.
        /// </summary>
        public VipConfig GetNextVipForSpeedUp()
        {
            VipConfig config = null;
            for(int i = PlayerModel.Inst.VipLv + 1; i < VIPModel.Inst.MaxVIPLV; i++)
            {
                VipConfig vipConfig = ConfigManager.Instance.GetConfigFromDic<VipConfig>((long)i);
                if( vipConfig.ArmySpeedTime > nowVipConfig.ArmySpeedTime)
                {
                    config = vipConfig;
                    break;
                }
            }

            return config;
        }

        /// <summary>
        /// Uses the goodsId of the first matching mall good as the cost item.
        /// </summary>
        public ItemData GetCostData()
        {
            return ItemData.GetNewItemData(GetCostShopData().goodsId);
        }

        public List<long> GetCostDataSids()
        {
            List<long> duringSid = new List<long>();
        
            ItemChildType dataType;

            // TeamSpeedUp is the else branch, so any state that is neither GoBack nor
            // NormalSpeedUp uses the team speed-up type.
            if (NowState == State.GoBack)
            {
                dataType = ItemChildType.army_callback;
            }
            else if (NowState == State.NormalSpeedUp)
            {
                dataType = ItemChildType.army_speedup;
            }
            else
            {
                dataType = ItemChildType.teamArmy_speedup;
            }

           
            List<ItemConfig> configList = BagManager.GetItemConfigListByChildType(
                 dataType
                );
            for (int i = 0; i < configList.Count; i++)
            {
                duringSid.Add(configList[i].id);
            }

            return duringSid;
        }

        public ShopGoodsData GetCostShopData()
        {

            ShopData data = null;

            data = ShopModel.Instance.ShopDic[Def.ShopType.Mall];

            //根据类型返回物品sid
            List<long> duringSid = GetCostDataSids();

            // Returns the first good, in GoodsList order, whose goodsId is one of the type's item
            // ids, or null if none matches.
            ShopGoodsData goodsData = data.GoodsList.Find((_goodsdata) => 
            {
                return duringSid.Exists((v) => { return v == _goodsdata.goodsId; });
            });

            return goodsData;
        }

        
       

        /// <summary>
        /// Undoes what OnStart registered: the timer chain, the three event handlers and any live
        /// effect.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            TimerManager.RemoveTimer(OnTimer);
            Main.Inst.GlobalEvent.RemoveEvent(eName.OnBagItemDelOutBagList, RefreshCostABtn);
            Main.Inst.GlobalEvent.RemoveEvent(eName.OnResUpdate, RefreshCostABtn);
            Main.Inst.GlobalEvent.RemoveEvent(eName.OnShowSpeedCostEffect, OnShowSpeedEffect);
            if (mEffectObj != null) { GameObject.Destroy(mEffectObj.gameObject); }
        }
    }
}
