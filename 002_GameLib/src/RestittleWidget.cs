/*
 * A MonoSwitch panel that shows up to six resource counters, each keyed by either a boxed long
 * item id or a ResType value. InitResTittle stores the list and creates one row prefab per entry;
 * each row's creation callback sets up its text, icon, background and click handler and seeds the
 * cached count. Global resource-update and building-level events then reach OnResUpdate, which
 * either writes the new number at once or pops the text with a scale tween and starts
 * DoTextRolling to count from the cached value to the live one. showResTrans and oldResNumber
 * share the same keys, and an update takes effect only once both hold the entry.
 */
using DG.Tweening;
using BattleSystem;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using HonorCore;
using HonorCore.Config;
using HonorCore.Enent;
using HonorCore.Time;
using HonorFore.App;
using HonorFore.Asset;
using HonorFore.GUI.AorUI;
using UnityEngine;
using UnityEngine.UI;
using Color = UnityEngine.Color;

namespace GameLib
{
    /// <summary>
    /// 资源界面
    /// </summary>
    public class RestittleWidget : MonoSwitch
    {
        private Color32 mBeyondWareHouseStorageLimit = new Color32(250, 78, 78, 255);

        // 资源越过保护线
        private Color32 mBeyondWareHouseProtectLimit = new Color32(255, 181, 108, 255);
        private Color32 mNormalColor = new Color32(255, 255, 255, 255);

        //UI_text
        private Dictionary<object, AorText> showResTrans = new Dictionary<object, AorText>(4);
        /// <summary>
        /// Last count written to each entry's text; OnResUpdate compares it with the live count to
        /// choose between an instant write and a rolling animation, and DoTextRolling starts
        /// counting from it.
        /// </summary>
        private Dictionary<object, long> oldResNumber = new Dictionary<object, long>(4);

        //消耗道具倍增中
        private Dictionary<ResType, GameObject> stuffUpIcon = new Dictionary<ResType, GameObject>();
        /// <summary>
        /// Buff ids that already have a timeout timer scheduled, so ShowStuffUpIcon schedules at
        /// most one timer per buff at a time.
        /// </summary>
        private List<long> stuffTimer = new List<long>();
        //UI_btn
        private AorButton mRmbBuyBtn;

        //component
        [SerializeField] private bool mestShow = false;

        public bool IsNeedAjustVipViewMoneyTitlePos = false;
        /// <summary>
        /// InitResTittle skips entries at index 6 or above with a warning, so at most six rows are
        /// created.
        /// </summary>
        private const int maxShowResCount = 6;
        /// <summary>
        ///  需要显示的资源类型
        /// </summary>
        private List<object> showResList = new List<object>();
        private Transform resGrid;
        
        /// <summary>
        /// Only appends to the list. InitResTittle replaces the whole list, and an entry added
        /// after it has no row, so OnResUpdate ignores it because oldResNumber lacks the key.
        /// </summary>
        public void AddShowItem(long itemId)
        {
            showResList.Add(itemId);
        }
       

        public override void OnAwake()
        {
            base.OnAwake();
            var uiTrans = this.transform;
            // InitResTittle's creation callbacks drop a row when this lookup returns null.
            resGrid = uiTrans.Find("showRoot");
        }

        protected override void OnStart()
        {
            base.OnStart();
            // Handlers receive the changed entry as their first argument. OnDestroy removes both
            // registrations with the same method groups.
            AppMain.Instance.GlobalEvent.AddEvent(eName.OnResUpdate, this.OnResUpdate);
            AppMain.Instance.GlobalEvent.AddEvent(BuildingStateChange.LVChange, OnWarehouseChangeEvent);
        }

        public void InitResTittle(List<object> resList)
        {
            showResList = resList;
            for (int i = 0; i < showResList.Count; i++)
            {
                // A per-iteration copy, so each creation callback uses its own index for the row
                // name and the showResList lookup instead of the shared loop variable.
                int index = i;
                if (index >= maxShowResCount)
                {
                    HonorCore.Log.Warning("超过最多展示资源");
                    continue;
                }
                ResourceTool.CreatObj("CommRes/Common/Items/ResouceTittleItem", resItem =>
                {
                    if (resItem == null || resGrid == null)
                        return;
                    resItem.name = index.ToString();
                    resItem.transform.SetParent(resGrid, false);
                    resItem.transform.localScale = Vector3.one;
                    resItem.transform.localPosition = Vector3.zero;

                    InitAllResItem(resItem.transform, index);
                });
            }
        }

        private void InitAllResItem(Transform resItem, int index)
        {

            // Dictionary.Add throws on a duplicate key, so an id or ResType listed twice fails at
            // its second row, as does a second InitResTittle call for the same entries.
            showResTrans.Add(showResList[index], resItem.Find("text_num").GetComponent<AorText>());
            // 数字初始化 
            long _Num = 0;
            long _id = 0;
            // Item ids are counted from the bag and ResType values from the player's coins; the
            // enum's integer value also serves as the item id for the icon lookup below.
            if (showResList[index] is long)
            {
                _id = (long)showResList[index];
                _Num = BagManager.Inst.GetItemDataCountBySid((long)showResList[index]);
            }
            else if (showResList[index] is ResType)
            {
                _id = (int)(ResType)showResList[index];
                _Num = PlayerModel.Inst.GetCoinCount((ResType) showResList[index]);
               

            }

            // Seeding the cache with the current count makes OnResUpdate see no change, so the
            // first display is written directly with no animation.
            oldResNumber.Add(showResList[index],_Num);
            OnResUpdate(showResList[index]);
            //添加图标
            var icon = resItem.Find("Image").GetComponent<AorRawImage>();
            if (icon != null)
            {
              var itemData = ItemData.GetNewItemData(_id);
                icon.LoadImage(itemData.baseData.alphaIcon);
            }
            string bgPath = "banner_number_01";
            if (showResList[index] is ResType)
            {
                // Rmb rows use the second banner; every other entry keeps the first.
                bgPath = (ResType)showResList[index] == ResType.Res_Rmb ? "banner_number_02" : bgPath;
            }

            //按钮
            var btn = resItem.Find("Button").GetComponent<AorButton>();
            btn.gameObject.SetActive(true);
            // A long item id gets no handler; the enum casts below run only for ResType entries,
            // as an unboxing cast of a boxed long to the enum throws.
            if (showResList[index] is long)
            {
            }
            else if ((ResType) showResList[index] == ResType.Res_Rmb)
                btn.onClick.AddListener(() =>
            {
                // The recharge tab of the VIP view opens only when IsOpenRecharge(true) returns
                // true.
                if (Main.Inst.IsOpenRecharge(true))
                    ShowWindowManager.Instance.OpenUI(Def.eWindowType.VIPView, ELoadType.Default, new object[]{VipViewTag.Recharge});

            });
            else if ((ResType)showResList[index] == ResType.Res_Wood|| (ResType)showResList[index] == ResType.Res_Iron || (ResType)showResList[index] == ResType.Res_Mineral || (ResType)showResList[index] == ResType.Res_Forage)
            {
                btn.onClick.AddListener(() =>
                {
                    // If the buy/use panel is already open, it is told to refresh instead of being
                    // opened again.
                    if (!ShowWindowManager.Instance.IsWindowExist(Def.eWindowType.ResBuyUseView))
                        CommonModel.Inst.OpenResBuyUsePanel();
                    else
                        AppMain.Instance.GlobalEvent.DispatchEvent(eNameUI.ResBuyUse_Refresh);
                });
            }
            else if ((ResType)showResList[index] == ResType.Res_Money)
            {
               
            }
            else
            {
                btn.onClick.AddListener(() =>
                {
                    // Other ResType values look up the item config whose id is the enum's integer
                    // value and show where that item drops.
                    DropSourceModel.Instance.ShowDropSourceInfo(ConfigManager.Instance.GetConfigFromDic<ItemConfig>((int)(ResType) showResList[index]));
                });
            }
            btn.onClick.AddListener(() =>
            {
            });
            var bg = resItem.Find("back").GetComponent<AorImage>();
            bg.LoadImage("Atlas/MainPage/RGBA/MainPageAtlas_RGBA", bgPath , _bg => _bg.SetNativeSize(), "");
        }

        void RmbBuyBtnOnClick()
        {
            FunctionGuide.Instance.GuideRecharge(IsNeedAjustVipViewMoneyTitlePos);
        }


        void OnWarehouseChangeEvent(params object[] Args)
        {
            // The argument is parsed through its string form, so any numeric type is accepted, and
            // a non-numeric one throws FormatException. Only id 32101 refreshes every row.
            var _id = System.Int64.Parse(Args[0].ToString());
            if (_id == 32101)
            {
                OnAllResUpdate();
            }
        }

        /// <summary>
        /// Re-runs OnResUpdate for every listed entry, so each row either updates at once or
        /// animates by the same rules.
        /// </summary>
        void OnAllResUpdate(params object[] _Args)
        {
            for (int i = 0; i < showResList.Count; i++)
            {
                OnResUpdate(showResList[i]);
            }
        }

        private void OnResUpdate(params object[] arg)
        {
            long _Num = 0;
            object type = arg[0];
            if (type is long)
            {
                _Num = BagManager.Inst.GetItemDataCountBySid((long)type);
            }
            else if (type is ResType)
            {
                ResType newType = (ResType) type;
                _Num = PlayerModel.Inst.GetCoinCount(newType);

                //消耗道具倍增
                if (stuffUpIcon.ContainsKey(newType))
                {
                    ShowStuffUpIcon(newType);
                }
                else if (stuffUpIcon.Count > 0)
                {
                    foreach (var v in stuffUpIcon)
                    {
                        ShowStuffUpIcon(v.Key);
                    }
                }
            }

            // Entries not in the list, or whose row has not finished its setup, stop here,
            // although their count was already read above.
            if (showResList.IndexOf(type) == -1 || !oldResNumber.ContainsKey(type))
                return;
            // With an unchanged count or an inactive panel, the text, the cache and the scale are
            // set at once, so a hidden panel never animates and shows the right number when
            // reopened.
            if (_Num == oldResNumber[type] || !gameObject.activeInHierarchy)
            {
                string numStr = GameUtils.NumToFormatString(_Num);
                Color32 mShowType = mNormalColor;
                showResTrans[type].text = ColorTools.HandlerTextAddColor(mShowType, numStr);
                oldResNumber[type] = _Num;
                showResTrans[type].transform.localScale = Vector3.one;
            }
            else
            {
                var tran = showResTrans[type];
                // Killing tweens on the text stops an earlier pop or shrink, including its
                // completion callback, before the new pop starts.
                tran.transform.DOKill();
                if (tran.gameObject.activeInHierarchy)
                {
                    // The cache is not updated here. A second change during the 0.2 s pop still
                    // differs from it and restarts the pop. DoTextRolling writes the cache when
                    // the roll finishes.
                    tran.transform.DOScale(1.25f, 0.2f).OnComplete(() =>
                    {
                        if (tran.gameObject.activeInHierarchy)
                            StartCoroutine("DoTextRolling", new object[] {type});
                        else
                            tran.transform.localScale = Vector3.one;
                    });
                }
                else
                {
                    tran.transform.localScale = Vector3.one;
                }
            }
        }

        private void ShowStuffUpIcon(ResType type)
        {
            // The last argument to GetItemData on the ItemData line is 1. Callers pass keys of
            // stuffUpIcon, because the indexer below has no fallback for a missing type.
            var user = ShopModel.Instance.GetGoodsList(Def.ShopType.Mall, ShopGoodsType.Buff);
            var buffs = MSGQuequeManager.Inst.GetMSGQueueListByType(MSGQueueType.Buff);
            for (int i = 0; i < user.Count; i++)
            {
                var item = ConfigManager.Instance.GetConfigFromDic<ItemConfig>(user[i].Config.goodsId);
                // Only items with childType 100 and a non-empty first useResult row can match.
                // That row's first string is compared with the enum's integer text, so a type
                // whose value is 3 matches "3". When several goods match, the last one processed
                // decides the icon's visibility.
                if (100 != item.childType ||
                    item.useResult[0].Length == 0)
                    continue;
                if (item.useResult[0][0] != ((int)type).ToString())
                    continue;
                
                long buffId = ItemData.GetNewItemData(user[i].Config.goodsId, null, 1).baseData.buffId;
                var buffItem = GetItemByBuffId(buffId, buffs);
                if (buffItem != null)
                {
                    stuffUpIcon[type].SetActive(true);
                    if (!stuffTimer.Contains(buffId))
                    {
                        stuffTimer.Add(buffId);
                        // The delay is the buff's LeftTime plus one. When it fires, the icon check
                        // runs again and the id leaves stuffTimer.
                        TimerManager.AddTimer(buffItem.LeftTime + 1, () => { SuffUpIconTimeOut(buffId); });
                    }
                }
                else
                {
                    stuffUpIcon[type].SetActive(false);
                }
            }
        }

        private void SuffUpIconTimeOut(long key)
        {
            ShowStuffUpIcon(ResType.Res_Rmb);
            // Removing the id lets a later ShowStuffUpIcon call schedule a fresh timer for the
            // same buff.
            stuffTimer.Remove(key);
        }
        
        /// <summary>
        /// Linear search by SID. Null means the buff is not in the queue, and the caller then hides
        /// the icon.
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

        /// <summary>
        /// Any entry that is not a long is cast to ResType, and the cast throws for other boxed
        /// types.
        /// </summary>
        private long GetShownCount(object type)
        {
            if (type is long)
                return BagManager.Inst.GetItemDataCountBySid((long)type);
            return PlayerModel.Inst.GetCoinCount((ResType)type);
        }

        /// <summary>
        /// 文本计数滚动
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        private IEnumerator DoTextRolling(object[] args)
        {
            // The entry may be a long item id or a ResType; the count is read to match.
            object type = args[0];
            // The time origin restarts whenever the live count changes, so each change gets a full
            // 0.8 s roll.
            float time = Time.realtimeSinceStartup;
            // 动画时间
            const float DOTWEEN_TIME = 0.8f;
            var oldV = oldResNumber[type];
            long nowV = GetShownCount(type);
            while (true)
            {
                long currValue = GetShownCount(type);
                if (nowV != currValue)
                {
                    nowV = currValue;
                    time = Time.realtimeSinceStartup;
                }

                if (oldV == nowV) break;
                // Each frame adds a share of the remaining gap, not of the total. For example,
                // from 100 toward 180 at 0.2 s, progress is 0.25, so 20 is added and the display
                // shows 120. At 0.25 s, progress is 0.3125 of the remaining 60, so 18 is added and
                // it shows 138. Once progress reaches 1, the whole gap is added, so the loop
                // always ends.
                float progress = Mathf.Min(1, (Time.realtimeSinceStartup - time) / DOTWEEN_TIME);
                int value = (int) ((nowV - oldV) * progress);
                // Early frames with a small gap can truncate to 0, leaving the text unchanged that
                // frame.
                if (value != 0)
                {
                    oldV += value;
                    if (Mathf.Abs(oldV - nowV) <= 1)
                        oldV = nowV;
                    string numStr = GameUtils.NumToFormatString(oldV);
                    Color32 mShowType = mNormalColor;
                    showResTrans[type].text = ColorTools.HandlerTextAddColor(mShowType, numStr);
                }

                // Yields one frame per step, so the roll follows the frame rate while its length
                // depends on real time.
                yield return 0;
            }

            // The cache catches up only here, and the text shrinks back from the 1.25 pop.
            oldResNumber[type] = nowV;
            showResTrans[type].transform.DOScale(1f, 0.2f);
        }

        public Vector2 GetResIconScreenAnchorPosition(ResType _ResType)
        {

             // Returns (-10000, -10000) when the dictionary or the entry's transform is null.
             // Otherwise it projects the child named Image under the text's transform through the
             // UI camera. A type missing from the dictionary makes the indexer throw.
             if(showResTrans == null)
              return  new Vector2(-10000f,-10000f);
             if(showResTrans[_ResType].transform == null)
                 return  new Vector2(-10000f,-10000f);
            return (Vector2) AppMain.Instance.GetManager<AorUIManager>().UICamera.WorldToScreenPoint(showResTrans[_ResType].transform.Find("Image").position);  
        }

        public void ShiningResIcon(ResType _ResType)
        {
            Transform iconTransform  = showResTrans[_ResType].transform.Find("Image");
            
            // Two yoyo loops scale to 1.2 and back within 0.1 s, then the icon is set to scale 1
            // over 0.01 s.
            iconTransform.DOScale(1.2f,0.05f).SetLoops(2,LoopType.Yoyo).OnComplete(()=>{iconTransform.DOScale(1f,0.01f);});
            
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.OnResUpdate, this.OnResUpdate);
            AppMain.Instance.GlobalEvent.RemoveEvent(BuildingStateChange.LVChange, OnWarehouseChangeEvent);
            for (int i = 0; i < stuffTimer.Count; i++)
            {
                TimerManager.RemoveTimer(() => { SuffUpIconTimeOut(stuffTimer[i]); });
            }
        }
    }
}
