/*
 * Lists the rank reward tiers of a legion boss config. OnStart wraps each entry of
 * config.RankAward in an ActivityRankData. RefreshView binds those entries to a recycled scroll
 * list in which each row shows a rank badge or range and a grid of reward items. The grid grows on
 * demand by cloning its template child "0". Each row's inner ScrollRect gets a NestedScrollRect
 * linked to the outer list's view.
 */
namespace GameLib
{
    using HonorCore.Config;
    using HonorCore.Time;
    using HonorFore.GUI.AorUI.layout;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;
using HonorFore.App;

    /// <summary>
    /// 军团BOSS活动的排名奖励界面
    /// </summary>
    public class MapMonsterBossRankAwardWindow : AorWindowBase
    {
        MyScrollList awardList;

        List<ActivityRankData> awardDataList;
        public override void OnAwake()
        {
            base.OnAwake();
            Transform BottomTrans = transform;
            BottomTrans.Find("closeBtn").GetComponent<AorButton>().onClick.AddListener(Close);
            awardList = BottomTrans.Find("AwardList").GetComponent<MyScrollList>();
            
        }

        void Close()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.MapMonsterBossRankAwardWindow);
        }

        /// <summary>
        /// The start arg is the MapMonsterConfig sent by the boss info window's award button. A
        /// null or empty RankAward leaves the list empty.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
            awardDataList = new List<ActivityRankData>();
            //解析奖励列表
            var _args = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.MapMonsterBossRankAwardWindow);
            var config = _args[0] as MapMonsterConfig;
            if (config.RankAward != null && config.RankAward.Length > 0)
            {
                for (int i = 0; i < config.RankAward.Length; i++)
                {
                    awardDataList.Add(new ActivityRankData(config.RankAward[i]));
                }
            }

            RefreshView();
        }

        private void RefreshView()
        {
            awardList.StartUpdataDragInfo(awardDataList.Count, (trans, index) =>
            {
                ActivityRankData _rankData = awardDataList[index];
                AorImage orderImage = trans.Find("RankImage").GetComponent<AorImage>();
                Text orderText = trans.Find("RankText").GetComponent<Text>();
                ScrollRect awardList = trans.Find("Panel").GetComponent<ScrollRect>();
                Transform awardsTrans = awardList.transform.Find("ItemGrid");
                // Num0 and Num1 bound the rank range. For example, 4 and 10 show "4-10", 5 and 5
                // show "5", and ranks 1 to 3 use the badge sprite instead of text.
                orderImage.gameObject.SetActive(_rankData.Num0 <= 3);
                orderText.gameObject.SetActive(_rankData.Num0 > 3);
                if (_rankData.Num0 > 3)
                {
                    if (_rankData.Num0 == _rankData.Num1)
                        orderText.text = _rankData.Num0.ToString();
                    else
                        orderText.text = _rankData.Num0 + "-" + _rankData.Num1;
                }
                else
                {
                    //第一、第二、第三名
                    orderImage.LoadImage("Atlas/NewTagIcon/NewTagIconAtlas_RGB", "RankOrder_" + _rankData.Num0, null, "Atlas/NewTagIcon/NewTagIconMat");
                }

                // The loop runs to the larger of the reward count and the existing child count.
                // With 5 children and 3 rewards, children 3 and 4 are hidden. With 7 rewards,
                // clones named 5 and 6 are added. Naming clones by index lets Find(j) locate them.
                for (var j = 0; j < _rankData.PreAwardDataList.Count || j < awardsTrans.childCount; j++)
                {
                    if ((j + 1) > awardsTrans.childCount)
                    {
                        GameObject go = UIUtils.AddChild(awardsTrans.Find("0").gameObject);
                        go.name = j.ToString();
                        go.SetActive(true);
                        go.transform.SetParent(awardsTrans,false);
                    }
                    Transform tempTrans = awardsTrans.Find(j.ToString());
                    tempTrans.gameObject.SetActive(j < _rankData.PreAwardDataList.Count);
                    if (j < _rankData.PreAwardDataList.Count)
                    {
                        ItemPref pref = tempTrans.GetComponent<ItemPref>();
                        pref.SetData(_rankData.PreAwardDataList[j]);
                    }
                }
                // With three or fewer rewards, the inner scroll and its nested forwarder are both
                // disabled.
                awardList.enabled = _rankData.PreAwardDataList.Count > 3;
                // Rows are recycled, so the NestedScrollRect is added only the first time a row
                // object is bound.
                var tempList = awardList.transform.GetComponent<NestedScrollRect>();
                if (tempList == null)
                {
                    tempList = awardList.gameObject.AddComponent<NestedScrollRect>();
                }
                // this.awardList is the outer MyScrollList field, which the local ScrollRect
                // variable of the same name shadows inside the lambda.
                tempList.anotherScrollRect = this.awardList.View;
                tempList.enabled = awardList.enabled;
                tempList.SingleDrag = false;
            }, "TSUprefabs/MapPointInfo/MonsterBossRankAwardItem");
        }
    }   
}
