/*
 * Drives the battle simulation from xUnit tests, with no game client involved. BattleFixture
 * imports the battle config tables into the process-wide ConfigManager, builds battle messages
 * shaped like the server's from Erlang terms, parses them with BattleData.Init and wraps the
 * result in an SLGBattle that the tests step frame by frame. The tests cover message parsing,
 * fixed outcomes for a fixed seed, commands (auto mode, super skills, legion strategies), replay
 * of recorded commands, logging, troop splitting and how skill configs are copied. Some tests
 * import extra rows after Load, so the tables are shared state. Load must run before any
 * BattleData.Init, which Data does itself.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BattleSystem;
using HonorCore.Config;
using HonorCore.IO;
using HonorCore.Net.Erl;
using Xunit;

namespace GameTests
{
    /// <summary>
    /// Loads the battle tables shipped in Resources/Config/BattleSystem the way Main.SetupBattleSystem
    /// does, and builds server battle messages.
    /// </summary>
    public static class BattleFixture
    {
        /// <summary>
        /// Guards the one-time import, so tests calling Load at the same moment import the tables
        /// only once.
        /// </summary>
        private static readonly object _lock = new object();
        /// <summary>
        /// Set only after every table has been imported, so Load never returns before the tables
        /// are in place.
        /// </summary>
        private static bool _loaded;

        /// <summary>
        /// Idempotent: every call after the first returns at once, keeping any rows that tests have
        /// added or replaced since.
        /// </summary>
        public static void Load()
        {
            lock (_lock)
            {
                if (_loaded) return;
                // Skill and effect tables hold subclasses, so they go through the two-type import,
                // which parses each row as TSub and files it under TBase; later lookups by the
                // base type then find these rows.
                Import<BattleSkillConfig, CommonAttackSkillConfig>("Skills/CommonAttackSkillConfig");
                Import<BattleSkillConfig, CircleSkillConfig>("Skills/CircleSkillConfig");
                Import<BattleEffectConfig, DamageEffectConfig>("Effects/DamageEffectConfig");
                // Behaviors refer to skills by id (as the rows tests import later show), so the
                // skill tables are imported first.
                Import<BattleBehaviorConfig>("BattleBehaviorConfig");
                Import<LoongSkillConfig>("LoongSkillConfig");
                Import<BattlePointsConfig>("BattlePointsConfig");
                Import<TroopCountConfig>("TroopCountConfig");
                Import<BattleConstConfig>("BattleConstConfig");
                Import<TroopAwakeConfig>("TroopAwakeConfig");
                Import<BattleConfig>("BattleConfig");
                Import<BattleRoleConfig>("BattleRoleConfig");
                _loaded = true;
            }
        }

        /// <summary>
        /// Maps a table name such as "Skills/CircleSkillConfig" to
        /// Resources/Config/BattleSystem/Skills/CircleSkillConfig.txt under the test's output
        /// directory; a missing file throws from File.ReadAllText.
        /// </summary>
        private static string Text(string path)
        {
            return File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "Config", "BattleSystem", path + ".txt"));
        }

        /// <summary>
        /// Imports a table whose rows are all of type T.
        /// </summary>
        private static void Import<T>(string path) where T : Config { ConfigManager.Instance.ImportStrInfo<T>(Text(path)); }

        /// <summary>
        /// Imports a table whose rows are TSub objects stored as TBase.
        /// </summary>
        private static void Import<TBase, TSub>(string path) where TBase : Config where TSub : TBase
        {
            ConfigManager.Instance.ImportStrInfo<TBase, TSub>(Text(path));
        }

        /// <summary>
        /// Short builders for Erlang tuples, atoms and ints, which keep the message literals below
        /// readable.
        /// </summary>
        private static ErlArray T(params ErlType[] v) { return new ErlArray(v); }
        private static ErlAtom A(string s) { return new ErlAtom(s); }
        private static ErlInt I(int v) { return new ErlInt(v); }

        /// <summary>A fighter tuple: stats as the server sends them (ratios and speeds scaled by 10000).</summary>
        public static ErlArray Fighter(int sid, long uid, int pos, int troops, double hp, double attack, int skillId = 0, int anger = 0)
        {
            // Ratios and speeds are multiplied by 10000 and truncated: hp 3000 becomes 30000000
            // and anger 60 becomes 600000. The list holds 28 entries, and the loop pads it with
            // zeros to 38 so that every index the parser reads exists; one test later sets index
            // 37, the toughness.
            var v = new List<ErlType>
            {
                A("fighter"), I(sid), new ErlLong(uid), I(1), I(1), I(1), I(skillId), T(), I(pos), I(1000),
                I(troops), I(troops), I(3001),
                I((int)(hp * 10000)), I((int)(hp * 10000)), I((int)(attack * 10000)), I(20 * 10000),
                I((int)(attack * 10000)), I(20 * 10000), I(3 * 10000), I(2 * 10000), I(2 * 10000),
                I(anger * 10000), I(10000), I(0), I(0), I(0), I(0),
            };
            while (v.Count < 38) v.Add(I(0));
            return new ErlArray(v.ToArray());
        }

        /// <summary>
        /// A battlefield tuple for one side: camp 0 for attackers and 1 for defenders, its fighters
        /// as an Erlang list, and its strategy ids as a tuple.
        /// </summary>
        private static ErlArray Field(int camp, string name, ErlArray loong, int[] strategies, params ErlArray[] fighters)
        {
            // A null loong is written as the byte 0, which the parser reads as no loong (the
            // parsing test sees enemyLoongData null for the defenders).
            return T(A("battlefield"), I(camp), new ErlList(fighters), T(strategies.Select(s => (ErlType)I(s)).ToArray()),
                I(0), I(5000), new ErlString(name), I(10), I(0), T(), loong == null ? (ErlType)new ErlByte(0) : loong,
                I(100), I(10 * 10000), I(2500));
        }

        /// <summary>
        /// The server's battle message: attackers with a legion (strategy 200301 unless another is
        /// given: behavior 2003 at level 1) against one wave of defenders.
        /// </summary>
        public static ErlArray Message(int seed, bool manual, ErlArray[] attackers, ErlArray[] defenders, int strategy = 200301)
        {
            // The message is a tuple of tagged pairs. auto is sent as 1 when the battle is not
            // manual, the defenders form a list holding one battlefield, that is one wave, and
            // duplicate_sid and fight_type come back as battleId and fightType.
            return T(
                T(A("seed"), I(seed)),
                T(A("auto"), I(manual ? 0 : 1)),
                T(A("fight_role"), Field(0, "Red", T(I(7001), I(3), I(2)), new[] { strategy }, attackers)),
                T(A("fight_enemy"), new ErlList(new ErlType[] { Field(1, "Blue", null, new int[0], defenders) })),
                T(A("duplicate_sid"), I(1)),
                T(A("fight_type"), I(1)));
        }

        /// <summary>A strong attacking commander (with super skill 200201) against a weaker one.</summary>
        public static BattleData Data(int seed = 42, bool manual = false, int anger = 0)
        {
            // Data imports the tables itself, so a test that only needs the default fight has no
            // Load call of its own.
            Load();
            var data = new BattleData();
            data.Init(Message(seed, manual,
                new[] { Fighter(1001, 11, 0, 1500, 3000, 120, 200201, anger) },
                new[] { Fighter(1002, 0, 0, 1500, 2000, 60) }));
            return data;
        }

        public static SLGBattle Create(BattleData data)
        {
            // Each battle gets a new BattleScene, so event handlers added in one test never see
            // another test's battle.
            return (SLGBattle)BattleAPI.Create(new BattleScene(), data);
        }

        /// <summary>Runs at most maxFrames frames; returns the frames run.</summary>
        public static int Run(Battle battle, int maxFrames = 6000)
        {
            // Run counts only the frames of this call; a battle already stepped by RunTo returns
            // just its remaining frames.
            if (!battle.IsStart) battle.Start();
            int n = 0;
            // A battle that does not end within maxFrames stops there, and the caller sees n equal
            // to maxFrames with IsEnd false.
            while (!battle.IsEnd && n < maxFrames) { battle.Update(); n++; }
            return n;
        }

        /// <summary>Starts the battle if needed and runs it up to the frame (or its end).</summary>
        public static void RunTo(Battle battle, int frame)
        {
            // Stops as soon as Frame reaches the target, so RunTo(b, b.Frame + 20) advances
            // exactly 20 frames unless the battle ends first.
            if (!battle.IsStart) battle.Start();
            while (battle.Frame < frame && !battle.IsEnd) battle.Update();
        }

        public static double SideHp(IEnumerable<BattleRole> roles)
        {
            // Loong roles are left out and negative hp counts as 0, so a side that is wiped out
            // sums to exactly 0.
            return roles.Where(r => r.Data.battleRoleType != EBattleRoleType.Loong).Sum(r => Math.Max(r.Data[ERoleProperty.Hp], 0));
        }
    }

    /// <summary>
    /// xUnit does not run tests of one collection in parallel, which matters because these tests
    /// add rows to the shared ConfigManager.
    /// </summary>
    [Collection("battle")]
    public class BattleTests
    {
        [Fact]
        public void BattleDataParsesServerMessage()
        {
            // Seed 7 and manual mode come back as randomSeed and isCanManual, showing both reach
            // BattleData unchanged.
            BattleData d = BattleFixture.Data(seed: 7, manual: true);
            Assert.Equal(7, d.randomSeed);
            Assert.True(d.isCanManual);
            // battleId is read from duplicate_sid and fightType from fight_type; both are 1 in
            // Message.
            Assert.Equal(1, d.battleId);
            Assert.Equal(1, d.fightType);
            FightRoleData a = Assert.Single(d.attackRoles);
            Assert.Equal(1001, a.sid);
            Assert.Equal(3000, a.hp, 6);
            Assert.Equal(120, a.attack, 6);
            Assert.Equal(1500, a.troopCount);
            Assert.Equal(200201, a.skillId);
            Assert.Equal("Red", a.armyName);
            // Defense roles are grouped per wave, so a single wave holding a single fighter needs
            // two Assert.Single calls.
            Assert.Equal(1002, Assert.Single(Assert.Single(d.defenseRoles)).sid);
            Assert.Equal(2, d.maxAttackRange, 6);
            StrategySkillData s = Assert.Single(d.attackStrategySkills);
            Assert.Equal(2003, s.behaviorId);
            Assert.Equal(1, s.level);
            Assert.Equal(7001, d.myLoongData.Id);
            // The attackers' loong tuple (7001, 3, 2) gives myLoongData its id, and the defenders'
            // byte 0 gives no loong.
            Assert.Null(d.enemyLoongData);
            Assert.Equal(0.25f, d.myLosePer);
        }

        [Fact]
        public void BattleRunsToItsEndTheSameWayForTheSameSeed()
        {
            SLGBattle first = BattleFixture.Create(BattleFixture.Data());
            // 1500 troops split into the commander plus 3 troop roles holding 1000, 400 and 100
            // hp.
            Assert.Equal(4, first.Attackers.Count);    // the commander and its 3 troops (1500 split by TroopCountConfig)
            Assert.Equal(new double[] { 1000, 400, 100 }, first.AttackerChiefs[0].mTroops.Select(t => t.Data[ERoleProperty.Hp]));
            // With the default maxFrames of 6000, the battle is expected to end by itself.
            int frames = BattleFixture.Run(first);
            Assert.True(first.IsEnd);
            Assert.Equal(0, first.VictorCamp);
            // The time-out test runs 5491 frames, so ending below 5490 means the defenders were
            // beaten before time ran out.
            Assert.True(frames < 5490);
            Assert.True(BattleFixture.SideHp(first.Attackers) > 0);
            Assert.Equal(0, BattleFixture.SideHp(first.Defensers[0]));

            // A new BattleData with the same seed must give the same number of frames and the same
            // hp left, so the simulation depends on nothing but its input.
            SLGBattle second = BattleFixture.Create(BattleFixture.Data());
            Assert.Equal(frames, BattleFixture.Run(second));
            Assert.Equal(BattleFixture.SideHp(first.Attackers), BattleFixture.SideHp(second.Attackers));
        }

        [Fact]
        public void WeakerAttackersLose()
        {
            // This test builds its own message, so it loads the tables itself.
            BattleFixture.Load();
            var data = new BattleData();
            data.Init(BattleFixture.Message(3, false,
                new[] { BattleFixture.Fighter(1001, 11, 0, 300, 500, 10) },
                new[] { BattleFixture.Fighter(1002, 0, 0, 3000, 5000, 150) }));
            SLGBattle b = BattleFixture.Create(data);
            BattleFixture.Run(b);
            // Camp 1 is the defenders' field in Message.
            Assert.Equal(1, b.VictorCamp);
            Assert.Equal(0, BattleFixture.SideHp(b.Attackers));
        }

        [Fact]
        public void DefendersWinWhenTimeRunsOut()
        {
            // Both sides have attack 0 and the defenders have 1000000 hp, so no one dies and only
            // the time limit ends the fight.
            BattleFixture.Load();
            var data = new BattleData();
            data.Init(BattleFixture.Message(5, true,
                new[] { BattleFixture.Fighter(1001, 11, 0, 300, 5000, 0) },
                new[] { BattleFixture.Fighter(1002, 0, 0, 300, 1000000, 0) }));
            SLGBattle b = BattleFixture.Create(data);
            // 5491 frames is where the time limit ends the battle, and the defenders win with
            // attackers still standing.
            Assert.Equal(5491, BattleFixture.Run(b));
            Assert.Equal(1, b.VictorCamp);
            Assert.True(BattleFixture.SideHp(b.Attackers) > 0);
        }

        [Fact]
        public void AutoFightCommandSwitchesModeOnce()
        {
            // Manual mode starts the battle with IsAuto false, so switching to auto is a change
            // that fires the event.
            SLGBattle b = BattleFixture.Create(BattleFixture.Data(manual: true));
            var modes = new List<bool>();
            b.Scene.AddEvent(EBattleEvent.BattleModeChange, a => modes.Add((bool)a[0]));
            b.Start();
            Assert.False(b.IsAuto);
            // The second identical command must not fire BattleModeChange again; both are handled
            // at the next Update.
            b.DoCmdAction(new AutoFightCmdAction(true));
            b.DoCmdAction(new AutoFightCmdAction(true));
            b.Update();
            Assert.True(b.IsAuto);
            Assert.Equal(new[] { true }, modes);
        }

        [Fact]
        public void CastSkillCommandStartsTheHerosSuperSkill()
        {
            // Anger 60 gives the commander enough rage for the super skill's cost of 50.
            SLGBattle b = BattleFixture.Create(BattleFixture.Data(manual: true, anger: 60));
            BattleRole hero = b.AttackerChiefs[0];
            var casts = new List<object>();
            hero.AddEvent(EBattleRoleEvent.RoleSkillCast, a => casts.Add(a[1]));
            b.Start();
            b.Update();
            // Rage is read after one Update, so regeneration during the casting frame is the only
            // other change.
            double rage = hero.Data[ERoleProperty.Rage];
            b.DoCmdAction(new CastSkillCmdAction(hero.UUID));
            b.Update();
            Assert.Same(hero.behaviors[EBehaviorType.SuperSkill], hero.CurrentBehavior);
            Assert.Equal(new object[] { hero.behaviors[EBehaviorType.SuperSkill] }, casts);
            // After the cost of 50 and at most one regeneration step, rage must lie between rage -
            // 50 and rage - 49.
            Assert.InRange(hero.Data[ERoleProperty.Rage], rage - 50, rage - 49);   // cost 50, one frame of regen at most
        }

        [Fact]
        public void ABombSkillHitsTheChiefWithTheMostOfItsSortProperty()
        {
            BattleFixture.Load();
            // Skill 3902 hits one enemy chief (MaxHitCount 1), chosen by sorting the chiefs on
            // Attack in descending order, for 1000 fixed damage.
            ConfigManager.Instance.ImportStrInfo<BattleSkillConfig, BombSkillConfig>(
                "id\tRelationType\tTargetPosLimit\tEffects\tBullets\tMaxHitCount\tAttackRange\tIsTarGet\tSortStyle\tSortOrder\tProperty\n" +
                "3902\tEnemyChief\t[]\t[{\"$type\":\"damage\",\"Probability\":1,\"IsCover\":false,\"EffectStatus\":[],\"EffectTypes\":[],\"FixedDamage\":1000,\"SkillProperties\":[],\"SkillFactors\":[],\"TargetProperties\":[],\"TargetFactors\":[],\"SkillRateProperties\":[],\"SkillRateFactors\":[],\"SkillReductionProperties\":[],\"SkillReductionFactors\":[],\"AttackType\":\"Physics\"}]\t[]\t1\t100\tfalse\tPhalanxProperty\tDescending\tAttack\n");
            // Behavior 2902 costs 50 rage and casts skill 3902 half a second in.
            ConfigManager.Instance.ImportStrInfo<BattleBehaviorConfig>(
                "id\tBehaviorAnim\tEffectTimes\tEffectPoints\tBehaviorEffect\tDuration\tfirstCd\tCd\tTimes\tBattleSkills\tSkillAudios\tloongSkill\tRageCost\n" +
                "2902\t[]\t[]\t[]\t[]\t1.5\t0\t0\t[0.5]\t[3902]\t[]\t\t50\n");
            var data = new BattleData();
            // Super skill 290201 points the commander at behavior 2902. The two defender chiefs
            // differ only in attack, 60 at position 0 and 90 at position 1, so the bomb must
            // choose the second.
            data.Init(BattleFixture.Message(42, true,
                new[] { BattleFixture.Fighter(1001, 11, 0, 1500, 3000, 120, 290201, 60) },
                new[] { BattleFixture.Fighter(1002, 0, 0, 1500, 5000, 60), BattleFixture.Fighter(1002, 0, 1, 1500, 5000, 90) }));
            SLGBattle b = BattleFixture.Create(data);
            // DefenserChiefs is indexed by wave and then by chief, in the order the fighters were
            // given.
            BattleRole weaker = b.DefenserChiefs[0][0], stronger = b.DefenserChiefs[0][1];
            b.Start();
            b.Update();
            b.DoCmdAction(new CastSkillCmdAction(b.AttackerChiefs[0].UUID));
            BattleFixture.RunTo(b, b.Frame + 20);
            // Both chiefs start with 5000 hp; only the chosen one takes the bomb's 1000, while
            // normal attacks over 20 frames stay well below that.
            Assert.True(stronger.Data[ERoleProperty.Hp] <= 4000);   // the bomb's 1000 fixed damage
            Assert.True(weaker.Data[ERoleProperty.Hp] > 4000);
        }

        [Fact]
        public void StrategyCommandsCastTheLegionSkillOnlyInManualMode()
        {
            // In manual mode the legion strategy is cast only by command.
            SLGBattle b = BattleFixture.Create(BattleFixture.Data(manual: true));
            var casts = new List<object[]>();
            b.Scene.AddEvent(EBattleEvent.StrategySkillCast, a => casts.Add(a));
            // By frame 160 the legion has gathered enough magic for the strategy.
            BattleFixture.RunTo(b, 160);
            Assert.True(b.attackerStratagemsCaster.Infos[0].isCanCast);
            int magic = b.GetMagicValue(0);
            BattleRole enemy = b.DefenserChiefs[0][0];
            double hp = enemy.Data[ERoleProperty.Hp];

            // Strategy 0 is aimed at the point (1.5, 2.5); the event passes the index first and
            // the point third.
            b.DoCmdAction(new StrategySkillCmdAction(0, 1.5, 2.5));
            b.Update();
            Assert.Single(casts);
            Assert.Equal(0, (int)casts[0][0]);
            Assert.Equal(new HonorCore.Mathlib.Vector2d(1.5, 2.5), (HonorCore.Mathlib.Vector2d)casts[0][2]);
            // The strategy costs 10 magic.
            Assert.Equal(magic - 10, b.GetMagicValue(0));
            BattleFixture.RunTo(b, b.Frame + 10);
            Assert.True(enemy.Data[ERoleProperty.Hp] <= hp - 300);   // the circle skill's 300 fixed damage

            // On cooldown now; in auto mode manual commands are refused as well.
            b.DoCmdAction(new CastStrategyCmdAction(0));
            // After the auto switch, the cast command in the same frame is refused as well, so the
            // cast count stays at 1.
            b.DoCmdAction(new AutoFightCmdAction(true));
            b.DoCmdAction(new CastStrategyCmdAction(0));
            b.Update();
            Assert.Single(casts);
            // Index 5 is past the one strategy the attackers were given, so no cast takes place.
            Assert.False(b.CastStratagems(5));
        }

        [Fact]
        public void AMainLegionSkillWithNoTargetKeepsItsMagic()
        {
            // Rows imported here replace any rows with the same id for the rest of the test run,
            // since ConfigManager is shared.
            BattleFixture.Load();
            // The legion's main skill (power 500) aims at bowmen first; the enemy has none.
            ConfigManager.Instance.ImportStrInfo<LoongSkillConfig>(
                "id\tMagicCost\tSoldierOrder\tSortStyle\tSortOrder\tProperty\tRelationType\tTargetPosLimit\tSkillPower\tcastType\tAttackRange\n" +
                "4902\t10\t[\"Shooter\"]\t[\"Random\"]\t[\"Ascending\"]\tNone\tEnemy\t[]\t500\tDefault\t100\n");
            // Behavior 2903 links to loong skill 4902 with a cooldown of 10; strategy 290301 in
            // the message gives the attackers this behavior.
            ConfigManager.Instance.ImportStrInfo<BattleBehaviorConfig>(
                "id\tBehaviorAnim\tEffectTimes\tEffectPoints\tBehaviorEffect\tDuration\tfirstCd\tCd\tTimes\tBattleSkills\tSkillAudios\tloongSkill\tRageCost\n" +
                "2903\t[]\t[]\t[]\t[]\t1\t0\t10\t[0.2]\t[3101]\t[]\t4902\t0\n");
            var data = new BattleData();
            data.Init(BattleFixture.Message(42, false,
                new[] { BattleFixture.Fighter(1001, 11, 0, 1500, 3000, 120) },
                new[] { BattleFixture.Fighter(1002, 0, 0, 1500, 2000, 60) }, 290301));
            SLGBattle b = BattleFixture.Create(data);
            var casts = new List<object[]>();
            b.Scene.AddEvent(EBattleEvent.StrategySkillCast, a => casts.Add(a));
            BattleFixture.RunTo(b, 150);
            int magic = b.GetMagicValue(0);
            // By frame 150 the legion can pay the 10 magic cost, so only the missing target keeps
            // the skill from being cast.
            Assert.True(magic >= 10);
            BattleFixture.RunTo(b, 200);
            Assert.Empty(casts);
            // Magic never falls between frames 150 and 200: nothing was spent on a cast without a
            // target.
            Assert.True(b.GetMagicValue(0) >= magic);
        }

        [Fact]
        public void CommandsRecordedInOneBattleReplayIntoAnother()
        {
            // Manual mode with anger 60 lets both the super skill and the strategy be cast by
            // command.
            SLGBattle recorded = BattleFixture.Create(BattleFixture.Data(seed: 9, manual: true, anger: 60));
            BattleFixture.RunTo(recorded, 170);
            recorded.DoCmdAction(new CastSkillCmdAction(recorded.AttackerChiefs[0].UUID));
            recorded.DoCmdAction(new CastStrategyCmdAction(0));
            BattleFixture.RunTo(recorded, 200);
            recorded.DoCmdAction(new AutoFightCmdAction(true));
            // Frame is read before Run adds the remaining frames, giving the whole length, e.g.
            // 200 plus what the battle needs after frame 200.
            int frames = recorded.Frame + BattleFixture.Run(recorded);
            List<string> cmds = recorded.GetExternalActionCmds();
            Assert.Equal(3, cmds.Count);

            // GetCMD writes a short count followed by one string per command, matching
            // GetExternalActionCmds in order.
            ByteBuffer buffer = new ByteBuffer(recorded.GetCMD().ToArray());
            int count = buffer.readShort();
            Assert.Equal(cmds, Enumerable.Range(0, count).Select(_ => buffer.readString()));

            SLGBattle replayed = BattleFixture.Create(BattleFixture.Data(seed: 9, manual: true, anger: 60));
            // The recorded commands are handed over before the battle starts, and the replay must
            // reach the same end on the same frame.
            replayed.GetExternalAction(cmds);
            Assert.Equal(frames, BattleFixture.Run(replayed));
            Assert.Equal(recorded.VictorCamp, replayed.VictorCamp);
            Assert.Equal(BattleFixture.SideHp(recorded.Attackers), BattleFixture.SideHp(replayed.Attackers));
            Assert.Equal(cmds, replayed.GetExternalActionCmds());

            // Without the commands the same battle goes differently.
            SLGBattle unsteered = BattleFixture.Create(BattleFixture.Data(seed: 9, manual: true, anger: 60));
            BattleFixture.Run(unsteered);
            // Different hp without the commands shows that the commands, and not the seed alone,
            // changed the recorded battle.
            Assert.NotEqual(BattleFixture.SideHp(recorded.Attackers), BattleFixture.SideHp(unsteered.Attackers));
        }

        [Fact]
        public void BadCommandTextIsRejected()
        {
            SLGBattle b = BattleFixture.Create(BattleFixture.Data());
            // Both an unknown command name and text with no separators throw FormatException.
            Assert.Throws<FormatException>(() => b.GetExternalAction(new List<string> { "12:NoSuchCmdAction:1" }));
            Assert.Throws<FormatException>(() => b.GetExternalAction(new List<string> { "garbage" }));
        }

        [Fact]
        public void SynchronousToolLogsFramesWhenRecording()
        {
            SLGBattle b = BattleFixture.Create(BattleFixture.Data());
            // Logging has to be turned on before the battle runs; the quiet battle below, without
            // it, logs nothing.
            b.isRecordLog = true;
            int frames = BattleFixture.Run(b);
            Assert.StartsWith("回合开始", b.logs[0]);
            // Every frame from 1 up to the last one run has its own entry with the frame marker.
            for (int f = 1; f < frames; f++)
                Assert.Contains(b.logs, l => l.Contains("当前帧: " + f + "\r\n"));
            Assert.Contains(b.logs, l => l.Contains(" Cast Skill id:") || l.Contains(" DoBehavior id:2001"));
            Assert.Contains("Attacker name: Guan Yu", b.GetLogTxt());

            SLGBattle quiet = BattleFixture.Create(BattleFixture.Data());
            BattleFixture.Run(quiet);
            Assert.Empty(quiet.logs);
        }

        [Fact]
        public void TroopCountSplitsByTheTroopCountTable()
        {
            BattleFixture.Load();
            // Expected troop counts read from TroopCountConfig for a sid, a level and a number of
            // soldiers.
            Assert.Equal(3, BattleAPI.GetTroopCount(1001, 1, 1500));
            Assert.Equal(5, BattleAPI.GetTroopCount(1002, 1, 5000));
            // A number of soldiers beyond the table's rows gives 0 troops.
            Assert.Equal(0, BattleAPI.GetTroopCount(1001, 1, 20000));
            // 1002's troop table head varies with its level: at level 2 it is 12, which has no rows.
            Assert.Equal(0, BattleAPI.GetTroopCount(1002, 2, 5000));
        }

        [Fact]
        public void CommanderWithATroopCountOutsideTheTableFightsAlone()
        {
            BattleFixture.Load();
            var data = new BattleData();
            data.Init(BattleFixture.Message(42, false,
                new[] { BattleFixture.Fighter(1001, 11, 0, 20000, 3000, 120) },
                new[] { BattleFixture.Fighter(1002, 0, 0, 1500, 2000, 60) }));
            SLGBattle b = BattleFixture.Create(data);
            // With 0 troops the commander is the only attacking role.
            BattleRole hero = Assert.Single(b.Attackers);
            // mTroops stays null, not empty, when there are no troops.
            Assert.Null(hero.mTroops);
            BattleFixture.Run(b);
            Assert.True(b.IsEnd);
        }

        [Fact]
        public void ChiefRageRegeneratesEverySecondFrame()
        {
            SLGBattle b = BattleFixture.Create(BattleFixture.Data(manual: true));
            BattleRole hero = b.AttackerChiefs[0];
            b.Start();
            b.Update();
            double rage = hero.Data[ERoleProperty.Rage];
            // 30 frames at one rage every second frame gives 15.
            for (int i = 0; i < 30; i++) b.Update();
            Assert.Equal(rage + 15, hero.Data[ERoleProperty.Rage], 6);   // anger speed 1, once every second frame
        }

        [Fact]
        public void AStunOnAUnitWithAToughnessOfOneEndsAtOnce()
        {
            BattleFixture.Load();
            ConfigManager.Instance.ImportStrInfo<BattleEffectConfig, BuffEffectConfig>(
                "id\tProbability\tDuration\tInterval\tIsCover\tEffectStatus\tEffectTypes\tProperties\tPropertyValues\tIsMults\tCasterProperties\tCasterPropertyValues\tIsStackable\tMaxLayers\n" +
                "9911\t1\t2\t0\tfalse\t[\"Stun\"]\t[]\t[]\t[]\t[]\t[]\t[]\tfalse\t1\n");
            ErlArray tough = BattleFixture.Fighter(1002, 0, 0, 300, 1000000, 0);
            // The defender's large hp and the attacker's attack of 0 keep both alive long enough
            // to watch the stun.
            tough.Value[37] = new ErlInt(10000);   // Toughness 1 (the server's x10000)
            var data = new BattleData();
            data.Init(BattleFixture.Message(5, true,
                new[] { BattleFixture.Fighter(1001, 11, 0, 300, 5000, 0) }, new[] { tough }));
            SLGBattle b = BattleFixture.Create(data);
            BattleRole enemy = b.DefenserChiefs[0][0];
            Assert.Equal(1, enemy.Data[ERoleProperty.Toughness], 6);
            b.Start();
            b.Update();
            BattleEffectConfig stun = ConfigManager.Instance.GetConfigFromDic<BattleEffectConfig>(9911, null);
            // The effect has no caster (null) and is added directly to the chief, without any
            // skill.
            enemy.AddEffects(Effect.CreateEffect<Effect>(stun.GetObject(), null));
            // 90 frames are 3 s; by then even a full 2 s stun would have ended, so the check only
            // fails if the stun was never removed.
            BattleFixture.RunTo(b, b.Frame + 90);   // 3 s, past the stun's own 2 s
            Assert.False(enemy.StatusCheckMore((uint)ERoleStatus.Stun));
        }

        [Fact]
        public void ABuffChangingASkillsEffectChangesOnlyItsOwnCopy()
        {
            BattleFixture.Load();
            ConfigManager.Instance.ImportStrInfo<BattleEffectConfig, EffectPropertyChangeEffectConfig>(
                "id\teffectType\tskillIdAndPro\tTargetEffectId\troleType\tisAdd\tEffectProperties\tChangeValues\tOperators\n" +
                "9901\tAttack\t3001+2+damageConfig\t5001\tChief\tfalse\tFixedDamage\t100\tAdd\n");
            // Behavior 2001 is read from the shared table, the same object any later lookup
            // returns.
            BattleBehaviorConfig attack = ConfigManager.Instance.GetConfigFromDic<BattleBehaviorConfig>(2001, null);
            // The effect config 9901 adds 100 fixed damage to the chief attack's damage config;
            // the ref parameter receives the changed copy in place of the shared config.
            BattleBehaviorConfig.BehaviorConfigChange(ConfigManager.Instance.GetConfigFromDic<BattleEffectConfig>(9901, null),
                EBattleRoleType.Chief, EBehaviorType.Attack, ref attack);
            Assert.Equal(100, ((DamageEffectConfig)((CommonAttackSkillConfig)attack.BattleSkills[0]).damageConfig).FixedDamage);
            BattleBehaviorConfig shared = ConfigManager.Instance.GetConfigFromDic<BattleBehaviorConfig>(2001, null);
            // A new lookup of 2001 still shows fixed damage 0, so the change reached only the
            // copy.
            Assert.Equal(0, ((DamageEffectConfig)((CommonAttackSkillConfig)shared.BattleSkills[0]).damageConfig).FixedDamage);
        }
    }
}
