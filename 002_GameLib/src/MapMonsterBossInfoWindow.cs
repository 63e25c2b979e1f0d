/*
 * Shows a legion boss map tile in three parts. Part 1 has the icon, level, description, damage
 * summary and HP slider; part 2 has the drop rewards from config; part 3 has the server ranking
 * with the player's own place. A countdown shows until the activity ends. OnStart takes the tile
 * data and a server ErlArray from start args, and ParseData turns the array into the damage
 * numbers and rank rows. The three Refresh methods run either immediately or after the activity
 * detail is fetched from the network. OnTimer reschedules itself every second while the window
 * exists.
 */
namespace GameLib
{
    using DG.Tweening;
    using HonorCore.Config;
    using HonorCore.Misc;
    using HonorCore.Net;
    using HonorCore.Net.Erl;
    using HonorCore.Time;
    using HonorFore.GUI.AorUI.layout;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;
using HonorFore.App;
using HonorFore.Asset;

    /// <summary>
    /// 军团BOSS活动的住处界面
    /// </summary>
    public class MapMonsterBossInfoWindow : AorWindowBase
    {
        /// <summary>
        /// Part 1 widgets. The countdown text object also carries jumpBtn, so tapping the timer
        /// opens the activity window.
        /// </summary>
        Transform part1;
        AorRawImage icon;
        Text nameText;
        Text descText;
        Text nowNumText;
        Text nowCountText;
        Slider slider;
        Text timerText;
        AorButton jumpBtn;

        Transform part2;
        MyScrollList awardList;

        Transform part3;
        Text myOrderText;
        AorButton myOrderBtn;
        GameObject myOrderArrow;
        AorButton allAwardBtn;
        MyScrollList rankList;

        ActivityDataSociatyMapBoss actData;
        List<RankListData> rankDataList;
        RankListData myRankData;
        /// <summary>
        /// One ranking row, built by ParseData from one server entry. orderId is the 1-based
        /// position in the server list.
        /// </summary>
        class RankListData
        {
            public int orderId;
            public string uid;
            public string name;
            public string sociatyName;
            public int killNum;
        }
        /// <summary>
        /// 展示的资源点TileData
        /// </summary>
        MapTileMonsterBossData showData;
        /// <summary>
        /// 展示的军团总伤害
        /// </summary>
        int lastNum;
        /// <summary>
        /// 最高伤害
        /// </summary>
        int allNum;
        /// <summary>
        /// 展示的玩家排名
        /// </summary>
        int lastCount;
        /// <summary>
        /// 展示的最大排名
        /// </summary>
        int allCount;

        public override void OnAwake()
        {
            base.OnAwake();
            Transform BottomTrans = transform;
            BottomTrans.Find("closeBtn").GetComponent<AorButton>().onClick.AddListener(Close);
            part1 = BottomTrans.Find("Part1");
            icon = part1.Find("icon").GetComponent<AorRawImage>();
            nameText = part1.Find("Name").GetComponent<Text>();
            descText = part1.Find("Info").GetComponent<Text>();
            nowNumText = part1.Find("Num1").GetComponent<Text>();
            timerText = part1.Find("Timer/Text").GetComponent<Text>();
            slider = part1.Find("Slider").GetComponent<Slider>();
            nowCountText = slider.transform.Find("Value").GetComponent<Text>();
            jumpBtn = timerText.GetComponent<AorButton>();
            part2 = BottomTrans.Find("Part2");
            awardList = part2.Find("scrollList").GetComponent<MyScrollList>();
            part3 = BottomTrans.Find("Part3");
            myOrderBtn = part3.Find("MyOrder").GetComponent<AorButton>();
            myOrderText = myOrderBtn.transform.Find("Text").GetComponent<Text>();
            myOrderArrow = myOrderText.transform.Find("Arrow").gameObject;
            allAwardBtn = part3.Find("ShowAwardBtn").GetComponent<AorButton>();
            rankList = part3.Find("RankList").GetComponent<MyScrollList>();
        }

        void Close()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.MapMonsterBossInfoWindow);
        }
       
        protected override void OnStart()
        {
            base.OnStart();

            // Start args are [tile data, ErlArray]. The array is parsed before any refresh because
            // parts 1 and 3 read the parsed fields.
            var _args = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.MapMonsterBossInfoWindow);
            //解析点击Tile数据
            showData = _args[0] as MapTileMonsterBossData;
            //解析服务器下发数据
            ParseData(_args[1] as ErlArray);


            var scriptName = "active_corps_boss";   //军团远征脚本名字
            ActivityShortInfo _actShortInfo = ActivityModel.Inst.GetActivityShortInfoByScriptName(scriptName);
            // When the activity detail has not been fetched yet, actData and all three refreshes
            // wait for the network callback; otherwise they run synchronously. Both paths take
            // element [0], so the typed activity list must have at least one entry.
            if (!_actShortInfo.AccessedNet)
            {
                ActivityModel.Inst.GetActivityDetailInfoByScriptNameFromNet(scriptName, () =>
                {
                    actData = ActivityModel.Inst.GetActivityListByType<ActivityDataSociatyMapBoss>(scriptName)[0];
                    RefreshPart1();
                    RefreshPart2();
                    RefreshPart3();
                });
            }
            else
            {
                actData = ActivityModel.Inst.GetActivityListByType<ActivityDataSociatyMapBoss>(scriptName)[0];
                RefreshPart1();
                RefreshPart2();
                RefreshPart3();
            }
            //计算活动结束时间
            OnTimer();

            jumpBtn.onClick = new Button.ButtonClickedEvent();
            jumpBtn.onClick.AddListener(() =>
            {
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.ActivityWindow, ELoadType.Sync, "active_corps_boss");//打开 军团远征活动界面
            });
        }

        private void RefreshPart1()
        {
            icon.LoadImage(showData.UIIconPath);
            // The level suffix is wrapped in a light gray color (219, 219, 219) after the boss
            // name.
            nameText.text = showData.Config.name + " " + ColorTools.HandlerTextAddColor(new Color32(219, 219, 219, 255), Lang.get("Common_Level", showData.Config.Lv));
            descText.text = showData.Config.desc;
            // lastNum and allNum come from elements 0 and 1 of the server array.
            nowNumText.text = Lang.get("Activity_NanManRuQin_Tip3", lastNum,allNum);
            // maxValue is set before value because a Unity Slider clamps value to its current
            // range. Assigning value first could cut it down to the old maximum.
            slider.maxValue = showData.maxNum;
            slider.value = showData.curNum;
            nowCountText.text = string.Format("{0}/{1}", GameUtils.NumToFormatString(showData.curNum), GameUtils.NumToFormatString(showData.maxNum));
        }
        void OnTimer()
        {
            // Unity's overloaded == treats a destroyed object as null. Once the window is gone,
            // the callback returns without rescheduling, which ends the chain.
            if (this == null || gameObject == null)
                return;
            var scriptName = "active_corps_boss";   //军团远征脚本名字
            ActivityShortInfo _actShortInfo = ActivityModel.Inst.GetActivityShortInfoByScriptName(scriptName);
            var actLeftTimeCount = _actShortInfo.GetLeftTimeCountDown();
            // The jump button is shown only while time remains. SetActive is called only when the
            // state actually changes.
            if (jumpBtn.gameObject.activeSelf != (actLeftTimeCount > 0))
            {
                jumpBtn.gameObject.SetActive(actLeftTimeCount > 0);
            }
            if (actLeftTimeCount > 0)
                timerText.text = TimeUtils.ConvertSecondSTo_h_m_s(actLeftTimeCount);
            else
                timerText.text = ColorTools.HandlerTextAddColor(Color.red,Lang.get("FirstWeek_Activity_End"));
            // Removing before adding keeps a single registration. A new one-second timer then runs
            // OnTimer again, which keeps the countdown ticking.
            TimerManager.RemoveTimer(OnTimer);
            TimerManager.AddTimer(1, OnTimer,true);
        }
        private void RefreshPart2()
        {
            // The reward list comes from the AwardConfig keyed by the boss config's dropItemRes.
            List<AwardData> _awardList = ConfigManager.Instance.GetConfigFromDic<AwardConfig>(showData.Config.dropItemRes).ParseAwardDataList(false);
            awardList.StartUpdataDragInfo(_awardList.Count, (trans, index) =>
            {
                trans.GetComponent<ItemPref>().SetData(_awardList[index]);
            }, "TSUprefabs/BagView/OnlyBagItem");
        }

        private void RefreshPart3()
        {
            // This default text and an empty click event stay in place when the player is not in
            // the ranking.
            myOrderText.text = Lang.get("LimitTimeRecruit_0");
            myOrderBtn.onClick = new Button.ButtonClickedEvent();
            myOrderArrow.SetActive(myRankData != null);
            if (myRankData != null)
            {
                myOrderText.text = myRankData.orderId.ToString();
                myOrderBtn.onClick.AddListener(()=>
                {
                    // orderId is 1-based, so subtracting one gives the row index to scroll to.
                    rankList.ResetItemListShow(myRankData.orderId - 1,0,0);
                });
            }
            allAwardBtn.onClick = new Button.ButtonClickedEvent();
            allAwardBtn.onClick.AddListener(() =>
            {
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.MapMonsterBossRankAwardWindow,ELoadType.Sync,showData.Config);
            });

            // The row count is the larger of loopcount - 2 and the ranking size. For example, with
            // loopcount 10 and 3 ranks, 8 rows are created and rows 3 to 7 return early without
            // being filled.
            rankList.StartUpdataDragInfo(Mathf.Max(rankList.loopcount - 2, rankDataList.Count) , (trans, index) =>
            {
                if (index >= rankDataList.Count)
                    return;
                RankListData _data = rankDataList[index];
                AorImage orderImage = trans.Find("RankImage").GetComponent<AorImage>();
                Text orderText = trans.Find("RankText").GetComponent<Text>();
                Text nameText = trans.Find("Name").GetComponent<Text>();
                Text countText = trans.Find("Info1").GetComponent<Text>();
                Text killCountText = trans.Find("Info2").GetComponent<Text>();
                // Ranks 1 to 3 show the atlas sprites RankOrder_1 to RankOrder_3. Lower ranks hide
                // the image and show the number as text.
                orderImage.gameObject.SetActive(_data.orderId <= 3);
                orderText.gameObject.SetActive(_data.orderId > 3);
                if (_data.orderId > 3)
                {
                    orderText.text = _data.orderId.ToString();
                }
                else
                {
                    //第一、第二、第三名
                    orderImage.LoadImage("Atlas/NewTagIcon/NewTagIconAtlas_RGB", "RankOrder_" + _data.orderId, null, "Atlas/NewTagIcon/NewTagIconMat");
                }
                nameText.text = _data.name;
                countText.text = _data.sociatyName;
                killCountText.text = GameUtils.NumToFormatString(_data.killNum);

            }, "TSUprefabs/MapPointInfo/MonsterBossRankItem");
          
        }

        /// <summary>
        /// Expected layout: [0] lastNum, [1] allNum, [2] lastCount, [3] allCount, [4] a list of
        /// entries. Entry fields are read at 0 (uid), 1 (name), 2 (legion name) and 4 (kill
        /// number).
        /// </summary>
        private void ParseData(ErlArray _erlarr)
        {
            // myRankData is reset first so that a parse with no matching uid leaves it null, and
            // part 3 then shows the unranked state.
            myRankData = null;
            lastNum = StringUtils.Str2Int(_erlarr.Value[0].GetValueString());
            allNum = StringUtils.Str2Int(_erlarr.Value[1].GetValueString());
            lastCount = StringUtils.Str2Int(_erlarr.Value[2].GetValueString());
            allCount = StringUtils.Str2Int(_erlarr.Value[3].GetValueString());
            rankDataList = new List<RankListData>();
            var rankList = _erlarr.Value[4] as ErlArray;
            for (int i = 0; i < rankList.Value.Length; i++)
            {
                var entry = rankList.Value[i] as ErlArray;
                RankListData rankData = new RankListData();
                // Rank comes from list position, so the server's order is taken as the ranking
                // order.
                rankData.orderId = i + 1;
                rankData.uid = entry.Value[0].GetValueString();
                rankData.name = entry.Value[1].GetValueString();
                rankData.sociatyName = entry.Value[2].GetValueString();
                rankData.killNum = StringUtils.Str2Int(entry.Value[4].GetValueString());
                rankDataList.Add(rankData);
                // The uid is compared with the local player's. If it appeared twice, the later
                // entry would win.
                if (rankData.uid == PlayerModel.Inst.Uid)
                {
                    myRankData = rankData;
                }
            }
        }
    }
   
}
