/*
 * Shows the details of a map monster. OnAwake caches the panel widgets and wires the close button.
 * OnStart reads the monster from the window's start arguments, builds and orders its drop list,
 * then RefreshPanel fills the texts and the scroll list. OnStart also checks whether the monster
 * drop bonus activity is running. If it is, the drop tip is swapped for a countdown that ticks
 * once per second and restores the tip when time runs out. Close also cancels any pending
 * countdown.
 */
using UnityEngine;
using UnityEngine.UI;
using HonorFore.GUI.AorUI.layout;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine.Events;
using HonorCore;
using HonorCore.Misc;
using HonorCore.Time;
using HonorFore.App;

namespace GameLib
{
    public class MapMonsterInfoWindow : AorWindowBase
    {
        private Text titleText;
        private AorRawImage Icon;
        private Text descText;
        private Text recommendFightValue;
        private Text Tip2;
        private Transform activeTip;
        private Text activeTiptext;
        /// <summary>
        /// The monster taken from StartArgs[0]. OnStart sets it and RefreshPanel reads it.
        /// </summary>
        private MapTileMonsterData data;
        private MyScrollList mItemScroll;
        /// <summary>
        /// The drops in display order. RefreshDropItem indexes into this list.
        /// </summary>
        private List<AwardData> dropList;

        public override void OnAwake()
        {
            base.OnAwake();

            Transform trans = transform;
            Transform panelTrans = trans.Find("Panel");
            ((Button)(panelTrans.Find("btn_close").GetComponent<AorButton>())).onClick.AddListener(Close);
            titleText = panelTrans.Find("Title/Text").GetComponent<Text>();
            Icon = panelTrans.Find("IconInfo/icon").GetComponent<AorRawImage>();
            descText = panelTrans.Find("IconInfo/Info").GetComponent<Text>();
            recommendFightValue = panelTrans.Find("recommendFightValue").GetComponent<Text>();
            Tip2 = panelTrans.Find("Tip2").GetComponent<Text>();
            mItemScroll = UIUtils.GetChild<MyScrollList>(panelTrans, "Items/scrollList", true);
            activeTip = panelTrans.Find("Tip3");
            activeTiptext = activeTip.Find("Text").GetComponent<Text>();
        }

        /// <summary>
        /// The activity data may need fetching first. If the active_addition info is already
        /// loaded, the check runs at once; otherwise it runs after the network fetch returns. If
        /// there is no such info, nothing happens.
        /// </summary>
        private void duplicate_drop_add()
        {
            CallBack _callBack = new CallBack(() =>
            {
                if (ActivityModel.Inst.IsAdditionActivityOpen("monster_drop_add"))
                {
                    Tip2.gameObject.SetActive(false);
                    activeTip.gameObject.SetActive(true);
                    // Cancelling first keeps a single repeating countdown running if this check
                    // fires more than once.
                    if (IsInvoking("duplicate_drop_addInvoke"))
                    {
                        CancelInvoke("duplicate_drop_addInvoke");
                    }
                    InvokeRepeating("duplicate_drop_addInvoke", 0f, 1f);
                }
            });

            ActivityShortInfo item = ActivityModel.Inst.GetActivityShortInfoByScriptName("active_addition");
            if (item != null)
            {
                if (item.AccessedNet)
                {
                    _callBack.Invoke();
                }
                else
                {
                    ActivityModel.Inst.GetActivityDetailInfoByScriptNameFromNet("active_addition", new CallBack(() =>
                    {
                        _callBack.Invoke();
                    }));
                }
            }
        }

        private void duplicate_drop_addInvoke()
        {
            ActivityDataBuff dropBuff = ActivityModel.Inst.GetTheAdditionActivity("monster_drop_add");

            // Seconds left = start + duration − now. For example, start 1000, duration 3600 and
            // now 4000 leave 600 seconds.
            long time = dropBuff.durationTime + dropBuff.startTime - TimeKit.GetNowUnixTime();
            Text activeTipText = (activeTip.transform.Find("Text")).GetComponent<Text>();
            if (time > 0)
            {
                activeTipText.text = "(" + TimeUtils.GetTimeChineseDesc(time) + Lang.get("LevelDetailWindow_16");
            }
            else
            {
                // Once time has run out, the normal tip is restored and the repeating call stops.
                Tip2.gameObject.SetActive(true);
                activeTip.gameObject.SetActive(false);
                CancelInvoke("duplicate_drop_addInvoke");
            }
        }

        private void Close()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.MapMonsterInfoWindow);
            // Stops the countdown so it does not keep firing on this component.
            CancelInvoke();
        }

        protected override void OnStart()
        {
            base.OnStart();

            duplicate_drop_add();

            var root = gameObject.GetComponent<AorWindowBase>();
            int index = 0;
            object[] args = root.StartArgs;
            data = args[index++] as MapTileMonsterData;
            
            // First-kill drops are included only if this monster type and level have not been
            // killed yet; otherwise null is passed.
            dropList = GameUtils.ParseItemToAwardData(data.Config.DropItemRes, MapModel.Instance.IsKilledMonsterLv(data.MonsterType, data.Lv) ? null : data.Config.FirstDropItemRes);

            // Orders the drops with first-kill drops first, then higher quality, then ascending
            // sort value. For example, with qualities 4 and 2, the quality check returns 2 − 4 =
            // −2, which puts the quality-4 item ahead.
            dropList.Sort((AwardData data1, AwardData data2) =>
            {
                if (data1.isFirst != data2.isFirst)
                {
                    if (data1.isFirst)
                        return -1;
                    if (data2.isFirst)
                        return 1;
                }

                if (data1.GetItemData.baseData.quality != data2.GetItemData.baseData.quality)
                {
                    return data2.GetItemData.baseData.quality - data1.GetItemData.baseData.quality;
                }
                return data1.GetItemData.baseData.sort - data2.GetItemData.baseData.sort;
            });
            RefreshPanel();
        }


        private void RefreshPanel()
        {
            titleText.text = data.Name + "  " + Lang.get("Common_Level_4", data.Lv);
            Icon.LoadImage(data.UIIconPath);
            descText.text = data.Config.desc;
            recommendFightValue.text = Lang.get("Map_Func_Tip5", data.Config.RecommendSoliderNum);
            // Passes the recommended soldier number to FormationManager as the monster's power.
            FormationManager.Instance.MonsterPower = data.Config.RecommendSoliderNum;
            Tip2.text = Lang.get("MapFuncMenuManage_1");
            // The drop tip is hidden when there are no drops.
            Tip2.gameObject.SetActive(dropList.Count != 0);
            string itemRes = ItemPref.GetItemPath(ItemPref.ItemPrefType.prop);
            // Gives the scroll list the drop count, RefreshDropItem as the per-row fill callback
            // and the prop item prefab path.
            mItemScroll.StartUpdataDragInfo(dropList.Count, RefreshDropItem, itemRes, 0, null, null, true);
        }

        private void RefreshDropItem(Transform pre, int index)
        {
            // A row may arrive without an ItemPref, so one is added if needed. The row is then set
            // up as a prop at 0.8 scale, with its name hidden and a first-kill marker for
            // first-kill drops.
            ItemPref itemPref = pre.GetComponent<ItemPref>();
            if (itemPref == null)
            {
                itemPref = pre.gameObject.AddComponent<ItemPref>();
            }
            itemPref.PrefType = ItemPref.ItemPrefType.prop;
            ItemPref item = pre.GetComponent<ItemPref>();
            item.SetScale(Vector3.one * 0.8f);
            item.SetData(dropList[index], true, false);
            item.ShowName(false, false);
            item.ShowFirstKill(dropList[index].isFirst);
        }

    }
}
