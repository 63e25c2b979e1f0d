/*
 * Represents a boss monster tile on the world map. It parses the server record for the maximum and
 * current counts and, depending on the monster type, for an owning guild or an activity id. It
 * then decides which tile actions are offered and runs them. The action methods read the fields
 * filled by HandleServceData, so they reflect the record that was parsed last. Guild-owned boss
 * types restrict team attacks to members of the owning guild. Attack actions continue inside
 * window callbacks and network replies, so the return value of UseMapTileFunction only reports
 * whether the first checks passed.
 */
using System;
using System.Collections.Generic;
using HonorCore.Config;
using HonorCore.Misc;
using HonorCore.Net;
using HonorCore.Net.Erl;
using HonorCore.Time;
using UnityEngine;
using HonorFore.Asset;

namespace GameLib
{
    //怪物Boss地块
    //【ERL数据】[MapInfoType, 怪物boss配置Id, [maxNum, num, ...]]
    public class MapTileMonsterBossData : MapTileMonsterData
    {
        /// <summary>
        /// Stays 0 unless the record for a boss of another type carries a parsable id; it is later
        /// passed to the extra-info request narrowed to int.
        /// </summary>
        public long activeSid = 0;//活动Sid
        //
        public long maxNum;//最大数量
        public long curNum;//当前数量
        //
        public string SociatyUID;//公会uid
        public string SociatyNameSimple; //BOSS所属公会简称
        //
        public override MapInfoType Type
        {
            get { return MapInfoType.monsterBoss; }
        }
        //处理Erl数据
        public override void HandleServceData(ErlArray arr)
        {
            // Base parsing runs first; the type checks below rely on MonsterType, which is not set
            // in this class.
            base.HandleServceData(arr);
            this.spriteId = 105;
            //数量数据
            ErlArray maxArr = arr.Value[1] as ErlArray;
            // The counts come from the third element of the array at index 1. Index 0 is the
            // maximum, index 1 the current count, and index 2 depends on the monster type, as
            // handled below.
            ErlArray randArr = maxArr.Value[2] as ErlArray;
            this.maxNum = StringUtils.ToLong(randArr.Value[0].GetValueString());
            this.curNum = StringUtils.ToLong(randArr.Value[1].GetValueString());
            //活动sid
            if (this.MonsterType == MapMonsterType.GongHuiShengJie)
            {
                // For guild boss types, index 2 is a list whose entries 0 and 2 are pairs; the
                // value at position 1 of each pair is the owning guild's uid or short name.
                ErlList listSocierty = randArr.Value[2] as ErlList;
                ErlArray uidArr = listSocierty.Value[0] as ErlArray;
                ErlArray nameArr = listSocierty.Value[2] as ErlArray;
                this.SociatyUID = uidArr.Value[1].GetValueString();
                this.SociatyNameSimple = nameArr.Value[1].GetValueString();
            }
            else if (this.MonsterType == MapMonsterType.DarkSoulArmyBoss)
            {
                ErlList listSocierty = randArr.Value[2] as ErlList;
                ErlArray uidArr = listSocierty.Value[0] as ErlArray;
                ErlArray nameArr = listSocierty.Value[2] as ErlArray;
                this.SociatyUID = uidArr.Value[1].GetValueString();
                this.SociatyNameSimple = nameArr.Value[1].GetValueString();

                // Hands this tile to the activity object found by the "active_darkSoulAttack"
                // script name, so that activity can reach the boss tile.
                ActivitySociatyData_DarkSoul darksoulData =
                ActivityModel.Inst.GetActivityByScriptName("active_darkSoulAttack") as ActivitySociatyData_DarkSoul;
                darksoulData.MapTileBossData = this;
            }
            else
            {
                string str = randArr.Value[2].GetValueString();
                // TryParse leaves activeSid at 0 when the entry is not a number, for example when
                // it is empty.
                long.TryParse(str, out this.activeSid);
            }
        }
        //获取地块功能列表
        public override List<PlayerMapFunc> GetTileFuncList(int _u, int _v)
        {
            // ChaKan is always offered first; the attack entries depend on the attack flags in
            // Config.
            List<PlayerMapFunc> tileBtnList = new List<PlayerMapFunc>();
            tileBtnList.Add(PlayerMapFunc.ChaKan);
            if (Config.IsSingleAttack)
            {
                tileBtnList.Add(PlayerMapFunc.GongJi);
            }
            if (Config.IsTeamAttack)
            {
                // For the two guild-owned types, the team attack appears only when the player's
                // guild uid equals the uid parsed from the record; every other boss type offers it
                // without that check.
                if (MonsterType == MapMonsterType.GongHuiShengJie
                 || MonsterType == MapMonsterType.DarkSoulArmyBoss)
                {
                    //公会世界Boss只让本公会人打
                    if (SociatySystemModel.Inst.MySociatyData.Uid == this.SociatyUID)
                        tileBtnList.Add(PlayerMapFunc.JiJieGongJi);
                }
                else
                {
                    tileBtnList.Add(PlayerMapFunc.JiJieGongJi);
                }
                
            }
            return tileBtnList;
        }

        //触发地图功能按钮
        public override bool UseMapTileFunction(MapTileView mapView, PlayerMapFunc type, params object[] args)
        {
            switch (type)
            {
                //查看
                case PlayerMapFunc.ChaKan:
                    {
                        // Opens one of three windows by monster type; for any other type the
                        // server is first asked for extra activity info.
                        if (this.MonsterType == MapMonsterType.GongHuiShengJie || this.MonsterType == MapMonsterType.MoJingBoss)
                        {
                            ShowWindowManager.Instance.OpenUI(Def.eWindowType.MapMonsterInfoWindow, ELoadType.Default, this);
                        }
                        else if (this.MonsterType == MapMonsterType.DarkSoulArmyBoss)
                        {
                            ShowWindowManager.Instance.OpenUI(Def.eWindowType.SociatyActivityDescriptionWindow, ELoadType.Default
                                , new object[] { ActivityModel.Inst.GetActivityByScriptName("active_darkSoulAttack"), false });
                        }
                        else
                        {
                            // Arguments are the activity id narrowed to int, 1, and this tile's
                            // InfoUid. The window opens only for a non-empty reply, which is
                            // passed to it together with this tile.
                            GameNetBase.getNet<ActivityNet>().GetActivityEctraInfo
                                ((int)this.activeSid, 1, this.InfoUid,
                                (ErlArray _erlArr) =>
                                {
                                    if (_erlArr == null || _erlArr.Value.Length == 0)
                                    {
                                        return;
                                    }
                                    ShowWindowManager.Instance.OpenUI(Def.eWindowType.MapMonsterBossInfoWindow, ELoadType.Default, this, _erlArr);
                                });
                        }

                    }
                    break;
                //挑战
                case PlayerMapFunc.GongJi:
                    {
                        // A cap of 0 turns this check off; otherwise players at or above the cap
                        // are refused. For example, with a cap of 30 a level-30 player gets the
                        // tip and the method returns false.
                        if (PlayerModel.Inst.Lv >= this.Config.AttackLimitLv && this.Config.AttackLimitLv != 0)
                        {
                            PopViewManager.Instance.ShowFloatView(Lang.get("ActivitySouthMonster", this.Config.AttackLimitLv));
                            return false;
                        }

                        // Closes the tile menu and opens formation selection; the rest runs in the
                        // callback with the chosen formation index.
                        MapFuncMenuManage.Inst.HideFuncMenu(true, true);
                        ShowWindowManager.Instance.OpenUI(Def.eWindowType.FormationWindow, ELoadType.Default,
                            FormationShowViewType.SelectFormationWindow, OpenSelectFormationType.GoToBattle,
                        (CallBack<int>)((int formationIndex) =>
                        {
                            if (MapModel.Instance.DummyMap)      //虚拟地图不允许点图标操作
                            {
                                return;
                            }

                            // Once the formation passes ForamtionStateCheck for this action, the
                            // tile is looked up again by position before attacking, so a boss that
                            // is already gone yields a tip instead of an attack.
                            FormationData fd = FormationManager.Instance.FormationDic[formationIndex];
                            MapFuncMenuManage.Inst.ForamtionStateCheck(fd, type,
                            new CallBack(() =>
                            {
                                //防止 副本Boss的超时问题
                                var tileData = MapModel.Instance.GetMapTileData(this.GetPosInt, true);
                                if (tileData == null)
                                {
                                    PopViewManager.Instance.ShowFloatView(Lang.get("SelectFormtion_Tip_1"));
                                    return;
                                }

                                // The completion callback deducts the attack cost locally: cost[0]
                                // is cast to the resource type and cost[1] is the amount.
                                this.OnGongJi(formationIndex, this.GetPosInt.ToString(), () =>
                                {
                                    //利用costresource hack Gongji的资源
                                    PlayerModel.Inst.UseCoinResource(
                                        (ResType)(int)this.Config.cost[0],
                                        (int)this.Config.cost[1]
                                        );
                                });
                            }), null);
                        }), this, mapView, type);
                    }
                    break;

                //集结进攻
                case PlayerMapFunc.JiJieGongJi:
                    {
                        if (this.MonsterType == MapMonsterType.DarkSoulArmyBoss)
                        {
                            // Remaining guild join cooldown in seconds. For example, a cooldown of
                            // 3600 with the quit 1000 seconds ago leaves 2600, so the action is
                            // refused and the remaining time is shown.
                            long leftTime = SociatySystemModel.Inst.MySociatyData.JoinCDTime - (TimeKit.GetNowUnixTime() - SociatySystemModel.Inst.MySociatyData.QuitTime);
                            if (leftTime > 0)
                            {
                                PopViewManager.Instance.ShowFloatView(Lang.get("JoinSociatyWindow_0") + " " + TimeUtils.GetTimeDesc(leftTime, 3));
                                return false;
                            }
                        }


                        // Participation conditions are checked with true passed in; a failure
                        // returns false before any request is sent.
                        TeamInfo info = TeamInfo.GetTeamInfoByMapTileData(this);
                        if (!info.IsMeetParticipateCondition(true))
                        {
                            return false;
                        }

                        // Fetches the teams at this point for the boss's team type, then opens the
                        // team window. The window also gets a refresh callback that repeats the
                        // same request and passes the reply to the window's own callback when one
                        // is given.
                        GameNetBase.getNet<TeamNet>().GetPointTeamInfo(
                                TeamSample.GetTeamSample(this.GetTeamSampleConfigSid()).TeamType, MapUtils.UVToStr(this.u, this.v),
                            (ErlArray erlarr) =>
                            {
                                TeamCreatWindow.OpenWindow(
                                    info,
                                    erlarr
                                    , (CallBack<ErlArray> Call) =>
                                     {
                                         GameNetBase.getNet<TeamNet>().GetPointTeamInfo(
                                             TeamSample.GetTeamSample(this.GetTeamSampleConfigSid()).TeamType,
                                             MapUtils.UVToStr(this.u, this.v),
                                             (erl) =>
                                             {
                                                 if (Call != null)
                                                 {
                                                     Call(erl);
                                                 }
                                             });
                                     }
                                );
                            });
                    }
                    break;
            }
            // Reached after the view and attack branches and for any other action type; the
            // asynchronous steps started above can still stop later without changing this result.
            return true;
        }

        /// <summary>
        /// Expects args[0] to be a guild uid and args[1] its new short name; the name is updated
        /// only when the uid matches this boss's guild.
        /// </summary>
        private void OnSociatyNameChanged(params object[] args)
        {
            string uid = (string)args[0];
            if (uid == SociatyUID)
            {
                SociatyNameSimple = (string)args[1];
            }
        }

        public override bool IsMySociatyData
        {
            get
            {
                // Only GongHuiShengJie compares guilds here; every other type, DarkSoulArmyBoss
                // included, uses the base rule.
                if (this.MonsterType == MapMonsterType.GongHuiShengJie)
                {
                    return SociatySystemModel.Inst.GetMySociatyUid().Equals(SociatyUID);
                }
                else
                {
                    return base.IsMySociatyData;
                }
            }
        }
    }
}
