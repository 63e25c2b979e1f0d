/*
 * Runs the presentation side of one battle. It builds the battle through BattleAPI and listens to
 * its scene events. For every added role it creates a RoleView with a BattleRoleController and
 * stores it in a dictionary keyed by role UUID. CreateBattle loads configs, story triggers, the
 * scene, pooled effects and audio, and reports completion through an AsyncCombiner; StartBattle
 * then shows the roles and starts the simulation, which FixedUpdate steps while the battle is
 * playing, unpaused and not ended. Round starts drive a camera sweep, a start effect and the loong
 * entrance, and OnBattleEnd raises BattleEnd, ReStart rebuilds the battle in place and Clear tears
 * down everything.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using HonorFore.App;
using HonorFore.Scene;
using HonorCore;
using HonorCore.Mathlib;
using System;
using UnityEngine.UI;
using BattleSystem;
using HonorCore.Enent;
using HonorCore.Config;
using HonorCore.Time;
using HonorCore.Misc;
using HonorFore.Graphics;
using System.Diagnostics;
using HonorFore.Asset;
using HonorFore.Pool;
using DG.Tweening;
using Debug = UnityEngine.Debug;
namespace GameLib
{
    /// <summary>
    /// CreateBattleManager is the shown path that fills the child roots and both spawn pools, which
    /// the rest of the class uses without null checks.
    /// </summary>
    public class BattleManager : MonoBehaviour
    {
        /// <summary>
        /// Keyed by BattleRole.UUID and filled by OnRoleAdd. GetRoleView uses the indexer, so
        /// looking up a role whose view was never added throws KeyNotFoundException.
        /// </summary>
        private Dictionary<ulong, RoleView> _battleViews = new Dictionary<ulong, RoleView>();

        public HonorFore.Scene.GameScene currentScene;

        public Camera battleCamera;

        public GameObject battleViewCenter;
        private Vector3 viewCenterPos;
        /// <summary>
        /// Backing cache for isBlood; null means the preference has not been read yet in this
        /// process.
        /// </summary>
        private static bool? _isBlood = null;
        public GameObject battleRolesRoot;
        public GameObject battleCameraPointRoot;
        public GameObject bulletRoot;

        public List<Transform> cameraPoints = new List<Transform>();

        public List<GameObject> battleEffectList = new List<GameObject>();//战斗特效列表

        public SpawnPool battleEffectSpawnPool;
        public SpawnPool battleRoleSpawnPool;

        public Dictionary<string, Sprite> cacheTipNumber = new Dictionary<string, Sprite>();//预设数字

        public readonly int maxFil = 65;
        /// <summary>
        /// Target field of view that _UpdateViewCenterPos eases the camera toward once the
        /// round-start sweep sets isUpdatefieldOfView.
        /// </summary>
        public readonly int fourty = 55;
        public readonly int minFil = 35;
        /// <summary>
        /// Overwritten in CreateBattleManager from a GlobalConfig value parsed with float.Parse, so
        /// the 3 here only applies to instances created some other way.
        /// </summary>
        public float deathTime = 3f;
        /// <summary>
        /// ShakeCamera keeps the longest requested duration here; OnBattleEnd resets it to 0.
        /// </summary>
        private double _shakeDuration = 0;
        private Vector2 _shakeAmplitude;
        private int _shakeInterval;
        private bool _isPlaying;
        /// <summary>
        /// Set only when the BattleEnd event is dispatched. OnBattleEnd clears _isPlaying before
        /// that, so stepping in FixedUpdate stops as soon as the battle is over, not only once this
        /// flag is set.
        /// </summary>
        private bool _isEnd;
        /// <summary>
        /// While true, _UpdateViewCenterPos leaves the view center alone and isCanChangefieldOfView
        /// reports false; every shown path that touches it sets it to false.
        /// </summary>
        private bool _isDialogueStart = false;
        private Quaternion _cameraOriginalRotation;

        public long battleMusicId = 0;
        private static readonly long battleStarAudio = 105;

        private int _currentLevelSid;
        /// <summary>
        /// Count of loads announced to the loading UI. It is one for the scene (two in EduMode)
        /// plus one per CacheEffectObj call, and it is sent with SetAllLoadCount once PreLoad has
        /// queued its effects.
        /// </summary>
        public int _preLoadNum;
        /// <summary>
        /// Copied from SGGame.isBattleReport. When true, OnBattleEnd skips the closeup, and ReStart
        /// uses it to decide whether to capture commands.
        /// </summary>
        private bool _isBack;
        public bool IsPass;

        /// <summary>
        /// Reads the battleIsBlood preference once, defaulting to 1 (on). The setter only changes
        /// the cached value, and nothing shown writes it back to PlayerPrefs. PreLoad pools the
        /// floating HP tip only when this is true.
        /// </summary>
        public static bool isBlood
        {
            get
            {
                if (_isBlood == null)
                {
                    _isBlood = PlayerPrefs.GetInt("battleIsBlood", 1) == 1;
                }
                return _isBlood.Value;
            }
            set { _isBlood = value; }
        }

        public Dictionary<ulong, RoleView> battleViews
        {
            get
            {
                return _battleViews;
            }
        }

        public bool isCanChangefieldOfView
        {
            get
            {
                return !_isDialogueStart;
            }
        }

        /// <summary>
        /// Stored by ReStart and reset by CreateBattle.
        /// </summary>
        private bool _isAgain;

        //主公的龙
        private LoongView _myLoong;
        /// <summary>
        /// Filled by CreateRoleView for modelType 2: camp 0 goes to _myLoong and any other camp
        /// here. Both start inactive.
        /// </summary>
        private LoongView _enmeyLoong;

        private BattleSystem.BattlePointsConfig _pointsConfig;
        private BattleViewConfig battleViewConfig;

        private BattleTheSiegeEffectConfig _battleTheSiegeEffectConfig;

        private BattleTheSiegeEffectManager _battleTheSiegeEffectManager;

        public string spriteAssetName;
        #region "战斗开始"特效
        private const string _battleStar = "Effect/uiEffect/Chuchang_Effect/Chuchang_Effect";
        private const int _fourtyFive = 60;
        #endregion

        /// <summary>
        /// External action commands taken from the previous battle in ReStart and replayed into the
        /// new one when isAgain is false.
        /// </summary>
        private List<string> _cmds;
        public WallMode wallmodel;

        private bool _pause = false;
        /// <summary>
        /// Defers the per-view pause. The Pause setter raises it, and LateUpdate turns it into
        /// OnPause at the end of the frame.
        /// </summary>
        private bool _pauseFlag = false;

        BattleConfig _battleConfig;
        /// <summary>
        /// Set from the story triggers in CreateBattle. roundStory is cleared once used in
        /// OnBattleRoundStart, so only the first round start waits for a story.
        /// </summary>
        private bool roundStory = false;
        public bool winStory = false;
        public bool loseStory = false;

        public PhalanxAudioManager paManager;
        public static string scenePath;
        private CallBack _finishCallBack;
        private AsyncCombiner _asyncCombiner;
        private SLGBattle _battle;

        /// <summary>
        /// One of the handles drawn from _asyncCombiner, whose completion call is OnCreateFinish.
        /// It is finished in the EnterScene callback.
        /// </summary>
        private AsyncCombiner.AsyncHandle _sceneHandle;

        private List<Game.BattleStoryTrigger> mStorys = new List<Game.BattleStoryTrigger>();

        #region 异形屏幕战斗位置处理
        /// <summary>
        /// Set when the round-start sweep ends. While true, _UpdateViewCenterPos eases the field of
        /// view toward fourty and clears the flag on arrival.
        /// </summary>
        public bool isUpdatefieldOfView = false;

        /// <summary>
        /// Scratch state reused by _UpdateViewCenterPos on each physics step: the box around live
        /// roles, the role being scanned, the resulting focus and whether any point was added.
        /// </summary>
        private HonorCore.Mathlib.AABB2d aabb;

        private BattleSystem.BattleRole scanRole;
        private UnityEngine.Vector3 focus;
        private bool add;
        #endregion
        private readonly Vector3 posO = new Vector3(-13.37999f, 15.23f, 11.88999f);
        private readonly Quaternion skillCameraQua = Quaternion.Euler(37.40999f, 131.5658f, 0f);

        /// <summary>
        /// Used by OnEnd for the losing side's chiefs in battle types above 100: Euler rotations
        /// and run-off offsets, mirrored per side.
        /// </summary>
        private Vector3 leftVec = new Vector3(0f, 0f, 0f);
        private Vector3 rightVec = new Vector3(0f, 180, 0f);
        private Vector3 leftDis = new Vector3(0f, 0f, 200);
        private Vector3 rightDis = new Vector3(0f, 0f, -200);
        #region 觉醒特效
        /// <summary>
        /// Pool weights PreLoad adds for each use of an asset: each attack skill that lists it adds
        /// 2, and each strengthen skill or stratagem adds 1.
        /// </summary>
        private readonly int ATTACK = 2;
        private readonly int SUPER = 1;
        /// <summary>
        /// Maps asset path to summed weight and is rebuilt by PreLoad. Each total becomes both the
        /// cull threshold and the preload amount of that effect's pool.
        /// </summary>
        private Dictionary<string, int> preLoadDic = new Dictionary<string, int>();
        /// <summary>
        /// Audio ids PreLoad caches; selfDispose releases the same set and then clears it.
        /// </summary>
        private HashSet<long> audiosDic = new HashSet<long>();
        #endregion

        #region 龙视角
        public bool LoongIsSkilling = false;
        /// <summary>
        /// While true, FixedUpdate lets _UpdateViewCenterPos follow the roles. Clear and ReStart
        /// set it back to true, and StarInit re-enables it for later rounds after copying the
        /// center's current position.
        /// </summary>
        public bool isUpdateCameraSelf = true;
        private float nowTime;
        /// <summary>
        /// Holds only the first stage of the round-start sweep, which KillMoveCameraTweener can
        /// stop.
        /// </summary>
        private Tweener m_MoveCameraTweener;
        /// <summary>
        /// Cleared by Clear and ReStart, and set true by a coroutine 6 seconds after each StarInit.
        /// </summary>
        public bool canMoveCamera = false;
        #endregion

        #region 镜头
        private float cameraCD = 5;
        #endregion
        /// <summary>
        /// Builds the manager object and parents three empty roots and two named spawn pools under
        /// it, so destroying the manager destroys them too. InitSuperEffects runs first so the
        /// static table exists before any battle. deathTime comes from global config entry 107 via
        /// float.Parse, which throws if that value is not a number.
        /// </summary>
        public static BattleManager CreateBattleManager()
        {
            InitSuperEffects();
            GameObject obj = new GameObject("BattleManager");
            var manager = obj.AddComponent<BattleManager>();

            manager.battleViewCenter = new GameObject("BattleViewCenter");
            manager.battleViewCenter.transform.SetParent(manager.transform);

            manager.battleRolesRoot = new GameObject("BattleRoles");
            manager.battleRolesRoot.transform.SetParent(manager.transform);

            manager.battleCameraPointRoot = new GameObject("BattleCamera");
            manager.battleCameraPointRoot.transform.SetParent(manager.transform);

            manager.battleEffectSpawnPool = PoolManager.Pools.Create("BattleEffectPool");
            manager.battleEffectSpawnPool.transform.SetParent(manager.transform);

            manager.battleRoleSpawnPool = PoolManager.Pools.Create("BattleRolePool");
            manager.battleRoleSpawnPool.transform.SetParent(manager.transform);
            manager.deathTime = float.Parse(ConfigManager.Instance.GetConfigFromDic<GlobalConfig>(107).value);
            return manager;
        }

        /// <summary>
        /// Fills the static path-to-count table only on the first call; later calls return at once.
        /// Sids are read from last to first and inserted with Add, so two configs sharing a path
        /// make Add throw ArgumentException.
        /// </summary>
        public static void InitSuperEffects()
        {
            if(superEffects == null)
            {
                superEffects = new Dictionary<string, int>();
                long[] sids = ConfigManager.Instance.GetConfigSidDic<SuperEffectsConfig>();
                SuperEffectsConfig sec;
                for(int n = sids.Length - 1; n > -1; n--)
                {
                    sec = ConfigManager.Instance.GetConfigFromDic<SuperEffectsConfig>(sids[n]);
                    superEffects.Add(sec.path, sec.num);
                }
            }
        }

        private static Dictionary<string, int> superEffects = null;

        //=============================
        public void CreateBattle(BattleData data, CallBack finishCallBack) {
            // Sets up a fresh battle. The finish callback is stored, and the combiner's completion
            // call is OnCreateFinish, so finishCallBack runs through the combiner rather than at
            // the end of this method. Level configs are read first because role view creation,
            // LoadBattleScene and PreLoad all read _battleConfig, _pointsConfig or
            // battleViewConfig.
            _finishCallBack = finishCallBack;
            _asyncCombiner = new AsyncCombiner();
            _asyncCombiner.AddCompletionCall(OnCreateFinish);
            _currentLevelSid = data.battleId;
            _battleConfig = ConfigManager.Instance.GetConfigFromDic<BattleConfig>(_currentLevelSid);
            _pointsConfig = _battleConfig.BattlePoints;
            battleViewConfig = ConfigManager.Instance.GetConfigFromDic<BattleViewConfig>(_currentLevelSid);
            _battleTheSiegeEffectConfig = ConfigManager.Instance.GetConfigFromDic<BattleTheSiegeEffectConfig>(_battleConfig.BattleTheSiegeEffect);

            BattleAPICreate(data);
            // Drives the auto-fight default below. Outside BattleLevel the value passed is !isEdu,
            // so auto fight starts on in other modes and off in EduMode.
            bool isEdu = _battle.battleType == EBattleType.EduMode;
            // HpTipView keeps these counters in static fields, so they are reset for each new
            // battle.
            HpTipView.NOWCOUNT = 0;
            HpTipView.PhalanxHps = new Dictionary<BattleRole, int>();//重置方阵损兵Dic
            #region 战斗剧情触发初始化
            {
                // Story triggers are loaded only for level and edu battles that have a current
                // chapter and level item. Otherwise mStorys keeps whatever it holds; Clear empties
                // it at teardown.
                if (_battle.battleType == EBattleType.BattleLevel || _battle.battleType == EBattleType.EduMode)
                {
                    if (LevelModel.Instance.CurrentChapter != null && LevelModel.Instance.CurrentLevelItemData != null)
                    {
                        string[][] storyKeys = StoryNodeManager.Instance.GetBatlleStoryByChapter(LevelModel.Instance.CurrentChapter.id, LevelModel.Instance.CurrentLevelItemData.config.id);
                        mStorys = Game.BattleStoryTrigger.InitTrigger(storyKeys, this);
                    }
                }
            }
            #endregion
            #region 战斗剧情检测
            roundStory = false;
            winStory = false;
            loseStory = false;
            // Each trigger type sets its flag independently. For example, a list holding one
            // BattleStar and one BattleLose trigger sets roundStory and loseStory and leaves
            // winStory false.
            for (int n = 0; n < mStorys.Count; n++)
            {
                if (mStorys[n].mType == Game.BattleStoryTrigger.TriggerType.BattleStar)
                {
                    roundStory = true;
                }
                if (mStorys[n].mType == Game.BattleStoryTrigger.TriggerType.BattleWin)
                {
                    winStory = true;
                }
                if (mStorys[n].mType == Game.BattleStoryTrigger.TriggerType.BattleLose)
                {
                    loseStory = true;
                }
            }
            #endregion
            // A debug command list, when present, replaces the auto-fight command. Clear resets it
            // to null, so it applies to one battle only.
            if (SGGame.battleDebugCmd != null)
            {
                _battle.GetExternalAction(SGGame.battleDebugCmd);
            }
            else
            {
                // For BattleLevel the auto-fight state comes from the player's last saved choice.
                _battle.DoCmdAction(new AutoFightCmdAction((_battle.battleType == EBattleType.BattleLevel ? PlayerPrefsManager.Instance.GetLevelModeLastTime(): !isEdu)));
            }
            _battle.isRecordLog = BattleDefine.BATTLE_LOG_DEBUG;
            // The scene load is asynchronous; the camera is built in its callback, not here.
            LoadBattleScene(_pointsConfig.CameraPoints);
            // Every view registered so far gets its parade call before PreLoad queues the effect
            // loads.
            foreach (var role in _battleViews.Values)
            {
                role.OnParade();
            }
            PreLoad();
            // The loading UI receives the total only after all PreLoad calls have incremented
            // _preLoadNum. Each finished effect load then dispatches SetLoadingCompleteChange.
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.SetAllLoadCount, _preLoadNum);
            _isDialogueStart = false;

            // Report state and end flags are reset last; _isBack later decides whether the end
            // closeup plays.
            _isBack = SGGame.isBattleReport;
            IsPass = false;
            _isEnd = false;
            _isAgain = false;
        }

        /// <summary>
        /// 技能选择 中心目标点 范围选择
        /// </summary>
        public void OnSkillChoosing(Vector3 center, float radius = 0, int camp = -1)
        {
            // With radius 0, every view of the given camp (or of all camps when camp is -1) is
            // unlit. With a positive radius, a view is lit when DistanceSquared to the center is
            // at most radius: a view at XZ offset (3, 4) gives 25, so it lights only for radius 25
            // or more. A negative radius changes nothing. Views are cast to ModelView, so each
            // view passing the camp filter must be one.
            if(radius == 0)
            {
                foreach (var pair in _battleViews)
                {
                    if (camp == -1 || pair.Value.camp == camp)
                    {
                        ((ModelView)pair.Value).SetModelLight(false);
                    }
                }
            }
            if (radius > 0)
            {
                foreach (var pair in _battleViews)
                {
                    if (camp == -1 || pair.Value.camp == camp)
                    {
                        ((ModelView)pair.Value).SetModelLight(DistanceSquared(center, pair.Value.transform.position) <= radius);
                    }
                }
            }    
        }

        /// <summary>
        /// Squared distance on the XZ plane only, ignoring height and taking no square root. For
        /// example, (0,5,0) to (3,0,4) gives 9 + 16 = 25.
        /// </summary>
        private float DistanceSquared(Vector3 a, Vector3 b)
        {
            return (a.x - b.x) * (a.x - b.x) + (a.z - b.z) * (a.z - b.z);
        }

        /// <summary>
        /// 加载战斗所需资源
        /// </summary>
        /// <param name="points"></param>
        private void LoadBattleScene(float[][] points)
        {
            // The scene handle and load counter are set up before EnterScene is called; EduMode
            // counts one extra load.
            _sceneHandle = _asyncCombiner.CreateAsyncHandle();
            _preLoadNum++;
            if (_battle.battleType == EBattleType.EduMode)
            {
                _preLoadNum++;
            }
            // Kept so PreLoad can cache this audio and the round-start sweep can play it as
            // looping music.
            battleMusicId = battleViewConfig.AudioID;
            AppMain.Instance.GetManager<HonorFore.Scene.SceneManager>().EnterScene(
                    battleViewConfig.ScenePath,
                    (sc) =>
                    {
                        // currentScene is stored for Clear, which passes it to RemoveScene. The
                        // camera is built after the handle finishes, and InitBattleCamera returns
                        // early if the battle was cleared in the meantime.
                        currentScene = sc;
                        _sceneHandle.Finish();
                        InitBattleCamera(points);
                    }
                    , ELoadType.Default);
        }

        private IEnumerator WaitingFor(float time, Action action)
        {
            // WaitForSeconds counts scaled time, so the wait stretches while Time.timeScale is
            // below 1. StopAllCoroutines in Clear and ReStartToClear drops any pending action.
            yield return new WaitForSeconds(time);
            action.Invoke();
        }

        private void PreLoad()
        {
            // Rebuilds the effect and audio preload lists from the battle's roles. For every
            // attacker and every role of every defender group, the Attack_Skill,
            // TroopStrengthenSkill and ChiefStrengthenSkill behaviours add their assets with
            // weight ATTACK or SUPER. Both sides' stratagem casters then add theirs with SUPER.
            // For example, an asset listed by two attack skills and one troop strengthen skill
            // sums to 2+2+1 = 5 pooled instances.
            preLoadDic.Clear();
            audiosDic.Clear();
            BattleBehavior behavior;
            for (int n = 0; n < _battle.Attackers.Count; n++)
            {
                if (_battle.Attackers[n].behaviors.ContainsKey(EBehaviorType.Attack_Skill))
                {
                    // The behaviour is used only when the as cast yields a BattleBehavior that has
                    // a config; anything else is skipped.
                    behavior = _battle.Attackers[n].behaviors[EBehaviorType.Attack_Skill] as BattleBehavior;
                    if (behavior != null && behavior.Config != null)
                    {
                        foreach (string s in behavior.Config.Assets)
                        {
                            if (preLoadDic.ContainsKey(s))
                            {
                                preLoadDic[s] += ATTACK;
                            }
                            else
                            {
                                preLoadDic.Add(s, ATTACK);
                            }
                        }
                        audiosDicAdd(behavior.Config);
                    }
                }
                if (_battle.Attackers[n].behaviors.ContainsKey(EBehaviorType.TroopStrengthenSkill))
                {
                    behavior = _battle.Attackers[n].behaviors[EBehaviorType.TroopStrengthenSkill] as BattleBehavior;
                    if (behavior != null && behavior.Config != null)
                    {
                        foreach (string s in behavior.Config.Assets)
                        {
                            if (preLoadDic.ContainsKey(s))
                            {
                                preLoadDic[s] += SUPER;
                            }
                            else
                            {
                                preLoadDic.Add(s, SUPER);
                            }
                        }
                        audiosDicAdd(behavior.Config);
                    }
                }
                if (_battle.Attackers[n].behaviors.ContainsKey(EBehaviorType.ChiefStrengthenSkill))
                {
                    behavior = _battle.Attackers[n].behaviors[EBehaviorType.ChiefStrengthenSkill] as BattleBehavior;
                    if (behavior != null && behavior.Config != null)
                    {
                        foreach (string s in behavior.Config.Assets)
                        {
                            if (preLoadDic.ContainsKey(s))
                            {
                                preLoadDic[s] += SUPER;
                            }
                            else
                            {
                                preLoadDic.Add(s, SUPER);
                            }
                        }
                        audiosDicAdd(behavior.Config);
                    }
                }
            }
            // Defenders are grouped per round and every group is walked, so roles of later rounds
            // are preloaded now too.
            for (int n = 0; n < _battle.Defensers.Count; n++)
            {
                for (int w = 0; w < _battle.Defensers[n].Count; w++)
                {
                    if (_battle.Defensers[n][w].behaviors.ContainsKey(EBehaviorType.Attack_Skill))
                    {
                        behavior = _battle.Defensers[n][w].behaviors[EBehaviorType.Attack_Skill] as BattleBehavior;
                        if (behavior != null && behavior.Config != null)
                        {
                            foreach (string s in behavior.Config.Assets)
                            {
                                if (preLoadDic.ContainsKey(s))
                                {
                                    preLoadDic[s] += ATTACK;
                                }
                                else
                                {
                                    preLoadDic.Add(s, ATTACK);
                                }
                            }
                            audiosDicAdd(behavior.Config);
                        }
                    }
                    if (_battle.Defensers[n][w].behaviors.ContainsKey(EBehaviorType.TroopStrengthenSkill))
                    {
                        behavior = _battle.Defensers[n][w].behaviors[EBehaviorType.TroopStrengthenSkill] as BattleBehavior;
                        if (behavior != null && behavior.Config != null)
                        {
                            foreach (string s in behavior.Config.Assets)
                            {
                                if (preLoadDic.ContainsKey(s))
                                {
                                    preLoadDic[s] += SUPER;
                                }
                                else
                                {
                                    preLoadDic.Add(s, SUPER);
                                }
                            }
                            audiosDicAdd(behavior.Config);
                        }
                    }
                    if (_battle.Defensers[n][w].behaviors.ContainsKey(EBehaviorType.ChiefStrengthenSkill))
                    {
                        behavior = _battle.Defensers[n][w].behaviors[EBehaviorType.ChiefStrengthenSkill] as BattleBehavior;
                        if (behavior != null && behavior.Config != null)
                        {
                            foreach (string s in behavior.Config.Assets)
                            {
                                if (preLoadDic.ContainsKey(s))
                                {
                                    preLoadDic[s] += SUPER;
                                }
                                else
                                {
                                    preLoadDic.Add(s, SUPER);
                                }
                            }
                            audiosDicAdd(behavior.Config);
                        }
                    }
                }
            }

            // Stratagem infos count with the strengthen weight on either side.
            if (_battle.attackerStratagemsCaster != null && _battle.attackerStratagemsCaster.Infos != null)
            {
                for (int n = 0; n < _battle.attackerStratagemsCaster.Infos.Length; n++)
                {
                    behavior = _battle.attackerStratagemsCaster.Infos[n].behavior;
                    if (behavior != null && behavior.Config != null)
                    {
                        foreach (string s in behavior.Config.Assets)
                        {
                            if (preLoadDic.ContainsKey(s))
                            {
                                preLoadDic[s] += SUPER;
                            }
                            else
                            {
                                preLoadDic.Add(s, SUPER);
                            }
                        }                        
                        audiosDicAdd(behavior.Config);
                    }
                }
            }
            if (_battle.defenserStratagemsCaster != null && _battle.defenserStratagemsCaster.Infos != null)
            {
                for (int n = 0; n < _battle.defenserStratagemsCaster.Infos.Length; n++)
                {
                    behavior = _battle.defenserStratagemsCaster.Infos[n].behavior;
                    if (behavior != null && behavior.Config != null)
                    {
                        foreach (string s in behavior.Config.Assets)
                        {
                            if (preLoadDic.ContainsKey(s))
                            {
                                preLoadDic[s] += SUPER;
                            }
                            else
                            {
                                preLoadDic.Add(s, SUPER);
                            }
                        }                        
                        audiosDicAdd(behavior.Config);
                    }
                }
            }
            // The death effect always gets 10 instances. Because it is inserted with Add, its path
            // must not already be one of the collected skill assets.
            preLoadDic.Add(ModelChiefView.deathEffect, 10);

            foreach (var pair in preLoadDic)
            {
                // Each asset's summed weight is passed as both cullAbove and preloadAmount, with a
                // limit of 50.
                CacheEffectObj(pair.Key, ELoadType.Default, null, pair.Value, pair.Value, 50);
            }
            // The floating HP tip pool is sized to HpTipView.MAXCOUNT and is built only when blood
            // display is on.
            if (isBlood)
            {
                CacheEffectObj("TSUprefabs/FloatingHPTip/FloatingHPTip", ELoadType.Default, null, HpTipView.MAXCOUNT, HpTipView.MAXCOUNT, 50);
            }
            CacheEffectObj(_battleStar, ELoadType.Default, null, 1, 1, 50);

            // Scans attacker stratagems from last to first and pools the UI effect and model of
            // the first one whose config allows UI display, then stops, so at most one pair is
            // loaded. With no caster or no infos, battleMax is 0 and the loop does not run.
            int battleMax = Battle.attackerStratagemsCaster?.Infos?.Length ?? 0;
            for (int k = battleMax - 1; k > -1; k--)
            {
                var config = ConfigManager.Instance.GetConfigFromDic<MagicDragonSkillConfig>(Battle.attackerStratagemsCaster.Infos[k].behaviorid);
                if (config.canUiShow)
                {
                    CacheEffectObj(config.uiEffect, ELoadType.Default, null, 1, 1, 50);
                    CacheEffectObj(config.modelPath, ELoadType.Default, null, 1, 1, 50);
                    break;
                }
            }


            // Sounds used in every battle are added alongside the skill audio: the HP tip, the
            // start sound, the battle music, the UI sound and the death sound.
            if (!audiosDic.Contains(HpTipView.tipAudio))
            {
                audiosDic.Add(HpTipView.tipAudio);
            }
            if (!audiosDic.Contains(battleStarAudio))
            {
                audiosDic.Add(battleStarAudio);
            }
            if (!audiosDic.Contains(battleMusicId))
            {
                audiosDic.Add(battleMusicId);
            }
            if (!audiosDic.Contains(BattleInfoUIComponent.shiziAudio))
            {
                audiosDic.Add(BattleInfoUIComponent.shiziAudio);
            }
            if (!audiosDic.Contains(BattleRoleController.deathAudio))
            {
                audiosDic.Add(BattleRoleController.deathAudio);
            }
            // Each id is cached once through GameAudioManager; selfDispose later releases the same
            // ids.
            foreach (var item in audiosDic)
            {
                GameAudioManager.Inst.CacheAudioById(item);
            }
            // Sprites of the BattleView atlas are indexed by name in cacheTipNumber, keeping the
            // first sprite for a repeated name. spriteAssetName records the asset so selfDispose
            // can release it.
            ResourceTool.LoadAll<Sprite>("Atlas/BattleView/RGBA/BattleView_RGBA", (name, sp) =>
            {
                spriteAssetName = name;
                if (sp != null)
                {
                    for (int n = 0; n < sp.Length; n++)
                    {
                        if (!cacheTipNumber.ContainsKey(sp[n].name))
                        {
                            cacheTipNumber.Add(sp[n].name, sp[n]);
                        }
                    }
                }
            }
                , ELoadType.Default);
        }

        private void selfDispose()
        {
            // Undoes the caching done in PreLoad by releasing every cached audio id, emptying the
            // set and releasing the atlas. Clear calls it after the pools are reset.
            foreach (var item in audiosDic)
            {
                GameAudioManager.Inst.ReleaseAudioById(item);
            }
            audiosDic.Clear();
            ResourceTool.ReleaseObj(spriteAssetName);
        }

        private void audiosDicAdd(BattleBehaviorConfig config)
        {
            // Adds the behaviour's main AudioId and each entry of SkillAudios; a null or empty
            // SkillAudios array adds only the main id. The config must not be null, and every
            // caller checks that first.
            if (!audiosDic.Contains(config.AudioId))
            {
                audiosDic.Add(config.AudioId);
            }
            if (config.SkillAudios != null && config.SkillAudios.Length > 0)
            {
                for (int k = config.SkillAudios.Length - 1; k > -1; k--)
                {
                    if (!audiosDic.Contains(config.SkillAudios[k]))
                    {
                        audiosDic.Add(config.SkillAudios[k]);
                    }
                }
            }
        }

        //createfinsish结束调用的
        private void OnCreateFinish()
        {
            // Forwards the combiner's completion to the callback given to CreateBattle; a null
            // callback is skipped.
            if (_finishCallBack != null)
            {
                _finishCallBack();
            }
        }


        public void CacheRoleObj(string resPath, ELoadType LType, Action call = null)
        {
            // Loads the prefab and registers it in the role pool under its path. If the pool is
            // gone when the load returns, the asset is released and no pool entry is made, but the
            // callback still runs.
            ResourceTool.LoadObj(resPath, (obj) =>
            {
                //加载的时候退出该场景界面
                if (battleRoleSpawnPool == null) 
                {
                    ResourceTool.ReleaseObj(resPath);
                    if (call != null) call.Invoke();
                    return;
                }
                GameObject prefab = obj as GameObject;
                // Renaming the prefab to its path makes its name match the key CreateRoleObj
                // checks in prefabPools and the name passed to Spawn.
                prefab.name = resPath;
                PoolManagerUtils.GenerateByPrefabPool(battleRoleSpawnPool, prefab, false, 500, 0, 1, false, 1, 500, true);
                if (call != null) call.Invoke();
            }, LType);
        }

        public void CreateRoleObj(string resPath, Action<GameObject> call, ELoadType LType)
        {
            // On the first use of a path, the prefab is loaded and pooled, and the spawn happens
            // inside the load callback; later uses spawn at once. Either way, the caller gets the
            // spawned GameObject through call, and only after the prefab is pooled.
            if (!battleRoleSpawnPool.prefabPools.ContainsKey(resPath))
            {
                CacheRoleObj(resPath, LType, () =>
                {
                    call(battleRoleSpawnPool.Spawn(resPath).gameObject);
                });
            }
            else
            {
                call(battleRoleSpawnPool.Spawn(resPath).gameObject);
            }
        }

        public void CacheEffectObj(string resPath, ELoadType LType, Action call = null, int cullAbove = 1, int preloadAmount = 1, int limitAmount = 50)
        {
            // Counts toward _preLoadNum even when called outside PreLoad, for example from
            // CreateEffectObj. If the effect pool is gone when the load returns, the asset is
            // released and neither the loading event nor the callback fires.
            _preLoadNum++;
            ResourceTool.LoadObj(resPath, (obj) =>
            {
                //加载的时候退出该场景界面
                if (battleEffectSpawnPool == null) 
                {
                    ResourceTool.ReleaseObj(resPath);
                    return;
                }
                
                GameObject prefab = obj as GameObject;
                prefab.name = resPath;
                // Effect pools use the caller's cull threshold, preload amount and limit; role
                // pools in CacheRoleObj use fixed values instead.
                PoolManagerUtils.GenerateByPrefabPool(battleEffectSpawnPool, prefab, true, cullAbove, 5, 1, false, preloadAmount, limitAmount, true);
                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.SetLoadingCompleteChange);
                if (call != null) call.Invoke();
            }, LType);
        }


        public void CreateEffectObj(string resPath, Action<GameObject> call, ELoadType LType = ELoadType.Default)
        {
            // Uses the same lazy load-then-spawn pattern as CreateRoleObj, against the effect
            // pool.
            if (!battleEffectSpawnPool.prefabPools.ContainsKey(resPath))
            {
                CacheEffectObj(resPath, LType, () =>
                {
                    call(battleEffectSpawnPool.Spawn(resPath).gameObject);
                });
            }
            else
            {
                call(battleEffectSpawnPool.Spawn(resPath).gameObject);
            }
        }

        public RoleView CreateRoleView(BattleSystem.BattleRole role, int level, string name, int camp, CallBack finishCallBack = null)
        {
            // Picks the view class from RoleViewConfig.modelType, and an unlisted type falls back
            // to ModelView. If there is no config for the role's sid, an error is logged and null
            // is returned.
            RoleViewConfig config = ConfigManager.Instance.GetConfigFromDic<RoleViewConfig>(role.Data.sid);
            if(config == null)
            {
                Log.Error("Can not find the RoleViewConfig with sid : " + role.Data.sid);
                return null;
            }
            RoleView view = null;
            switch(config.modelType)
            {
                case 0:
                    view = ModelChiefView.Create(camp, config.name, config, level, battleViewConfig.chiefLight, finishCallBack, CreateRoleObj);
                    break;
                case 6:
                    view = TroopView.Create(camp, config.name, config, level, battleViewConfig.troopLight, finishCallBack, CreateRoleObj);
                    break;
                case 1:
                    // Troop views use the chief's TroopSids, indexed by the troop's awaken level.
                    // With sids {a, b, c}, Awaken 1 picks b, Awaken 5 is out of range and picks a,
                    // and a null array keeps the role's own sid. The view config is then reloaded
                    // for the chosen sid.
                    BattleRole chiefRole = role.chiefRole;
                    BattleRoleConfig chiefConfig = ConfigManager.Instance.GetConfigFromDic<BattleRoleConfig>(chiefRole.Data.sid);
                    long[] sids = chiefConfig.TroopSids;
                    int battleAwakeLevel = ConfigManager.Instance.GetConfigFromDic<TroopAwakeConfig>(role.Data.sid).Awaken;
                    long troopSid = sids == null ? role.Data.sid : ((battleAwakeLevel < sids.Length) ? sids[battleAwakeLevel] : sids[0]);
                    config = ConfigManager.Instance.GetConfigFromDic<RoleViewConfig>(troopSid);
                    view = TroopView.Create(camp, config.name, config, level, battleViewConfig.troopLight, finishCallBack, CreateRoleObj);
                    break;
                case 3:
                    view = WallView.Create(camp, config.name, config, level, finishCallBack, CreateRoleObj);
                    break;
                case 4:
                    view = JumaView.Create(camp, config.name, config, level, finishCallBack, CreateRoleObj);
                    break;
                case 2:
                    view = LoongView.Create(camp, config.name, config, level, battleViewConfig.loongLight, finishCallBack, CreateRoleObj);
                    ((LoongView)view).PointInit(_currentLevelSid);
                    // Loongs are kept per side and stay hidden until DoLoongEffect activates the
                    // player's one. Camp 0 is the player's side and any other camp is the enemy's.
                    if (camp == 0)
                    {
                        _myLoong = view as LoongView;
                        _myLoong.gameObject.SetActive(false);
                    }
                    else
                    {
                        _enmeyLoong = view as LoongView;
                        _enmeyLoong.gameObject.SetActive(false);
                    }
                    break;
                default:
                    view = ModelView.Create(camp, config.name, config, level, finishCallBack, CreateRoleObj);
                    break;
            }
            // The GameObject takes the battle role's name, not the config name.
            view.name = name;
            return view;
        }

        public void Clear()
        {
            // Tears down everything CreateBattle built. The camera tween is killed first, then
            // views, camera points and spawned effects are destroyed. _battle is nulled, so timers
            // made by AddBattleTimer stop acting.
            KillMoveCameraTweener();
            
            foreach (var item in _battleViews.Values)
            {
                Destroy(item.gameObject);
            }
            _battle = null;
            foreach (var item in cameraPoints)
            {
                Destroy(item.gameObject);
            }
            cameraPoints.Clear();
            _battleViews.Clear();
            for (int n = 0; n < battleEffectList.Count; n++)
            {
                if (battleEffectList[n] != null)
                {
                    Destroy(battleEffectList[n]);
                }
            }
            canMoveCamera = false;
            isUpdateCameraSelf = true;
            battleEffectList.Clear();
            if (bulletRoot != null)
            {
                Destroy(bulletRoot);
                bulletRoot = null;
            }
            if (_battleTheSiegeEffectManager != null)
            {
                _battleTheSiegeEffectManager.Clear();
            }
            // Destroying the camera and nulling the field also stops FixedUpdate from following
            // roles with it.
            if (battleCamera != null)
            {
                Destroy(battleCamera.gameObject);
                battleCamera = null;   
            }
            // A global object named EffectManager is found by name and removed.
            GameObject o = GameObject.Find("EffectManager");
            if (o != null)
            {
                Destroy(o);
            }

            // The scene is removed before the pools are reset and audio is released.
            // StopAllCoroutines also cancels pending time-scale restores, so normal speed is set again after it.
            AppMain.Instance.GetManager<HonorFore.Scene.SceneManager>().RemoveScene(currentScene);
            battleEffectSpawnPool.Reset();
            battleRoleSpawnPool.Reset();
            cacheTipNumber.Clear();
            selfDispose();
            battleMusicId = 0;

            // Story triggers not yet cleared are cleared before the list is emptied.
            for (int n = 0; n < mStorys.Count; n++)
            {
                if (!mStorys[n].isClear)
                {
                    mStorys[n].Clear();
                }
            }
            mStorys.Clear();
            StopAllCoroutines();
            Time.timeScale = 1f;
            // Resets the debug commands, so the next CreateBattle falls back to the auto-fight
            // command.
            SGGame.battleDebugCmd = null;
        }

        private void ReStartToClear()
        {
            // Used by ReStart instead of Clear. It keeps the scene, camera, pools and loaded
            // assets, and removes only role views, bullets and the static effect lists. Coroutines
            // stop first so pending waits from the old battle do not act on the new one.
            StopAllCoroutines();

            foreach (var item in _battleViews.Values)
            {
                // Pooled children are despawned before the view is destroyed; destroying the
                // parent directly would also destroy those pooled instances.
                PoolGuard[] poolGuards = item.gameObject.GetComponentsInChildren<PoolGuard>(true);
                for (int n = 0; n < poolGuards.Length; n++)
                {
                    poolGuards[n].Despawn();
                }
                Destroy(item.gameObject);
                
            }
            _battleViews.Clear();

            if (bulletRoot != null)
            {
                UIUtils.ClearChildren(bulletRoot.transform);
            }
            RoleView.ClearEffect();
            BulletView.ClearEffect();
        }

        /// <summary>
        /// Makes every attacker and every role in all defender groups visible, then starts the
        /// simulation. GetRoleView throws for a role without a view, so all roles must have come
        /// through OnRoleAdd, and Defensers must hold at least one group.
        /// </summary>
        public void StartBattle()
        {
            foreach (var attacker in Battle.Attackers)
            {
                RoleView roleView = GetRoleView(attacker);
                roleView.SetVisible(true);
            }
            foreach (var attacker in Battle.Defensers[0])
            {
                RoleView roleView = GetRoleView(attacker);
                roleView.SetVisible(true);
            }
            if (Battle.Defensers.Count > 1)
            {
                for (int k = 1; k < Battle.Defensers.Count; k++)
                {
                    foreach (var attacker in Battle.Defensers[k])
                    {
                        RoleView roleView = GetRoleView(attacker);
                        roleView.SetVisible(true);
                    }
                }
            }
            _battle.Start();
        }

        /// <summary>
        /// Each new battle gets a new BattleScene, with handlers registered before
        /// BattleAPI.Create, so events raised from then on, such as AddRole, reach this manager.
        /// The phalanx audio manager is replaced each time.
        /// </summary>
        private void BattleAPICreate(BattleData data)
        {
            var battleScene = new BattleScene();
            battleScene.AddEvent(EBattleEvent.AddRole, OnRoleAdd);
            battleScene.AddEvent(EBattleEvent.BattleOver, OnBattleEnd);
            battleScene.AddEvent(EBattleEvent.BattleRoundStart, OnBattleRoundStart);
            battleScene.AddEvent(EBulletEvent.BulletAdd, OnBulletAdd);
            battleScene.AddEvent(EBulletEvent.AnalogBulletViewAdd, OnAnalogBulletViewAdd);
            battleScene.AddEvent(EBattleEvent.BattleStart, OnBattleStart);
            battleScene.AddEvent(EBattleEvent.SetTheSiegeEffectCreateCount, SetTheSiegeEffectCreateCount);
            battleScene.AddEvent(EBattleEvent.SetTheSiegeEffectCreateTime, SetTheSiegeEffectCreateTime);
            _battle = BattleAPI.Create(battleScene, data) as SLGBattle;
            GameUtils.AddRecord(_battle);
            paManager = new PhalanxAudioManager(this);
        }
        /// <summary>
        /// Unregisters most scene handlers for a skipped battle. BattleOver stays registered, so
        /// OnBattleEnd still runs, and with IsPass true it skips the closeup.
        /// </summary>
        public void OnPass()
        {
            Battle.Scene.RemoveEvent(EBattleEvent.AddRole);
            Battle.Scene.RemoveEvent(EBattleEvent.BattleRoundStart);
            Battle.Scene.RemoveEvent(EBulletEvent.BulletAdd);
            Battle.Scene.RemoveEvent(EBulletEvent.AnalogBulletViewAdd);
            Battle.Scene.RemoveEvent(EBattleEvent.BattleStart);
            Battle.Scene.RemoveEvent(EBattleEvent.SetTheSiegeEffectCreateCount);
            Battle.Scene.RemoveEvent(EBattleEvent.SetTheSiegeEffectCreateTime);
            Battle.Scene.RemoveEvent(EActionEvent.RefreshPhalanxKillList);
            Battle.Scene.RemoveEvent(EBattleEvent.Pass);
        }

        /// <summary>
        /// Rebuilds the battle in place with the same scene, camera and pools. Commands are
        /// captured from the old battle unless _isBack and isAgain are both true. They are replayed
        /// only when isAgain is false, and in that case they were always just captured. Afterwards
        /// _isBack becomes !isAgain, so a replay counts as a report and a fresh run does not.
        /// </summary>
        public void ReStart(BattleData data, bool isAgain = false)
        {
            ReStartToClear();
            paManager?.Stop();
            canMoveCamera = false;
            isUpdateCameraSelf = true;
            _isAgain = isAgain;
            if (!_isBack || !isAgain)
            {
                _cmds = _battle.GetExternalActionCmds();
            }
            BattleAPICreate(data);
            // The battle page controller is reset before commands are replayed and refreshed again
            // after the flags are cleared.
            ShowWindowManager.Instance.FindWindow(Def.eWindowType.TS_BattlePage).GetComponent<BattleController>().ReSet();
            _battle.isRecordLog = BattleDefine.BATTLE_LOG_DEBUG;
            if (!isAgain)
            {
                _battle.GetExternalAction(_cmds);
            }
            
            // Parade and fade-in run over the views registered by the new battle.
            foreach (var role in _battleViews.Values)
            {
                role.OnParade();
            }
            foreach (var role in _battleViews.Values)
            {
                role.Fade(true);
            }
            // The camera returns to the first camera point exactly as InitBattleCamera placed it,
            // with field of view 60.
            battleCamera.fieldOfView = 60f;
            viewCenterPos = cameraPoints[0].position;
            battleViewCenter.transform.position = new Vector3(0, 0, viewCenterPos.z);
            battleViewCenter.transform.rotation = Quaternion.Euler(0, 0, 0);
            SetCameraPos();
            _isBack = !isAgain;
            if (wallmodel != null)
            {
                wallmodel.ReSet();
            }
            IsPass = false;
            _isEnd = false;

            // Pause is cleared through its setter so views resume and bullets show. _isPlaying
            // stays false until the BattleStart event.
            Pause = false;
            _isPlaying = false;
            _isDialogueStart = false;
            ShowWindowManager.Instance.FindWindow(Def.eWindowType.TS_BattlePage).GetComponent<BattleController>().OnRefresh();
            StartBattle();
        }

        /// <summary>
        /// Parents the camera to the view center, keeping the first point's x and y at local z 8
        /// with its rotation. Because the center has identity rotation, moving the center along z
        /// slides the camera with it.
        /// </summary>
        private void SetCameraPos()
        {
            battleCamera.transform.SetParent(battleViewCenter.transform);
            battleCamera.transform.localPosition = new Vector3(viewCenterPos.x, viewCenterPos.y, 8);
            battleCamera.transform.localRotation = cameraPoints[0].rotation;
        }

        public void OnStrategySkillCast(HonorCore.Mathlib.Vector2d point, int camp)
        {
            // Maps the 2D point to world x and z at height 0.05. Camp 0 uses the player's loong
            // and any other camp the enemy's, and that loong must exist.
            if (camp == 0)
            {
                _myLoong.PlaySuperSkill(new Vector3((float)point.x, 0.05f, (float)point.y), Battle, camp);
                return;
            }
            _enmeyLoong.PlaySuperSkill(new Vector3((float)point.x, 0.05f, (float)point.y), Battle, camp);
        }

        /// <summary>
        /// Expects two boxed ints, min then max. The event is ignored until StarInit has created
        /// the siege manager, which happens only for a round after the first.
        /// </summary>
        private void SetTheSiegeEffectCreateCount(params object[] args)
        {
            if (_battleTheSiegeEffectManager != null)
            {
                int x = (int)args[0];
                int y = (int)args[1];
                _battleTheSiegeEffectManager.minCreateCount = x;
                _battleTheSiegeEffectManager.maxCreateCount = y;
            }
        }
        /// <summary>
        /// Works the same way for the min and max creation time.
        /// </summary>
        private void SetTheSiegeEffectCreateTime(params object[] args)
        {
            if (_battleTheSiegeEffectManager != null)
            {
                int x = (int)args[0];
                int y = (int)args[1];
                _battleTheSiegeEffectManager.minCreateTime = x;
                _battleTheSiegeEffectManager.maxCreateTime = y;
            }
        }

        //=============================

        private void OnBattleStart(params object[] args)
        {
            // Enables each view's BattleRoleController and sets _isPlaying, which lets FixedUpdate
            // begin stepping the battle.
            foreach (var role in _battleViews.Values)
            {
                role.SetControllerEnable<BattleRoleController>();
            }
            _isPlaying = true;
        }

        /// <summary>
        /// 添加到战场一个角色
        /// </summary>
        /// <param name="args"></param>
        private void OnRoleAdd(params object[] args)
        {
            // Handles AddRole with args (battle, role, level). The level argument is read, but the
            // view gets a hero level instead: the chief's own Level, the chief's Level for a
            // troop, and 0 for any other role type.
            SLGBattle battle = (SLGBattle)args[0];
            BattleRole role = (BattleRole)args[1];
            int level = (int)args[2];
            int heroLevel = 0;
            if (role.Data.battleRoleType == EBattleRoleType.Chief)
            {
                heroLevel = (int)role.Data[ERoleProperty.Level];
            }
            else if (role.Data.battleRoleType == EBattleRoleType.Troop)
            {
                heroLevel = (int)role.chiefRole.Data[ERoleProperty.Level];
            }
            // Each view takes a fresh handle from _asyncCombiner, the combiner whose completion
            // call is OnCreateFinish, and gets that handle's Finish as its ready callback.
            RoleView roleView = CreateRoleView(role, heroLevel, role.name, role.Camp, _asyncCombiner.CreateAsyncHandle().Finish);
            BattleRoleController controller = new BattleRoleController(role, this, roleView.config.attackTime);
            if (role.Data.battleRoleType == EBattleRoleType.Troop || role.Data.battleRoleType == EBattleRoleType.Wall)
            {
                // Troops and walls take their height from the phalanx index, with physics updates
                // turned off.
                controller.posHight = _pointsConfig.GetTroopPosHeigh(role.Data.phalanxIndex);
                controller.updatePhysics = false;
            }

            roleView.AddControllers(controller);

            #region 剧情特写
            if (role.Data.battleRoleType == EBattleRoleType.Chief)
            {
                // Only chiefs get the story closeup controller.
                roleView.AddControllers(new StroyRoleController());
            }
            #endregion

            // The view is parented without keeping its world position, then placed at the role's
            // simulated position and facing.
            roleView.gameObject.transform.SetParent(battleRolesRoot.transform, false);
            roleView.transform.position = role.position.ToVector3U();
            roleView.gameObject.transform.forward = role.Direction.ToVector3U();

            // Add throws if the same UUID arrives twice.
            _battleViews.Add(role.UUID, roleView);
        }
        
        public GameObject Loong
        {
            get
            {
                // Returns the player's loong object, so a camp-0 loong must have been created
                // first.
                return _myLoong.gameObject;
            }
        }
        
        #region 子弹添加开始
        private void OnBulletAdd(params object[] args)
        {
            // A loong's bullets start at a fixed height of 0.6; others start 0.6 above their
            // shooter's y. After the first bullet the root is taken from BulletView, so Pause can
            // hide it and Clear can destroy it.
            Bullet     bullet = args[0] as Bullet;
            BattleRole battleRole = args[1] as BattleRole;
            RoleView   view = GetRoleView(battleRole);
            BulletView bView = BulletView.Create(bullet, battleRole.StrengthenCount, view is LoongView ? 0.6f : view.transform.position.y + 0.6f);
            if (bulletRoot == null)
            {
                bulletRoot = BulletView.bulletRoot;
            }
        }

        private void OnAnalogBulletViewAdd(params object[] args)
        {
            // Args are the attack config, the shooter, the target and a damage level, and both
            // roles need views. The bullet starts 0.6 above the shooter.
            CommonAttackSkillConfig CfgAttackSkill = args[0] as CommonAttackSkillConfig;            
            BattleRole battleRole = args[1] as BattleRole;
            RoleView   battleRoleView = GetRoleView(battleRole);


            BattleRole foeBattleRole = args[2] as BattleRole;
            RoleView   foeBattleRoleView = GetRoleView(foeBattleRole);

            int dmgLevel = (int)args[3];

            AnalogBulletView bView = AnalogBulletView.Create(
                                                                CfgAttackSkill, battleRoleView, foeBattleRoleView, dmgLevel,
                                                                battleRoleView.transform.position.y + 0.6f
                                                            );
            if(bulletRoot == null)
            {
                bulletRoot = BulletView.bulletRoot;
            }
        }
        #endregion


        public void OnBattleRoundStart(params object[] args)
        {
            // Args[0] is the round index. The battle is paused first and resumed in
            // OnGameStoryEnd.
            int battleIndex = (int)args[0];
            Pause = true;
            CallBack callback = () =>
            {
                StarInit(battleIndex);
            };
            bool isplay = false;

            // Round 0 runs the camera sweep and switches siege effects off. Later rounds change
            // the loong shader and go straight to StarInit.
            Action back = () => {
                if (battleIndex == 0)
                {
                    _MoveCameraByRoundStart(battleIndex, callback);
                    if (_battleTheSiegeEffectManager != null)
                    {
                        _battleTheSiegeEffectManager.Clear();
                        _battleTheSiegeEffectManager.enabled = false;
                    }
                }
                else
                {
                    _myLoong.ChangeShader();
                    StarInit(battleIndex);
                }
            };

            // If there is a start story, the continuation is handed to it through WhenBattleStar
            // and the flag is cleared. With no player uid, the guide step is forced to 3 before
            // continuing.
            if (roundStory)
            {
                AppMain.Instance.GlobalEvent.DispatchEvent(eName.WhenBattleStar, back);
                roundStory = false;
            }
            else
            {
                if (string.IsNullOrEmpty(PlayerModel.Inst.Uid))
                {
                    PlayerModel.Inst.guideStep = 3;
                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.GuideViewCheckExcute);
                }
                back();
            }
        }

        private void StarInit(int battleIndex)
        {
            // canMoveCamera turns on 6 seconds after each round start.
            StartCoroutine(WaitingFor(6f, (() =>
            {
                canMoveCamera = true;
            })));

            if (battleIndex > 0)
            {
                // If the camera had stopped following on its own, the current center becomes the
                // new start and following resumes.
                if (!isUpdateCameraSelf)
                {
                    viewCenterPos = battleViewCenter.transform.position;
                    isUpdateCameraSelf = true;
                }
                foreach (var role in Battle.Defensers[battleIndex])
                {
                    RoleView roleView = GetRoleView(role);
                    roleView.SetVisible(true);
                }
                Main.Inst.GlobalEvent.DispatchEvent(eName.RefreshBattleRoleUI, battleIndex);
                // Siege effects exist only when the level config names them. The manager is
                // created once under this object and reinitialised with this round's defenders.
                if (_battleTheSiegeEffectConfig != null)
                {
                    if (_battleTheSiegeEffectManager == null)
                    {
                        _battleTheSiegeEffectManager = BattleTheSiegeEffectManager.CreateBattleManager();
                        _battleTheSiegeEffectManager.transform.SetParent(transform);
                    }
                    _battleTheSiegeEffectManager.enabled = true;
                    _battleTheSiegeEffectManager.Init(battleCamera, _battleTheSiegeEffectConfig);
                    _battleTheSiegeEffectManager.InitData(Battle.Defensers[battleIndex]);
                }
            }
            else
            {
                // For round 0 the blood display appears 3 seconds in.
                StartCoroutine(WaitingFor(3f, (() =>
                {
                    ShowWindowManager.Instance.FindWindow(Def.eWindowType.TS_BattlePage).GetComponent<BattleController>().ShowBlood();
                })));
            }
            OnGameStoryEnd();
        }

        private void OnGameStoryEnd(params object[] arg)
        {
            // Later rounds simply resume. Round 0 spawns the start effect on the battle page and
            // schedules three steps: unpause and BattleStarInUnity at 2 s, removal of the effect
            // at 3 s, and HP bars at 3.2 s. These timers count from when the effect is spawned,
            // after its load.
            if (_battle.BattleIndex > 0)
            {
                Pause = false;
                return;
            }

            //开始砍杀

            Action f = (() =>
                   {
                       CreateEffectObj(_battleStar, (obj) =>
                       {
                           GameAudioManager.Inst.PlayAudioByID(battleStarAudio, false);
                           obj.transform.SetParent(ShowWindowManager.Instance.FindWindow(Def.eWindowType.TS_BattlePage).transform);
                           obj.transform.localPosition = Vector3.zero;
                           obj.transform.localScale = Vector3.one;
                           battleEffectList.Add(obj);
                           AddBattleTimer(2, () =>
                           {
                               Pause = false;
                               HonorFore.App.AppMain.Instance.GlobalEvent.DispatchEvent(eName.BattleStarInUnity);
                           });
                           AddBattleTimer(3, () =>
                           {
                               Destroy(obj);
                           });
                           AddBattleTimer(3.2f, () =>
                           {
                               ShowWindowManager.Instance.FindWindow(Def.eWindowType.TS_BattlePage).GetComponent<BattleController>().ShowHp(true);
                           });
                       }, ELoadType.Default);
                   }
            );
            f();

            // In EduMode, Pause is set again right after the start effect is requested.
            if (_battle.battleType == EBattleType.EduMode)
            {
                Pause = true;
            }
        }

        #region 战斗结束动画
        /// <summary>
        /// 剧情战斗结束动画
        /// </summary>
        /// <param name="args"></param>
        private void OnBattleEnd(params object[] args)
        {
            // Stops stepping and camera shake, closes item info and announces the end. It then
            // writes the battle log and record and runs OnEnd.
            SLGBattle battle = (SLGBattle)args[0];
            _isPlaying = false;
            _isDialogueStart = false;
            _shakeDuration = 0;
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.CloseItemInfoView);
            Main.Inst.GlobalEvent.DispatchEvent(eName.BattleEndByRole);
            if (_battle.isRecordLog)
            {
                // The log goes to a BattleInfoLog folder beside the Assets folder (dataPath with
                // /Assets removed), created if needed, with a millisecond timestamp in the file
                // name.
                string path = Application.dataPath.Replace("/Assets", "") + "/BattleInfoLog";
                if (!System.IO.Directory.Exists(path))
                {
                    System.IO.Directory.CreateDirectory(path);
                }
                string filename = path + "/Battle_" + DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss.fff") + ".txt";
                System.IO.File.WriteAllText(filename, _battle.GetLogTxt(), System.Text.Encoding.UTF8);
            }
            battle.BattleRecord = GameUtils.BattleRecord_Troop(battle, battle.battleType == EBattleType.BattleLevel);
            OnEnd();
            // A normal end plays the closeup; a skipped battle or a report takes the short path.
            if (!IsPass && !_isBack)
            {
                OnBattleEndCloseup(battle);
            }
            else
            {
                // Time runs at quarter speed. Since WaitForSeconds counts scaled time, the 0.25 s
                // wait lasts about one real second before normal speed returns.
                Time.timeScale = 0.25f;
                StartCoroutine(WaitingFor(0.25f, (() =>
                {
                    Time.timeScale = 1f;
                })));

                _isEnd = true;
                // The battle page's end follows the battle's own (BattleOver).
                _battle.Scene.DispatchEvent(EBattleEvent.BattleEnd);
            }
        }
        
        /// <summary>
        /// 战斗结束动画
        /// </summary>
        /// <param name="battle"></param>
        private void OnBattleEndCloseup(SLGBattle battle)
        {
            // Uses the same quarter-speed slow motion, then dispatches BattleEnd 0.7 s later
            // through AddBattleTimer, so it is dropped if the battle is cleared or restarted
            // first.
            Time.timeScale = 0.25f;
            StartCoroutine(WaitingFor(0.25f, (() =>
            {
                Time.timeScale = 1f;
            })));
            AddBattleTimer(0.7f, () =>
            {
                _isEnd = true;
                _battle.Scene.DispatchEvent(EBattleEvent.BattleEnd);
            });
        }
   
        #endregion

        public RoleView GetRoleView(BattleRole battleRole)
        {
            // Looks the view up by UUID with the indexer and throws KeyNotFoundException for a
            // role without a view.
            return _battleViews[battleRole.UUID];
        }

        public RoleView[] GetPhalanxViews(BattleRole battleRole)
        {
            // Resolves a troop to its chief, then returns the chief's view followed by one view
            // per troop. A chief with three troops gives four entries; one with no troop array
            // gives only itself.
            battleRole = battleRole.chiefRole == null ? battleRole : battleRole.chiefRole;
            RoleView[] views = new RoleView[(battleRole.mTroops == null ? 0 : battleRole.mTroops.Length) + 1];
            views[0] = _battleViews[battleRole.UUID];
            for (int n = 1; n < views.Length; n++)
            {
                views[n] = _battleViews[battleRole.mTroops[n - 1].UUID];
            }
            return views;
        }

        public BattleRole GetBattleRole(long uid)
        {
            // Linear search by Data.uid (not UUID) over attackers, then each defender group in
            // order; returns the first match or null.
            for (int n = 0; n < _battle.Attackers.Count; n++)
            {
                if (_battle.Attackers[n].Data.uid == uid)
                {
                    return _battle.Attackers[n];
                }
            }
            for (int n = 0; n < _battle.Defensers.Count; n++)
            {
                for (int k = 0; k < _battle.Defensers[n].Count; k++)
                {
                    if (_battle.Defensers[n][k].Data.uid == uid)
                    {
                        return _battle.Defensers[n][k];
                    }
                }
            }
            return null;
        }

        public List<RoleView> GetRoleViewBySid(long sid)
        {
            // Every view must carry a BattleRoleController, as OnRoleAdd gives each one. Matching
            // is on the role's config sid, so several views can match.
            List<RoleView> views = new List<RoleView>();
            foreach (var view in _battleViews.Values)
            {
                if (view.GetController<BattleRoleController>().BattleRole.Data.sid == sid)
                {
                    views.Add(view);
                }
            }
            return views;
        }
        
        /// <summary>
        /// 获取roleView实例
        /// <para>camp为-1时返回所有</para>
        /// </summary>
        /// <param name="camp"></param>
        /// <returns></returns>
        public List<RoleView> GetRoleViews(int camp = -1, bool isMain = false)
        {
            // isMain keeps only chiefs, and camp -1 keeps every camp. For example, camp 1 with
            // isMain true gives the chief views of camp 1.
            List<RoleView> views = new List<RoleView>();
            foreach (var view in _battleViews.Values)
            {
                BattleRole role = view.GetController<BattleRoleController>().BattleRole;
                if (isMain == false || role.Data.battleRoleType == EBattleRoleType.Chief)
                {
                    if (camp == -1 || role.Camp == camp)
                    {
                        views.Add(view);
                    }
                }
            }
            return views;
        }

        /// <summary>
        /// 获取RoleData实例
        /// <para>camp为-1时返回所有</para>
        /// </summary>
        /// <param name="camp"></param>
        /// <returns></returns>
        public List<BattleRole> GetRoleDatas(int camp = -1, bool isMain = false)
        {
            // Applies the same filter as GetRoleViews but returns the battle roles.
            List<BattleRole> roles = new List<BattleRole>();
            foreach (var view in _battleViews.Values)
            {
                BattleRole role = view.GetController<BattleRoleController>().BattleRole;
                if (isMain == false || role.Data.battleRoleType == EBattleRoleType.Chief)
                {
                    if (camp == -1 || role.Camp == camp)
                    {
                        roles.Add(role);
                    }
                }
            }
            return roles;
        }

        public List<RoleView> GetXiaoBingViews()
        {
            // Returns a new list holding every registered view, without filtering.
            List<RoleView> phalanxViews = new List<RoleView>();
            foreach (var view in _battleViews.Values)
            {
                phalanxViews.Add(view);
            }
            return phalanxViews;
        }

        public BattleRole[] GetBattleActor()
        {
            return null;
        }

        //=============================

        public void AddBattleTimer(float delay, Action call, bool once = true, bool ignoreScale = false)
        {
            // Captures the battle that is current when the timer is scheduled. The action runs
            // only if that same instance is still current when the timer fires, so after Clear
            // (battle null) or ReStart (new instance) it is dropped.
            SLGBattle battle = Battle;
            TimerManager.AddTimer(delay, () =>
            {
                if (battle != null && battle == Battle)
                {
                    if (call != null)
                    {
                        call();
                    }
                }
            }, once, ignoreScale
            );
        }        

        public bool Pause
        {
            get
            {
                return _pause;
            }

            set
            {
                // Work happens only on a change. Pausing defers the per-view pause to LateUpdate
                // through _pauseFlag, while unpausing resumes views at once. Bullets are hidden
                // while paused, and _pause is assigned after OnPlay.
                if (value != _pause)
                {
                    if (value)
                    {
                        _pauseFlag = true;
                    }
                    else
                    {
                        OnPlay();
                    }
                    if (bulletRoot != null)
                    {
                        bulletRoot.SetActive(!value);
                    }
                }
                _pause = value;
                var stackt = new StackTrace().ToString();
            }
        }

        private void OnPlay()
        {
            // Resumes only the attackers and the current round's defender group; views of other
            // groups are left as they are.
            if (_battle == null)
            {
                return;
            }

            List<BattleRole> roles = new List<BattleRole>();
            roles.AddRange(_battle.Attackers);
            roles.AddRange(_battle.Defensers[_battle.BattleIndex]);
            for (int n = 0; n < roles.Count; n++)
            {
                GetRoleView(roles[n]).OnPlay();
            }
        }

        private void OnPause()
        {
            if (_battle == null)
            {
                return;
            }
            // Runs from LateUpdate. If Pause was cleared again before then, nothing is paused.
            if (!Pause)
            {
                return;
            }
            List<BattleRole> roles = new List<BattleRole>();
            roles.AddRange(_battle.Attackers);
            roles.AddRange(_battle.Defensers[_battle.BattleIndex]);
            for (int n = 0; n < roles.Count; n++)
            {
                GetRoleView(roles[n]).OnPause();
            }
        }

        //方阵队形调整战斗结束
        private void OnEnd()
        {
            // Living winners that are not walls loop the fire animation.
            if (_battle == null)
            {
                return;
            }
            if (_battleTheSiegeEffectManager != null)
            {
                _battleTheSiegeEffectManager.playBoom = false;
            }
            // VictorCamp 0 picks the attackers; any other value picks the current defender group.
            List<BattleRole> roles = _battle.VictorCamp == 0 ? _battle.Attackers : _battle.Defensers[_battle.BattleIndex];
            for (int n = 0; n < roles.Count; n++)
            {
                if (roles[n].CheckDeath() == false && roles[n].Data.battleRoleType != EBattleRoleType.Wall)//不是城墙
                {
                    GetRoleView(roles[n]).PlayAnim("fire", WrapMode.Loop);
                }
            }
            // For battle types above 100, the losing side's living chiefs turn and run off over 30
            // seconds. Attackers face 0 degrees and head 200 units along +z, while defenders face
            // 180 degrees and head along -z.
            if (Battle.battleTypeInt > 100)
            {
                roles = _battle.VictorCamp == 1 ? _battle.Attackers : _battle.Defensers[_battle.BattleIndex];
                Vector3 vector = _battle.VictorCamp == 1 ? leftVec : rightVec;
                Vector3 diss = _battle.VictorCamp == 1 ? leftDis : rightDis;

                for (int n = 0; n < roles.Count; n++)
                {
                    if (!roles[n].CheckDeath() && roles[n].Data.battleRoleType == EBattleRoleType.Chief)
                    {
                        RoleView roleView = GetRoleView(roles[n]);
                        roleView.transform.rotation = Quaternion.Euler(vector);
                        Vector3 position = roleView.transform.localPosition;
                        roleView.transform.DOMove(position + diss, 30);
                        roleView.PlayAnim("run", WrapMode.Loop);
                    }
                }
            }
            // Phalanx audio stops, and all sounds and music are stopped with 3 passed to the audio
            // manager.
            paManager.Stop();
            GameAudioManager.Inst.StopAllSound(3);
            GameAudioManager.Inst.StopAllMusic(3);
        }

        protected void FixedUpdate()
        {
            // The simulation advances only here, and only while a battle exists, is playing, is
            // unpaused, is not passed and has not ended. Camera following needs the same first
            // four conditions plus a camera and isUpdateCameraSelf.
            if (Battle != null)
            {
                if (!_pause && _isPlaying)
                {
                    if (!IsPass)
                    {
                        if (!_isEnd)
                        {
                            _battle.Update();
                        }
                        if (battleCamera != null && isUpdateCameraSelf)
                        {
                            _UpdateViewCenterPos();
                        }
                    }
                }
            }
        }

        private void _UpdateViewCenterPos()
        {
            // Outside dialogue, builds a box around living attacker chiefs and troops. The first
            // defender group is added only while round 0 is fighting and has chiefs. The view
            // center's z then eases toward the box center, with x and y forced to 0.
            if (!_isDialogueStart)
            {
                aabb.Reset();
                add = false;

                for (int n = Battle.Attackers.Count - 1; n > -1; n--)
                {
                    scanRole = Battle.Attackers[n];
                    if (!scanRole.CheckDeath())
                    {
                        if (scanRole.Data.battleRoleType == EBattleRoleType.Chief ||
                            scanRole.Data.battleRoleType == EBattleRoleType.Troop)
                        {
                            aabb.AddPoint(scanRole.position);
                            add = true;
                        }
                    }
                }
                if (Battle.isFight && !Battle.isNoChief && Battle.BattleIndex == 0)
                {
                    for (int n = Battle.Defensers[0].Count - 1; n > -1; n--)
                    {
                        scanRole = Battle.Defensers[0][n];
                        if (!scanRole.CheckDeath())
                        {
                            if (scanRole.Data.battleRoleType == EBattleRoleType.Chief ||
                                scanRole.Data.battleRoleType == EBattleRoleType.Troop)
                            {
                                aabb.AddPoint(scanRole.position);
                                add = true;
                            }
                        }
                    }
                }
                if (add)
                {
                    focus = aabb.Center.ToVector3U();
                    focus = new Vector3(0, 0, focus.z);
                    // Inside FixedUpdate, Time.deltaTime is the fixed step, so with 0.02 s the
                    // factor is 0.06 and moving from z 10 toward 20 gives 10.6. The factor is
                    // capped at 0.5. With no living roles, the center stays where it is.
                    viewCenterPos = Vector3.Lerp(new Vector3(0, 0, viewCenterPos.z), focus, Math.Min(Time.deltaTime * 3, 0.5f));
                    battleViewCenter.transform.position = viewCenterPos;
                }
            }
            
            if (isUpdatefieldOfView)
            {
                // Eases the field of view toward fourty. With 0.02 s steps the factor is 0.08, so
                // 60 becomes 59.6; once within 0.15 it snaps to the target and stops.
                battleCamera.fieldOfView = MathEx.Lerp(battleCamera.fieldOfView, (float)fourty, Time.deltaTime * 4);
                if (Math.Abs(battleCamera.fieldOfView - fourty) < 0.15f)
                {
                    battleCamera.fieldOfView = fourty;
                    isUpdatefieldOfView = false;
                }
            }
        }

        protected void LateUpdate()
        {
            // Applies a pause requested during the frame after all Update calls have run.
            if (_pauseFlag)
            {
                OnPause();
                _pauseFlag = false;
            }
        }
        protected void Update()
        {
        }

        private float getMyCenterZ()
        {
            // Takes the lowest and highest positionIndex among attacker chiefs and returns the
            // mean y of the team-0 points at those indices; for example, indices 2 and 5 give the
            // midpoint of points 2 and 5. With no chiefs, the indices stay 100 and 0.
            int mulMin = 100;
            int mulMax = 0;

            int loc;
            for (int n = Battle.AttackerChiefs.Count - 1; n > -1; n--)
            {
                loc = Battle.AttackerChiefs[n].Data.positionIndex;
                mulMin = Math.Min(mulMin, loc);
                mulMax = Math.Max(mulMax, loc);
            }
            HonorCore.Mathlib.Vector2d low = _pointsConfig.GetTeamPoint(0, mulMin);
            HonorCore.Mathlib.Vector2d high = _pointsConfig.GetTeamPoint(0, mulMax);

            return (float)(low.y + high.y) / 2;
        }

        private float getEnemyCenterZ()
        {
            // With no defending chiefs, the z is 10 past the y of war-of-attack point 8. Otherwise
            // it is the same min/max midpoint as getMyCenterZ, over the first defender group and
            // using team-1 points.
            if (Battle.isNoChief)
            {
                return (float)_pointsConfig.GetWarOfAttackPoint(8).y + 10;
            }

            int mulMin = 100;
            int mulMax = 0;


            int loc;
            for (int n = Battle.DefenserChiefs[0].Count - 1; n > -1; n--)
            {
                loc = Battle.DefenserChiefs[0][n].Data.positionIndex;
                mulMin = Math.Min(mulMin, loc);
                mulMax = Math.Max(mulMax, loc);
            }
            HonorCore.Mathlib.Vector2d low = _pointsConfig.GetTeamPoint(1, mulMin);
            HonorCore.Mathlib.Vector2d high = _pointsConfig.GetTeamPoint(1, mulMax);

            return (float)(low.y + high.y) / 2;
        }

        private void InitBattleCamera(float[][] CameraPoints)
        {
            // Does nothing if the battle was cleared before the scene arrived. One transform is
            // made per configured camera point, the first aimed at the player's side and the rest
            // at the enemy's. The camera is the graphics manager's current sub camera.
            if (Battle == null)
            {
                return;
            }
            
            for (int n = 0; n < CameraPoints.Length; n++)
            {
                cameraPoints.Add(GetCameraPoint(CameraPoints[n], n, n == 0 ? getMyCenterZ() : getEnemyCenterZ()));
            }
            battleCamera = AppMain.Instance.GetManager<GraphicsManager>().CurrentSubCamera.GetComponent<Camera>();
            battleCamera.fieldOfView = 60f;
            viewCenterPos = cameraPoints[0].position;
            battleViewCenter.transform.position = new Vector3(0, 0, viewCenterPos.z);
            battleViewCenter.transform.rotation = Quaternion.Euler(0, 0, 0);
            SetCameraPos();
        }

        public void ShakeCamera(double duration, Vector2 amplitude, int interval)
        {
            // A new request never shortens a running shake: the longer duration wins, while
            // amplitude and interval take the latest values.
            _shakeDuration = Math.Max(duration, _shakeDuration);
            _shakeAmplitude = amplitude;
            _shakeInterval = interval;
        }
            
        private Transform GetCameraPoint(float[] points, int battleIndex, float realZ)
        {
            // Each point array supplies x and y at indices 0 and 1 and Euler angles at 3 to 5;
            // index 2 is not read. z comes from realZ, except for the first point when attacker
            // chiefs or troops exist, where it is the z of their bounding box center.
            GameObject cameraPoint = new GameObject("Camera" + battleIndex);
            cameraPoint.transform.SetParent(battleCameraPointRoot.transform);
            Transform t = cameraPoint.transform;
            //主公摄像机特殊处理
            List<BattleRole> roles = new List<BattleRole>();
            if (battleIndex < 1)
            {
                roles.AddRange(Battle.Attackers);
                roles.RemoveAll(p => (p.Data.battleRoleType != BattleSystem.EBattleRoleType.Chief && p.Data.battleRoleType != BattleSystem.EBattleRoleType.Troop)); 
            }
            AABB2d aabb;
            aabb = default(AABB2d);
            aabb.Reset();
            for (int n = 0; n < roles.Count; n++)
            {
                aabb.AddPoint(roles[n].position);
            }
            t.position = new Vector3(points[0], points[1], (battleIndex < 1 && roles.Count > 0) ? aabb.Center.ToVector3U().z : realZ);
            t.rotation = Quaternion.Euler(points[3], points[4], points[5]);
            t.localScale = new Vector3(1, 1, 1);
            return t;
        }

        private void _MoveCameraByRoundStart(int battleIndex, CallBack callBack)
        {
            // Starts the looping battle music, jumps the view center to the enemy's z and tweens
            // it back to where it was. With cameraType 1 it first overshoots 20 units past the old
            // z in 1.5 s, then settles back in 0.6 s; otherwise it returns in 1.5 s. At the end
            // the field-of-view ease starts, the callback runs, and the loong entrance is
            // scheduled 2.9 s later.
            GameAudioManager.Inst.PlayAudioByID(battleMusicId, true);
            Vector3 oldPos = battleViewCenter.transform.localPosition;
            battleViewCenter.transform.localPosition = new Vector3(oldPos.x, oldPos.y, getEnemyCenterZ());
            // Any earlier sweep is stopped before a new tween is stored; only the outer stage is
            // kept in the field.
            KillMoveCameraTweener();
            if (battleViewConfig.cameraType == 1)
            {
                m_MoveCameraTweener = battleViewCenter.transform.DOLocalMove(oldPos+new Vector3(0, 0, 20), 1.5f).SetEase(Ease.OutQuart).OnComplete(() => {
                        battleViewCenter.transform.DOLocalMove(oldPos, 0.6f).SetEase(Ease.OutCirc).OnComplete(()=>
                        {
                            isUpdatefieldOfView = true;
                            if(callBack != null) callBack();
                            AddBattleTimer(2.9f, DoLoongEffect);
                        });
                    });
            }
            else
            {
                m_MoveCameraTweener = battleViewCenter.transform.DOLocalMove(oldPos, 1.5f).SetEase(Ease.OutQuart).OnComplete(() => {
                        isUpdatefieldOfView = true;
                        if(callBack != null) callBack();
                        AddBattleTimer(2.9f, DoLoongEffect);
                });
            }
        }


        private void KillMoveCameraTweener()
        {
            if (m_MoveCameraTweener != null)
            {
                // Kill(false) stops the tween without completing it, so its OnComplete chain does
                // not run.
                m_MoveCameraTweener.Kill(false);
            }
        }

        private void DoLoongEffect()
        {
            // Shows the player's loong and plays its fly-in once. LoongFly follows after the
            // length of the animation state current at that moment, through a battle timer so a
            // replaced battle skips it.
            _myLoong.gameObject.SetActive(true);
            _myLoong.PlayAnim(LoongView.FLYINTO, WrapMode.Once, 1, 0);
            AddBattleTimer(_myLoong.NowState.length, _myLoong.LoongFly);
        }



        public LoongView MyLoong
        {
            get
            {
                return _myLoong;
            }
        }

        public int CurrentLevelSid
        {
            get
            {
                return _currentLevelSid;
            }
        }

        /// <summary>
        /// Null between Clear and the next CreateBattle; several members check it, and
        /// AddBattleTimer compares against it.
        /// </summary>
        public SLGBattle Battle
        {
            get
            {
                return _battle;
            }
        }

        public bool IsBack
        {
            get
            {
                return _isBack;
            }
        }

        public bool IsEnd
        {
            get
            {
                return _isEnd;
            }
        }

        public bool IsPlaying
        {
            get
            {
                return _isPlaying;
            }
        }
    }
}
