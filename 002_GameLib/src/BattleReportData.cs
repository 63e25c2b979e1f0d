/*
 * Holds one battle or scout report from a mail on the client. InitBattleData reads the mail's
 * ErlArray attachment into fields, and the mail's battle type decides the layout it reads. The
 * properties then compute display values such as power and soldier counts from that parsed state.
 * Some report kinds are handed to the GeneralReport, multiReport or BattleMemberInfo parsers,
 * while others fill this class's own fields directly. Defender-side values and the damage lists
 * are read at m_currentIndex, which SetCurrentIndex sets, so a caller picks a line-up before
 * reading them. Soldiers left after a fight are a role's hp minus the hurt and dead counts
 * reported for that role's uid.
 */
using System;
using System.Collections.Generic;
using HonorCore.Config;
using HonorCore.Net.Erl;
using UnityEngine;
using BattleSystem;

namespace GameLib
{
    /// <summary>
    /// Clone uses a member-wise copy, so a clone shares m_BattleData, the damage lists,
    /// DefenderBaseInfoList and every other reference-typed field with the original.
    /// </summary>
    public class BattleReportData : ICloneable
    {
       #region proptity

        // 战报UID
        public long Uid;
        /// <summary>
        /// Holds the mail's type first. Many InitBattleData branches then replace it with the type
        /// number at index 0 of the attachment, so the switch case that was taken and the final
        /// value can differ. Every property that branches on battle type reads the final value.
        /// </summary>
        public GameBattleType BattleType;
        /// <summary>
        /// Only the Investigation branch assigns garrisonTeam and defenseTeam. They come from the
        /// first and second entries of the line-up array and stay null when ParseTeamData gets an
        /// empty entry.
        /// </summary>
        public MailTeamInfo garrisonTeam;
        public MailTeamInfo defenseTeam;

        /// <summary>
        /// The two sides a report is shown from. FightType never returns end.
        /// </summary>
        public enum EFightType
        {
            Attack,
            Defence,
            end
        }
        /// <summary>
        /// Returns Defence only for the types in the second list. Any type in neither list, such as
        /// Collection or LookFor, falls through to Attack, so a new defensive battle type maps to
        /// Defence only once it is added to the second list.
        /// </summary>
        public EFightType FightType
        {
            get
            {
                if (GameBattleType.AttackWildMonster == BattleType ||
                    GameBattleType.AttackResourceMonster == BattleType ||
                    GameBattleType.AttackPlayer == BattleType ||
                    GameBattleType.AttackResourcePlayer == BattleType ||
                    GameBattleType.AttackCityMonster == BattleType ||
                    GameBattleType.AttackCityPlayer == BattleType ||
                    GameBattleType.AttackPlayerAlly == BattleType ||
                    GameBattleType.AttackPublicResource == BattleType ||
                    GameBattleType.AttackPublicResourceMonster == BattleType)
                {
                    return EFightType.Attack;
                }
                else if (
                    GameBattleType.PlayerDefense == BattleType ||
                    GameBattleType.ResourcePlayerDefense == BattleType ||
                    GameBattleType.AllyDefense == BattleType ||
                    GameBattleType.CityPlayerDefense == BattleType ||
                    GameBattleType.NpcAttackCityPlayer == BattleType ||
                    GameBattleType.CityPlayerPointDefense == BattleType ||
                    GameBattleType.DefencePublicResource == BattleType ||
                    GameBattleType.DefensScoutFriend == BattleType)
                {
                    return EFightType.Defence;
                }
                else { return EFightType.Attack; }
            }
        }

        /// <summary>
        /// True for exactly three battle types: AttackDarkSoulArmy, TeamCrystalReport and
        /// MagicDragonHoleArmy. For the first two, InitBattleData has already replaced BattleType
        /// with the value read from the attachment, so the check sees that value.
        /// </summary>
        public bool IsJiJie { get { return BattleType == GameBattleType.AttackDarkSoulArmy || BattleType == GameBattleType.TeamCrystalReport || BattleType == GameBattleType.MagicDragonHoleArmy; } }

        /// <summary>
        /// One line-up member, read by ParseTeamData from six entries in order: sid, Level, stage,
        /// star, pos, fight.
        /// </summary>
        public class TeamRoleInfo
        {
            public long sid;
            public int Level;
            public int stage;
            public int star;
            public int pos;
            public int fight;
        }
        /// <summary>
        /// Built by ParseTeamData. RoleInfos comes from the line-up's first entry, the mDragon
        /// values from its second, and fight from its third. ParseTeamData replaces the initial
        /// empty list with the one it builds.
        /// </summary>
        public class MailTeamInfo
        {
            public long mDragonSID;
            public int mDragonLv;
            public int mDragonStar;
            public int mDragonFight;
            public int fight;
            public List<TeamRoleInfo> RoleInfos = new List<TeamRoleInfo>();
        }

        /// <summary>
        /// ParseRoleBaseInfo fills Uid, Name, SociatyName, cityLevel and Point. Level, SociatyUid,
        /// SociatyIcon, OtherSid and WatchTowerLv keep their defaults there and are set, where at
        /// all, by the specific InitBattleData branches.
        /// </summary>
        public class RoleBaseInfo
        {
            // 玩家Uid
            public long Uid;
            // 玩家名字
            public string Name;
            // 玩家等级
            public int Level;
            // 联盟uid
            public long SociatyUid;
            // 联盟名字
            public string SociatyName;
            // 联盟大旗
            public IconInfo SociatyIcon;
            // 联盟联盟领地顺序
            public long OtherSid;
            // 坐标位置
            public Vector2 Point;
            /// <summary>
            /// Read from the fourth entry of a role array with StringUtils.ToInt.
            /// </summary>
            public int cityLevel;
            // 瞭望塔等级
            public int WatchTowerLv;
        }

        /// <summary>
        /// Returns the field itself, so callers see the same object that m_BattleData.Init filled.
        /// </summary>
        public BattleSystem.BattleData BattleData { get { return m_BattleData; } }

        // 战斗防守者的阵容数目
        public int MaxIndex { get { return m_BattleData.defenseRoles.Count; } }
        #region 进攻方
        // 进攻者UID
        public long AttackerUid { get { return AttackerBaseInfo.Uid; } }

        // 进攻者名字
        public string AttackerName { get { return AttackerBaseInfo.Name; } }

        // 进攻者联盟名字
        public string AttackerSociatyName { get { return AttackerBaseInfo.SociatyName; } }

        // 进攻者联盟大旗
        public IconInfo AttackerSociatyIcon { get { return AttackerBaseInfo.SociatyIcon; } }

        // 进攻方战力信息
        public long AttackerFighting
        {
            // Sums power over every attack role in a long. An empty role list gives 0. Example:
            // powers 1200 and 800 give 2000.
            get
            {
                long fighting = 0;
                for (int i = 0; i < m_BattleData.attackRoles.Count; i++)
                {
                    fighting += m_BattleData.attackRoles[i].power;
                }
                return fighting;
            }
        }

        // 战斗后的士兵数量
        public int AttackerSolderCountAfter
        {
            // With no damage data the after count equals the before count, the sum of hp.
            // Otherwise, for each attack role it subtracts HurtCount and DeadCount of every damage
            // entry with a matching uid, taken from the list at m_currentIndex. Roles without an
            // entry add nothing to the total, and the sum is not clamped at 0 here. Example: hp
            // 500, hurt 100 and dead 50 gives 350.
            get
            {
                int solderCount = 0;
                // Only the LookFor branch and UnilInitData call ParseBattleDamage, so for every
                // other report type this list is empty and the plain hp sum is returned.
                if (m_AttackerBattleDamageList.Count.Equals(0))
                {
                    for (int i = 0; i < m_BattleData.attackRoles.Count; i++)
                    {
                        solderCount += (int)m_BattleData.attackRoles[i].hp;
                    }
                    return solderCount;
                }
                // The damage list is indexed by m_currentIndex, the same index the defender
                // properties use, so the index has to be below the number of parsed rounds.
                List<BattleDamage> attackerBattleDamageList = m_AttackerBattleDamageList[m_currentIndex];
                for (int i = 0; i < m_BattleData.attackRoles.Count; i++)
                {
                    FightRoleData fightRoleData = m_BattleData.attackRoles[i];

                    for (int j = 0; j < attackerBattleDamageList.Count; j++)
                    {
                        if (fightRoleData.uid == attackerBattleDamageList[j].Uid)
                        {
                            // The difference is cast to int after subtracting, so any fractional
                            // part of hp is dropped.
                            solderCount += (int)(fightRoleData.hp - attackerBattleDamageList[j].HurtCount - attackerBattleDamageList[j].DeadCount);
                        }
                    }
                }
                return solderCount;
            }
        }

        // 战前士兵数量
        public int AttackerSolderCountBefore
        {
            // Adds hp over all attack roles, truncating each role to int before adding. It does
            // not depend on m_currentIndex or on the damage data.
            get
            {
                int solderCount = 0;

                for (int i = 0; i < m_BattleData.attackRoles.Count; i++)
                {
                    solderCount += (int)m_BattleData.attackRoles[i].hp;
                }
                return solderCount;
            }
        }

        // 进攻的英雄信息
        public List<BattleSystem.FightRoleData> AttackRoles
        {
            // Builds a new list on every read, so callers can add or remove entries without
            // changing m_BattleData. The FightRoleData objects inside are the same instances.
            get
            {
                List<BattleSystem.FightRoleData> tmpAttack = new List<BattleSystem.FightRoleData>();
                for (int i = 0; i < m_BattleData.attackRoles.Count; i++)
                {
                    tmpAttack.Add(m_BattleData.attackRoles[i]);
                }
                return tmpAttack;
            }
        }

        // 进攻方的36计
        public List<BattleSystem.StrategySkillData> AttackThirtySixSkills { get { return m_BattleData.attackStrategySkills; } }

        /// <summary>
        /// Returns a new empty list when no damage was parsed. Otherwise it returns the stored list
        /// at m_currentIndex itself, so changes made to it alter the report.
        /// </summary>
        public List<BattleDamage> AttackerBattleDamageList
        {
            get
            {
                if (m_AttackerBattleDamageList.Count.Equals(0))
                {
                    return new List<BattleDamage>();
                }
                else
                {
                    return m_AttackerBattleDamageList[m_currentIndex];
                }
            }
        }
        #endregion
        #region 防守方
        // 防守者UID
        public long DefenderUid { get { return DefenderBaseInfoList[m_currentIndex].Uid; } }

        // 防守者名字
        public string DefenderName
        {
            // Building and tower reports take the name from the building config through
            // BuildingName. Every other type reads the entry at m_currentIndex, so
            // DefenderBaseInfoList must hold a non-null entry at that index.
            get
            {
                if (BattleType == GameBattleType.AttackBuildingValue || BattleType == GameBattleType.Tower)
                {
                    return BuildingName;
                }

                return DefenderBaseInfoList[m_currentIndex].Name;
            }
        }

        // 防守者联盟名字
        public string DefenderSociatyName
        {
            // Same split as DefenderName. For buildings the value comes from BuildingSociatyName,
            // which is either empty or already wrapped and colored.
            get
            {
                if (BattleType == GameBattleType.AttackBuildingValue || BattleType == GameBattleType.Tower)
                {
                    return BuildingSociatyName;
                }
                return DefenderBaseInfoList[m_currentIndex].SociatyName;
            }
        }

        // 防守者联盟大旗
        public IconInfo DefenderSociatyIcon { get { return DefenderBaseInfoList[m_currentIndex].SociatyIcon; } }

        // 防守者战力信息
        public long DefenderFighting
        {
            // defenseRoles is indexed first by line-up, then by role. The empty check on the outer
            // list returns 0 before m_currentIndex is used. Example: with index 1 and that
            // line-up's powers 300 and 700, the result is 1000.
            get
            {
                long fighting = 0;
                if (m_BattleData.defenseRoles.Count.Equals(0))
                {
                    return fighting;
                }
                for (int i = 0; i < m_BattleData.defenseRoles[m_currentIndex].Count; i++)
                {
                    fighting += m_BattleData.defenseRoles[m_currentIndex][i].power;
                }
                return fighting;
            }
        }

        // 战斗后的士兵数量
        public int DefenderSolderCountAfter
        {
            // Applies the same hp-minus-losses sum as AttackerSolderCountAfter, but to the line-up
            // at m_currentIndex and the defender damage list at that index.
            get
            {
                int solderCount = 0;
                // A wall assault reports wall durability, not troops. The after count is the
                // remaining wall hp, and the before count is the wall maximum. A wall report has
                // no defender line-ups, so this check comes before the empty-defenders check.
                if (BattleType == GameBattleType.AttackCityWall)
                {
                    return m_WallRemainHp;
                }

                // A report with no defender line-ups returns 0 instead of indexing into an empty
                // list.
                if (m_BattleData.defenseRoles.Count.Equals(0))
                {
                    return solderCount;
                }

                if (m_DefenderBattleDamageList.Count.Equals(0))
                {
                    for (int i = 0; i < m_BattleData.defenseRoles[m_currentIndex].Count; i++)
                    {
                        solderCount += (int)m_BattleData.defenseRoles[m_currentIndex][i].hp;
                    }
                    return solderCount;
                }
                // The line-up and its damage list are both taken at m_currentIndex, so line-up i
                // is paired with damage round i.
                List<BattleDamage> defenderBattleDamageList = m_DefenderBattleDamageList[m_currentIndex];
                for (int i = 0; i < m_BattleData.defenseRoles[m_currentIndex].Count; i++)
                {
                    FightRoleData fightRoleData = m_BattleData.defenseRoles[m_currentIndex][i];

                    for (int j = 0; j < defenderBattleDamageList.Count; j++)
                    {
                        if (fightRoleData.uid == defenderBattleDamageList[j].Uid)
                        {
                            solderCount += (int)(fightRoleData.hp - defenderBattleDamageList[j].HurtCount - defenderBattleDamageList[j].DeadCount);
                        }
                    }
                }
                return solderCount;
            }
        }

        // 战前士兵数量
        public int DefenderSolderCountBefore
        {
            // A wall report returns m_WallMaxHp, which is CityHp[0]. Otherwise the result is the
            // hp sum of the line-up at m_currentIndex, or 0 when there are no line-ups.
            get
            {
                int solderCount = 0;
                if (BattleType == GameBattleType.AttackCityWall)
                {
                    return m_WallMaxHp;
                }
                if (m_BattleData.defenseRoles.Count.Equals(0))
                {
                    return solderCount;
                }
                for (int i = 0; i < m_BattleData.defenseRoles[m_currentIndex].Count; i++)
                {
                    solderCount += (int)m_BattleData.defenseRoles[m_currentIndex][i].hp;
                }
                return solderCount;
            }
        }

        // 防守的英雄信息
        public List<BattleSystem.FightRoleData> DefenseRoles
        {
            // Copies the current line-up's role list. With no line-ups it returns an empty list
            // rather than null, so GetFightRoleDataByUid can loop over it directly.
            get
            {
                if (m_BattleData.defenseRoles.Count.Equals(0))
                {
                    return new List<BattleSystem.FightRoleData>();
                }
                List<BattleSystem.FightRoleData> tmpDefenser = new List<BattleSystem.FightRoleData>();
                for (int i = 0; i < m_BattleData.defenseRoles[m_currentIndex].Count; i++)
                {
                    tmpDefenser.Add(m_BattleData.defenseRoles[m_currentIndex][i]);
                }
                return tmpDefenser;
            }
        }

        // 防守方的36计
        public List<BattleSystem.StrategySkillData> DefenseThirtySixSkills { get { return m_BattleData.defenseStrategySkills; } }

        /// <summary>
        /// Mirrors AttackerBattleDamageList for the defender side: an empty new list when nothing
        /// was parsed, otherwise the stored list at m_currentIndex.
        /// </summary>
        public List<BattleDamage> DefenderBattleDamageList
        {
            get
            {
                if (m_DefenderBattleDamageList.Count.Equals(0))
                {
                    return new List<BattleDamage>();
                }
                else
                {
                    return m_DefenderBattleDamageList[m_currentIndex];
                }
            }
        }
        #endregion

        // 单个角色战斗后的士兵数量
        public int GetSolderCountAfter(BattleSystem.FightRoleData fightRoleData)
        {
            // Starts from the role's full hp, so a role with no damage entry, or a report with no
            // damage data, keeps its full hp.
            int solderCount = (int)fightRoleData.hp;
            // camp 0 selects the attacker damage list and camp 1 the defender list. Any other camp
            // value keeps the starting hp.
            if (fightRoleData.camp == 0)
            {
                if (m_AttackerBattleDamageList.Count > 0)
                {
                    List<BattleDamage> attackerBattleDamageList = m_AttackerBattleDamageList[m_currentIndex];
                    for (int i = 0; i < attackerBattleDamageList.Count; i++)
                    {
                        if (fightRoleData.uid == attackerBattleDamageList[i].Uid)
                        {
                            // Because of the break, only the first entry with a matching uid
                            // counts here, whereas the summing properties add every match.
                            solderCount = (int)(fightRoleData.hp - attackerBattleDamageList[i].HurtCount - attackerBattleDamageList[i].DeadCount);
                            break;
                        }
                    }
                }
            }
            else if (1 == fightRoleData.camp && m_DefenderBattleDamageList.Count > 0)
            {
                List<BattleDamage> defenderBattleDamageList = m_DefenderBattleDamageList[m_currentIndex];
                for (int i = 0; i < defenderBattleDamageList.Count; i++)
                {
                    if (fightRoleData.uid == defenderBattleDamageList[i].Uid)
                    {
                        solderCount = (int)(fightRoleData.hp - defenderBattleDamageList[i].HurtCount - defenderBattleDamageList[i].DeadCount);
                        break;
                    }
                }
            }
            // When hurt plus dead exceed hp the result is clamped to 0. Example: hp 100, hurt 60
            // and dead 50 gives -10, which is returned as 0.
            return Math.Max(0, solderCount);
        }

        // 建筑名字
        private string BuildingName
        {
            // Reached through DefenderName only for AttackBuildingValue and Tower reports. It
            // reads the name from MapBuildingConfig looked up by BuildingSid.
            get
            {
                string name = "";
                // A BuildingSid of 0 means no building was parsed, and the name stays empty. The
                // building, tower and public-resource branches of InitBattleData set BuildingSid.
                if (BuildingSid != 0)
                {
                    // The config entry for BuildingSid is read directly, so the sid has to exist
                    // in the MapBuildingConfig table.
                    MapBuildingConfig config = ConfigManager.Instance.GetConfigFromDic<MapBuildingConfig>(BuildingSid);
                    name = config.name;
                }
                return name;
            }
        }

        // 建筑所属联盟名字
        public string BuildingSociatyName
        {
            // A non-empty name is wrapped as "(name)" and colored on every read, with the same
            // color ParseRoleBaseInfo gives player alliance names. A null or empty name is
            // returned unchanged.
            get
            {
                if (!string.IsNullOrEmpty(m_buildingSociatyName))
                {
                    return ColorTools.HandlerTextAddColor(new Color(129/255f,203/255f,1.0f),"(" + m_buildingSociatyName + ")");
                }
                return m_buildingSociatyName;
            }
            // Stores the raw name. Wrapping and coloring happen only in the getter, so a name that
            // already carries them would be wrapped again.
            set
            {
                m_buildingSociatyName = value;
            }
        }
        #endregion

        #region Field
        /// <summary>
        /// Set through ParseRoleBaseInfo by the Investigation, InvestigatieResourceInfo and LookFor
        /// branches and by UnilInitData. ParseRoleBaseInfo returns null for an empty array, so
        /// AttackerUid and the other attacker properties need a non-null value here.
        /// </summary>
        public RoleBaseInfo AttackerBaseInfo;
        /// <summary>
        /// Map position of the report. Depending on the branch, MapUtils.StrToUV converts it from a
        /// string in the attachment or from GeneralReport.EnemyPoint.
        /// </summary>
        public Vector2 PointInt;
        // 发送时间
        public long SendTime;
        // 战斗结束以后奖励了什么
        public ErlArray Award;

        public int NanmanTimes;

        /// <summary>
        /// Created together with the object. Only the InvestigatieResourceInfo and LookFor branches
        /// and UnilInitData call Init on it, and other report types leave it as constructed.
        /// </summary>
        private BattleSystem.BattleData m_BattleData = new BattleSystem.BattleData();

        // 搜寻战报
        private long m_LookFor_GoHome;
        /// <summary>
        /// The second value of the LookFor pair, parsed with Str2Int and widened to long.
        /// </summary>
        public long m_LookFor_CostTime;
        /// <summary>
        /// The third element of that same LookFor array, kept as an unparsed ErlArray.
        /// </summary>
        public ErlArray LookForDetailArray;

        //攻击城墙信息
        private int m_WallRemainHp;
        /// <summary>
        /// Set in the AttackCityMonster, NpcAttackCityPlayer and AttackCityWall branch: the maximum
        /// from CityHp[0] and m_WallRemainHp from CityHp[2]. The defender soldier counts read them
        /// only for AttackCityWall.
        /// </summary>
        private int m_WallMaxHp;


        /// <summary>
        /// The Investigation branch replaces it with ParseCityWall's result. Otherwise it stays the
        /// initial empty list.
        /// </summary>
        public List<CityWall> cityWalls = new List<CityWall>();
        /// <summary>
        /// Parsed from the report array by LookFor and UnilInitData. The other branches do not set
        /// it and instead pass mod.Result == 0 to ParseErlArry.
        /// </summary>
        public int Result;

        /// <summary>
        /// One wall entry, read by ParseCityWall as three values in order: sid, number, lv.
        /// </summary>
        public class CityWall
        {
            public long sid;
            public int number;
            public int lv;
        }

        // 客户端自用
        public List<RoleBaseInfo> DefenderBaseInfoList = new List<RoleBaseInfo>();
        /// <summary>
        /// AttackerInfo, DefenserInfo and GarrisonInfo come from the three entries of the
        /// battle-data array. Each is created only when its entry is a non-empty ErlArray, so any
        /// of them can stay null.
        /// </summary>
        public BattleMemberInfo AttackerInfo;
        public BattleMemberInfo DefenserInfo;
        public BattleMemberInfo GarrisonInfo;
        /// <summary>
        /// Set to Multiy only for MagicDragonHoleArmy. GetMonsterName returns a name only when the
        /// value is Once.
        /// </summary>
        public TeamReportType mReportType;
        /// <summary>
        /// Read in the city branches from the entry that follows the three-value durability array.
        /// </summary>
        public int WallType;
        /// <summary>
        /// Rebuilt as a three-slot array in the city, city-monster and tower branches from one
        /// three-entry array. The city-monster and wall branch also copies slot 0 and slot 2 into
        /// the wall fields.
        /// </summary>
        public int[] CityHp;

        // 建筑信息
        private long BuildingSid;
        private int BuildingLv;
        /// <summary>
        /// LostBuildingValue and BuildingValue are the two values after the general report in the
        /// building branches. They are also copied into mailData.m_defenserInfo.
        /// </summary>
        public int LostBuildingValue;
        public int BuildingValue;
        /// <summary>
        /// The raw alliance name that sits behind BuildingSociatyName.
        /// </summary>
        private string m_buildingSociatyName;

        // 进攻方的战斗伤害情况,List为多回合对伤情况列表
        private List<List<BattleDamage>> m_AttackerBattleDamageList = new List<List<BattleDamage>>();
        // 防守方的战斗伤害情况,List为多回合对伤情况列表
        private List<List<BattleDamage>> m_DefenderBattleDamageList = new List<List<BattleDamage>>();

        /// <summary>
        /// Parser and holder for the single-report payload. Most combat branches fill it with
        /// ParseErlArry, and its EnemyPoint supplies PointInt.
        /// </summary>
        public TeamBattleReport GeneralReport = new TeamBattleReport();
        /// <summary>
        /// Filled only by the MagicDragonHoleArmy branch, which also sets mReportType to Multiy.
        /// </summary>
        public MultiTeamBattleReport multiReport = new MultiTeamBattleReport();
        #endregion

        #region Function
        /// <summary>
        /// Fills this report from a mail. The switch on the mail's battle type picks the attachment
        /// layout, and each branch reads entries at fixed positions, so any change in layout has to
        /// be matched here. A second call on the same object keeps earlier values in fields the new
        /// branch does not touch. AtkCityAwardReport adds to DefenderBaseInfoList without clearing
        /// it first.
        /// </summary>
        public void InitBattleData(MailData mailData)
        {
            Uid = mailData.Uid;
            var mod = mailData;
            // Every branch expects the attachment to be an ErlArray and indexes into it directly.
            ErlArray erlArray = mailData.Attachment as ErlArray;
            int i = 0;
            BattleType = mailData.m_battleType;
            switch (BattleType)
            {
                case GameBattleType.TeamCrystalReport:
                case GameBattleType.AttackDarkSoulArmy:
                    {
                        i = 0;

                        // Index 0 holds the type number and index 1 the report array. i moves past
                        // each entry as it is read.
                        BattleType = (GameBattleType)StringUtils.Str2Int(erlArray.Value[i++].GetValueString());
                        // mod is the same object as mailData. mod.Result == 0 is passed as
                        // ParseErlArry's boolean argument.
                        GeneralReport.ParseErlArry(erlArray.Value[i++] as ErlArray,mod.Result==0);
                        // EnemyPoint is a string, which MapUtils.StrToUV turns into the Vector2
                        // map position.
                        PointInt = MapUtils.StrToUV(GeneralReport.EnemyPoint);
                    }
                    break;
                case GameBattleType.AttackPlayer:
                case GameBattleType.PlayerDefense:
                case GameBattleType.AttackResourcePlayer:
                case GameBattleType.ResourcePlayerDefense:
                case GameBattleType.AllyDefense:
                case GameBattleType.AttackPlayerAlly:
                    {
                        i = 0;
                        BattleType = (GameBattleType)StringUtils.Str2Int(erlArray.Value[i++].GetValueString());
                        // battleData holds three entries in order: attacker, defender, garrison.
                        // Each is parsed only when it is a non-empty ErlArray.
                        ErlArray battleData = erlArray.Value[i++] as ErlArray;
                        ErlArray attackInfo = battleData.Value[0] as ErlArray;
                        if (attackInfo != null && attackInfo.Value.Length > 0)
                        {
                            AttackerInfo = new BattleMemberInfo();
                            AttackerInfo.ParesPlayer(attackInfo);
                        }

                        attackInfo = battleData.Value[1] as ErlArray;
                        if (attackInfo != null && attackInfo.Value.Length > 0)
                        {
                            DefenserInfo = new BattleMemberInfo();
                            DefenserInfo.ParesPlayer(attackInfo);
                        }

                        attackInfo = battleData.Value[2] as ErlArray;
                        if (attackInfo != null && attackInfo.Value.Length > 0)
                        {
                            GarrisonInfo = new BattleMemberInfo();
                            GarrisonInfo.ParesPlayer(attackInfo);
                        }

                        // The general report is the third element of the attachment, after the
                        // type number and the member array.
                        GeneralReport.ParseErlArry(erlArray.Value[i++] as ErlArray,mod.Result==0);
                        PointInt = MapUtils.StrToUV(GeneralReport.EnemyPoint);
                    }
                    break;
                // Same layout as the player branch, except that the defender and garrison entries
                // are read as monsters with ParesMonster.
                case GameBattleType.AttackWildMonster:
                case GameBattleType.AttackResourceMonster:
                case GameBattleType.AttackNanman:
                    {
                        i = 0;
                        BattleType = (GameBattleType)StringUtils.Str2Int(erlArray.Value[i++].GetValueString());
                        ErlArray battleDara = erlArray.Value[i++] as ErlArray;
                        ErlArray attackInfo = battleDara.Value[0] as ErlArray;
                        if (attackInfo != null && attackInfo.Value.Length > 0)
                        {
                            AttackerInfo = new BattleMemberInfo();
                            AttackerInfo.ParesPlayer(attackInfo);
                        }

                        attackInfo = battleDara.Value[1] as ErlArray;
                        if (attackInfo != null && attackInfo.Value.Length > 0)
                        {
                            DefenserInfo = new BattleMemberInfo();
                            DefenserInfo.ParesMonster(attackInfo);
                        }

                        attackInfo = battleDara.Value[2] as ErlArray;
                        if (attackInfo != null && attackInfo.Value.Length > 0)
                        {
                            GarrisonInfo = new BattleMemberInfo();
                            GarrisonInfo.ParesMonster(attackInfo);
                        }

                        GeneralReport.ParseErlArry(erlArray.Value[i++] as ErlArray, mod.Result == 0);
                        PointInt = MapUtils.StrToUV(GeneralReport.EnemyPoint);
                    }
                    break;
                case GameBattleType.Investigation:
                    {
                        // 目标玩家信息
                        ErlArray attackerArray = erlArray.Value[1] as ErlArray;
                        // This branch starts reading at index 1 and leaves BattleType at the
                        // mail's value. The WatchTowerLv step further down writes into this
                        // result, so the attacker entry must not be empty.
                        AttackerBaseInfo = ParseRoleBaseInfo(attackerArray, true);

                        // 目标领地玩家信息
                        DefenderBaseInfoList.Clear();
                        // 可能投有防守
                        ErlArray defenderArray = erlArray.Value[2] as ErlArray;
                        // Adds one RoleBaseInfo per defender entry. An empty defender array leaves
                        // the list empty, and the tower-level step below checks for that.
                        for (int j = 0; j < defenderArray.Value.Length; j++)
                        {
                            ErlArray tmpDefenderArray = defenderArray.Value[j] as ErlArray;
                            DefenderBaseInfoList.Add(ParseRoleBaseInfo(tmpDefenderArray, true));
                        }

                        // 城墙信息
                        ErlArray cityWallArray = erlArray.Value[3] as ErlArray;
                        // 守方防御阵型信息
                        ErlArray teamBaseInfoArray = erlArray.Value[4] as ErlArray;
                        // An empty line-up array leaves garrisonTeam and defenseTeam as they were.
                        // A non-empty one is read as garrison at index 0 and defender at index 1.
                        if (teamBaseInfoArray.Value.Length > 0)
                        {
                            ErlArray garrisonInfo = teamBaseInfoArray.Value[0] as ErlArray;
                            garrisonTeam = ParseTeamData(garrisonInfo);
                            ErlArray defenderInfo = teamBaseInfoArray.Value[1] as ErlArray;
                            defenseTeam = ParseTeamData( defenderInfo);
                        }
                        // Wall entries are read from index 5. ParseCityWall returns a new list,
                        // which replaces cityWalls.
                        ErlArray cityWallArr = erlArray.Value[5] as ErlArray;
                        cityWalls = ParseCityWall(cityWallArr);

                        // 目标坐标
                        PointInt = MapUtils.StrToUV(erlArray.Value[6].GetValueString());
                        // 侦查时间
                        SendTime = StringUtils.Str2Long(erlArray.Value[7].GetValueString());

                        // Index 8 holds two tower levels. The first goes to AttackerBaseInfo; the
                        // second goes to the first defender, but only when there is one.
                        ErlArray _watchTowerLv = erlArray.Value[8] as ErlArray;
                        AttackerBaseInfo.WatchTowerLv = StringUtils.Str2Int(_watchTowerLv.Value[0].GetValueString());
                        if(DefenderBaseInfoList.Count>0)
                        DefenderBaseInfoList[0].WatchTowerLv = StringUtils.Str2Int(_watchTowerLv.Value[1].GetValueString());
                    }
                    break;
                // 采集战报
                case GameBattleType.Collection:
                    {
                        // Collection reports are read by position: resource sid at 1, point at 2,
                        // send time at 3 and award array at 4.
                        long sid = StringUtils.Str2Long(erlArray.Value[1].GetValueString());
                        MapResourseConfig config = ConfigManager.Instance.GetConfigFromDic<MapResourseConfig>(sid);
                        PointInt = MapUtils.StrToUV(erlArray.Value[2].GetValueString());
                        SendTime = StringUtils.Str2Long(erlArray.Value[3].GetValueString());
                        Award = erlArray.Value[4] as ErlArray;
                    }
                    break;
                case GameBattleType.InvestigatieResourceInfo:
                    {
                        // 目标玩家信息
                        ErlArray attackerArray = erlArray.Value[1] as ErlArray;
                        // ParseRoleBaseInfo uses its default of true here, so points are read as
                        // two-number arrays, as in Investigation.
                        AttackerBaseInfo = ParseRoleBaseInfo(attackerArray);
                        // 目标领地玩家信息
                        DefenderBaseInfoList.Clear();
                        // 可能投有防守
                        ErlArray defenderArray = erlArray.Value[2] as ErlArray;
                        for (int j = 0; j < defenderArray.Value.Length; j++)
                        {
                            ErlArray tmpDefenderArray = defenderArray.Value[j] as ErlArray;
                            DefenderBaseInfoList.Add(ParseRoleBaseInfo(tmpDefenderArray));
                        }

                        //军队信息
                        ErlArray armyInfoArray = erlArray.Value[3] as ErlArray;
                        // Index 4 is handed to m_BattleData.Init. With LookFor and UnilInitData,
                        // this is one of the few paths that fill the role lists read by the power
                        // and soldier properties.
                        m_BattleData.Init(erlArray.Value[4] as ErlArray);

                        // 目标坐标
                        ErlArray pointArray = erlArray.Value[5] as ErlArray;
                        PointInt = MapUtils.StrToUV(erlArray.Value[6].GetValueString());
                        SendTime = StringUtils.Str2Long(erlArray.Value[7].GetValueString());
                        // 资源SID
                        long sid = StringUtils.Str2Long(erlArray.Value[8].GetValueString());
                        MapResourseConfig config = ConfigManager.Instance.GetConfigFromDic<MapResourseConfig>(sid);
                    }
                    break;
                case GameBattleType.AttackCityPlayer:
                case GameBattleType.CityPlayerDefense:
                case GameBattleType.CityPlayerPointDefense:
                    {
                        i = 0;
                        BattleType = (GameBattleType)StringUtils.Str2Int(erlArray.Value[i++].GetValueString());
                        ErlArray battleData = erlArray.Value[i++] as ErlArray;
                        ErlArray attackInfo = battleData.Value[0] as ErlArray;
                        if (attackInfo != null && attackInfo.Value.Length > 0)
                        {
                            AttackerInfo = new BattleMemberInfo();
                            AttackerInfo.ParesPlayer(attackInfo);
                        }

                        attackInfo = battleData.Value[1] as ErlArray;
                        if (attackInfo != null && attackInfo.Value.Length > 0)
                        {
                            DefenserInfo = new BattleMemberInfo();
                            DefenserInfo.ParesCity(attackInfo);
                        }

                        attackInfo = battleData.Value[2] as ErlArray;
                        if (attackInfo != null && attackInfo.Value.Length > 0)
                        {
                            GarrisonInfo = new BattleMemberInfo();
                            GarrisonInfo.ParesPlayer(attackInfo);
                        }
                        // The general report is parsed only when it is a non-empty array, so
                        // PointInt can keep an earlier value when it is missing.
                        attackInfo = erlArray.Value[i++] as ErlArray;
                        if (attackInfo != null && attackInfo.Value.Length > 0)
                        {
                            GeneralReport.ParseErlArry(attackInfo,mod.Result==0);
                            PointInt = MapUtils.StrToUV(GeneralReport.EnemyPoint);

                        }
                        // CityHp is rebuilt as three slots, and the durability array that follows
                        // must hold at least three entries.
                        CityHp = new int[3];
                        //战斗前据城剩余耐久
                        ErlArray _cityHp = erlArray.Value[i++] as ErlArray;
                        CityHp[0] = StringUtils.Str2Int(_cityHp.Value[0].GetValueString());
                        CityHp[1] = StringUtils.Str2Int(_cityHp.Value[1].GetValueString());
                        CityHp[2] = StringUtils.Str2Int(_cityHp.Value[2].GetValueString());

                        //城墙类型
                        WallType = StringUtils.Str2Int(erlArray.Value[i++].GetValueString());
                    }
                    break;
                case GameBattleType.AtkCityAwardReport:
                    {
                        // The town config comes from the mail defender's CitySid. The entry built
                        // here is added to DefenderBaseInfoList further down, so DefenderName
                        // returns the town text with Uid 0 for this report.
                        MapAreaTownConfig config = ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig>(mailData.m_defenserInfo.CitySid);
                        RoleBaseInfo attackerBaseIfo = new RoleBaseInfo
                        {
                            Uid = 0,
                            Name = Lang.get("BattleReport_Name_2", config.name),
                            Level = mailData.m_defenserInfo.CityLv
                        };
                        i = 0;
                        BattleType = (GameBattleType)StringUtils.Str2Int(erlArray.Value[i++].GetValueString());
                        // The rank entries at index 1 go to RankModel under a server rank type
                        // converted from the award-mail rank and hurt-value refer types. This
                        // class keeps no copy of them.
                        var _newRankType = GameUtils.RankTypeSConvertToServerType(RankType.AtkCityAwardMail, RankPersonalReferType.AtkCityHurtValue);
                        RankModel.Inst.ParseAtkCityAwardMailRankData(_newRankType, erlArray.Value[i++] as ErlArray);
                        DefenderBaseInfoList.Add(attackerBaseIfo);
                        // The point at index 2 is written into mailData.m_defenserInfo rather than
                        // PointInt, so this method changes the mail passed in.
                        mailData.m_defenserInfo.Point = MapUtils.StrToUV(erlArray.Value[i++].GetValueString());
                        Award = erlArray.Value[i++] as ErlArray;
                    }
                    break;
                case GameBattleType.AttackCityMonster:
                case GameBattleType.NpcAttackCityPlayer:
                case GameBattleType.AttackCityWall:
                    {
                        i = 0;
                        BattleType = (GameBattleType)StringUtils.Str2Int(erlArray.Value[i++].GetValueString());
                        ErlArray battleData = erlArray.Value[i++] as ErlArray;
                        ErlArray attackInfo = battleData.Value[0] as ErlArray;
                        if (attackInfo != null && attackInfo.Value.Length > 0)
                        {
                            AttackerInfo = new BattleMemberInfo();
                            AttackerInfo.ParesPlayer(attackInfo);
                        }

                        attackInfo = battleData.Value[1] as ErlArray;
                        if (attackInfo != null && attackInfo.Value.Length > 0)
                        {
                            DefenserInfo = new BattleMemberInfo();
                            DefenserInfo.ParesCity(attackInfo);
                        }

                        attackInfo = battleData.Value[2] as ErlArray;
                        if (attackInfo != null && attackInfo.Value.Length > 0)
                        {
                            GarrisonInfo = new BattleMemberInfo();
                            GarrisonInfo.ParesCityKey(attackInfo);
                        }
                        attackInfo = erlArray.Value[i++] as ErlArray;
                        if (attackInfo != null && attackInfo.Value.Length > 0)
                        {
                            GeneralReport.ParseErlArry(attackInfo,mod.Result==0);
                            PointInt = MapUtils.StrToUV(GeneralReport.EnemyPoint);

                        }
                        CityHp = new int[3];
                        //战斗前据城剩余耐久
                        ErlArray _cityHp = erlArray.Value[i++] as ErlArray;
                        CityHp[0] = StringUtils.Str2Int(_cityHp.Value[0].GetValueString());
                        CityHp[1] = StringUtils.Str2Int(_cityHp.Value[1].GetValueString());
                        CityHp[2] = StringUtils.Str2Int(_cityHp.Value[2].GetValueString());
                        // Example: durability values 10000, 4000 and 6000 give 10000 before and
                        // 6000 after in the defender soldier counts of an AttackCityWall report.
                        m_WallMaxHp = CityHp[0];
                        m_WallRemainHp = CityHp[2];

                        //城墙类型
                        WallType = StringUtils.Str2Int(erlArray.Value[i++].GetValueString());
                    }
                    break;
                // 搜寻属于单方面的战斗
                case GameBattleType.LookFor:
                    {
                        // 战斗录像
                        m_BattleData.Init(erlArray.Value[1] as ErlArray);
                        // 战斗信息
                        ErlArray battleInfoArray = erlArray.Value[2] as ErlArray;
                        // battleIndex walks the info array in a fixed order: soldier info, the
                        // go-home and cost-time array, result, damage rounds, point, send time,
                        // award, then one more array.
                        int battleIndex = 0;

                        // 搜寻士兵信息
                        ErlArray soliderArray = battleInfoArray.Value[battleIndex++] as ErlArray;
                        // false makes ParseRoleBaseInfo read the point as a string for
                        // MapUtils.StrToUV instead of a two-number array.
                        AttackerBaseInfo = ParseRoleBaseInfo(soliderArray, false);

                        ErlArray goHomeAndCostTimeArray = battleInfoArray.Value[battleIndex++] as ErlArray;
                        // Both values are parsed as int and then widened to the long fields.
                        m_LookFor_GoHome = StringUtils.Str2Int(goHomeAndCostTimeArray.Value[0].GetValueString());
                        m_LookFor_CostTime = StringUtils.Str2Int(goHomeAndCostTimeArray.Value[1].GetValueString());
                        LookForDetailArray = goHomeAndCostTimeArray.Value[2] as ErlArray;

                        // Result,EnemyPoint,SendTime
                        // 战报出现1
                        Result = StringUtils.Str2Int(battleInfoArray.Value[battleIndex++].GetValueString());

                        // 战报出现2
                        // 每个回合对阵双方的血量战报
                        ErlArray _BattleDamageArray = battleInfoArray.Value[battleIndex++] as ErlArray;
                        // Fills the per-round damage lists that the soldier-after properties and
                        // GetSolderCountAfter read.
                        ParseBattleDamage(_BattleDamageArray);

                        // 战报出现3
                        PointInt = MapUtils.StrToUV(battleInfoArray.Value[battleIndex++].GetValueString());
                        //  战报出现4
                        SendTime = StringUtils.Str2Long(battleInfoArray.Value[battleIndex++].GetValueString());

                        // 战报出现5
                        Award = battleInfoArray.Value[battleIndex++] as ErlArray;

                        // 战报出现6
                        ErlArray nanmanInfo = battleInfoArray.Value[battleIndex++] as ErlArray;
                        long _id = StringUtils.Str2Long(nanmanInfo.Value[0].GetValueString());
                        int _times = StringUtils.Str2Int(nanmanInfo.Value[1].GetValueString());
                    }
                    break;
                case GameBattleType.AttackBuildingPlayer:
                case GameBattleType.BuildingPlayerDefence:
                case GameBattleType.AttackBuildingValue:
                    {
                        i = 0;
                        BattleType = (GameBattleType)StringUtils.Str2Int(erlArray.Value[i++].GetValueString());
                        ErlArray battleData = erlArray.Value[i++] as ErlArray;
                        ErlArray attackInfo = battleData.Value[0] as ErlArray;
                        if (attackInfo != null && attackInfo.Value.Length > 0)
                        {
                            AttackerInfo = new BattleMemberInfo();
                            AttackerInfo.ParesPlayer(attackInfo);
                        }

                        attackInfo = battleData.Value[1] as ErlArray;
                        if (attackInfo != null && attackInfo.Value.Length > 0)
                        {
                            DefenserInfo = new BattleMemberInfo();
                            DefenserInfo.ParesBuilding(attackInfo);
                            // The building sid from the parsed defender is what BuildingName looks
                            // up for DefenderName.
                            BuildingSid = DefenserInfo.BuildingSid;
                        }

                        attackInfo = battleData.Value[2] as ErlArray;
                        if (attackInfo != null && attackInfo.Value.Length > 0)
                        {
                            GarrisonInfo = new BattleMemberInfo();
                            // A garrison entry with more than two elements is read as a player,
                            // and a shorter one as a building.
                            if (attackInfo.Value.Length > 2)
                            { GarrisonInfo.ParesPlayer(attackInfo); }
                            else
                            { GarrisonInfo.ParesBuilding(attackInfo); }
                        }

                        GeneralReport.ParseErlArry(erlArray.Value[i++] as ErlArray,mod.Result==0);
                        PointInt = MapUtils.StrToUV(GeneralReport.EnemyPoint);

                        attackInfo = erlArray.Value[i++] as ErlArray;
                        // Index 3 holds the lost value first and the total value second. Both are
                        // also copied into the mail's defender info.
                        LostBuildingValue = StringUtils.Str2Int(attackInfo.Value[0].GetValueString());
                        BuildingValue = StringUtils.Str2Int(attackInfo.Value[1].GetValueString());
                        mailData.m_defenserInfo.LostBuildingValue = LostBuildingValue;
                        mailData.m_defenserInfo.BuildingValue = BuildingValue;
                    }
                    break;
                case GameBattleType.Tower:
                    {
                        i = 0;
                        BattleType = (GameBattleType)StringUtils.Str2Int(erlArray.Value[i++].GetValueString());
                        ErlArray battleData = erlArray.Value[i++] as ErlArray;
                        ErlArray attackInfo = battleData.Value[0] as ErlArray;
                        if (attackInfo != null && attackInfo.Value.Length > 0)
                        {
                            AttackerInfo = new BattleMemberInfo();
                            AttackerInfo.ParesPlayer(attackInfo);
                        }

                        attackInfo = battleData.Value[1] as ErlArray;
                        if (attackInfo != null && attackInfo.Value.Length > 0)
                        {
                            DefenserInfo = new BattleMemberInfo();
                            DefenserInfo.ParesBuilding(attackInfo);
                            BuildingSid = DefenserInfo.BuildingSid;
                        }

                        attackInfo = battleData.Value[2] as ErlArray;
                        if (attackInfo != null && attackInfo.Value.Length > 0)
                        {
                            GarrisonInfo = new BattleMemberInfo();
                            GarrisonInfo.ParesBuilding(attackInfo);
                        }
                        // Tower reports have no general report here. The array after the member
                        // array goes straight into CityHp, and PointInt is not set.
                        CityHp = new int[3];
                        //战斗前三砦易伤
                        ErlArray _cityHp = erlArray.Value[i++] as ErlArray;
                        CityHp[0] = StringUtils.Str2Int(_cityHp.Value[0].GetValueString());
                        CityHp[1] = StringUtils.Str2Int(_cityHp.Value[1].GetValueString());
                        CityHp[2] = StringUtils.Str2Int(_cityHp.Value[2].GetValueString());
                    }
                    break;
                case GameBattleType.AttackPublicResource:
                case GameBattleType.DefencePublicResource:
                case GameBattleType.AttackPublicResourceMonster:
                    {
                        // The whole attachment goes to ParseErlArry rather than a sub-array, and
                        // BattleType keeps the mail's value.
                        GeneralReport.ParseErlArry(erlArray, mod.Result == 0);
                        ErlArray defencerInfo = erlArray.Value[2] as ErlArray;
                        // The defender entry at index 2 holds the building sid at position 7.
                        // int.Parse throws on a non-numeric string.
                        int offset = 7;
                        this.BuildingSid = int.Parse(defencerInfo.Value[offset++].GetValueString());
                        // Only defence and monster public-resource reports, and only while
                        // DefenderBaseInfoList is empty, get a defender entry named from
                        // MapResourseConfig with Uid 0. That gives DefenderName an entry to read.
                        if (DefenderBaseInfoList.Count == 0 && (BattleType == GameBattleType.DefencePublicResource || BattleType == GameBattleType.AttackPublicResourceMonster))
                        {
                            MapResourseConfig config = ConfigManager.Instance.GetConfigFromDic<MapResourseConfig>(BuildingSid);
                            RoleBaseInfo tmpRoleBaseInfo = new RoleBaseInfo()
                            {
                                Uid = 0L,
                                Name = config.name,
                                Level = config.Lv
                            };
                            this.DefenderBaseInfoList.Add(tmpRoleBaseInfo);
                        }
                    }
                    break;
                case GameBattleType.MagicDragonHoleArmy:
                    {
                        // mReportType is set before parsing, so GetMonsterName returns an empty
                        // string for this report. The floor value comes from the mail's attacker
                        // info.
                        mReportType = TeamReportType.Multiy;
                        multiReport.ParseErlArry(erlArray, mailData.m_attackerInfo.mDragonHoleFloor);
                        break;
                    }
            }
        }

        /// <summary>
        /// Reads a line-up array of three parts: the role list at 0, the dragon values (sid, level,
        /// star, fight) at 1, and the total fight at 2. An empty array returns null, so callers
        /// have to allow for a missing line-up.
        /// </summary>
        private MailTeamInfo ParseTeamData(ErlArray arr)
        {
            MailTeamInfo teamInfo = null;
            if (arr.Value.Length > 0)
            {
                teamInfo=new MailTeamInfo();
                var roleArr = (arr.Value[0] as ErlArray);
                var dragonArr = arr.Value[1] as ErlArray;
                teamInfo.mDragonSID = StringUtils.ToLong(dragonArr.Value[0].GetValueString());
                teamInfo.mDragonLv = StringUtils.ToInt(dragonArr.Value[1].GetValueString());
                teamInfo.mDragonStar = StringUtils.ToInt(dragonArr.Value[2].GetValueString());
                teamInfo.mDragonFight = StringUtils.ToInt(dragonArr.Value[3].GetValueString());
                var fight = StringUtils.ToInt(arr.Value[2].GetValueString());
                teamInfo.fight = fight;
                var list = new List<TeamRoleInfo>();
                for (int i = 0; i < roleArr.Value.Length;i++)
                {
                    TeamRoleInfo roleinfo=new TeamRoleInfo();
                    var roleEntry = roleArr.Value[i] as ErlArray;
                    roleinfo.sid = StringUtils.ToLong(roleEntry.Value[0].GetValueString());
                    roleinfo.Level = StringUtils.ToInt(roleEntry.Value[1].GetValueString());
                    roleinfo.stage = StringUtils.ToInt(roleEntry.Value[2].GetValueString());
                    roleinfo.star = StringUtils.ToInt(roleEntry.Value[3].GetValueString());
                    roleinfo.pos = StringUtils.ToInt(roleEntry.Value[4].GetValueString());
                    roleinfo.fight = StringUtils.ToInt(roleEntry.Value[5].GetValueString());
                    list.Add(roleinfo);
                }
                // The list built here replaces the initial RoleInfos list.
                teamInfo.RoleInfos = list;
            }
            return teamInfo;
        }
        /// <summary>
        /// Builds one CityWall per three-value entry. An empty array gives an empty list, never
        /// null.
        /// </summary>
        private List<CityWall> ParseCityWall(ErlArray arr)
        {
            var list = new List<CityWall>();
            for (int i = 0; i < arr.Value.Length; i++)
            {
                CityWall wall=new CityWall();
                var wallEntry = arr.Value[i] as ErlArray;
                wall.sid = StringUtils.ToLong(wallEntry.Value[0].GetValueString());
                wall.number = StringUtils.ToInt(wallEntry.Value[1].GetValueString());
                wall.lv = StringUtils.ToInt(wallEntry.Value[2].GetValueString());
                list.Add(wall);
            }

            return list;
        }
        /// <summary>
        /// Follows the LookFor sequence, but reads a player entry and a defender list where LookFor
        /// reads soldier info and the go-home array. The final array is read only when enough
        /// entries remain.
        /// </summary>
        void UnilInitData(ErlArray erlArray)
        {
            // 战斗录像
            m_BattleData.Init(erlArray.Value[1] as ErlArray);
            // 战斗信息
            ErlArray battleInfoArray = erlArray.Value[2] as ErlArray;
            // Fills m_BattleData, the defender list and the damage lists, so the same role and
            // damage properties work as for LookFor.
            int battleIndex = 0;

            // 玩家信息
            ErlArray roleArray = battleInfoArray.Value[battleIndex++] as ErlArray;
            AttackerBaseInfo = ParseRoleBaseInfo(roleArray);

            // 目标领地玩家信息
            DefenderBaseInfoList.Clear();
            // The defender list is cleared first, so repeated calls do not pile up defenders.
            ErlArray defenderArray = battleInfoArray.Value[battleIndex++] as ErlArray;
            for (int i = 0; i < defenderArray.Value.Length; i++)
            {
                ErlArray tmpDefenderArray = defenderArray.Value[i] as ErlArray;
                DefenderBaseInfoList.Add(ParseRoleBaseInfo(tmpDefenderArray));
            }

            // Result,EnemyPoint,SendTime
            // 战报出现1
            Result = StringUtils.Str2Int(battleInfoArray.Value[battleIndex++].GetValueString());

            // 战报出现2
            // 每个回合对阵双方的血量战报
            ErlArray _BattleDamageArray = battleInfoArray.Value[battleIndex++] as ErlArray;
            ParseBattleDamage(_BattleDamageArray);

            // 战报出现3
            PointInt = MapUtils.StrToUV(battleInfoArray.Value[battleIndex++].GetValueString());
            //  战报出现4
            SendTime = StringUtils.Str2Long(battleInfoArray.Value[battleIndex++].GetValueString());

            // 战报出现5
            Award = battleInfoArray.Value[battleIndex++] as ErlArray;

            // 战报出现6
            if ((battleInfoArray.Value.Length - 1) > battleIndex)
            {
                // Reached only when Length - 1 > battleIndex. After the award, battleIndex is 7,
                // so a 9-entry array reads index 7 here and an 8-entry array does not.
                ErlArray nanmanInfo = battleInfoArray.Value[battleIndex++] as ErlArray;
            }
        }

        /// <summary>
        /// Selects which defender line-up, defender entry and damage round the index-based
        /// properties read. The value is stored without checks, so it must stay within MaxIndex,
        /// DefenderBaseInfoList and the damage round count.
        /// </summary>
        public void SetCurrentIndex(int index) { m_currentIndex = index; }
        /// <summary>
        /// Defaults to 0, which selects the first line-up and the first damage round.
        /// </summary>
        private int m_currentIndex;

        /// <summary>
        /// Returns the first role with the given uid in AttackRoles for camp 0 or DefenseRoles for
        /// camp 1, or null when none matches. camp must be 0 or 1, because campRoles stays null
        /// otherwise.
        /// </summary>
        public BattleSystem.FightRoleData GetFightRoleDataByUid(long uid, int camp)
        {
            BattleSystem.FightRoleData foundRole = null;
            List<BattleSystem.FightRoleData> campRoles = null;
            if (camp == 0)
                campRoles = AttackRoles;
            else if (1 == camp)
                campRoles = DefenseRoles;
            for (var i = 0; i < campRoles.Count; i++)
            {
                if (campRoles[i].uid.Equals(uid))
                {
                    foundRole = campRoles[i];
                    break;
                }
            }
            return foundRole;
        }
        /// <summary>
        /// The clone gets its own copy of m_currentIndex, so SetCurrentIndex on it leaves the
        /// original's index alone while both still read the same BattleData and lists.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }

        /// <summary>
        /// Reads uid, name, alliance name, city level and point, in that order. An empty array
        /// returns null. With isParsePointXy true the point is a two-number array; with false it is
        /// a string converted by MapUtils.StrToUV.
        /// </summary>
        private RoleBaseInfo ParseRoleBaseInfo(ErlArray erlArray, bool isParsePointXy = true)
        {
            if (erlArray.Value.Length == 0) return null;
            int i = 0;
            RoleBaseInfo roleBaseInfo = new RoleBaseInfo();
            roleBaseInfo.Uid = StringUtils.Str2Long(erlArray.Value[i++].GetValueString());
            roleBaseInfo.Name = erlArray.Value[i++].GetValueString();
            roleBaseInfo.SociatyName = erlArray.Value[i++].GetValueString();
            // A non-empty alliance name is stored already wrapped in parentheses and colored, so
            // display code uses SociatyName as it is. An empty one becomes an empty string.
            roleBaseInfo.SociatyName = string.IsNullOrEmpty(roleBaseInfo.SociatyName) ? "" : ColorTools.HandlerTextAddColor(new Color(129/255f,203/255f,1.0f),"(" + roleBaseInfo.SociatyName + ")");
            roleBaseInfo.cityLevel = StringUtils.ToInt(erlArray.Value[i++].GetValueString());
            if (isParsePointXy)
            {
                ErlArray pointArray = erlArray.Value[i++] as ErlArray;
                roleBaseInfo.Point = new Vector2(StringUtils.ToFloat(pointArray.Value[0].GetValueString()), StringUtils.ToFloat(pointArray.Value[1].GetValueString()));
            }
            else
            {
                roleBaseInfo.Point = MapUtils.StrToUV(erlArray.Value[i++].GetValueString());
            }
            return roleBaseInfo;
        }

        /// <summary>
        /// One role's losses in a round, read as uid, DeadCount, HurtCount in that order. The
        /// soldier counts subtract both from hp.
        /// </summary>
        public class BattleDamage
        {
            public long Uid;
            public int DeadCount;
            public int HurtCount;
        }

        /// <summary>
        /// Clears both lists, then for each round reads attacker losses at index 0 and defender
        /// losses at index 1. Round i becomes entry i of both outer lists, so the lists stay the
        /// same length and m_currentIndex picks matching rounds. Example: two rounds give two
        /// entries in each list, and SetCurrentIndex(1) selects the second.
        /// </summary>
        private void ParseBattleDamage(ErlArray _BattleDamageArray)
        {
            m_AttackerBattleDamageList.Clear();
            m_DefenderBattleDamageList.Clear();
            for (int i = 0; i < _BattleDamageArray.Value.Length; i++)
            {
                List<BattleDamage> attackerbattleDamageList = new List<BattleDamage>();
                List<BattleDamage> defenderbattleDamageList = new List<BattleDamage>();

                ErlArray roundBattleDamageInfoArray = _BattleDamageArray.Value[i] as ErlArray;
                ErlArray attackerInfo = roundBattleDamageInfoArray.Value[0] as ErlArray;
                for (int j = 0; j < attackerInfo.Value.Length; j++)
                {
                    int tmpIndex = 0;
                    ErlArray damageInfo = attackerInfo.Value[j] as ErlArray;
                    BattleDamage tmpBattleDamage = new BattleDamage();
                    tmpBattleDamage.Uid = StringUtils.Str2Long(damageInfo.Value[tmpIndex++].GetValueString());
                    tmpBattleDamage.DeadCount = StringUtils.Str2Int(damageInfo.Value[tmpIndex++].GetValueString());
                    tmpBattleDamage.HurtCount = StringUtils.Str2Int(damageInfo.Value[tmpIndex++].GetValueString());
                    attackerbattleDamageList.Add(tmpBattleDamage);
                }
                m_AttackerBattleDamageList.Add(attackerbattleDamageList);

                ErlArray defenderInfo = roundBattleDamageInfoArray.Value[1] as ErlArray;
                for (int j = 0; j < defenderInfo.Value.Length; j++)
                {
                    int tmpIndex = 0;
                    ErlArray damageInfo = defenderInfo.Value[j] as ErlArray;
                    BattleDamage tmpBattleDamage = new BattleDamage();
                    tmpBattleDamage.Uid = StringUtils.Str2Long(damageInfo.Value[tmpIndex++].GetValueString());
                    tmpBattleDamage.DeadCount = StringUtils.Str2Int(damageInfo.Value[tmpIndex++].GetValueString());
                    tmpBattleDamage.HurtCount = StringUtils.Str2Int(damageInfo.Value[tmpIndex++].GetValueString());
                    defenderbattleDamageList.Add(tmpBattleDamage);
                }
                m_DefenderBattleDamageList.Add(defenderbattleDamageList);
            }
        }
        #endregion

        /// <summary>
        /// Returns GeneralReport's name only for Once reports. A Multiy report or any other type
        /// gets an empty string.
        /// </summary>
        public string GetMonsterName()
        {
            if (mReportType == TeamReportType.Once)
            {
                return GeneralReport.GetName();
            }
            return "";
        }
    }
}
