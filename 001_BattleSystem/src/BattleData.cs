/*
 * Turns one server battle message into a battle setup that lists each side's fighters, strategy
 * skills, buffs, army data and loss ratios. Init reads the message's entries one at a time and
 * dispatches on each entry's key. The attacking side fills one flat role list, while each
 * defending battlefield gets its own role list. Both sides feed the shared maxAttackRange, and
 * GetFightRoleData stamps every fighter with its side's camp, level, name and power.
 */
using System;
using System.Collections.Generic;
using HonorCore.Net.Erl;
using HonorCore;

namespace BattleSystem
{
    /// <summary>
    /// Fills a battle setup from one server battle message; the constructor creates the role and
    /// buff lists empty, and Init only appends to them.
    /// </summary>
    public class BattleData
    {
        /// <summary>
        /// Set from the "seed" entry and left at 0 if the message has none.
        /// </summary>
        public int randomSeed;

        // 是否可手动
        public bool isCanManual = false;

        /// <summary>
        /// Holds fighters from the single attacking battlefield, in the order the message lists
        /// them.
        /// </summary>
        public List<FightRoleData> attackRoles;

        // 敌方
        public List<List<FightRoleData>> defenseRoles;

        public List<StrategySkillData> attackStrategySkills;
        public List<StrategySkillData> defenseStrategySkills;

        // Buff
        public List<long> attackBuffList;
        public List<long> defenseBuffList;


        public int fightType;

        // 战场ID
        public int battleId;
        /// <summary>
        /// Init sets this from the hash code of the message object it is passed.
        /// </summary>
        public int dataHash;

        // 我方军团数据
        public LoongData myLoongData;
        // 敌方军团数据
        public LoongData enemyLoongData;

        /// <summary>
        /// Holds element 13 divided by 10000, so a value of 2500 gives 0.25, and holds 0 when that
        /// element is an ErlByte.
        /// </summary>
        public float myLosePer;
        public float enemyLosePer;

        public string AttackName;
        /// <summary>
        /// Each accepted defending battlefield overwrites this name, so the last one wins.
        /// </summary>
        public string DefenceName;

        // TEST
        public static bool battleTest = false;
        /// <summary>
        /// Both sides raise this value with Math.Max, skipping JuMaSid and WallSid, and it starts
        /// at 0, so it never drops below 0; Init never resets it.
        /// </summary>
        public double maxAttackRange;

        /// <summary>
        /// The lists are created here because Init only appends to them; calling Init twice on one
        /// object adds the second message's entries on top of the first.
        /// </summary>
        public BattleData()
        {
            attackRoles = new List<FightRoleData>();
            defenseRoles = new List<List<FightRoleData>>();
            attackStrategySkills = new List<StrategySkillData>();
            defenseStrategySkills = new List<StrategySkillData>();
            attackBuffList = new List<long>();
            defenseBuffList = new List<long>();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Init(ErlArray erlData)
        {
            dataHash = erlData.GetHashCode();

            // Each entry is a tuple with its key atom at index 0 and its value at index 1, and
            // keys not listed below are ignored; a repeated key overwrites scalar fields and
            // appends to lists again.
            for (int i = 0; i < erlData.Value.Length; i++)
            {
                ErlArray erl = erlData.Value.GetErlArray(i);

                string key = erl.Value.GetAtom(0);

                if (key == "seed")
                {
                    randomSeed = erl.Value.GetInt(1);
                }
                else if (key == "auto")
                {
                    // An "auto" value of 0 allows manual control, and any other value, such as 1,
                    // sets this to false.
                    isCanManual = erl.Value.GetInt(1) == 0;
                }
                else if (key == "fight_role")
                {
                    ErlArray attackRole = erl.Value.GetErlArray(1); // 攻击方

                    // A tuple not tagged "battlefield" adds no roles, skills or buffs, but
                    // myLosePer is still read from it.
                    if (attackRole.Value.GetAtom(0) == "battlefield")
                    {
                        // Battlefield tuple layout as read here: 1 camp, 2 fighter list, 3
                        // strategy skills, 5 power, 6 name, 7 level, 9 buffs, 10 to 12 army data,
                        // 13 loss ratio.
                        int attackCamp = attackRole.Value.GetInt(1);
                        int attackPower = attackRole.Value.GetInt(5);
                        AttackName = attackRole.Value.GetString(6);
                        int attackFightLv = attackRole.Value.GetInt(7); // 攻击方等级

                        ErlList attackRoleVersion = attackRole.Value.GetErlList(2);

                        // Army data is built only when element 10 is an ErlArray; otherwise
                        // myLoongData keeps its earlier value.
                        if (attackRole.Value[10] is ErlArray myLoongArr)
                        {
                            myLoongData = new LoongData(myLoongArr, attackRole.Value.GetInt(11),
                                attackRole.Value.GetInt(12));
                        }

                        //------------ 先处理攻击方 --------------
                        for (int j = 0; j < attackRoleVersion.Value.Length; j++)
                        {
                            ErlArray fighter = attackRoleVersion.Value.GetErlArray(j);

                            // Entries in the fighter list not tagged "fighter" are skipped
                            // entirely.
                            if (fighter.Value.GetAtom(0) != "fighter")
                            {
                                continue;
                            }

                            FightRoleData fightRoleData =
                                     GetFightRoleData(fighter, attackCamp, attackFightLv, AttackName, attackPower);

                            // JuMaSid and WallSid units still join the role list but do not count
                            // toward maxAttackRange.
                            if (fightRoleData.sid != BattleDefine.JuMaSid && fightRoleData.sid != BattleDefine.WallSid)
                            {
                                maxAttackRange = Math.Max(maxAttackRange, fightRoleData.attackRange);
                            }

                            attackRoles.Add(fightRoleData);
                        }

                        // 生效策略技
                        ErlArray store = attackRole.Value.GetErlArray(3);

                        for (int j = 0; j < store.Value.Length; j++)
                        {
                            attackStrategySkills.Add(new StrategySkillData(store.Value.GetInt(j)));
                        }

                        ErlArray buffStore = attackRole.Value.GetErlArray(9);

                        for (int j = 0; j < buffStore.Value.Length; j++)
                        {
                            // Each buff value is read as an int and widened to long.
                            attackBuffList.Add(buffStore.Value.GetInt(j));
                        }
                    }

                    // For example, a value of 500 gives 0.05.
                    myLosePer = attackRole.Value[13] is ErlByte ? 0 : attackRole.Value.GetInt(13) / 10000f;
                }
                else if (key == "fight_enemy")
                {
                    // Each "battlefield" element in this list becomes a separate entry of
                    // defenseRoles; elements with other tags are skipped.
                    ErlList defenseRole = erl.Value.GetErlList(1);

                    for (int j = 0; j < defenseRole.Value.Length; j++)
                    {
                        ErlArray defData = defenseRole.Value.GetErlArray(j);

                        if (defData.Value.GetAtom(0) != "battlefield")
                        {
                            continue;
                        }

                        List<FightRoleData> defRoles = new List<FightRoleData>();

                        // The list is added before it is filled, so the Count check below sees
                        // this battlefield already counted.
                        defenseRoles.Add(defRoles);

                        int defCamp = defData.Value.GetInt(1);
                        int defPower = defData.Value.GetInt(5);
                        DefenceName = defData.Value.GetString(6);
                        int defFightLv = defData.Value.GetInt(7);

                        ErlList defenseRoleVersion = defData.Value.GetErlList(2);

                        // As with the name, the last defending battlefield whose element 10 is an
                        // ErlArray sets enemyLoongData.
                        if (defData.Value[10] is ErlArray enemyLoongArr)
                        {
                            enemyLoongData = new LoongData(enemyLoongArr, defData.Value.GetInt(11),
                                defData.Value.GetInt(12));
                        }

                        for (int k = 0; k < defenseRoleVersion.Value.Length; k++)
                        {
                            ErlArray fighter = defenseRoleVersion.Value.GetErlArray(k);

                            if (fighter.Value.GetAtom(0) != "fighter")
                            {
                                continue;
                            }

                            FightRoleData data = GetFightRoleData(fighter, defCamp,
                                defFightLv, DefenceName, defPower);

                            if (data.sid != BattleDefine.JuMaSid && data.sid != BattleDefine.WallSid)
                            {
                                maxAttackRange = Math.Max(maxAttackRange, data.attackRange);
                            }

                            defRoles.Add(data);
                        }

                        // Strategy skills come only from the first accepted battlefield, because
                        // Count is 1 only right after it is added, and only when element 3 exists
                        // and is an ErlArray.
                        if (defenseRoles.Count == 1 && defData.Value.Length > 3 && defData.Value[3] is ErlArray)
                        {
                            ErlArray store = defData.Value.GetErlArray(3);

                            for (int k = 0; k < store.Value.Length; k++)
                            {
                                defenseStrategySkills.Add(new StrategySkillData(store.Value.GetInt(k)));
                            }
                        }

                        // 战报显示的buff?
                        ErlArray defenseBuffStore = defData.Value.GetErlArray(9);

                        // Buffs from every defending battlefield go into this one shared list.
                        for (int k = 0; k < defenseBuffStore.Value.Length; k++)
                        {
                            defenseBuffList.Add(defenseBuffStore.Value.GetInt(k));
                        }
                    }

                    // Reads element 0 of the list whatever its tag is; if that element is not an
                    // ErlArray, enemyLosePer keeps its earlier value.
                    if (defenseRole.Value[0] is ErlArray firstEnemy)
                    {
                        enemyLosePer = firstEnemy.Value[13] is ErlByte ? 0 : firstEnemy.Value.GetInt(13) / 10000f;
                    }
                }
                else if (key == "duplicate_sid")
                {
                    // The "duplicate_sid" entry supplies the battlefield ID.
                    battleId = erl.Value.GetInt(1);
                }
                else if (key == "fight_type")
                {
                    fightType = erl.Value.GetInt(1);
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private FightRoleData GetFightRoleData(ErlArray arr, int camp, int fightLv, string name, int power)
        {
            // FightRoleData parses the fighter tuple itself, and the side-level fields assigned
            // after Init replace any values Init gave them.
            FightRoleData data = new FightRoleData();
            data.Init(arr);
            data.camp = camp;
            data.armyLv = fightLv;
            data.armyName = name;
            data.armyPower = power;
            return data;
        }
    }
}
