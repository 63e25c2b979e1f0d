/*
 * Parses multi-team battle reports from server ErlArray data into a tree: MultiTeamBattleReport
 * holds sessions keyed by session index, each TeamBattleReport holds TeamGroupInfo matchups, each
 * matchup has a left and a right TeamPlayerInfo, and each of those holds TeamRoundsInfo rounds
 * made of TeamHeroInfo entries. ParseErlArry must run before any getter, since it fills mDataDic,
 * the award lists and the battle type that the description methods switch on. The getters return
 * sessions in ascending session index and pick out the current player's matchups by comparing side
 * names with PlayerModel.Inst.Nickname. TeamGroupInfo fetches replay data through MailNet on
 * demand, caches it, and starts playback by setting static SGGame fields before loading the report
 * scene.
 */
using HonorCore;
using HonorCore.Config;
using HonorCore.Misc;
using HonorCore.Net;
using HonorCore.Net.Erl;
using HonorFore.App;
using System;
using System.Collections.Generic;
using UnityEngine;
using HonorFore.Asset;

namespace GameLib
{
    /// <summary>
    /// 执政战报数据
    /// </summary>
    public class MultiTeamBattleReport
    {
        /// <summary>
        /// Award items split by ParseAward: resource-type items go to ZiYuna, all other items to
        /// Zhanliping; both lists are recreated on each parse.
        /// </summary>
        public List<ItemData> ZiYuna;
        public List<ItemData> Zhanliping;

        /// <summary>
        /// 战报类型
        /// </summary>
        private GameBattleType battleType;
        public TeamBattleType TeamBType;


        /// <summary>
        /// 敌人战力
        /// </summary>
        private string EnemyPoint;

        /// <summary>
        /// Extra arguments from ParseErlArry; for MagicDragonHoleArmy reports args[0] must be a
        /// boxed int chapter, because GetDescStr and GetShareStr unbox it directly.
        /// </summary>
        private object[] args;

        /// <summary>
        /// 解析数据
        /// </summary>
        public void ParseErlArry(ErlArray arr, params object[] _args)
        {
            // Expects [battle type, [enemy point, awards, sessions]], with each session as
            // [session index, matchups]; clearing first lets the same object be parsed again.
            mDataDic.Clear();
            args = _args;
            battleType = (GameBattleType)StringUtils.Str2Int(arr.Value[0].GetValueString());

            int index = 0;
            ErlArray TeamBattleReportArray = arr.Value[1] as ErlArray;
            index = 0;
            EnemyPoint = TeamBattleReportArray.Value[index++].GetValueString();
            //掉落物品
            ParseAward(TeamBattleReportArray.Value[index++] as ErlArray);

            //每个场次都解析出来
            ErlArray MyInfoArry = TeamBattleReportArray.Value[index++] as ErlArray;
            for (int i = 0; i < MyInfoArry.Value.Length; i++)
            {
                TeamBattleReport data = new TeamBattleReport();
                // Every session shares the report-wide enemy point; only MagicDragonHoleArmy
                // sessions get a title, built from the session index written as a Chinese numeral.
                data.EnemyPoint = EnemyPoint;
                ErlArray defultTeamInfo = MyInfoArry.Value[i] as ErlArray;

                int sessionIndex = StringUtils.Str2Int(defultTeamInfo.Value[0].GetValueString());
                data.ParseTeamErlArray(defultTeamInfo.Value[1] as ErlArray);

                switch (battleType)
                {
                    case GameBattleType.GuildTeamCopyBattle:
                        break;
                    case GameBattleType.BorderMapBattle:
                        break;
                    case GameBattleType.MagicDragonHoleArmy:
                        data.m_Title = Lang.get("MailData_Qs_40", new object[] { StringUtils.GetChineseNumDesc(sessionIndex) });
                        break;
                    default:
                        break;
                }

                // Dictionary.Add throws if two sessions carry the same index.
                mDataDic.Add(sessionIndex, data);
            }

            TeamBattleReport[] DataList = new TeamBattleReport[mDataDic.Values.Count];
            mDataDic.Values.CopyTo(DataList, 0);

            // The whole report counts as a win if any matchup in any session was won, and as a
            // fail otherwise, including when there are no sessions.
            TeamBType = TeamBattleType.fail;
            for (int i = 0; i < DataList.Length; i++)
            {
                TeamBattleReport data = DataList[i];
                if (data.IsWin)
                {
                    TeamBType = TeamBattleType.win;
                    break;
                }
            }
        }

        /// <summary>
        /// 获取自己参加的节
        /// </summary>
        /// <returns></returns>
        public List<TeamGroupInfo> GetMyInfo()
        {
            // Walks sessions in ascending index and keeps matchups where either side's name equals
            // the player's nickname; at the first session with no matchups it returns what it has,
            // so later sessions are not checked.
            List<TeamGroupInfo> list = new List<TeamGroupInfo>();
            int[] DataIndexList = new int[mDataDic.Keys.Count];
            mDataDic.Keys.CopyTo(DataIndexList, 0);

            Array.Sort(DataIndexList);
            for (int i = 0; i < DataIndexList.Length; i++)
            {
                TeamBattleReport data = mDataDic[DataIndexList[i]];
                List<TeamGroupInfo> MyAllInfo = data.TeamGroupInfoList;
                if (MyAllInfo == null || MyAllInfo.Count < 1)
                {
                    return list;
                }
                for (int j = 0; j < MyAllInfo.Count; j++)
                {
                    if (MyAllInfo[j].LeftInfo.Name == PlayerModel.Inst.Nickname ||
                        MyAllInfo[j].RightInfo.Name == PlayerModel.Inst.Nickname)
                    {
                        list.Add(MyAllInfo[j]);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// 返回每一场的战斗
        /// </summary>
        /// <returns></returns>
        public List<TeamGroupInfo> GetAllTeamGroupInfo()
        {
            // Flattens the matchups of all sessions in ascending session order; ParseWinOrFailInfo
            // always assigns each session a list, so AddRange gets no null after parsing.
            List<TeamGroupInfo> list = new List<TeamGroupInfo>();
            int[] DataIndexList = new int[mDataDic.Keys.Count];
            mDataDic.Keys.CopyTo(DataIndexList, 0);

            Array.Sort(DataIndexList);
            for (int i = 0; i < DataIndexList.Length; i++)
            {
                TeamBattleReport data = mDataDic[DataIndexList[i]];
                List<TeamGroupInfo> MyAllInfo = data.TeamGroupInfoList;
                list.AddRange(MyAllInfo);
            }
            return list;
        }

        public List<int> GetAllTeamTitleIndex(bool isMyInfo)
        {
            // Gives one count per session in ascending order: the player's matchups when isMyInfo
            // is true, all matchups otherwise. With false, the counts are the run lengths of each
            // session inside GetAllTeamGroupInfo's list; e.g. sessions with 2 and 3 matchups give
            // [2, 3].
            List<int> list = new List<int>();
            int[] DataIndexList = new int[mDataDic.Keys.Count];
            mDataDic.Keys.CopyTo(DataIndexList, 0);

            Array.Sort(DataIndexList);
            for (int i = 0; i < DataIndexList.Length; i++)
            {
                if (isMyInfo)
                {
                    int count = 0;
                    for (int j = 0; j < mDataDic[DataIndexList[i]].TeamGroupInfoList.Count; j++)
                    {
                        TeamGroupInfo groupInfo = mDataDic[DataIndexList[i]].TeamGroupInfoList[j];
                        if (groupInfo.LeftInfo.Name == PlayerModel.Inst.Nickname ||
                            groupInfo.RightInfo.Name == PlayerModel.Inst.Nickname)
                        {
                            count += 1;
                        }
                    }
                    list.Add(count);
                }
                else
                {
                    list.Add(mDataDic[DataIndexList[i]].TeamGroupInfoList.Count);
                }
            }
            return list;
        }

        public List<TeamBattleReport> GetAllTeamBattleReport()
        {
            // Keys are sorted because Dictionary enumeration order is not defined, so sessions
            // come back by ascending index.
            List<TeamBattleReport> list = new List<TeamBattleReport>();
            int[] DataIndexList = new int[mDataDic.Keys.Count];
            mDataDic.Keys.CopyTo(DataIndexList, 0);
            Array.Sort(DataIndexList);
            for (int i = 0; i < DataIndexList.Length; i++)
            {
                list.Add(mDataDic[DataIndexList[i]]);
            }
            return list;
        }


        /// <summary>
        /// 获取最大场次
        /// </summary>
        /// <returns></returns>
        private int GetMaxFightPoint()
        {
            // Highest session index, which the description methods put into their text; 0 when
            // there are no sessions.
            int[] DataIndexList = new int[mDataDic.Keys.Count];
            mDataDic.Keys.CopyTo(DataIndexList, 0);
            int max = 0;
            for (int i = 0; i < DataIndexList.Length; i++)
            {
                max = Mathf.Max(DataIndexList[i], max);
            }
            return max;
        }




        /// <summary>
        /// 解析奖励
        /// </summary>
        /// <param name="arr"></param>
        /// <returns></returns>
        private void ParseAward(ErlArray arr)
        {
            // Both lists are reset before the empty check, so a missing or empty award array
            // leaves them empty rather than null; award entries with no item data are skipped.
            ZiYuna = new List<ItemData>();
            Zhanliping = new List<ItemData>();

            if (arr == null || arr.Value.Length < 1)
            {
                return;
            }
            List<AwardData> awardList = PlayerModel.Inst.ParseAward(arr, 1);
            if (awardList != null && awardList.Count > 0)
            {
                for (int i = 0; i < awardList.Count; i++)
                {
                    ItemData itemData = awardList[i].GetItemData;
                    if (itemData != null)
                    {
                        if (itemData.IsResType)
                        {
                            ZiYuna.Add(itemData);
                        }
                        else
                        {
                            Zhanliping.Add(itemData);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Session index to that session's report; filled by ParseErlArry.
        /// </summary>
        public Dictionary<int, TeamBattleReport> mDataDic = new Dictionary<int, TeamBattleReport>();//场次、数据








        #region GetDesc

        public string GetDescStr()
        {
            string bResult = string.Empty;
            switch (battleType)
            {
                case GameBattleType.GuildTeamCopyBattle:
                    break;
                case GameBattleType.BorderMapBattle:
                    break;
                case GameBattleType.MagicDragonHoleArmy:
                    {
                        // The chapter comes from the first extra argument; every other battle type
                        // leaves the result empty.
                        int chapter = (int)args[0];
                        int enemyPoint = GetMaxFightPoint();
                        bResult = Lang.get("MailData_Qs_39", new object[] { chapter, StringUtils.GetChineseNumDesc(enemyPoint) });
                    }
                    break;
                default:
                    break;
            }

            return bResult;
        }
        public string GetShareStr(string str)
        {
            string bResult = string.Empty;
            switch (battleType)
            {
                case GameBattleType.GuildTeamCopyBattle:
                    break;
                case GameBattleType.BorderMapBattle:
                    break;
                case GameBattleType.MagicDragonHoleArmy:
                    {
                        int chapter = (int)args[0];
                        int enemyPoint = GetMaxFightPoint();
                        // Formats str with the share key as {0} and the text chapter#highest
                        // session as {1}; e.g. chapter 3 with sessions up to 5 gives 3#5.
                        bResult = string.Format(str, "MailData_Qs_Share_18", (chapter + "#" + enemyPoint));
                    }
                    break;
                default:
                    break;
            }
            return bResult;
        }

        #endregion
    }


    /// <summary>
    /// 执政战报数据
    /// </summary>
    public class TeamBattleReport
    {
        public TeamBattleType TeamBType;
        public long BattleTime;
        public string m_Title;
        public string EnemyPoint;
        public long MonsterSid;
        public List<ItemData> ZiYuna;
        public List<ItemData> Zhanliping;

        public List<TeamGroupInfo> TeamGroupInfoList;

        /// <summary>
        /// True only for exactly one matchup; a null or empty list gives false.
        /// </summary>
        public bool IsOneBattle
        {
            get
            {
                if (TeamGroupInfoList == null || TeamGroupInfoList.Count < 1)
                {
                    return false;
                }
                return TeamGroupInfoList.Count == 1;
            }
        }

        public bool IsWin
        {
            get
            {
                // True if any matchup was won; expects TeamGroupInfoList to have been set by one
                // of the parse methods.
                for (int i = 0; i < TeamGroupInfoList.Count; i++)
                {
                    TeamGroupInfo groupInfo = TeamGroupInfoList[i];
                    if (groupInfo.IsWin)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public TeamBattleReport()
        {
        }

        public void ParseErlArry(ErlArray arr, bool isWin)
        {
            // Expects [enemy point, awards, matchups]; the win result comes from the caller's
            // flag, not from the matchups.
            int index = 0;
            EnemyPoint = arr.Value[index++].GetValueString();
            //掉落物品
            ParseAward(arr.Value[index++] as ErlArray);
            ParseWinOrFailInfo(arr.Value[index++] as ErlArray);
            TeamBType = isWin ? TeamBattleType.win : TeamBattleType.fail;
        }

        public void ParseTeamErlArray(ErlArray arr)
        {
            // Reads matchups only; awards are not parsed on this path.
            ParseWinOrFailInfo(arr);
        }

        private string EnemyName = "";
        private int EnemyLv = -1;

        /// <summary>
        /// 解析奖励
        /// </summary>
        /// <param name="arr"></param>
        /// <returns></returns>
        private void ParseAward(ErlArray arr)
        {
            ZiYuna = new List<ItemData>();
            Zhanliping = new List<ItemData>();

            if (arr == null || arr.Value.Length < 1)
            {
                return;
            }
            List<AwardData> awardList = PlayerModel.Inst.ParseAward(arr, 1);
            if (awardList != null && awardList.Count > 0)
            {
                for (int i = 0; i < awardList.Count; i++)
                {
                    ItemData itemData = awardList[i].GetItemData;
                    // Unlike the report-level ParseAward, entries are dropped by a zero count
                    // rather than by a null check.
                    if (itemData.count != 0)
                    {
                        if (itemData.IsResType)
                        {
                            ZiYuna.Add(itemData);
                        }
                        else
                        {
                            Zhanliping.Add(itemData);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 解析战斗信息
        /// </summary>
        /// <param name="arr"></param>
        private void ParseWinOrFailInfo(ErlArray arr)
        {
            // Always replaces the list, leaving it empty for a null or empty array, so IsWin and
            // GetMyInfo read the matchups of the latest parse.
            TeamGroupInfoList = new List<TeamGroupInfo>();
            if (arr == null || arr.Value.Length == 0)
            {
                return;
            }
            for (int i = 0; i < arr.Value.Length; i++)
            {
                TeamGroupInfoList.Add(new TeamGroupInfo(arr.Value[i] as ErlArray));
            }
        }


        /// <summary>
        /// 获取与自己相关的队伍战斗
        /// </summary>
        /// <returns></returns>
        public List<TeamGroupInfo> GetMyInfo()
        {
            // Same nickname match as the report-level GetMyInfo, applied to this session only.
            List<TeamGroupInfo> list = new List<TeamGroupInfo>();
            if (TeamGroupInfoList == null || TeamGroupInfoList.Count < 1)
            {
                return list;
            }
            for (int i = 0; i < TeamGroupInfoList.Count; i++)
            {
                if (TeamGroupInfoList[i].LeftInfo.Name == PlayerModel.Inst.Nickname ||
                    TeamGroupInfoList[i].RightInfo.Name == PlayerModel.Inst.Nickname)
                {
                    list.Add(TeamGroupInfoList[i]);
                }
            }
            return list;
        }

        public string GetName()
        {
            // A set enemy name comes first; otherwise the monster config for MonsterSid supplies
            // the name, both colored orange; with neither, the result is an empty string.
            if (EnemyName != "")
            {
                return ColorTools.HandlerTextAddColor(ColorTools.LabelColor_Orange, EnemyName);
            }
            MapMonsterConfig mapMonsterConfig = ConfigManager.Instance.GetConfigFromDic<MapMonsterConfig>(MonsterSid);
            if (mapMonsterConfig != null)
            {
                return ColorTools.HandlerTextAddColor(ColorTools.LabelColor_Orange, mapMonsterConfig.name);
            }
            return "";
        }

        public int GetEnemyLv()
        {
            // -1 means no level was set, so the monster config is asked, or 0 is returned when it
            // has no entry.
            if (EnemyLv == -1)
            {
                MapMonsterConfig mapMonsterConfig = ConfigManager.Instance.GetConfigFromDic<MapMonsterConfig>(MonsterSid);
                if (mapMonsterConfig != null)
                {
                    return mapMonsterConfig.Lv;
                }
                else
                {
                    return 0;
                }
            }
            else
            {
                return EnemyLv;
            }
        }
    }
    public class TeamGroupInfo
    {
        /// <summary>
        /// Set from the first element, where the string "0" means won.
        /// </summary>
        public bool IsWin;
        public TeamPlayerInfo LeftInfo;//我方
        public TeamPlayerInfo RightInfo;//敌方
        public string ReportUID;
        public BattleSystem.BattleData ReportData;
        public TeamGroupInfo(ErlArray arr)
        {
            // Expects [result, left player, right player] with an optional fourth element holding
            // the report id used to fetch replay data.
            IsWin = arr.Value[0].GetValueString() == "0";
            LeftInfo = new TeamPlayerInfo(arr.Value[1] as ErlArray);
            RightInfo = new TeamPlayerInfo(arr.Value[2] as ErlArray);
            if (arr.Value.Length > 3)
            {
                ReportUID = arr.Value[3].GetValueString();
            }
        }
        public void Playback(CallBack call)
        {
            // Cached replay data plays at once; otherwise it is fetched by ReportUID and cached.
            // In both cases the callback runs before StartPlayback.
            if (ReportData != null)
            {
                if (call != null)
                    call();
                StartPlayback();
            }
            else
            {
                GameNetBase.getNet<MailNet>().GetBattleData(ReportUID, delegate(BattleSystem.BattleData data)
                {
                    ReportData = data;
                    if (call != null)
                        call();
                    StartPlayback();
                });
            }
        }
        public void StartPlayback()
        {
            // Hands the replay to the battle scene through static state, then shows loading and,
            // once loaded, hides the chat and report windows and opens the battle page;
            // ReportBattleRet is 0 for a win and 1 for a loss.
            SGGame._battleData = ReportData;
            SGGame.isBattleReport = true;
            SGGame.ReportBattleRet = IsWin ? 0 : 1;
            BattleReportWindow.FromBattleReportView = true;

            AppMain.Instance.GetManager<StageManager>().currentStage.ShowLoading(delegate
            {
                ShowWindowManager.Instance.HideWindow(Def.eWindowType.ChatWindow);//关聊天界面
                ShowWindowManager.Instance.HideWindow(Def.eWindowType.BattleReportWindow);
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.TS_BattlePage, ELoadType.Default, new object[0]);
            }, ELoadType.Default, new object[]
			{
				0,
				eSceneType.BattleReport
			});
        }
        public void GetBattleData(CallBack<BattleSystem.BattleData> call)
        {
            // Same cache-or-fetch rule as Playback without starting playback; the callback gets
            // the cached or fetched data.
            if (ReportData != null)
            {
                if (call != null)
                    call(ReportData);
            }
            else
            {
                GameNetBase.getNet<MailNet>().GetBattleData(ReportUID, delegate(BattleSystem.BattleData data)
                {
                    ReportData = data;
                    if (call != null)
                        call(ReportData);
                });
            }
        }
    }
    public class TeamPlayerInfo
    {
        public string Name;
        public string GuildName;
        public bool IsWin;
        public List<TeamRoundsInfo> Roundslist;

        public TeamPlayerInfo(ErlArray arr)
        {
            // Expects [name, guild name, rounds]; a null or empty rounds array gives an empty
            // list.
            int index = 0;
            Name = arr.Value[index++].GetValueString();
            GuildName = arr.Value[index++].GetValueString();
            ErlArray myArr = arr.Value[index++] as ErlArray;
            Roundslist = new List<TeamRoundsInfo>();
            if (myArr != null && myArr.Value.Length != 0)
            {
                for (int i = 0; i < myArr.Value.Length; i++)
                {
                    Roundslist.Add(new TeamRoundsInfo(myArr.Value[i] as ErlArray));
                }
            }
        }

        public bool IsTwoRound
        {
            get
            {
                // True when more than one round was recorded.
                return Roundslist != null && Roundslist.Count > 1;
            }
        }

        public TeamRoundsInfo GetRoundInfoByRound(int round)
        {
            // Out-of-range rounds clamp to the nearest valid index, e.g. round 5 with two rounds
            // reads round 1 and -1 reads round 0; at least one round must exist.
            round = Mathf.Clamp(round, 0, Roundslist.Count - 1);
            return Roundslist[round];
        }
    }
    public class TeamRoundsInfo
    {
        public long Power;
        public long DragonSid;
        public List<TeamHeroInfo> HeroList;

        /// <summary>
        /// -1 marks a total not yet summed; each property below sums its value from HeroList on
        /// first read and caches it.
        /// </summary>
        private int m_TotalNum = -1;
        public int m_DeadNum = -1;
        public int m_InjuredNum = -1;
        public TeamRoundsInfo(ErlArray arr)
        {
            int index = 0;
            // Expects [power, dragon sid, heroes]; a null or empty heroes array gives an empty
            // list.
            Power = StringUtils.Str2Long(arr.Value[index++].GetValueString());
            DragonSid = StringUtils.Str2Long(arr.Value[index++].GetValueString());

            ErlArray myArr = arr.Value[index++] as ErlArray;
            HeroList = new List<TeamHeroInfo>();
            if (myArr != null && myArr.Value.Length != 0)
            {
                for (int i = 0; i < myArr.Value.Length; i++)
                {
                    HeroList.Add(new TeamHeroInfo(myArr.Value[i] as ErlArray));
                }
            }
            m_TotalNum = -1;
            m_DeadNum = -1;
            m_InjuredNum = -1;
        }

        public bool IsWallBattle
        {
            get
            {
                // True if any hero entry has one of the two wall ids defined in TeamHeroInfo.
                for (int i = 0; i < HeroList.Count; i++)
                {
                    if (HeroList[i].IsWall)
                    {
                        return true;
                    }
                }
                return false;
            }
        }
        public int TotalNum
        {
            get
            {
                if (m_TotalNum == -1)
                {
                    m_TotalNum = 0;
                    for (int i = 0; i < HeroList.Count; i++)
                    {
                        // Sums Forces[0], the total count; e.g. heroes with 100 and 250 give 350.
                        m_TotalNum += HeroList[i].Forces[0];
                    }
                }
                return m_TotalNum;
            }
        }
        public int DeadNum
        {
            get
            {
                if (m_DeadNum == -1)
                {
                    m_DeadNum = 0;
                    for (int i = 0; i < HeroList.Count; i++)
                    {
                        // Sums Forces[1], the dead count; setting the public field back to -1
                        // makes the next read sum again.
                        m_DeadNum += HeroList[i].Forces[1];
                    }
                }

                return m_DeadNum;
            }
        }
        public int InjuredNum
        {
            get
            {
                if (m_InjuredNum == -1)
                {
                    m_InjuredNum = 0;
                    for (int i = 0; i < HeroList.Count; i++)
                    {
                        // Sums Forces[2], the injured count, in the same cached way.
                        m_InjuredNum += HeroList[i].Forces[2];
                    }
                }
                return m_InjuredNum;
            }
        }
    }
    public class TeamHeroInfo
    {
        public const int CONST_JUMA = 90000;//拒马
        public const int CONST_LUCHE = 90001;//鹿砦

        public long HeroSid;
        public int Lv;
        public int quality;
        public int star;


        public int[] Forces;//0为总，1为死，2为伤

        private RoleConfig m_Config;
        public TeamHeroInfo(ErlArray arr)
        {
            // Expects seven elements in order: hero sid, level, quality, star, then total, dead
            // and injured forces.
            int index = 0;
            HeroSid = StringUtils.Str2Long(arr.Value[index++].GetValueString());
            Lv = StringUtils.Str2Int(arr.Value[index++].GetValueString());
            quality = StringUtils.Str2Int(arr.Value[index++].GetValueString());
            star = StringUtils.Str2Int(arr.Value[index++].GetValueString());

            Forces = new int[3];
            Forces[0] = StringUtils.Str2Int(arr.Value[index++].GetValueString());
            Forces[1] = StringUtils.Str2Int(arr.Value[index++].GetValueString());
            Forces[2] = StringUtils.Str2Int(arr.Value[index++].GetValueString());
        }

        public RoleConfig Config
        {
            get
            {
                // Looked up once and cached; when the lookup gives null, the next read looks it up
                // again.
                if (m_Config == null)
                {
                    m_Config = ConfigManager.Instance.GetConfigFromDic<RoleConfig>(HeroSid);
                }
                return m_Config;
            }
        }

        public bool IsWall
        {
            get
            {
                // Entries with either constant id count as walls, which
                // TeamRoundsInfo.IsWallBattle checks.
                return HeroSid == CONST_JUMA || HeroSid == CONST_LUCHE;
            }
        }
    }
}
