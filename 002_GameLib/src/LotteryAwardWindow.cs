/*
 * Plays the reveal of a lottery draw's awards, one card after another. The window reads the award
 * list, lottery type, close callback and a count from its start arguments, then clones one
 * SpecCardItem per award. Each card loads an effect, waits on a timer and reports back through
 * ShowFinish. ShowFlyAniation advances the shared m_nShowIndex, and for hero cards it routes that
 * step through the hero summon window. finishIndex counts finished cards, and only when it reaches
 * the award count does the close button become usable.
 */
using DG.Tweening;
using HonorCore.Enent;
using HonorCore.Misc;
using HonorCore.Time;
using HonorFore.App;
using HonorFore.Asset;
using HonorFore.GUI.AorUI.layout;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace GameLib
{
    public class LotteryAwardWindow : AorWindowBase
    {
        /// <summary>
        /// Wraps one cloned card: it finds the card's child objects by name and keeps an ItemPref
        /// for the UpdateData overloads. A non-null m_nRole marks a hero card, and the window tests
        /// it to choose the summon-window path and to skip the info panel.
        /// </summary>
        private class SpecCardItem
        {
            private GameObject m_objItem;

            public Transform m_rectItem;

            public GameObject m_objEffectRoot;

            private GameObject mItemRoot = null;

            private AorButton m_btnInfo;

            private AorText text_num;


            private ItemPref mItemPre;

            /// <summary>
            /// Holds the last data passed in; ShowFlyAniation casts it back to ItemData to build
            /// the change tip.
            /// </summary>
            public object mData;

            /// <summary>
            /// Non-null only after the RoleData overload; the window uses it to tell hero cards
            /// apart from items.
            /// </summary>
            public RoleConfig m_nRole = null;

            /// <summary>
            /// Config passed to the item info panel; null for hero cards.
            /// </summary>
            private ItemConfig m_nItem = null;

            private bool m_bShowEffect = false;

            private int m_nQuality;

            private ParticleHideController m_kParticleHide;

            private UIParticleScale m_kParticleScale;

            /// <summary>
            /// Set from IsChangePart on the source award; when true, ShowFlyAniation appends a line
            /// to the change tip.
            /// </summary>
            public bool isSpecialTips = false;

            /// <summary>
            /// Loads the common item prefab and parents it under Root with worldPositionStays
            /// false, so it keeps its local layout; mItemPre is assigned inside the load callback.
            /// </summary>
            public SpecCardItem(GameObject obj)
            {
                this.m_objItem = obj;
                this.m_rectItem = this.m_objItem.transform;
                this.m_objEffectRoot = UIUtils.GetChild(this.m_objItem, "EffectRoot", true);
                this.mItemRoot = UIUtils.GetChild(this.m_objItem, "Root", true);
                this.text_num = this.m_objItem.transform.Find("text_num").GetComponent<AorText>();
                this.m_btnInfo = UIUtils.GetChild<AorButton>(this.m_objItem, "Btn_Info", true);
                ResourceTool.CreatObj("CommRes/Common/Items/CommonItem", delegate (GameObject item)
                {
                    item.transform.SetParent(this.mItemRoot.transform, false);
                    this.mItemPre = item.GetComponent<ItemPref>();
                }, ELoadType.Default, true, null);
            }

            /// <summary>
            /// RoleData and EquipData arrive through an ItemData parameter, so they derive from it.
            /// Testing them first routes each to its own overload, and anything else reaches the
            /// ItemData overload because the static type of data selects it.
            /// </summary>
            public void UpdateItemData(ItemData data)
            {
                if (data is RoleData)
                {
                    this.UpdateData(data as RoleData);
                    return;
                }
                if (data is EquipData)
                {
                    this.UpdateData(data as EquipData);
                    return;
                }
                this.UpdateData(data);
            }

            /// <summary>
            /// Marks the card as a hero: the role config is stored and m_nItem is cleared, so the
            /// info button opens nothing. The shown name is colored by the config's originalStage
            /// rather than its quality.
            /// </summary>
            private void UpdateData(RoleData roleData)
            {
                this.mData = roleData;
                RoleConfig baseConfig = roleData.baseConfig;
                this.m_nRole = baseConfig;
                this.m_nItem = null;
                this.mItemPre.SetData(roleData, true, false);

                string heroName = ColorTools.HandlerTextAddColorForquality(roleData.baseConfig.originalStage, roleData.baseConfig.name);
                this.mItemPre.SetName(heroName, false);

                this.m_nQuality = this.m_nRole.quality;
                // The info button stays hidden until ShowFinish enables it after every card has
                // finished.
                this.m_btnInfo.gameObject.SetActive(false);
                UIUtils.JustAddOneButtonEvent(this.m_btnInfo, new UnityAction(this.OnBtnInfoClick));
                this.Hide();
            }

            /// <summary>
            /// Sets the item, the quality, the item view and the button for equipment.
            /// </summary>
            private void UpdateData(EquipData equipData)
            {
                this.mData = equipData;
                EquipConfig baseConfig = equipData.baseConfig;
                // The item config comes from baseData, while the quality comes from the equip
                // config.
                this.m_nItem = equipData.baseData;
                this.mItemPre.SetData(equipData, true, false);
                this.m_nRole = null;
                this.m_nQuality = baseConfig.quality;
                this.m_btnInfo.gameObject.SetActive(false);
                UIUtils.JustAddOneButtonEvent(this.m_btnInfo, new UnityAction(this.OnBtnInfoClick));
                this.Hide();
            }

            /// <summary>
            /// Plain item path: the name color and the quality both come from the item config.
            /// </summary>
            private void UpdateData(ItemData itemData)
            {
                this.mData = itemData;
                ItemConfig baseData = itemData.baseData;
                this.m_nItem = baseData;
                this.m_nRole = null;
                this.m_nQuality = baseData.quality;

                this.mItemPre.SetData(itemData, true, false);
                string heroName = ColorTools.HandlerTextAddColorForquality(itemData.baseData.quality, itemData.baseData.name);
                this.mItemPre.SetName(heroName, false);

                this.m_btnInfo.gameObject.SetActive(false);
                UIUtils.JustAddOneButtonEvent(this.m_btnInfo, new UnityAction(this.OnBtnInfoClick));
                this.Hide();
            }
            internal void EnableShowInfo(bool bEnable)
            {
                this.m_btnInfo.gameObject.SetActive(bEnable);
            }

            /// <summary>
            /// Hero cards open nothing; other cards open the info panel at the card's world
            /// position.
            /// </summary>
            private void OnBtnInfoClick()
            {
                if (this.m_nRole != null)
                {
                    return;
                }
                ItemInfoModel.Inst.OpenPanel(this.m_nItem, this.m_objItem.transform.position, false, true);
            }

            public void HideEffect()
            {
                this.m_objEffectRoot.SetActive(false);
            }

            /// <summary>
            /// Loads the reveal effect into EffectRoot, then after a timer makes Root visible and
            /// invokes call, which the window passes as ShowFinish. With maxCount of 1 it uses the
            /// single effect, waits 0.4 s and then clears the effect children. Otherwise the effect
            /// name ends in index + 1, so index 0 loads Daojuhuode_10_Effect_1, the wait is 0.7 s
            /// and the effect stays. If the load returns null, call is never invoked and this card
            /// is not counted.
            /// </summary>
            public void Show(int index, int maxCount, CallBack call)
            {
                if (maxCount == 1)
                {
                    ResourceTool.CreatObj("Effect/uiEffect/Daojuhuode_Effect/Daojuhuode_Effect", delegate (GameObject obj)
                    {
                        if (null == obj)
                        {
                            return;
                        }
                        obj.transform.SetParent(this.m_objEffectRoot.transform, false);
                        // The added Canvas overrides sorting with order -1, so the effect sorts
                        // below canvases of order 0 or above in the same sorting layer.
                        Canvas canvas = obj.AddComponent<Canvas>();
                        canvas.overrideSorting = true;
                        canvas.sortingOrder = -1;
                        this.m_bShowEffect = true;
                        if (this.m_nRole != null)
                        {
                            // Hero cards get a ParticleHideController on EffectRoot, added once
                            // and reused on later shows.
                            if (this.m_kParticleHide == null)
                            {
                                this.m_kParticleHide = this.m_objEffectRoot.AddComponent<ParticleHideController>();
                            }
                        }
                        this.m_objEffectRoot.SetActive(true);
                        GameAudioManager.Inst.PlayAudioByID(100031L, false, null);
                        TimerManager.AddTimer(0.4f, delegate
                        {
                            this.mItemRoot.gameObject.SetActive(true);
                            if (call != null)
                            {
                                call();
                            }
                            UIUtils.ClearChildren(this.m_objEffectRoot.transform);
                        }, true, false);
                    }, ELoadType.Default, true, null);
                }
                else
                {
                    ResourceTool.CreatObj(string.Concat(new object[]
                    {
                        "Effect/uiEffect/Daojuhuode_Effect/Daojuhuode_10_Effect_",
                        index + 1
                    }), delegate (GameObject obj)
                    {
                        if (null == obj)
                        {
                            return;
                        }
                        obj.transform.SetParent(this.m_objEffectRoot.transform, false);
                        Canvas canvas = obj.AddComponent<Canvas>();
                        canvas.overrideSorting = true;
                        canvas.sortingOrder = -1;
                        this.m_bShowEffect = true;
                        if (this.m_nRole != null)
                        {
                            if (this.m_kParticleHide == null)
                            {
                                this.m_kParticleHide = this.m_objEffectRoot.AddComponent<ParticleHideController>();
                            }
                        }
                        this.m_objEffectRoot.SetActive(true);
                        GameAudioManager.Inst.PlayAudioByID(100031L, false, null);
                        TimerManager.AddTimer(0.7f, delegate
                        {
                            this.mItemRoot.gameObject.SetActive(true);
                            if (call != null)
                            {
                                call();
                            }
                        }, true, false);
                    }, ELoadType.Default, true, null);
                }
            }

            public void Hide()
            {
            }
        }

        private AorWindowBase m_kAorWindow;

        private GameObject m_objEffectWgt;

        private GameObject m_objWgt;

        private GameObject m_objCardTemp;

        private GameObject m_objCardRoot;

        private Text m_txtOnceTip;

        private AorText mChangeTips;

        private AorButton m_btnHide;

        /// <summary>
        /// Lottery type from start argument 1; GuideLottery changes the audio and the final tip.
        /// </summary>
        private LotteryType m_nType;

        private int m_times;
        
        /// <summary>
        /// Start argument 2; it is invoked with false after the window closes.
        /// </summary>
        private CallBack<bool> m_Callback = null;

        /// <summary>
        /// One card per award, in award order, so index i matches AwardData[i] and m_nFlyPos[i].
        /// </summary>
        private List<LotteryAwardWindow.SpecCardItem> m_kCardList = new List<LotteryAwardWindow.SpecCardItem>();

        private List<ItemData> AwardData = new List<ItemData>();

        /// <summary>
        /// Index of the card being revealed; it advances only in the tween completion set up in
        /// ShowFlyAniation.
        /// </summary>
        private int m_nShowIndex;

        private List<float> m_nFlyDuration = new List<float>();

        /// <summary>
        /// Final local position of each card slot, built in OnStart.
        /// </summary>
        private List<Vector2> m_nFlyPos = new List<Vector2>();

        /// <summary>
        /// Tweens started by reveals, kept so ShowResult can kill them.
        /// </summary>
        private List<Tweener> m_kTweener = new List<Tweener>();

        private float m_nFlyDurtaion = 0.5f;

        private float m_nTitleScaleDuration = 0.5f;

        private float m_nBtnFadeDuration = 0.4f;

        private float m_nBtnFadeDelay = 0.2f;

        /// <summary>
        /// Counts ShowFinish calls; when it equals the award count the reveal is complete.
        /// </summary>
        private int finishIndex;
        public override void OnAwake()
        {
            base.OnAwake();
        }
        /// <summary>
        /// Start arguments are read by position: 0 is the award list, 1 the lottery type, 2 the
        /// close callback and 3 the times count. A missing or empty list throws before any UI is
        /// touched.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
            object[] array = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.LotteryAwardWindow, null);
            List<AwardData> list = array[0] as List<AwardData>;
            if (list == null || list.Count == 0)
            {
                throw new System.Exception("抽卡结果出现错误");
            }
            m_nType = (LotteryType)array[1];
            this.m_Callback = array[2] as CallBack<bool>;
            this.m_times = (int)array[3];

            this.m_objEffectWgt = UIUtils.GetChild(this.gameObject, "Effect", true);
            this.m_objWgt = UIUtils.GetChild(this.gameObject, "Info", true);
            this.m_objCardTemp = UIUtils.GetChild(this.m_objWgt, "Card", true);
            this.m_objCardRoot = UIUtils.GetChild(this.m_objWgt, "CardRoot", true);

            this.mChangeTips = UIUtils.GetChild<AorText>(this.m_objWgt, "VerticalPanel/Content/ChangeTips", true);
            this.m_txtOnceTip = UIUtils.GetChild<Text>(this.m_objWgt, "Txt_NextTime", true);

            this.m_btnHide = UIUtils.GetChild<AorButton>(this.m_objWgt, "Btn_Hide", true);
            this.m_btnHide.onClick.AddListener(new UnityAction(this.OnBtnCloseView));
            this.m_btnHide.interactable = false;

            //数据处理
            this.AwardData = GetAwardManager.Instance.AwardListToItemList(list);
            // Cards are cloned from the Card template under CardRoot at 0.9 scale. AwardData is
            // built from the same list, so AwardData[i] must line up with list[i].
            for (int i = 0; i < list.Count; i++)
            {
                //Card卡
                GameObject obj = UIUtils.AddChild(this.m_objCardTemp, this.m_objCardRoot.transform, true);
                obj.transform.localScale = Vector3.one * 0.9f;
                LotteryAwardWindow.SpecCardItem item = new LotteryAwardWindow.SpecCardItem(obj);
                item.isSpecialTips = list[i].IsChangePart();
                this.m_kCardList.Add(item);
                this.m_kCardList[i].UpdateItemData(this.AwardData[i]);
                this.m_kCardList[i].EnableShowInfo(false);
            }

            // The window listens for the summon window closing and for DropSourceView closing;
            // OnDestroy removes both handlers again.
            Main.Inst.GlobalEvent.AddEvent(eNameUI.HeroSummonView_Close, new EventCallBack(this.OnReceiveFeatureShowFinish));
            
            AppMain.Instance.GlobalEvent.AddEvent(eNameUI.DropSourceView_Close, OnReceieveCloseView);

            // A single award gets one slot at the centre. Otherwise ten slots form a grid of five
            // columns 150 apart, from x -300 to 300, in two rows at y 66 and -90. For j = 7, j % 5
            // = 2 gives x 0 and j / 5 = 1 gives y -90.
            if (this.AwardData.Count == 1)
            {
                this.m_nFlyDuration.Add(0.1f);
                this.m_nFlyPos.Add(new Vector2(0f, 0f));
            }
            else
            {
                for (int j = 0; j < 10; j++)
                {
                    this.m_nFlyDuration.Add(this.m_nFlyDurtaion);
                    Vector2 flyPos = new Vector2((float)(-300 + j % 5 * 150), (float)(66 - j / 5 * 156));
                    this.m_nFlyPos.Add(flyPos);
                }
            }
            ShowRaffleResult();
        }
        
        private void ShowRaffleResult()
        {
            m_objEffectWgt.SetActive(false);

            m_objWgt.SetActive(true);
            ShowNextHero();
        }

        /// <summary>
        /// Reveals the card at m_nShowIndex while any remain; once the index reaches the award
        /// count nothing new starts, and completion is left to ShowFinish.
        /// </summary>
        private void ShowNextHero()
        {
            if (this.m_nShowIndex < this.AwardData.Count)
            {
                ShowFlyAniation();
                return;
            }
        }

        private void OnReceieveCloseView(params object[] args)
        {
            OnBtnCloseView();
        }

        /// <summary>
        /// Handles the summon window closing. A true first argument means skip, so ShowResult lays
        /// out every card at once. Otherwise, for awards whose quality needs a feature show, the
        /// guide lottery plays an extra sound and non-hero cards are shown here. All other awards
        /// go straight to ShowFlyAniation.
        /// </summary>
        private void OnReceiveFeatureShowFinish(params object[] args)
        {
            if (args.Length > 0)
            {
                bool result = (bool)args[0];
                if (result)
                {//'skip全部展示动画'
                    ShowResult();
                    return; 
                }
            }
            this.m_objWgt.SetActive(true);
            int quality = this.AwardData[this.m_nShowIndex].baseData.quality;
            if (LotteryModel.Instance.IfNeedShowFeature(quality))
            {
                if (m_nType == LotteryType.GuideLottery)
                {
                    GameAudioManager.Inst.PlayAudioByID(10001L, false, null);
                }
                // A hero card is already shown and advanced by the summon window's callback.
                if (this.m_kCardList[this.m_nShowIndex].m_nRole != null)
                {
                    return;
                }
                this.m_kCardList[this.m_nShowIndex].Show(m_nShowIndex,this.AwardData.Count,ShowFinish);
                this.ShowFlyAniation();
                return;
            }
            this.ShowFlyAniation();
        }

        /// <summary>
        /// Starts the current card's effect, appends a change tip when the card is flagged, and
        /// builds call, which advances the sequence. Hero cards hand call to the hero summon window
        /// to run later; other cards run it at once.
        /// </summary>
        private void ShowFlyAniation()
        {
            this.m_kCardList[this.m_nShowIndex].Show(m_nShowIndex, this.AwardData.Count, ShowFinish);
            LotteryAwardWindow.SpecCardItem item = this.m_kCardList[this.m_nShowIndex];
            if (item.isSpecialTips)
            {
                ItemData data = (ItemData)item.mData;
                // The tip names the role looked up by the item's roleId and the item itself, both
                // colored by the item's quality, along with the item count.
                RoleConfig baseConfig = HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<RoleConfig>(data.baseData.roleId);
                string topTextStr = ColorTools.HandlerTextAddColorForquality(data.baseData.quality, baseConfig.name); 
                string bottomTextStr = ColorTools.HandlerTextAddColorForquality(data.baseData.quality, data.baseData.name);
                string reCountStr = Lang.get("LotteryAwardTips", topTextStr, bottomTextStr, data.count);
                // Lines accumulate in the shared sb across cards, so the tip lists every flagged
                // card so far; the last character of the AppendLine line break is cut before
                // display.
                sb.AppendLine(reCountStr);
                mChangeTips.text = sb.ToString().Substring(0, sb.ToString().Length - 1); 
            }
            CallBack call = delegate
            {
                // The card is placed at its slot first, so the 0.2 s move to the same point acts
                // only as a delay. Its completion increments m_nShowIndex and goes through
                // ShowNextHero to the next card.
                this.m_kCardList[this.m_nShowIndex].m_rectItem.localPosition = this.m_nFlyPos[this.m_nShowIndex];
                this.m_kTweener.Add(this.m_kCardList[this.m_nShowIndex].m_rectItem.DOLocalMove(this.m_nFlyPos[this.m_nShowIndex], 0.2f, false).OnComplete(delegate
                {
                    this.m_nShowIndex++;
                    this.ShowNextHero();
                    return;
                }));
            };
            if (item.m_nRole != null)
            {
                CommonModel.Inst.ShowHeroSummonWindow(item.m_nRole, call, true);
                return;
            }
            call();
        }

        /// <summary>
        /// Kills pending tweens and places every card at its slot at once. It calls Show only for
        /// cards not yet shown, so each card reports finished once.
        /// </summary>
        private void ShowResult()
        {
            TimerManager.RemoveTimer(this.ShowFlyAniation);
            TimerManager.RemoveTimer(this.ShowRaffleResult);
            m_objEffectWgt.SetActive(false);

            m_objWgt.SetActive(true);
            // Kill(false) does not complete the tweens, so their callbacks never advance
            // m_nShowIndex after a skip.
            for (int i = 0; i < this.m_kTweener.Count; i++)
            {
                this.m_kTweener[i].Kill(false);
            }
            for (int j = 0; j < this.m_kCardList.Count; j++)
            {
                if (j > this.m_nShowIndex)
                {
                    this.m_kCardList[j].Show(j, this.AwardData.Count, ShowFinish);//'展示card卡动画'
                }
                this.m_kCardList[j].m_rectItem.localPosition = this.m_nFlyPos[j];//'card最终落地位置'
            }
        }

        /// <summary>
        /// Runs once per card after its effect timer. When the count reaches the award total, the
        /// close button turns interactable. The guide lottery then clears the tip and stops. Other
        /// types show the free-prize description if one exists, play the finish sound and enable
        /// each card's info button.
        /// </summary>
        private void ShowFinish()
        {
            this.finishIndex++;
            if (this.finishIndex == this.AwardData.Count)
            {
                LotteryData data = LotteryModel.Instance.GetData(m_nType);
                m_btnHide.interactable = true;
                if (m_nType == LotteryType.GuideLottery)
                {
                    this.m_txtOnceTip.text = "";
                    return;
                }
                else
                {
                    if (LotteryModel.Instance.FreePrizeData != null
                        && LotteryModel.Instance.FreePrizeData.GetItemData != null)
                    {
                        m_txtOnceTip.text = LotteryModel.Instance.GetFreePrizeDataDesc();
                    }
                }
                long giftId = data.GiftId;
                GameAudioManager.Inst.PlayAudioByID(96L, false, null);
                for (int i = 0; i < this.m_kCardList.Count; i++)
                {
                    this.m_kCardList[i].EnableShowInfo(true);
                }
            }
        }

        /// <summary>
        /// Closes this window and then invokes the start callback with false; it is reached from
        /// the hide button and from the DropSourceView_Close event.
        /// </summary>
        private void OnBtnCloseView()
        {            
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.LotteryAwardWindow, delegate
            {
                if (m_Callback != null)
                {
                    m_Callback(false);
                }
            });
        }
        /// <summary>
        /// Unregisters the two global event handlers added in OnStart and removes any
        /// ShowRaffleResult timer.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            TimerManager.RemoveTimer(new Action(this.ShowRaffleResult));
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.HeroSummonView_Close, new EventCallBack(this.OnReceiveFeatureShowFinish));

            AppMain.Instance.GlobalEvent.RemoveEvent(eNameUI.DropSourceView_Close, OnReceieveCloseView);
        }

        /// <summary>
        /// Shared builder for the change tip text; it is never cleared, so lines from earlier cards
        /// remain.
        /// </summary>
        StringBuilder sb = new StringBuilder();
    }
}
