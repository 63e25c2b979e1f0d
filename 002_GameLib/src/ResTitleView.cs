/*
 * Shows the player's resource counts in a title bar, one slot per entry in showResList; an entry
 * is either a ResType currency or a long item id from the bag. OnStart builds each slot from an
 * existing child or an asynchronously loaded prefab and passes it to InitAllResItem. That method
 * registers the slot's count text, seeds the remembered count, wires the tap action, loads the
 * icon and background, and loads a boost marker. OnResUpdate is the single refresh path, driven by
 * the global resource, warehouse level and buff queue events. Unchanged or hidden counts are
 * written directly, while a changed currency pulses and rolls its number in DoTextRolling.
 * ShowStuffUpIcon shows the boost marker while a matching mall buff is running and schedules a
 * recheck for when it ends.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using HonorFore.Asset;
using DG.Tweening;
using HonorCore.Enent;
using HonorCore.Config;
using HonorCore.Time;
using HonorFore.App;

namespace GameLib
{
    public class ResTitleView : HonorFore.App.MonoSwitch
    {

        [SerializeField]
        private bool mestShow = false;
        /// <summary>
        /// Count tints. The first applies when the warehouse reports overflow, the second when the
        /// count reaches the protected limit, and the third otherwise. Rmb, Money and item ids
        /// always use the normal tint.
        /// </summary>
        readonly Color32 mBeyondWareHouseStorageLimit=new Color32(250, 78, 78, 255);
        readonly Color32 mBeyondWareHouseProtectLimit = new Color32(255, 181, 108, 255);
        readonly Color32 mNormalColor = new Color32(255, 255, 255, 255);
        /// <summary>
        /// Per-entry count text and last shown count. Both are keyed by the showResList entry
        /// object, so a boxed long id and a boxed ResType are distinct keys even with equal
        /// numbers.
        /// </summary>
        Dictionary<object, AorText> showResTrans = new Dictionary<object, AorText>(4);
        Dictionary<object, long> oldResNumber = new Dictionary<object, long>(4);
        /// <summary>
        /// Boost marker per currency, filled in as the StuffUp prefabs finish loading. stuffTimer
        /// holds the buff ids that already have a recheck timer.
        /// </summary>
        private Dictionary<ResType, GameObject> stuffUpIcon = new Dictionary<ResType, GameObject>();
        private List<long> stuffTimer = new List<long>();
        public Boolean IsNeedAjustVipViewMoneyTitlePos = false;
        Transform resGrid;
        /// <summary>
        /// Slot order. Entry i uses child Res(i+1) or grid child i, and the same index in the two
        /// lists below.
        /// </summary>
        List<object> showResList = new List<object>
        {   ResType.Res_Rmb,
            ResType.Res_Money,
            ResType.Res_Forage,
            ResType.Res_Wood,
            ResType.Res_Mineral,
            ResType.Res_Iron
        };
        /// <summary>
        /// Icon size per slot, read by index in InitAllResItem; this list must stay as long as
        /// showResList.
        /// </summary>
        List<Vector2> showResSizeList = new List<Vector2>
        {
            new Vector2(51,49),
            new Vector2(47.2f,44.3f),
            new Vector2(51,53.1f),
            new Vector2(55.3f,51.7f),
            new Vector2(51,50.2f),
            new Vector2(51,55),
        };
        /// <summary>
        /// Background anchored position per slot, as x then y.
        /// </summary>
        List<float[]> showResBackPosList = new List<float[]>
        {
            new float[]{8.7f,-1.5f},
            new float[]{2f,-1.5f},
            new float[]{2f,-1.5f},
            new float[]{2f,-1.5f},
            new float[]{2f,-1.5f},
            new float[]{2f,-1.5f},
        };
        /// <summary>
        /// 外部加入资源id
        /// </summary>
        /// <param name="itemId"></param>
        public void AddShowItem(long itemId)
        {
            // Only entries present before OnStart get a slot; the added entry gets its own row in
            // showResSizeList and showResBackPosList, as InitAllResItem reads them by its index.
            showResList.Add(itemId);
            showResSizeList.Add(new Vector2(51, 51));
            showResBackPosList.Add(new float[] { 2f, -1.5f });
        }

        public override void OnAwake()
        {
            base.OnAwake();
            Transform resRoot = transform;
            // Slot parents are this child's children, taken by index; without it, every loaded
            // slot goes under a child named Grid.
            resGrid = resRoot.Find("showRoot");
        }


        protected override void OnEnable()
        {
            base.OnEnable();
            // Refreshes counts on every enable. Before the first OnStart no entry has a remembered
            // count yet, so OnResUpdate stops before touching any text.
            OnAllResUpdate();
        }

        // Use this for initialization
        protected override void OnStart()
        {
            base.OnStart();
            for (int i = 0; i < showResList.Count; i++)
            {
                int itemIndex = i;
                // Searched by direct child name, so the first slot is Res1.
                Transform existingItem = transform.Find("Res" + (i + 1));
                if (existingItem == null)
                {
                    // Loads the slot prefab asynchronously. The lambda captures itemIndex rather
                    // than i, so each callback keeps its own slot index.
                    ResourceTool.CreatObj("CommRes/Common/Items/ShowResItem", (resItem) =>
                    {
                        if (resItem == null)
                        {
                            return;
                        }
                        Transform gridParent = null;
                        if (resGrid == null)
                        {
                            gridParent = this.transform.Find("Grid");
                        }
                        else
                        {
                            gridParent = resGrid.GetChild(itemIndex);
                        }
                        resItem.transform.SetParent(gridParent, false);
                        resItem.transform.localScale = Vector3.one;
                        resItem.transform.localPosition = Vector3.zero;
                        InitAllResItem(resItem.transform, itemIndex);
                    }, ELoadType.Default);
                }
                else
                {
                    // Existing children are initialized at once, in list order.
                    InitAllResItem(existingItem, i);
                }
            }

            //更新数量
            AppMain.Instance.GlobalEvent.AddEvent(eName.OnResUpdate, OnResUpdate);
            AppMain.Instance.GlobalEvent.AddEvent(BuildingStateChange.LVChange, OnWarehouseChangeEvent);
            AppMain.Instance.GlobalEvent.AddEvent(MSGQueueState.QueueChange, OnQueueChange);
        }

        private void InitAllResItem(Transform resItem, int index)
        {
            GameObject stuffUpIconObj;
            // Dictionary.Add throws on a repeated key, so a slot must not be initialized twice and
            // showResList entries must be distinct.
            showResTrans.Add(showResList[index], resItem.Find("text_num").GetComponent<AorText>());
            long num = 0;
            long showId = 0;
            // An item id is counted from the bag. A ResType is counted from the player's coins,
            // and its int value also serves as the item id for the icon.
            if (showResList[index] is long)
            {
                showId = (long)showResList[index];
                num = BagManager.Inst.GetItemDataCountBySid(showId);

            }
            else if (showResList[index] is ResType)
            {
                showId = (int)(ResType)showResList[index];
                num = PlayerModel.Inst.GetCoinCount((ResType)showResList[index]);
                if ((ResType)showResList[index] == ResType.Res_Rmb)
                {
                    // Rmb opens the recharge guide and Money gets no tap action. Other currencies
                    // open the buy-and-use panel, or refresh it through an event when that window
                    // is already open.
                    UIUtils.JustAddOneButtonEvent(resItem.GetComponent<AorButton>(), RmbBuyBtnOnClick);
                }
                else if ((ResType)showResList[index] != ResType.Res_Money)
                {
                    UIUtils.JustAddOneButtonEvent(resItem.GetComponent<AorButton>(), () =>
                    {
                        if (!ShowWindowManager.Instance.IsWindowExist(Def.eWindowType.ResBuyUseView))
                        {
                            CommonModel.Inst.OpenResBuyUsePanel(ResType.Null, true, IsNeedAjustVipViewMoneyTitlePos);
                        }
                        else
                        {
                            AppMain.Instance.GlobalEvent.DispatchEvent(eNameUI.ResBuyUse_Refresh);
                        }
                    });
                }
            }
            // Seeding with the current count makes the next OnResUpdate take the direct,
            // unanimated path, so the first display does not roll.
            oldResNumber.Add(showResList[index], num);
            OnResUpdate(showResList[index]);
            // The icon is looked up by the same showId, so a ResType entry needs an item
            // definition under the currency's int value.
            AorRawImage icon = resItem.transform.Find("Image").GetComponent<AorRawImage>();

            if (icon!= null)
            {
                ItemData data = ItemData.GetNewItemData(showId);
                icon.LoadImage(data.baseData.alphaIcon);
                RectTransform tr = icon.GetComponent<RectTransform>();
                tr.sizeDelta = showResSizeList[index];
            }

            string bgPath = "banner_number_01";
            if (showResList[index] is ResType)
            {
                // Only the Rmb slot uses the second banner image; item ids and other currencies
                // keep the first.
                bgPath = (ResType)showResList[index] == ResType.Res_Rmb ? "banner_number_02" : bgPath;
            }


            AorImage bg = resItem.transform.Find("back").GetComponent<AorImage>();
            // Resizes the background to its sprite once the atlas image has loaded.
            bg.LoadImage("Atlas/MainPage/RGBA/MainPageAtlas_RGBA", bgPath,(_bg)=> {
                _bg.SetNativeSize();
            });
            bg.GetComponent<RectTransform>().anchoredPosition = new Vector2(showResBackPosList[index][0],showResBackPosList[index][1]);

            // Loads a hidden boost marker for every slot. Only ResType slots record it in
            // stuffUpIcon, and OnResUpdate then reruns so the marker's state is set.
            ResourceTool.CreatObj("CommRes/Common/StuffUp", _item =>
            {
                // Unity reports a destroyed component as null, so a load that finishes after this
                // view is gone destroys the marker instead of parenting it.
                if (this == null || this.gameObject == null)
                {
                    Destroy(_item);
                    return;
                }
                _item.gameObject.SetActive(false);
                _item.transform.SetParent(resItem.transform.Find("Image/StuffUpRoot"), false);
                stuffUpIconObj = _item.gameObject;
                if (showResList[index] is ResType)
                {
                    stuffUpIcon.Add((ResType)showResList[index], stuffUpIconObj);
                }
                OnResUpdate(showResList[index]);
            }, ELoadType.Default);
        }

        void RmbBuyBtnOnClick()
        {
            FunctionGuide.Instance.GuideRecharge(IsNeedAjustVipViewMoneyTitlePos);
        }

        void OnWarehouseChangeEvent(params object[] Args)
        {
            // Parses the first argument's text as a long, which throws if that text is not
            // numeric. Only 32101 triggers a refresh.
            long index = long.Parse(Args[0].ToString());
            if (index == 32101) //check is warehouse lvChange
            {
                OnAllResUpdate();
            }
        }

        /// <summary>
        /// Each entry goes in as arg[0], the one value OnResUpdate reads.
        /// </summary>
        void OnAllResUpdate(params object[] _Args)
        {
            for (int i = 0; i < showResList.Count; i++)
            {
                OnResUpdate(showResList[i]);
            }
        }

        void OnQueueChange(params object[] arg)
        {
            if (arg != null && arg.Length > 0)
            {
                // Only buff queue changes refresh, because OnResUpdate rechecks the boost markers
                // against the buff queue.
                MSGQueueType type = (MSGQueueType)arg[0];
                if (type == MSGQueueType.Buff)
                {
                    OnAllResUpdate();
                }
            }
        }


        void OnResUpdate(params object[] arg)
        {
            long num = 0;
            // arg[0] is either a long item id or a ResType; any other value leaves num at 0.
            object index = arg[0];
            if (index is long)
            {
                num = BagManager.Inst.GetItemDataCountBySid((long)index);
            }
            else if (index is ResType)
            {
                ResType type = (ResType)index;
                num = PlayerModel.Inst.GetCoinCount(type);
                // Refreshes this currency's marker, or, when it has none, every loaded marker.
                if (stuffUpIcon.ContainsKey(type))
                {
                    ShowStuffUpIcon(type);
                }
                else if (stuffUpIcon.Count > 0)
                {
                    foreach (var item in stuffUpIcon)
                    {
                        ShowStuffUpIcon(item.Key);
                    }
                }
            }
            // This ignores entries not shown here, and calls made before this entry's slot exists.
            if (showResList.IndexOf(index) == -1 || !oldResNumber.ContainsKey(index)) return;
            // Writes directly when the count is unchanged or the bar is inactive, because
            // StartCoroutine cannot start on an inactive object.
            if (num == oldResNumber[index] || !gameObject.activeInHierarchy)
            {
                string countText = GameUtils.NumToFormatString(num);
                Color32 textTintColor = mNormalColor;
                if (index is ResType)
                {
                    if ((ResType)index != ResType.Res_Rmb && (ResType)index != ResType.Res_Money)
                    {
                        // Overflow is checked first, so an overflowing count takes the storage
                        // tint regardless of the protected limit.
                        if (WarehouseModel.Inst.IsOverflow((ResType)index))
                        {
                            textTintColor = mBeyondWareHouseStorageLimit;
                        }
                        else if (num >= WarehouseModel.Inst.GetNowLvProtectedLimit((ResType)index))
                        {
                            textTintColor = mBeyondWareHouseProtectLimit;
                        }
                        else
                        {
                            textTintColor = mNormalColor;
                        }
                    }
                }
                showResTrans[index].text = ColorTools.HandlerTextAddColor(textTintColor, countText);
                // Stores the shown count so later updates compare against it.
                oldResNumber[index] = num;
                showResTrans[index].transform.localScale = Vector3.one;
            }
            else
            {
                UnityEngine.UI.Text target = showResTrans[index];
                // Kills running tweens on the text first, so repeated updates restart the pulse
                // instead of stacking it.
                target.transform.DOKill(false);
                if (target.gameObject.activeInHierarchy)
                {
                    // Pulses to 1.25 over 0.2 seconds. A currency then rolls toward the new count,
                    // while an item id rereads the bag and jumps straight to that count at normal
                    // scale.
                    target.transform.DOScale(1.25f, 0.2f).OnComplete(() =>
                    {
                        if (target.gameObject.activeInHierarchy && index is ResType)
                        {
                            StartCoroutine("DoTextRolling", new object[] { index });
                        }
                        else
                        {
                            if (index is long)
                            {
                                long itemNum = BagManager.Inst.GetItemDataCountBySid((long)index);
                                target.text = ColorTools.HandlerTextAddColor(mNormalColor, GameUtils.NumToFormatString(itemNum));
                                oldResNumber[index] = itemNum;
                            }
                            target.transform.localScale = Vector3.one;
                        }
                    });
                }
                else
                {
                    // A hidden text only resets its scale. oldResNumber keeps the old value, so a
                    // later update still sees the change.
                    target.transform.localScale = Vector3.one;
                }
            }

        }

        private void ShowStuffUpIcon(ResType type)
        {
            // Scans the mall buff goods against the running buff queue entries. The marker ends in
            // the state set by the last matching good in the list, so it shows only when that
            // good's buff is running.
            List<ShopGoodsData> shopItem = ShopModel.Instance.GetGoodsList(Def.ShopType.Mall, ShopGoodsType.Buff);
            List<MSGQueueItemData> queue = MSGQuequeManager.Inst.GetMSGQueueListByType(MSGQueueType.Buff);
            for (int i = 0; i < shopItem.Count; i++)
            {
                ItemConfig cfg = ConfigManager.Instance.GetConfigFromDic<ItemConfig>(shopItem[i].Config.goodsId);
                // Only goods whose item config has childType 100, and whose first use result as
                // text equals the currency's int value, count for this type.
                if (100 == cfg.childType)
                {
                    if (cfg.useResult[0].Length > 0)
                    {
                        if (cfg.useResult[0][0] == ((int)type).ToString())
                        {
                            ItemData data = ItemData.GetNewItemData(shopItem[i].Config.goodsId);
                            long buffId = data.baseData.buffId;
                            MSGQueueItemData queueItem = GetItemByBuffId(buffId, queue);
                            if (queueItem != null)
                            {
                                // Indexes stuffUpIcon directly, so type must already have a loaded
                                // marker; OnResUpdate only calls this for keys the dictionary
                                // holds.
                                stuffUpIcon[type].SetActive(true);
                                if (!stuffTimer.Contains(buffId))
                                {
                                    stuffTimer.Add(buffId);
                                    // Adds one timer per buff id, firing at LeftTime + 1 (59 left
                                    // gives 60), to recheck the marker after the buff ends.
                                    TimerManager.AddTimer(queueItem.LeftTime + 1, () => { SuffUpIconTimeOut(buffId); });
                                }
                            }
                            else
                            {
                                stuffUpIcon[type].SetActive(false);
                            }
                        }
                    }
                }
            }
        }

        private void SuffUpIconTimeOut(long key)
        {
            // The timer can fire after this view is destroyed; Unity's null comparison stops it
            // then.
            if (this == null)
            {
                return;
            }
            // Rechecks only the Rmb marker, then frees the buff id so a later show can schedule a
            // new timer.
            ShowStuffUpIcon(ResType.Res_Rmb);
            stuffTimer.Remove(key);
        }

        /// <summary>
        /// Linear search by SID; returns null when the buff is not in the queue.
        /// </summary>
        private MSGQueueItemData GetItemByBuffId(long buffId, List<MSGQueueItemData> dataList)
        {
            for (int i = 0; i < dataList.Count; i++)
            {
                if (dataList[i].SID == buffId)
                {
                    return dataList[i];
                }
            }
            return null;
        }


        IEnumerator DoTextRolling(object[] args)
        {
            // args[0] must be a ResType that has a remembered count. StartCoroutine by name passes
            // the array as the single argument.
            ResType type = (ResType)args[0];
            float time = Time.realtimeSinceStartup;
            // Rolls the shown value from the remembered count toward the live coin count,
            // restarting the 0.8-second ramp whenever the live count changes again. Real time is
            // used, so Time.timeScale does not affect it.
            long oldV = oldResNumber[type];
            long nowV = PlayerModel.Inst.GetCoinCount(type);
            while (true)
            {
                long tempNowV = PlayerModel.Inst.GetCoinCount(type);
                if (nowV != tempNowV)
                {
                    nowV = tempNowV;
                    time = Time.realtimeSinceStartup;
                }
                if (oldV == nowV)
                {
                    break;
                }
                // a grows from 0 to 1 over 0.8 seconds, and each frame moves the value by that
                // fraction of the remaining gap. Going from 1000 to 2000 reads 1250 at 0.2
                // seconds, then 1625 at 0.4 seconds, and once a reaches 1 the whole gap closes.
                float a = Mathf.Min(1, (Time.realtimeSinceStartup - time) / 0.8f);
                int num = (int)((nowV - oldV) * a);
                // Early frames can truncate to 0, which skips the text update but keeps the loop
                // running.
                if (num != 0)
                {
                    oldV += num;
                    // Snaps to the target once within 1, which ends the loop on the next check.
                    if (Mathf.Abs((oldV) - nowV) <= 1)
                    {
                        oldV = nowV;
                    }

                    string countText = GameUtils.NumToFormatString(oldV);
                    Color32 textTintColor = mNormalColor;
                    if (type != ResType.Res_Rmb && type != ResType.Res_Money)
                    {
                        if (WarehouseModel.Inst.IsOverflow(type))
                        {
                            textTintColor = mBeyondWareHouseStorageLimit;
                        }
                        else if (oldV >= WarehouseModel.Inst.GetNowLvProtectedLimit(type))
                        {
                            textTintColor = mBeyondWareHouseProtectLimit;
                        }
                        else
                        {
                            textTintColor = mNormalColor;
                        }
                    }
                    showResTrans[type].text = ColorTools.HandlerTextAddColor(textTintColor, countText);
                }
                yield return 0;
            }
            // Records the final count and eases the text back from the pulse scale.
            oldResNumber[type] = nowV;
            showResTrans[type].transform.DOScale(1, 0.2f);
        }

        public Vector2 GetResIconScreenAnchorPosition(ResType _ResType)
        {
            // Returns (-10000, -10000) when no text is available. A type with no slot throws from
            // the dictionary indexer instead.
            if (showResTrans == null)
                return new Vector2(-10000, -10000);
            if (showResTrans[_ResType].transform == null)
                return new Vector2(-10000, -10000);
            Vector2 _Result = AppMain.Instance.GetManager<HonorFore.GUI.AorUI.AorUIManager>().UICamera.WorldToScreenPoint(showResTrans[_ResType].transform.position);
            // Screen point of the count text through the UI camera, moved 50 pixels left.
            _Result -= new Vector2(50, 0);
            return _Result;
        }

        /// <summary>
        /// 闪烁方法
        /// </summary>
        /// <param name="_ResType"></param>
        public void ShiningResIcon(ResType _ResType)
        {
            // The icon is the Image sibling of the count text within the slot. It pulses to 1.2
            // over 0.05 seconds, then back to 1 over 0.01 seconds.
            Transform iconTransform = showResTrans[_ResType].transform.parent.Find("Image");
            iconTransform.DOScale(1.2f, 0.05f).OnComplete(delegate ()
            {
                iconTransform.DOScale(1f, 0.01f);
            });
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            AppMain.Instance.GlobalEvent.RemoveEvent(eName.OnResUpdate, OnResUpdate);
            AppMain.Instance.GlobalEvent.RemoveEvent(BuildingStateChange.LVChange, OnWarehouseChangeEvent);
            AppMain.Instance.GlobalEvent.RemoveEvent(MSGQueueState.QueueChange, OnQueueChange);

            for (int i = 0; i < stuffTimer.Count; i++)
            {
                TimerManager.RemoveTimer(() => { SuffUpIconTimeOut(stuffTimer[i]); });
            }
        }
    }
}
