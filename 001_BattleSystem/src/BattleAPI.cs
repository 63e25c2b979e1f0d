/*
 * Builds a ready-to-run SLGBattle from a BattleData description. It creates attacker chiefs and
 * each defender wave's chiefs, spawns troop roles around every chief, and wires in strategy
 * casters, buffs, AI and event handlers. Troop HP lists come from a lazily loaded static cache of
 * TroopCountConfig rows, matched to a role config's tcid through id / 100; the length of the list
 * is the number of troop roles spawned. Defenders whose sid is JuMaSid or WallSid are built by
 * _CreateJuMaOrJianTa as static roles, and everything else goes through _CreateBattleRole and
 * CreateTroops. Create has to finish before the scene raises BattleStart or BattleRoundStart,
 * because chiefs hook both events and read their mTroops arrays there.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using HonorCore;
using HonorCore.Config;
using HonorCore.Enent;
using HonorCore.Mathlib;
using GameLib;

namespace BattleSystem
{
    /// <summary>
    /// Its static fields are shared by every call, so they carry state from one battle construction
    /// to the next.
    /// </summary>
    public static class BattleAPI
    {
        /// <summary>
        /// Row cache for both GetTroopCount overloads. It is filled on the first call and never
        /// reloaded, since it is only assigned while null.
        /// </summary>
        private static List<TroopCountConfig> configs;

        /// <summary>
        /// Scratch reference used by SetQiBing for the chief being examined; after a call it still
        /// points at the last role visited.
        /// </summary>
        private static BattleRole qibingTemp;

        /// <summary>
        /// Every config lookup in this class goes through here. ex, when given, carries the level
        /// used to pick level-dependent values.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static T _GetConfig<T>(long id, VaryingExtension ex = null) where T : Config
        {
            return ConfigManager.Instance.GetConfigFromDic<T>(id, ex);
        }

        ///外部使用
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int GetTroopCount(long roleSid, int level, long troopMaxCount)
        {

            // Loads all TroopCountConfig rows on first use; later calls reuse the same list.
            if (configs == null) {
                configs = new List<TroopCountConfig> ();
                ConfigManager.Instance.GetConfigDic (configs);
            }


            // tcid is taken from the role config at the given level and serves as the head id that
            // groups troop count rows.
            long headId = _GetConfig<BattleRoleConfig> (roleSid, new LevelVaryingExtension (new int[1]{ level })).tcid;

            // Rows belong to a head when id / 100 equals it; for example row 10203 belongs to head
            // 102. The first row in list order whose HP list is non-null wins.
            for (int i = 0; i < configs.Count; i++) {
                TroopCountConfig config = configs [i];
                if (config.id / 100 == headId) {
                    long[] p = TroopCountConfig.GetTroopHpList (troopMaxCount, configs [i]);
                    if (p != null) {
                        // Only the number of troop entries is returned, not their HP values.
                        return p.Length;
                    }
                }
            }

            // No matching row gives 0 silently, while the private overload below logs an error.
            return 0;
        }


		/// <summary>
		/// 获取士兵的兵力（就是血量啦！无论是普通战斗还是合作战斗都可以算）
		/// </summary>
		/// <returns>The troop count.</returns>
		/// <param name="troop">带兵量</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
        private static long[] GetTroopCount(long headId, long troop, out TroopCountConfig config)
        {
            // Same lazy load as the public overload, so whichever runs first fills the shared
            // cache.
            if (configs == null) {
                configs = new List<TroopCountConfig> ();
                ConfigManager.Instance.GetConfigDic (configs);
            }


            // Same id / 100 grouping as the public overload. The matching row is returned through
            // config so callers can use its spawn offsets.
            for (int i = 0; i < configs.Count; i++) {
                TroopCountConfig rowConfig = configs [i];
                if (rowConfig.id / 100 == headId) {
                    long[] points = TroopCountConfig.GetTroopHpList (troop, rowConfig);
                    if (points != null) {
                        config = rowConfig;
                        return points;
                    }
                }
            }

            // Reached when no row for this head accepts the given troop amount; both results are
            // then null.
            HonorCore.Log.Error ("headId == " + headId + " ，无法匹配到带兵量为:" + troop + " 的值!检查配置");
            config = null;
            return null;
        }

        /// <summary>
        /// Splits a packed id whose last two decimal digits are the level: 123405 gives id 1234 and
        /// level 5.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int GetSkillBattleBehaviorId(long behaviorId, out int level)
        {
            level = (int)(behaviorId % 100);
            return (int)(behaviorId / 100);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Battle Create(BattleScene scene, BattleData data)
        {
            // The battle config supplies every spawn, team and caster point used below.
            BattleConfig battleConfig = _GetConfig<BattleConfig>(data.battleId);
            // One center per defender wave. Point center 0 belongs to the battle itself, so wave i
            // uses center i + 1.
            var centers = new Vector2d[data.defenseRoles.Count];
            // Runs before the SLGBattle is constructed and before any role is created.
            BattleUtils.Awake();
            for (int i = 0; i < centers.Length; i++)
            {
                centers[i] = battleConfig.BattlePoints.GetPointCenter(i + 1);
            }

            Battle battle = new SLGBattle(scene, battleConfig.BattlePoints.GetPointCenter(0), centers);
            SLGBattle slgBattle = (SLGBattle)battle;

            slgBattle.Config = battleConfig;
            slgBattle.battleCenter = battleConfig.BattlePoints.GetBattleCenter();
            // The fight type is stored both as the enum and as the raw int.
            slgBattle.battleType = (EBattleType)data.fightType;
            slgBattle.battleTypeInt = data.fightType;

            // Seeded from the data before any role or caster is created.
            battle.Random.setSeed(data.randomSeed);

            slgBattle._isCanManual = data.isCanManual;//能否手动
            // Auto fight is always the opposite of the manual flag.
            slgBattle._autoFight = !data.isCanManual;//自动战斗
            slgBattle.attackName = data.AttackName;
            slgBattle.enemyName = data.DefenceName;
            // Set to true here, so the ordering check further down creates attackers before
            // defenders unless something in between changes it.
            slgBattle.powerComparer = true;//战力比较
            slgBattle.mapZone = new MapZoneManager(250, 250, 1.5f, 1.5f);

            // Builds every attacking chief at its team 0 slot, then its troops. troopConfig is
            // filled through out by each chief creation and read for that chief's troop offsets.
            Action onAttackerAwake = () =>
            {
                TroopCountConfig troopConfig = null;
                BattleRoleConfig rConfig;
                for (int i = 0; i < data.attackRoles.Count; i++)
                {
                    FightRoleData attributeData = data.attackRoles[i];
                    // Team index 0 is the attacker side; positionIndex selects the slot within it.
                    Vector2d p = battleConfig.BattlePoints.GetTeamPoint(0, attributeData.positionIndex);
                    long[] troops;
                    List<BattleEffectConfig> effectConfig;
                    TroopAwakeConfig awakeConfig = _GetConfig<TroopAwakeConfig>(attributeData.troopSid);
                    BattleRole r = _CreateBattleRole(attributeData, scene, p,
                        slgBattle.battleCenter,
                        data.maxAttackRange, awakeConfig, out troopConfig, out rConfig,
                        out troops, out effectConfig);
                    // Each chief gets a new PhalanxAggro, which its troops share below.
                    r.pAggro = new PhalanxAggro(r);
                    slgBattle.AddAttacks(new BattleRole[] { r });
                    // A null list means no troop count row matched the chief's troopCount; the
                    // chief is still added, with no troops built.
                    if (troops == null)
                    {
                        continue;
                    }

                    // troopLifeCount starts at the full troop count.
                    r.mTroops = new BattleRole[troops.Length];
                    r.troopLifeCount = troops.Length;
                    for (int ii = 0; ii < troops.Length; ii++)
                    {
                        // Offset index ii + 1 is used because offset 0 places the chief itself in
                        // _CreateBattleRole.
                        Vector2d pos = p + troopConfig.GetMyPos(ii + 1);
                        BattleRole role = CreateTroops(
                            battle.Scene, attributeData,
                            r, rConfig, ii,
                            pos, troops[ii], effectConfig,
                            data.maxAttackRange, awakeConfig);
                        // Troops share the chief's aggro object rather than getting their own.
                        role.pAggro = r.pAggro;
                        slgBattle.AddAttacks(new BattleRole[] { role });
                        r.mTroops[ii] = role;
                    }
                }

                // Runs after all attacker chiefs exist, because SetQiBing searches the full chief
                // list for a role ahead of each Assault chief.
                SetQiBing(slgBattle.AttackerChiefs);
            };

            // Walks each defender wave i, then each role in it. Every role ends up in wave i's
            // defender list, with special handling by sid.
            Action onDefenserAwake = () =>
            {
                TroopCountConfig troopConfig = null;
                BattleRoleConfig rConfig;
                for (int i = 0; i < data.defenseRoles.Count; i++)
                {
                    List<FightRoleData> DefenseRoles = data.defenseRoles[i];

                    for (int j = 0; j < DefenseRoles.Count; j++)
                    {
                        FightRoleData attributeData = data.defenseRoles[i][j];
                        long[] troops = null;
                        List<BattleEffectConfig> effectConfig = null;
                        TroopAwakeConfig awakeConfig = null;
                        BattleRole r;
                        Vector2d p;
                        int sid = attributeData.sid;

                        // The JuMa entry becomes troopCount separate roles at war-of-attack points
                        // 0 to troopCount - 1. For example, troopCount 3 gives the main one at
                        // point 0 plus copies at points 1 and 2. troops stays null, so none of
                        // them get troop roles.
                        if (sid == BattleDefine.JuMaSid)
                        {
                            attributeData.positionIndex = 0;
                            p = battleConfig.BattlePoints.GetWarOfAttackPoint(attributeData.positionIndex);
                            r = _CreateJuMaOrJianTa(attributeData, scene, p, out rConfig);
                            for (int k = 1; k < attributeData.troopCount; k++)
                            {
                                BattleRole tower = _CreateJuMaOrJianTa(attributeData, scene,
                                    battleConfig.BattlePoints.GetWarOfAttackPoint(k), out rConfig);
                                // The copy's index is overwritten after creation because
                                // _CreateJuMaOrJianTa copied positionIndex 0 from attributeData.
                                tower.Data.positionIndex = k;
                                slgBattle.AddDefensers(i, new BattleRole[] { tower });
                            }
                        }
                        else if (sid == BattleDefine.WallSid)
                        {
                            // Walls always take point 8 and get troopCount troop roles with HP 1
                            // each. Their BeHurt handler kills those troops as wall HP drops.
                            attributeData.positionIndex = 8;
                            p = battleConfig.BattlePoints.GetWarOfAttackPoint(attributeData.positionIndex);
                            r = _CreateJuMaOrJianTa(attributeData, scene, p, out rConfig);
                            troops = new long[attributeData.troopCount];
                            for (int k = 0; k < attributeData.troopCount; k++)
                            {
                                troops[k] = 1;
                            }
                        }
                        else
                        {
                            // Cleared as soon as any ordinary defender chief exists.
                            slgBattle.isNoChief = false;
                            // Wave i uses team point set i + 1, since set 0 belongs to the
                            // attackers.
                            p = battleConfig.BattlePoints.GetTeamPoint(i + 1, attributeData.positionIndex);
                            awakeConfig = _GetConfig<TroopAwakeConfig>(attributeData.troopSid);
                            r = _CreateBattleRole(attributeData, scene, p,
                                slgBattle.battleCenter,
                                data.maxAttackRange, awakeConfig, out troopConfig, out rConfig,
                                out troops, out effectConfig);
                            r.pAggro = new PhalanxAggro(r);
                        }

                        slgBattle.AddDefensers(i, new BattleRole[] { r });
                        if (troops == null)
                        {
                            continue;
                        }

                        r.mTroops = new BattleRole[troops.Length];
                        r.troopLifeCount = troops.Length;
                        for (int ii = 0; ii < troops.Length; ii++)
                        {
                            // Chiefs place troops at enemy-side offsets from their anchor. Walls,
                            // which are not Chief, use the wall troop positions, so troopConfig is
                            // not read for them.
                            Vector2d pos = r.Data.battleRoleType == EBattleRoleType.Chief
                                ? p + troopConfig.GetEnemyPos(ii + 1)
                                : battleConfig.BattlePoints.GetWallTroopPosition(ii);
                            BattleRole role = CreateTroops(
                                battle.Scene, attributeData,
                                r, rConfig, ii,
                                pos, troops[ii], effectConfig,
                                data.maxAttackRange, awakeConfig);
                            role.pAggro = r.pAggro;
                            slgBattle.AddDefensers(i, new BattleRole[] { role });
                            r.mTroops[ii] = role;
                        }
                    }

                    // SetQiBing is scoped to each wave's own chiefs.
                    SetQiBing(slgBattle.DefenserChiefs[i]);
                }
            };

            // Attackers go first while powerComparer is true, which decides the order roles are
            // added to the battle.
            if (slgBattle.powerComparer)
            {
                onAttackerAwake();
                onDefenserAwake();
            }
            else
            {
                onDefenserAwake();
                onAttackerAwake();
            }

            // The attacker caster uses camp index 0 and loong point 0. The defender caster uses 1
            // and 1 and is added to defender wave 0.
            if (data.myLoongData != null)
            {
                slgBattle.attackerStratagemsCaster
                    = new StratagemsCaster(slgBattle, 0,
                        battleConfig.BattlePoints.GetLoongPoint(0), data.myLoongData);
                slgBattle.AddAttacks(new BattleRole[] { slgBattle.attackerStratagemsCaster.Caster });
            }
            if (data.enemyLoongData != null)
            {
                slgBattle.defenserStratagemsCaster
                    = new StratagemsCaster(slgBattle, 1,
                        battleConfig.BattlePoints.GetLoongPoint(1), data.enemyLoongData);
                slgBattle.AddDefensers(0, new BattleRole[] { slgBattle.defenserStratagemsCaster.Caster });
            }

            // Buff ids are read in reverse into battleBuffs and then applied from the end. With
            // attackBuffList [a, b, c] the list is [c, b, a], so the buffs are applied a, b, c.
            // Every buff is loaded at level 1.
            var battleBuffs = new List<BattleEffectConfig>();
            for (int i = data.attackBuffList.Count - 1; i > -1; i--)
            {
                battleBuffs.Add(_GetConfig<BattleEffectConfig>(
                    data.attackBuffList[i],
                    new LevelVaryingExtension(new int[] { 1 })));
            }

            // Each skill is loaded at its own level and changed by every buff as a Loong behavior.
            // attackerStratagemsCaster is only assigned when myLoongData is non-null, so a
            // non-empty skill list relies on that.
            for (int i = 0; i < data.attackStrategySkills.Count; i++)
            {
                StrategySkillData strategySkill = data.attackStrategySkills[i];
                BattleBehaviorConfig skillConfig = _GetConfig<BattleBehaviorConfig>(strategySkill.behaviorId,
                    new LevelVaryingExtension(new int[] { strategySkill.level }));
                for (int j = battleBuffs.Count - 1; j > -1; j--)
                {
                    BattleBehaviorConfig.BehaviorConfigChange(battleBuffs[j], EBattleRoleType.Loong,
                        EBehaviorType.None, ref skillConfig);
                }
                slgBattle.attackerStratagemsCaster.AddStrategems(new StratagemsInfo(skillConfig.GetObject(), strategySkill));
            }

            // Same reverse-then-reverse-apply order as the attacker buffs, also at level 1.
            var buffs = new List<BattleEffectConfig>();
            for (int i = data.defenseBuffList.Count - 1; i > -1; i--)
            {
                buffs.Add(_GetConfig<BattleEffectConfig>(
                    data.defenseBuffList[i],
                    new LevelVaryingExtension(new int[] { 1 })));
            }

            // Same as the attacker skills, feeding defenserStratagemsCaster, which exists only
            // when enemyLoongData is non-null.
            for (int i = 0; i < data.defenseStrategySkills.Count; i++)
            {
                StrategySkillData strategySkill = data.defenseStrategySkills[i];
                BattleBehaviorConfig skillConfig = _GetConfig<BattleBehaviorConfig>(strategySkill.behaviorId,
                    new LevelVaryingExtension(new int[] { strategySkill.level }));
                for (int j = buffs.Count - 1; j > -1; j--)
                {
                    BattleBehaviorConfig.BehaviorConfigChange(buffs[j], EBattleRoleType.Loong,
                        EBehaviorType.None, ref skillConfig);
                }
                slgBattle.defenserStratagemsCaster.AddStrategems(new StratagemsInfo(skillConfig.GetObject(), strategySkill));
            }

            // Created only for sides that have loong data.
            if (data.myLoongData != null)
                slgBattle.mylmmanager = new LoongMagicManager(data.myLoongData);
            if (data.enemyLoongData != null)
                slgBattle.enemylmmanager = new LoongMagicManager(data.enemyLoongData);

            // Set after all roles and casters exist.
            slgBattle.battleRecordListener = new BattleSynchronousTool(slgBattle);

            slgBattle.myLosePer = data.myLosePer;
            slgBattle.enemyLosePer = data.enemyLosePer;

            return battle;
        }

        /// <summary>
        /// For each Assault chief, finds the nearest non-Assault role ahead in the same column and
        /// sets the chief's awake delay to how long it takes to close the gap at their speed
        /// difference.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void SetQiBing(List<BattleRole> roles)
        {
            for (int i = 0; i < roles.Count; i++) {
                qibingTemp = roles [i];
                BattleRole r = null;
                if (qibingTemp.Data.battleRoleType == EBattleRoleType.Chief && qibingTemp.Data.armsType == SoldierType.Assault) {
                    // Only Chief roles of arms type Assault are examined; every other role keeps
                    // its default awake time.
                    r = LookForPosition (qibingTemp.Data.positionIndex, roles);
                }
                if (r != null) {
                    // Integer division gives the row count before scaling. For example, qibing at
                    // 9 and r at 1 give (1 - 9) / 4 = -2, so the distance is 2 * lineOffset.
                    double rowDistance = Math.Abs ((r.Data.positionIndex - qibingTemp.Data.positionIndex) / 4) * BattleDefine.lineOffset;
                    // When both speeds are equal, speedGap is 0, and the division below yields
                    // Infinity or NaN before the cast to int.
                    double speedGap = Math.Abs (r.Data [ERoleProperty.MoveSpeed] - qibingTemp.Data [ERoleProperty.MoveSpeed]);
                    // The time is truncated to int when it is passed in.
                    qibingTemp.bAI.edChecker.SetAwakeTime ((int)(rowDistance / speedGap));

                }
            }
        }

        /// <summary>
        /// Steps from myIndex down by 4 while the index stays at or above 0: myIndex 9 checks 9,
        /// then 5, then 1. It returns the first non-Assault role found, or null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static BattleRole LookForPosition(int myIndex, List<BattleRole> roles)
        {

            BattleRole troopRole = null;
            for (int i = myIndex;
                i > -1;
                i -= 4)
            {
                // Assault roles are skipped, so the caller's own entry never matches even at its
                // own index.
                troopRole = roles.Find(p =>
                    p.Data.positionIndex == i && p.Data.armsType
                    != SoldierType.Assault
                );
                if (troopRole != null)
                {
                    break;
                }
            }



            return troopRole;
        }


        /// <summary>
        /// Builds a static JuMa or Wall role. roleData and scene arrive as object and are cast
        /// without a check.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static BattleRole _CreateJuMaOrJianTa(object roleData,
            object scene, Vector2d pos, out BattleRoleConfig rConfig)
        {
            var r = new BattleRole((BattleScene)scene);
            // Loaded with no level extension, unlike chief role configs.
            rConfig = ConfigManager.Instance.GetConfigFromDic<BattleRoleConfig>(((FightRoleData)roleData).sid, null);

            #region
            BattleRoleData attribute = new BattleRoleData();
            attribute.sid = ((FightRoleData)roleData).sid;
            attribute.positionIndex = ((FightRoleData)roleData).positionIndex;
            attribute.posType = ERolePosType.Wall;
            attribute.armsType = SoldierType.None;
            attribute.raceType = ERaceType.None;
            // The kind is chosen by the config id, not by the caller's branch.
            attribute.battleRoleType = rConfig.id == BattleDefine.JuMaSid
                ? EBattleRoleType.Juma
                : EBattleRoleType.Wall;
            r.name = attribute.battleRoleType.ToString();

            attribute.SetBaseProperty(ERoleProperty.Attack, ((FightRoleData)roleData).attack);
            attribute.SetBaseProperty(ERoleProperty.Defense, ((FightRoleData)roleData).defence);
            attribute.SetBaseProperty(ERoleProperty.Hp, ((FightRoleData)roleData).hp);
            attribute.SetBaseProperty(ERoleProperty.MaxHp, ((FightRoleData)roleData).maxHp);
            // MaxTroops is set from hp here, not from a troop count.
            attribute.SetBaseProperty(ERoleProperty.MaxTroops, ((FightRoleData)roleData).hp);
            attribute.SetBaseProperty(ERoleProperty.Rage, ((FightRoleData)roleData).anger);
            attribute.SetBaseProperty(ERoleProperty.RageReply, ((FightRoleData)roleData).angerSpeed);
            attribute.SetBaseProperty(ERoleProperty.MaxRage, 100);
            // Attack speed, attack range and move speed are all zero, and the two behaviors
            // cleared below take away its attack and super skill.
            attribute.SetBaseProperty(ERoleProperty.AttackSpeed, 0);
            attribute.SetBaseProperty(ERoleProperty.ReallyAttackSpeed, attribute[ERoleProperty.AttackSpeed]);
            attribute.SetBaseProperty(ERoleProperty.AttackRange, 0);
            attribute.SetBaseProperty(ERoleProperty.MoveSpeed, 0);
            attribute.SetBaseProperty(ERoleProperty.Crit, ((FightRoleData)roleData).crit);
            attribute.SetBaseProperty(ERoleProperty.Tenacity, ((FightRoleData)roleData).tenacity);
            attribute.SetBaseProperty(ERoleProperty.CritRate, ((FightRoleData)roleData).critRate);
            attribute.SetBaseProperty(ERoleProperty.CritRateDefence, ((FightRoleData)roleData).critRateDefence);
            attribute.SetBaseProperty(ERoleProperty.Hit, ((FightRoleData)roleData).hit);
            attribute.SetBaseProperty(ERoleProperty.Dodge, ((FightRoleData)roleData).dodge);
            attribute.SetBaseProperty(ERoleProperty.PugongReduction, ((FightRoleData)roleData).pugongReduction);
            attribute.SetBaseProperty(ERoleProperty.PugongRate, ((FightRoleData)roleData).pugongRate);
            attribute.SetBaseProperty(ERoleProperty.SkillRate, ((FightRoleData)roleData).skillRate);
            attribute.SetBaseProperty(ERoleProperty.SkillReduction, ((FightRoleData)roleData).skillReduction);
            attribute.SetBaseProperty(ERoleProperty.HealFactor, ((FightRoleData)roleData).healFactor);

            attribute.SetBaseProperty(ERoleProperty.AffectedHealFactor, ((FightRoleData)roleData).affectedHealFactor);
            attribute.SetBaseProperty(ERoleProperty.Level, ((FightRoleData)roleData).level);
            attribute.realMaxHp = attribute[ERoleProperty.MaxHp];
            #endregion

            r.behaviors[EBehaviorType.Attack] = null;
            r.behaviors[EBehaviorType.SuperSkill] = null;
            r.Camp = ((FightRoleData)roleData).camp;
            r.position = pos;
            r.Direction = Vector2d.Zero;
            // Init runs after Attack and SuperSkill are cleared and receives the Idle behavior as
            // its start.
            r.Init(r.behaviors[EBehaviorType.Idle], attribute);

            if (attribute.battleRoleType == EBattleRoleType.Wall)
            {
                // Kills wall troops in step with wall HP. Troop i dies once Hp / MaxHp ≤ i / n.
                // With 4 troops at 60% HP only troop 3 dies (0.6 ≤ 0.75); at 0% troop 0 dies as
                // well.
                r.AddEvent(EActionEvent.BeHurt, (objs) =>
                {
                    // mTroops is assigned by Create after this role is built, so the handler
                    // guards against it being null or empty.
                    if (r.mTroops == null || r.mTroops.Length == 0)
                    {
                        return;
                    }

                    double troopCount = r.mTroops.Length;
                    double hpPer = r.Data[ERoleProperty.Hp] / r.Data[ERoleProperty.MaxHp];
                    for (int i = 0; i < troopCount; i++)
                    {
                        // Troops that are already dead are skipped.
                        if (r.mTroops[i].CheckDeath())
                        {
                            continue;
                        }
                        if (hpPer <= i / troopCount)
                        {
                            r.mTroops[i].Data.SetBaseProperty(ERoleProperty.Hp, 0);
                        }
                    }

                    // Raised after the troop HP updates, so listeners see the reduced troop set.
                    r.DispatchEvent(EBattleRoleEvent.WallBeHurt, r);
                });
            }

            if (attribute.battleRoleType == EBattleRoleType.Juma)
            {
                // JuMa only forwards every hit as its own event.
                r.AddEvent(EActionEvent.BeHurt, (objs) => { r.DispatchEvent(EBattleRoleEvent.JumaBeHurt, r); });
            }

            return r;
        }

        /// <summary>
        /// 创建主将
        /// </summary>
		/// <param name="skillBuffs">技能技能带的buff</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
        private static BattleRole _CreateBattleRole(
            object roleData, object scene, Vector2d center,
            Vector2d battleCenter, double maxAttackRange, object tConfig,
            out TroopCountConfig points, out BattleRoleConfig rConfig,
            out long[] TroopHps, out List<BattleEffectConfig> skillBuffs)
        {
            // The role config is read at the role's level, which selects its tcid, attack and star
            // skill configs.
            BattleRoleConfig roleConfig = _GetConfig<BattleRoleConfig>(
                ((FightRoleData)roleData).sid,
                new LevelVaryingExtension(new int[] { ((FightRoleData)roleData).level }));
            var r = new BattleRole((BattleScene)scene);

            #region default config
            BattleRoleData att = new BattleRoleData();
            att.sid = ((FightRoleData)roleData).sid;
            att.troopSid = ((FightRoleData)roleData).troopSid;
            att.uid = ((FightRoleData)roleData).uid;
            att.stage = ((FightRoleData)roleData).stage;
            att.starOrder = ((FightRoleData)roleData).starOrder;
            att.level = ((FightRoleData)roleData).level;
            att.positionIndex = ((FightRoleData)roleData).positionIndex;
            // Indices above 7 are Back and all others are Defense. Assault chiefs may later have
            // their collisionWeight changed from the 20 set next.
            att.posType = att.positionIndex > 7 ? ERolePosType.Back : ERolePosType.Defense;
            att.armsType = roleConfig.ArmsType;
            att.raceType = roleConfig.raceType;
            att.battleRoleType = EBattleRoleType.Chief;
            att.collisionWeight = 20;

            att.SetBaseProperty(ERoleProperty.Attack,
                ((FightRoleData)roleData).attack);
            att.SetBaseProperty(ERoleProperty.Defense,
                ((FightRoleData)roleData).defence);
            att.SetBaseProperty(ERoleProperty.Hp,
                ((FightRoleData)roleData).hp);
            att.SetBaseProperty(ERoleProperty.MaxHp,
                ((FightRoleData)roleData).maxHp);
            att.SetBaseProperty(ERoleProperty.NowTroops,
                ((FightRoleData)roleData).troopCount);
            att.SetBaseProperty(ERoleProperty.MaxTroops,
                ((FightRoleData)roleData).maxTroopCount);
            att.SetBaseProperty(ERoleProperty.Rage,
                ((FightRoleData)roleData).anger);
            att.SetBaseProperty(ERoleProperty.RageReply,
                ((FightRoleData)roleData).angerSpeed);
            att.SetBaseProperty(ERoleProperty.MaxRage,
                100);
            att.SetBaseProperty(ERoleProperty.AttackRange,
                ((FightRoleData)roleData).attackRange);
            att.SetBaseProperty(ERoleProperty.MoveSpeed,
                ((FightRoleData)roleData).moveSpeed);
            att.SetBaseProperty(ERoleProperty.Crit,
                ((FightRoleData)roleData).crit);
            att.SetBaseProperty(ERoleProperty.Tenacity,
                ((FightRoleData)roleData).tenacity);
            att.SetBaseProperty(ERoleProperty.CritRate,
                ((FightRoleData)roleData).critRate);
            att.SetBaseProperty(ERoleProperty.CritRateDefence,
                ((FightRoleData)roleData).critRateDefence);
            att.SetBaseProperty(ERoleProperty.Hit,
                ((FightRoleData)roleData).hit);
            att.SetBaseProperty(ERoleProperty.Dodge,
                ((FightRoleData)roleData).dodge);

            att.SetBaseProperty(ERoleProperty.PugongReduction,
                ((FightRoleData)roleData).pugongReduction);
            att.SetBaseProperty(ERoleProperty.PugongRate,
                ((FightRoleData)roleData).pugongRate);
            att.SetBaseProperty(ERoleProperty.SkillRate,
                ((FightRoleData)roleData).skillRate);
            att.SetBaseProperty(ERoleProperty.SkillReduction,
                ((FightRoleData)roleData).skillReduction);
            att.SetBaseProperty(ERoleProperty.HealFactor,
                ((FightRoleData)roleData).healFactor);

            att.SetBaseProperty(ERoleProperty.AffectedHealFactor,
                ((FightRoleData)roleData).affectedHealFactor);
            att.SetBaseProperty(ERoleProperty.Vampire,
                ((FightRoleData)roleData).Vampire);
            att.SetBaseProperty(ERoleProperty.Toughness,
                ((FightRoleData)roleData).Renxing);
            att.SetBaseProperty(ERoleProperty.Level,
                ((FightRoleData)roleData).level);
            att.realMaxHp = ((FightRoleData)roleData).maxHp;
            #endregion

            // May come back null together with a null points config. The spawn position below then
            // falls back to the center itself.
            TroopHps = GetTroopCount(roleConfig.tcid,
                ((FightRoleData)roleData).troopCount,
                out points);

            r.name = roleConfig.Name;
            // Move and MoveTo are installed after Init; Idle is what Init receives.
            r.Init(r.behaviors[EBehaviorType.Idle], att);
            r.behaviors[EBehaviorType.Move] = new MoveBehavior();
            r.behaviors[EBehaviorType.MoveTo] = new MoveToBehavior();

            // tConfig is cast to TroopAwakeConfig and read without a null check.
            r.awaken = ((TroopAwakeConfig)tConfig).Awaken;
            r.value0 = ((TroopAwakeConfig)tConfig).Value0;
            r.value1 = ((TroopAwakeConfig)tConfig).Value1;
            r.value2 = ((TroopAwakeConfig)tConfig).Value2;

            skillBuffs = new List<BattleEffectConfig>();
            int skilllevel;
            // Each packed buff id is split into id and level before lookup; the list is built in
            // reverse of buffers.
            for (int i = ((FightRoleData)roleData).buffers.Count - 1; i > -1; i--)
            {
                skillBuffs.Add(_GetConfig<BattleEffectConfig>(
                    GetSkillBattleBehaviorId(((FightRoleData)roleData).buffers[i],
                        out skilllevel),
                    new LevelVaryingExtension(new int[] { skilllevel })));
            }

            // Cleared first so that a config without Attack leaves the role with no attack
            // behavior.
            r.behaviors[EBehaviorType.Attack] = null;
            if (roleConfig.Attack != null)
            {
                var config = roleConfig.Attack;

                //技能带的被动buff 此时可以直接修改 ，因为此时的behavior 没有 在内存里 面，所以修改修改不到已有的配置
                for (int i = skillBuffs.Count - 1; i > -1; i--)
                {
                    BattleBehaviorConfig.BehaviorConfigChange(skillBuffs[i],
                        EBattleRoleType.Chief, EBehaviorType.Attack, ref config);
                }

                r.behaviors[EBehaviorType.Attack] = config.GetObject();
            }

            // Star skill config, changed by the same skill buffs for the StartSkill behavior.
            r.behaviors[EBehaviorType.StartSkill] = null;
            if (roleConfig.StarSkill != null)
            {
                var starConfig = roleConfig.StarSkill;
                for (int i = skillBuffs.Count - 1; i > -1; i--)
                {
                    BattleBehaviorConfig.BehaviorConfigChange(skillBuffs[i],
                        EBattleRoleType.Chief, EBehaviorType.StartSkill, ref starConfig);
                }
                r.behaviors[EBehaviorType.StartSkill] = starConfig.GetObject();
            }

            r.behaviors[EBehaviorType.SuperSkill] = null;
            // skillId 0 means no super skill; otherwise it is a packed id plus level.
            if (((FightRoleData)roleData).skillId != 0)
            {
                var skillConfig = _GetConfig<BattleBehaviorConfig>(GetSkillBattleBehaviorId(
                    ((FightRoleData)roleData).skillId, out skilllevel),
                    new LevelVaryingExtension(new int[] { skilllevel }));
                for (int i = skillBuffs.Count - 1; i > -1; i--)
                {
                    BattleBehaviorConfig.BehaviorConfigChange(skillBuffs[i],
                        EBattleRoleType.Chief, EBehaviorType.SuperSkill, ref skillConfig);
                }
                r.behaviors[EBehaviorType.SuperSkill] = skillConfig.GetObject();
            }

            // Attack speed is the inverse of the attack behavior's cd, so cd 2 gives 0.5. It is 0
            // when the config has no Attack.
            att.SetBaseProperty(ERoleProperty.AttackSpeed,
                roleConfig.Attack == null
                    ? 0
                    : 1d / ((BattleBehavior)r.behaviors[EBehaviorType.Attack]).cd);
            att.SetBaseProperty(ERoleProperty.ReallyAttackSpeed, att.GetBasePropert(ERoleProperty.AttackSpeed));

            // With a matched troop row the chief sits at offset 0 on its camp's side; otherwise it
            // sits at center.
            r.position = points == null ? center : center + (((FightRoleData)roleData).camp == BattleCamps.Attacker
                ? points.GetMyPos(0)
                : points.GetEnemyPos(0));
            r.Camp = ((FightRoleData)roleData).camp;

            // The local sphere is centered at the origin, and the world sphere is that sphere
            // moved to the role's position at height 0.
            r.sphere = new Sphere3d();
            r.sphere.center = Vector3d.Zero;
            r.sphere.radius = roleConfig.CollisionRadius;
            r.worldSphere = r.sphere + r.position.ToVector3(0);


            // Chiefs get super skill, attack, get-close and advance AI, plus the scene center and
            // their own attack range.
            var ai = new BattleAI();
            ai.Init(r);
            ai.LoadSuperSkillAI();
            ai.LoadAttackAI();
            ai.LoadGetCloseAI();
            ai.LoadAdvanceAI();
            ai.SetSceneCenter(maxAttackRange, battleCenter);
            ai.SetAttackRange(att[ERoleProperty.AttackRange]);

            // Only chiefs with a star skill hook round start.
            if (roleConfig.StarSkill != null)
            {
                r.Scene.AddEvent(EBattleEvent.BattleRoundStart, args =>
                {
                    // Only round 0 runs the star skill; later rounds return at once.
                    if ((int)args[0] > 0)
                    {
                        return;
                    }

                    // Troop AI stays off while the star skill plays and is switched back on by the
                    // RoleStarSkillEnd handler.
                    r.SetAllTroopAIEnble(false);
                    for (int i = 0; i < r.mTroops.Length; i++)
                    {
                        r.mTroops[i].DispatchEvent(ERoleEvent.OnChiefStartSkill, new object[0]);
                    }

                    r.AddEvent(EBattleRoleEvent.RoleStarSkillEnd, objs =>
                    {
                        r.ResetAiTriggerPassed();
                        r.SetAllTroopAIEnble(true);
                    }, true);
                    r.DoBehavior(r.behaviors[EBehaviorType.StartSkill],
                        true);
                }, true);

                // For Assault chiefs with a star skill, weights go up at round 0 to chief 100 and
                // troops 90. Each role drops back to 20 or 10, the weights set at creation, on its
                // first ReadyAttackOrSkill.
                if (r.Data.armsType == SoldierType.Assault)
                {
                    r.Scene.AddEvent(EBattleEvent.BattleRoundStart, args =>
                    {
                        if ((int)args[0] > 0)
                        {
                            return;
                        }

                        r.Data.collisionWeight = 100;
                        for (int i = r.mTroops.Length - 1; i > -1; i--)
                        {
                            r.mTroops[i].Data.collisionWeight = 90;
                        }

                        r.AddEvent(EActionEvent.ReadyAttackOrSkill, objs =>
                        {
                            r.Data.collisionWeight = 20;
                        }, true);

                        for (int i = r.mTroops.Length - 1; i > -1; i--)
                        {
                            BattleRole troop = r.mTroops[i];
                            troop.AddEvent(EActionEvent.ReadyAttackOrSkill, objs =>
                            {
                                troop.Data.collisionWeight = 10;
                            }, true);
                        }
                    }, true);
                }
            }

            // Global effects are created and attached when the battle starts, not at role
            // creation.
            r.Scene.AddEvent(EBattleEvent.BattleStart, args =>
            {
                for (int i = 0; i < roleConfig.GlobalEffects.Length; i++)
                {
                    Effect effect;
                    effect = Effect.CreateEffect<Effect>(roleConfig.GlobalEffects[i]
                        .GetObject(), null);

                    effect.Init(r, new Dictionary<string, object>());
                    r.AddEffects(effect);
                }
            }, true);

            rConfig = roleConfig;
            return r;
        }


        /// <summary>
        /// 带兵
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static BattleRole CreateTroops(BattleScene scene, FightRoleData fData,
			BattleRole chiefRole, BattleRoleConfig roleConfig, int phalanxIndex
			, Vector2d position, double hp, List<BattleEffectConfig> skillbuffs, double maxAttackRange,
            TroopAwakeConfig tConfig)
        {
            // Builds one troop role of a chief. hp is that troop's entry from the chief's HP list,
            // or 1 for wall troops.
            var role = new BattleRole(scene);
            var attribute = new BattleRoleData();
            attribute.sid = fData.troopSid;





            attribute.troopSid = fData.troopSid;
            // Troops of a Chief are Troop; troops of any other owner, such as a wall, are
            // TroopToJuma.
            attribute.battleRoleType = chiefRole.Data.battleRoleType == EBattleRoleType.Chief ? EBattleRoleType.Troop : EBattleRoleType.TroopToJuma;

            if (attribute.battleRoleType == EBattleRoleType.Troop)
                attribute.SetBaseProperty(ERoleProperty.MoveSpeed, chiefRole.Data.GetBasePropert(ERoleProperty.MoveSpeed));
            // Wall troops get posType None; other troops inherit the chief's.
            attribute.posType = chiefRole.Data.battleRoleType == EBattleRoleType.Wall ? ERolePosType.None : chiefRole.Data.posType;
            attribute.phalanxIndex = phalanxIndex;
            attribute.armsType = chiefRole.Data.armsType;
            attribute.raceType = chiefRole.Data.raceType;
            attribute.collisionWeight = 10;

            attribute.positionIndex = chiefRole.Data.positionIndex;
            attribute.SetBaseProperty(ERoleProperty.Attack, fData.troopAttack);
            attribute.SetBaseProperty(ERoleProperty.Defense, fData.troopDefence);

            // Each troop role carries its own HP entry as both Hp and MaxHp.
            attribute.SetBaseProperty(ERoleProperty.Hp, hp);
            attribute.SetBaseProperty(ERoleProperty.MaxHp, hp);
            attribute.realMaxHp = attribute[ERoleProperty.MaxHp];
            attribute.SetBaseProperty(ERoleProperty.MaxTroops, 0);
            attribute.SetBaseProperty(ERoleProperty.Rage, 100);
            attribute.SetBaseProperty(ERoleProperty.RageReply, 0);
            attribute.SetBaseProperty(ERoleProperty.MaxRage, 100);
            attribute.SetBaseProperty(ERoleProperty.AttackRange, fData.troopAttackRange);
            attribute.SetBaseProperty(ERoleProperty.MoveSpeed, fData.moveSpeed);

            attribute.SetBaseProperty(ERoleProperty.Crit, fData.crit);
            attribute.SetBaseProperty(ERoleProperty.Tenacity, fData.tenacity);
            attribute.SetBaseProperty(ERoleProperty.CritRate, fData.critRate);
            attribute.SetBaseProperty(ERoleProperty.CritRateDefence, fData.critRateDefence);
            attribute.SetBaseProperty(ERoleProperty.Hit, fData.hit);
            attribute.SetBaseProperty(ERoleProperty.Dodge, fData.dodge);

            attribute.SetBaseProperty(ERoleProperty.PugongReduction, fData.pugongReduction);
            attribute.SetBaseProperty(ERoleProperty.PugongRate, fData.pugongRate);
            attribute.SetBaseProperty(ERoleProperty.SkillRate, fData.skillRate);
            attribute.SetBaseProperty(ERoleProperty.SkillReduction, fData.skillReduction);
            attribute.SetBaseProperty(ERoleProperty.HealFactor, fData.healFactor);

            attribute.SetBaseProperty(ERoleProperty.AffectedHealFactor, fData.affectedHealFactor);

            attribute.SetBaseProperty(ERoleProperty.Vampire, fData.Vampire);
            attribute.SetBaseProperty(ERoleProperty.Toughness, fData.Renxing);
            attribute.SetBaseProperty(ERoleProperty.Level, fData.level);




            role.name = chiefRole.name + "_Bing_" + phalanxIndex;
            role.Init(role.behaviors[EBehaviorType.Idle], attribute);
            role.behaviors[EBehaviorType.Move] = new MoveBehavior();
            role.behaviors[EBehaviorType.MoveTo] = new MoveToBehavior();



            // Awaken values are copied only to Troop roles and only when tConfig is present; walls
            // pass null.
            if (attribute.battleRoleType == EBattleRoleType.Troop && tConfig != null)
            {
                role.awaken = tConfig.Awaken;
                role.value0 = tConfig.Value0;
                role.value1 = tConfig.Value1;
                role.value2 = tConfig.Value2;
            }


            // Troop attack comes from the chief's role config and is changed by the chief's skill
            // buffs for the Troop role type.
            BattleBehaviorConfig config = roleConfig.TroopAttack;

            if (skillbuffs != null)
            {
                for (int i = skillbuffs.Count - 1; i > -1; i--)
                {
                    BattleBehaviorConfig.BehaviorConfigChange(skillbuffs[i],
                        EBattleRoleType.Troop, EBehaviorType.Attack, ref config);
                }
            }

            role.behaviors[EBehaviorType.Attack] = config.GetObject();
            // Zero when the chief's role config has no Attack; otherwise the inverse of the troop
            // attack behavior's cd.
            attribute.SetBaseProperty(ERoleProperty.AttackSpeed,
                roleConfig.Attack == null
                    ? 0
                    : 1d / ((BattleBehavior)role.behaviors[EBehaviorType.Attack]).cd);
            attribute.SetBaseProperty(ERoleProperty.ReallyAttackSpeed, attribute.GetBasePropert(ERoleProperty.AttackSpeed));


            role.position = position;
            role.Camp = chiefRole.Camp;
            role.Direction = chiefRole.Direction;
            role.chiefRole = chiefRole;

            role.sphere = new Sphere3d();
            role.sphere.center = Vector3d.Zero;
            role.sphere.radius = roleConfig.TroopCollisionRadius;

            role.worldSphere = role.sphere + role.position.ToVector3(0);


            // An attacker troop is marked right when it stands at a smaller x than its chief; a
            // defender troop when it stands at a larger x.
            role.isRight = role.Camp == BattleCamps.Attacker ? role.position.x < chiefRole.position.x
                           : role.position.x > chiefRole.position.x;


            // Every troop gets attack AI. Only Troop roles also get get-close and advance AI, so
            // TroopToJuma roles get attack AI only.
            var ai = new BattleAI();
            ai.Init(role);
            ai.LoadAttackAI();

            if (role.Data.battleRoleType == EBattleRoleType.Troop)
            {
                ai.LoadGetCloseAI();
                ai.LoadAdvanceAI();
            }

            // The scene center is read through the chief's battle.
            ai.SetSceneCenter(maxAttackRange, chiefRole.battle.battleCenter);
            ai.SetAttackRange(attribute[ERoleProperty.AttackRange]);
            return role;
        }

        /// <summary>
        /// 获取用于事件监听的对象
        /// </summary>
        /// <returns>The event listeners.</returns>
        /// <param name="target">Target.</param>
        /// <param name="Event">Event.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static EventListeners GetEventListeners(this BattleRole target, EActionEvent Event)
		{
			// Events that many roles listen to map to the scene; everything else maps to the role
			// itself.
			switch (Event)
			{
			case EActionEvent.CastStrategy:
			case EActionEvent.TeamMemberDead:
			case EActionEvent.EnemyTeamMemberDead:
			case EActionEvent.RoleDead:
			case EActionEvent.BattleFight:
			case EActionEvent.BattleStart:
			case  EActionEvent.TeamCastStrategy:
			case EActionEvent.EnemyCastStrategy:
				//如果是很多对象监听的事件,监听该目标父对象
				return target.Scene;
			// BeHurtByStrategy shares the default branch and is heard on the role.
			case EActionEvent.BeHurtByStrategy:
			default:
				//单目标自身
				return target;
			}
		}
	}
}
