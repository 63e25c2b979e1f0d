/*
 * Runs the battle screen's UI. OnStart looks up the child widgets, wires the right-top buttons and
 * camera drag, subscribes to battle-scene and global events, reads speed and camera limits from
 * global config, and builds the HP bars and strategy cards. OnUpdate then runs each frame: it
 * advances the countdown, glides the camera center after a drag, and applies scroll or pinch zoom,
 * each move clamped by GetLimit. Strategy casts reach _OnThirtySixCast, which may stage a
 * full-screen effect through OnLoongSuperSkiil before BattleManager performs the cast. BattleEnd
 * reports the result or opens the back window, then hands off to GameOverModel. Auto and speed
 * choices are saved in PlayerPrefs under keys prefixed with the player's Uid.
 */
using HonorCore.Config;
using HonorCore.Enent;
using HonorCore.IO;
using HonorCore.Misc;
using HonorCore.Mathlib;
using HonorCore.Net;
using HonorCore.Net.Erl;
using HonorCore.Time;
using HonorFore.App;
using HonorFore.Asset;
using HonorFore.GUI.AorUI.layout;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using BattleSystem;

using Game;
using DG.Tweening;

namespace GameLib
{
    /// <summary>
    /// A battle-page window. OnStart may run more than once, because OnRefresh calls it again; the
    /// isRefresh flag and the null checks on loaded objects decide what is rebuilt on the second
    /// run.
    /// </summary>
    public class BattleController : AorWindowBase
    {
        /// <summary>
        /// Sets mIsPlay back to true, which re-opens the handlers it gates: OnGamePause,
        /// OnGameSpeed, OnAutoFight and OnEscClicked. OnGamePause clears the flag when it opens the
        /// pause view.
        /// </summary>
        public void OnPauseDeatroy()
        {
            mIsPlay = true;
        }


        /// <summary>
        /// Suffixes for PlayerPrefs keys. Each is appended to PlayerModel.Inst.Uid, so a Uid of
        /// "u1" stores speed under "u1issuperspeed" and auto mode under "u1isautobattle".
        /// </summary>
        private const string BATTLESPEED = "issuperspeed";
        private const string BATTLEAUTO = "isautobattle";

        private Transform m_Root;
        private Transform m_Content;

        private Text mCountDown;
        /// <summary>
        /// Seconds left as shown in mCountDown. InitView seeds it from the level's configured time
        /// plus 3. Once the battle is playing, CountDown overwrites it every frame as 180 minus the
        /// elapsed seconds.
        /// </summary>
        private int m_CountDownTime = 0;

        private AorButton m_PassBtn;
        private AorButton mAuto_Btn;

        private AorButton mAccelerateBtn;
        private AorButton mPlayOrPauseBtn;
        private AorButton TelescopicBtn;
        private AorImage TelescopicBtn_Image;
        private Transform mRightUpBtnS;
        private Transform m_StrategyGrid;

        /// <summary>
        /// X target for collapsing the right-top buttons. Each button slides here and is
        /// deactivated when its tween completes.
        /// </summary>
        private float outLeft = -211;
        /// <summary>
        /// Base X for expanding the buttons. The n-th shown button goes to outLeftStar + n *
        /// btnStep, so with a step of 70 the slots are -181, -111, -41 and 29.
        /// </summary>
        private float outLeftStar = -251;


        /// <summary>
        /// Gates the button and Esc handlers. It is true after OnStart, false while the pause view
        /// is up, and true again after OnPauseDeatroy.
        /// </summary>
        private bool mIsPlay = false;
        /// <summary>
        /// Last speed passed to ChangeGameSpeedState, which is also the value written to
        /// Time.timeScale. OnGameSpeed compares it to pick the next speed.
        /// </summary>
        private float mCurrentGameSpeed = 1.0f;

        private RectTransform mMoveUpNode;
        private RectTransform mMoveDownNode;

        private PauseViewController _pauseViewRoot;

        public BattleInfoUIComponent m_BattleInfoUIComponent;
        public BattleManager m_BattleManager;

        private List<float> ThirtySixStrategiesCDList = new List<float>();

        /// <summary>
        /// Result code parsed from the first element of the server's FightResult reply. It stays -1
        /// if the reply is not an ErlArray, and only 0 triggers the guide step update.
        /// </summary>
        private int result = -1;

        /// <summary>
        /// Maps each attacker strategy's behaviorid to its card view. InitView fills it on the
        /// first build. OnLoongSuperSkiil and GetSKillView read it.
        /// </summary>
        private Dictionary<long, ThirtySixStrategiesView> LoongSkills = new Dictionary<long, ThirtySixStrategiesView>();

        /// <summary>
        /// Touch positions from the last pinch frame that moved. isEnlarge compares against them to
        /// decide between zooming in and zooming out.
        /// </summary>
        private Vector2 _oldPos1;
        private Vector2 _oldPos2;

        /// <summary>
        /// Cleared when the player has no Uid. This blocks OnTelescopic; OnStart hides the buttons
        /// in the same case.
        /// </summary>
        private bool isCanChoose = true;
        private float btnStep = 70f;
        private RectTransform skillBg;
        private AorText MagicValue;
        private RectTransform magicTrans;
        private HpUIManager hpmanager;
        /// <summary>
        /// Damage panel for strategy hits and heals. It is created asynchronously in OnStart and
        /// stays hidden until LoongDamageItem shows it.
        /// </summary>
        private LoongDamageItem myLoong;

        const string myLoongPath = "Effect/uiEffect/Molong_shanghai/MyLoongDamage";
        const string mofaHuifuPath = "Effect/uiEffect/mofa_huifu/mofa_huifu_effect";
        int myDamage = -1, enemyDamage = -1;

        EventTrigger tirgger;

        /// <summary>
        /// Slow and fast game speeds, read from global config 99 in OnStart.
        /// </summary>
        float minSpeed;
        float maxSpeed;
        /// <summary>
        /// Runs before OnStart. It replaces the drag trigger's entry list with an empty one, so the
        /// Drag and EndDrag handlers added in OnStart are the trigger's entries. It also caches the
        /// skill description widgets that ShowSkillDes fills.
        /// </summary>
        public override void OnAwake()
        {
            base.OnAwake();
            tirgger = transform.Find("drag").GetComponent<EventTrigger>();
            tirgger.triggers = new List<EventTrigger.Entry>();
            skillDes = transform.Find("Content/skillDes");
            skillTitle = skillDes.Find("Tips").GetComponent<AorText>();
            skillText = skillDes.Find("Des").GetComponent<AorText>();
        }
        GameObject magicEffect;
        Transform skillDes;
        AorText skillTitle;
        AorText skillText;

        /// <summary>
        /// Whether the right-top button column is expanded. OnTelescopic reads it to pick a
        /// direction and flips it at the end; OnRefresh forces it to true.
        /// </summary>
        bool isOpened;
        /// <summary>
        /// Full-screen strategy effect. It is loaded on the first cast and reused afterwards by
        /// reactivating it.
        /// </summary>
        GameObject loongSkill;
        /// <summary>
        /// Material of the effect's model. updateLoongAlpha fades its _TintColor alpha, and
        /// OnLoongSuperSkiil resets the alpha to 1 before each reuse.
        /// </summary>
        Material loongMaterial;
        /// <summary>
        /// Set one second into a cast. While it is set, updateLoongAlpha lowers the alpha every
        /// frame until the alpha reaches 0.
        /// </summary>
        bool updateAlpha;
        /// <summary>
        /// Builds the whole screen. It also runs again from OnRefresh, where the null checks on
        /// myLoong and magicEffect skip creating those objects again once they exist.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();

            m_BattleManager = AppMain.Instance.GetManager<BattleManager>();
            
            m_Content = transform.Find("Content");
            m_Root = m_Content.Find("Root");

            hpmanager = m_Root.Find("Hps").GetComponent<HpUIManager>();

            m_BattleInfoUIComponent = m_Content.Find("MoveUpNode/BattleInfoBar").GetComponent<BattleInfoUIComponent>();
            mMoveUpNode = m_Content.Find("MoveUpNode").GetComponent<RectTransform>();
            mMoveDownNode = m_Content.Find("MoveDownAnchorNode/MoveDownNode").GetComponent<RectTransform>();
            mCountDown = m_Content.Find("MoveUpNode/BattleInfoBar/MiddleDisk/Ui/Text").GetComponent<Text>();

            mRightUpBtnS = m_Content.Find("MoveUpNode/roghtAnchorNode/RightUpBtnS");
            mAuto_Btn = mRightUpBtnS.Find("Automatic").GetComponent<AorButton>();
            mAccelerateBtn = mRightUpBtnS.Find("Accelerate").GetComponent<AorButton>();
            mPlayOrPauseBtn = mRightUpBtnS.Find("PlayOrPause").GetComponent<AorButton>();
            TelescopicBtn = mRightUpBtnS.Find("Telescopic").GetComponent<AorButton>();
            TelescopicBtn_Image = TelescopicBtn.transform.Find("image").GetComponent<AorImage>();

            skillBg = m_Content.Find("MoveDownAnchorNode/MoveDownNode/DownRightFigure2/Accelerate").GetComponent<RectTransform>();
            MagicValue = m_Content.Find("MoveDownAnchorNode/MoveDownNode/DownRightFigure2/Accelerate/magic/value").GetComponent<AorText>();
            magicTrans = m_Content.Find("MoveDownAnchorNode/MoveDownNode/DownRightFigure2/Accelerate/magic").GetComponent<RectTransform>();

            m_PassBtn = mRightUpBtnS.Find("Pass").GetComponent<AorButton>();

            UIUtils.JustAddOneButtonEvent(TelescopicBtn, OnTelescopic);
            UIUtils.JustAddOneButtonEvent(mAuto_Btn, OnAutoFight);
            UIUtils.JustAddOneButtonEvent(mAccelerateBtn, OnGameSpeed);
            UIUtils.JustAddOneButtonEvent(mPlayOrPauseBtn, OnGamePause);

            Main.Inst.GlobalEvent.AddEvent(eName.OnTickOut, OnTickOut);
            Main.Inst.GlobalEvent.AddEvent(eName.OnConnectOut, OnTickOut);

            // Tints the accelerate button white when speeding up is allowed (battle reports, or
            // the speed-up function is open) and black otherwise. OnGameSpeed runs its own check
            // before acting.
            mAccelerateBtn.GetComponent<AorImage>().color = (SGGame.isBattleReport || FunctionModel.Instance.IsOpenBattle(FUNCTION_ID.Battle_SpeedUp)) ? Color.white : Color.black;

            // Loads the damage panel only when none exists. The load is async, so myLoong stays
            // null until the callback runs.
            if (myLoong == null)
            {
                ResourceTool.CreatObj(myLoongPath, (obj) =>
                {
                    if (obj != null)
                    {
                        myLoong = obj.GetComponent<LoongDamageItem>();
                        myLoong.ManualAwake();
                        obj.transform.SetParent(transform);
                        obj.transform.localScale = Vector3.one;
                        // Fixed spot for the panel inside this window. It starts inactive.
                        obj.GetComponent<RectTransform>().anchoredPosition = new Vector2(411, 195);
                        obj.SetActive(false);
                    }
                }, ELoadType.Async);
            }

            if (magicEffect == null)
            {
                // Attaches the magic recovery effect under the magic value node at a fixed scale
                // and offset. LoongSkillHandler hides it during a strategy cast and shows it again
                // two seconds later.
                ResourceTool.CreatObj(mofaHuifuPath, (obj) =>
                {
                    obj.transform.SetParent(magicTrans);
                    obj.transform.localScale = Vector3.one * 1.557f;
                    obj.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(10.1f, 14.5f, 0);
                    magicEffect = obj;
                }, ELoadType.Async);
            }

            // The skip button gets a handler only for replays (IsBack), non-Common battles, or
            // levels already passed. OnTelescopic uses the inverse of this test to hide the
            // button.
            if (m_BattleManager.IsBack || m_BattleManager.Battle.battleType != EBattleType.Common || LevelModel.Instance.OnHasPassed(m_BattleManager.CurrentLevelSid))
            {
                UIUtils.JustAddOneButtonEvent(m_PassBtn, () =>
                {
                    // Drops every listener first, so later clicks do nothing while or after the
                    // battle is fast-forwarded.
                    m_PassBtn.onClick.RemoveAllListeners();
                    if (!m_BattleManager.Battle.IsEnd)
                    {
                        // Disables each role view's controller before the remaining battle is
                        // simulated.
                        foreach (var _role in m_BattleManager.battleViews)
                        {
                            _role.Value.SetControllerDisable();
                        }
                        m_BattleManager.OnPass();

                        bool isEnd = false;
                        // Registers for BattleOver, then calls Battle.Update in a tight loop until
                        // that event fires. The rest of the battle is therefore simulated inside
                        // this click handler, within a single frame.
                        m_BattleManager.Battle.Scene.AddEvent(EBattleEvent.BattleOver, args =>
                        {
                            isEnd = true;
                        });

                        while (!isEnd)
                        {
                            m_BattleManager.Battle.Update();
                        }

                        // Set after the simulation finishes. BattleEnd reads IsPass to call
                        // GameOver at once instead of after its 1.3 s delay.
                        m_BattleManager.IsPass = true;
                        m_BattleManager.paManager.Stop();
                    }
                });
            }

            mIsPlay = true;
            bool _tIsGuiding = TriggerGuideModel.Instance.IsInGuide;
            // Without a Uid, the right-top buttons are hidden and OnTelescopic is blocked.
            if (string.IsNullOrEmpty(PlayerModel.Inst.Uid))
            {
                isCanChoose = false;
                mRightUpBtnS.gameObject.SetActive(false);
            }
            // Must be found before InitView, which builds the strategy cards under this grid.
            m_StrategyGrid = mMoveDownNode.Find("LeftDown/StrategyGrid");
            InitView();

            // BattleEnd comes from the battle scene. RefreshBattleRoleUI comes from the global bus
            // and adds HP bars for another defender group.
            m_BattleManager.Battle.Scene.AddEvent(EBattleEvent.BattleEnd, BattleEnd);
            Main.Inst.GlobalEvent.AddEvent(eName.RefreshBattleRoleUI, BattleRoundEnd);

            // Auto starts on if the battle is already auto, or if manual play is allowed and the
            // saved flag is 1. Battle reports always force it off. Example: IsAuto false,
            // IsCanManual true, saved 1, type Common gives true, so an AutoFightCmdAction(true) is
            // sent.
            _isAuto = m_BattleManager.Battle.IsAuto ||
                (m_BattleManager.Battle.IsCanManual && PlayerPrefs.GetInt(PlayerModel.Inst.Uid + BATTLEAUTO, 0) == 1);
            _isAuto &= !(m_BattleManager.Battle.battleType == EBattleType.BattleReport);
            // Sends the command only when the battle is not already auto, so it reaches the battle
            // only when our choice differs from its state.
            if (!m_BattleManager.Battle.IsAuto && _isAuto)
            {
                m_BattleManager.Battle.DoCmdAction(new AutoFightCmdAction(_isAuto));
            }

            // The auto button is tinted black when manual play is not allowed. OnAutoFight ignores
            // clicks in that case.
            mAuto_Btn.GetComponent<AorImage>().color = m_BattleManager.Battle.IsCanManual ? Color.white : Color.black;

            // Child 0 of the auto button is its on indicator. The BattleModeChange handler below
            // keeps it and _isAuto in step with the mode the battle reports in args[0].
            mAuto_Btn.transform.GetChild(0).gameObject.SetActive(_isAuto);
            m_BattleManager.Battle.Scene.AddEvent(EBattleEvent.BattleModeChange, args =>
            {
                bool autoFight = (bool)args[0];
                _isAuto = autoFight;
                mAuto_Btn.transform.GetChild(0).gameObject.SetActive(_isAuto);
            });

            // The config value holds two numbers joined by '+', read as min then max speed; "1+2"
            // would give min 1 and max 2.
            string[] tSpeeds = HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<GlobalConfig>(99).value.Split('+');
            minSpeed = float.Parse(tSpeeds[0]);
            maxSpeed = float.Parse(tSpeeds[1]);
            // Restores the saved speed only when the speed-up function is open, otherwise uses
            // minSpeed. ChangeGameSpeedState writes the chosen value back to PlayerPrefs.
            ChangeGameSpeedState((FunctionModel.Instance.IsOpen(FUNCTION_ID.Battle_SpeedUp)) ? PlayerPrefs.GetFloat(PlayerModel.Inst.Uid + BATTLESPEED, minSpeed) : minSpeed);

            // Cleared so that the first drag event only records a start point and does not move
            // the camera.
            starPos = null;

            ScreenWidth = Screen.width;
            ScreenHeight = Screen.height;

            GameUtils.AddUnityEvent(tirgger, EventTriggerType.Drag, OnDarg);
            GameUtils.AddUnityEvent(tirgger, EventTriggerType.EndDrag, OnEndDarg);

            // Strategy damage feeds the damage panel. Strategy casts go through the loong effect
            // path.
            m_BattleManager.Battle.Scene.AddEvent(EActionEvent.BeHurtByStrategy, OnStrategyHurt);
            m_BattleManager.Battle.Scene.AddEvent(EBattleEvent.StrategySkillCast, _OnThirtySixCast);

            // Config 108 holds five numbers joined by '+': X_max, X_min, Z_max, then two lower Z
            // bounds for ZValue to choose from.
            string[] tMap = ConfigManager.Instance.GetConfigFromDic<GlobalConfig>(108).value.Split('+');

            X_max = float.Parse(tMap[0]);
            X_min = float.Parse(tMap[1]);
            Z_max = float.Parse(tMap[2]);
            Z_mins[0] = float.Parse(tMap[3]);
            Z_mins[1] = float.Parse(tMap[4]);

            // Debug overlay, loaded only when BattleData.battleTest is set. It hands BattleManager
            // to each hero debugger and sizes the background to fit the chiefs.
            if (BattleData.battleTest)
            {
                ResourceTool.CreatObj("TSUprefabs/TS_BattlePage/BattleDebug", (obj) =>
                {
                    obj.transform.SetParent(transform);
                    obj.transform.localPosition = Vector3.zero;
                    obj.transform.localScale = Vector3.one;
                    var debugers = obj.GetComponentsInChildren<Game.BattleHeroDebuger>();
                    for (int i = 0; i < debugers.Length; i++)
                    {
                        debugers[i].Set(m_BattleManager);
                        debugers[i].gameObject.SetActive(true);
                    }

                    var battle = AppMain.Instance.GetManager<BattleManager>();
                    int chiefCount = 0;
                    chiefCount += battle.Battle.AttackerChiefs.Count;
                    // Defender chiefs are counted only from group 0, and only when the battle has
                    // chiefs.
                    if (!battle.Battle.isNoChief) {
                        chiefCount += battle.Battle.DefenserChiefs[0].Count;
                    }
                    // Height is 20 per chief plus 23, so 5 chiefs give 123.
                    obj.transform.Find("con/RawImage").GetComponent<RectTransform>().sizeDelta = new Vector2(382.2f, chiefCount * 20 + 23f);
                });
            }
        }

        /// <summary>
        /// Toggles the right-top column. Expanding activates each visible button and slides it to
        /// its slot by _showCount. Collapsing slides each to outLeft over 0.1 s and deactivates it
        /// when the tween completes. Pause and accelerate always take part. Auto and skip take part
        /// only when the battle type and progress allow them, and are otherwise simply hidden.
        /// </summary>
        void OnTelescopic() 
        {
            if (!isCanChoose) return;

            // The arrow icon is chosen from the state before the flip at the end: collapsed shows
            // the left arrow, expanded shows the right.
            TelescopicBtn_Image.LoadImage("Atlas/BattleView/RGBA/BattleView_RGBA", !isOpened ? "btn_left_01" : "btn_right_01");
            var _showCount = 0;

            mPlayOrPauseBtn.DOKill();
            if (isOpened)
            {
                mPlayOrPauseBtn.transform.DOLocalMoveX(outLeft, 0.1f).OnComplete(() => { mPlayOrPauseBtn.gameObject.SetActive(false); });
            }
            else
            {
                // Slot numbers count from 1 in button order. With all four shown, pause lands at
                // -181, accelerate at -111, auto at -41 and skip at 29.
                _showCount++;
                mPlayOrPauseBtn.gameObject.SetActive(true);
                mPlayOrPauseBtn.transform.DOLocalMoveX(outLeftStar + _showCount * btnStep, 0.1f);
            }

            mAccelerateBtn.DOKill();
            if (isOpened)
            {
                mAccelerateBtn.transform.DOLocalMoveX(outLeft, 0.1f).OnComplete(() => { mAccelerateBtn.gameObject.SetActive(false); });
            }
            else
            {
                _showCount++;
                mAccelerateBtn.gameObject.SetActive(true);
                mAccelerateBtn.transform.DOLocalMoveX(outLeftStar + _showCount * btnStep, 0.1f);
            }

            if (m_BattleManager.Battle.battleType != EBattleType.Common || m_BattleManager.IsBack)
            {
                mAuto_Btn.gameObject.SetActive(false);
            }
            else
            {
                _showCount++;
                mAuto_Btn.DOKill();
                if (isOpened)
                {
                    mAuto_Btn.transform.DOLocalMoveX(outLeft, 0.1f).OnComplete(() => { mAuto_Btn.gameObject.SetActive(false); });
                }
                else
                {
                    mAuto_Btn.gameObject.SetActive(true);
                    mAuto_Btn.transform.DOLocalMoveX(outLeftStar + _showCount * btnStep, 0.1f);
                }
            }

            // Same test as in OnStart. The skip button is shown only when it has a click handler.
            if (!m_BattleManager.IsBack && m_BattleManager.Battle.battleType == EBattleType.Common && !LevelModel.Instance.OnHasPassed(m_BattleManager.CurrentLevelSid))
            {
                m_PassBtn.gameObject.SetActive(false);
            }
            else
            {
                _showCount++;
                m_PassBtn.DOKill();
                if (isOpened)
                {
                    m_PassBtn.transform.DOLocalMoveX(outLeft, 0.1f).OnComplete(() => { m_PassBtn.gameObject.SetActive(false); });
                }
                else
                {
                    m_PassBtn.gameObject.SetActive(true);
                    m_PassBtn.transform.DOLocalMoveX(outLeftStar + _showCount * btnStep, 0.1f);
                }
            }
            // Flipped only after all the tweens are started, so every branch above sees the old
            // state.
            isOpened = !isOpened;
        }

        /// <summary>
        /// A null config clears and hides the tip box. Otherwise the title is the skill name plus
        /// three spaces and the level, such as "Name   Lv.2", and the body fills the description
        /// with the level's parameters.
        /// </summary>
        public void ShowSkillDes(MagicDragonSkillConfig config, int level = 1)
        {
            if (config == null)
            {
                skillTitle.text = "";
                skillText.text = "";
                skillDes.gameObject.SetActive(false);
                return;
            }
            skillTitle.text = config.SkillName + "   Lv." + level;
            skillText.text = GameUtils.GetDescWithParameterArray(config.Descri, level, config.SkillParameter);
            skillDes.gameObject.SetActive(true);
        }

        /// <summary>
        /// Scene event arguments are the strategy behavior, the hit role and the damage. Damage is
        /// added to the panel only when the hit role is in camp 0, and the false flag marks it as
        /// damage rather than healing.
        /// </summary>
        void OnStrategyHurt(params object[] args)
        {
            var sb = (BattleBehavior)args[0];
            var target = (BattleRole)args[1];
            var hurt = (int)args[2];

            if (target.Camp == 0)
            {
                myLoong.AddValue(sb.id, hurt, false);
            }
        }
        /// <summary>
        /// The heal counterpart of OnStrategyHurt. It adds the amount under the effect's behavior
        /// id with the heal flag set.
        /// </summary>
        public void OnStrategyHeal(Effect effect, int heal)
        {
            myLoong.AddValue(effect.behavior.id, heal, true);
        }


        /// <summary>
        /// Arguments are the strategy's index in the caster's Infos, the camp (0 for attacker,
        /// otherwise defender) and the target point. Only main strategies call OnStrategySkillCast
        /// here. For camp 0 the call waits for the full-screen effect; for the other camp it
        /// happens at once.
        /// </summary>
        void _OnThirtySixCast(params object[] args)
        {
            int camp = (int)args[1];
            var caster = camp == 0 ? m_BattleManager.Battle.attackerStratagemsCaster : m_BattleManager.Battle.defenserStratagemsCaster;
            var infoStrategy = camp == 0 ? m_BattleManager.Battle.attackerStratagemsCaster.Infos[(int)args[0]] : m_BattleManager.Battle.defenserStratagemsCaster.Infos[(int)args[0]];
            var mconfig = ConfigManager.Instance.GetConfigFromDic<MagicDragonSkillConfig>(infoStrategy.behaviorid);


            if (camp == 0)
            {
                // Points the damage panel at this strategy before any hits arrive, so the values
                // it collects belong to the current cast.
                myLoong.Init(infoStrategy.behavior.id, mconfig);
            }

            var point = (Vector2d)args[2];
            if (infoStrategy.isMain)
            {
                if (camp == 0)
                {
                    // Passes the cast as a callback. OnLoongSuperSkiil runs it 1.5 s into the
                    // effect, or at once when no effect is shown.
                    OnLoongSuperSkiil(mconfig, ConfigManager.Instance.GetConfigFromDic<MagicDragonConfig>(caster.Caster.Data.sid),
                         () =>
                         {
                             m_BattleManager.OnStrategySkillCast(point, camp);
                         }
                    );
                }
                else
                {
                    m_BattleManager.OnStrategySkillCast(point, camp);
                }
            }
        }
        /// <summary>
        /// Called every frame from OnUpdate. From an alpha of 1 it takes about 20 frames at 0.05
        /// per frame to reach 0, after which the flag turns off.
        /// </summary>
        void updateLoongAlpha()
        {
            if (loongMaterial != null && updateAlpha)
            {
                var color = loongMaterial.GetColor("_TintColor");
                float alpha = color.a;
                alpha -= 0.05f;
                color.a = alpha;
                loongMaterial.SetColor("_TintColor", color);
                if (alpha <= 0)
                {
                    updateAlpha = false;
                }
            }
        }

        /// <summary>
        /// Parents the effect next to the battle page window, zeroes its offsets so it stretches
        /// over the parent, then fills in the skill icon and both name labels.
        /// </summary>
        void LoongUISet(MagicDragonSkillConfig config)
        {
            loongSkill.transform.SetParent(ShowWindowManager.Instance.FindWindow(Def.eWindowType.TS_BattlePage).transform.parent);
            loongSkill.transform.localScale = Vector3.one;
            var rect = loongSkill.GetComponent<RectTransform>();
            rect.offsetMax = Vector2.zero;
            rect.offsetMin = Vector2.zero;

            loongSkill.transform.Find("loongskill_test/skillItem/icon").GetComponent<AorRawImage>().LoadImage(config.SkillIconPath);
            loongSkill.transform.Find("loongskill_test/bg1/text2").GetComponent<Text>().text = config.SkillName;
            loongSkill.transform.Find("loongskill_test/bg1/text1").GetComponent<Text>().text = config.SkillName;
        }

        /// <summary>
        /// Runs the effect timeline on this controller's coroutines, measured in scaled time. At 0
        /// s it plays the audio (if the id is nonzero) and the model animation, and hides the info
        /// effects and magic effect. The fade starts at 1 s, the cast callback runs at 1.5 s, and
        /// at 2 s everything is restored. ReSet, OnRefresh and OnDestroy stop all coroutines, which
        /// cancels any steps still pending.
        /// </summary>
        void LoongSkillHandler(ThirtySixStrategiesView thisTime, Action call, MagicDragonSkillConfig config, CanvasGroup hps, long audio)
        {
            StartCoroutine(WaitingFor(1f, () => { updateAlpha = true; }));
            if (audio != 0)
            { 
                GameAudioManager.Inst.PlayAudioByID(audio);
            }

            // The model may use either animation system, so both the legacy Animation and the
            // Animator are tried with the same clip name.
            var skillAnimation = loongSkill.transform.Find("model").GetComponentInChildren<Animation>();
            if (skillAnimation != null)
            {
                skillAnimation.Play(config.modelAnim);
            }
            var animator = loongSkill.transform.Find("model").GetComponentInChildren<Animator>();
            if (animator != null)
            {
                animator.Play(config.modelAnim);
            }

            m_BattleInfoUIComponent.EffectActive(false, false);
            ShowWindowManager.Instance.FindWindow(Def.eWindowType.TS_BattlePage).GetComponent<BattleController>().magicEffect.SetActive(false);
            thisTime.fullEffect.SetActive(false);
            // Marks the card as casting until the 2 s step clears it.
            thisTime.isCasting = true;
            StartCoroutine(WaitingFor(1.5f, () =>
            {
                if (call != null)
                    call();
            }));

            StartCoroutine(WaitingFor(2f, () =>
            {
                // Restores the floating HP layer that OnLoongSuperSkiil hid, and releases
                // BattleManager.LoongIsSkilling.
                hps.alpha = 1;
                m_BattleManager.LoongIsSkilling = false;
                m_BattleInfoUIComponent.EffectActive(true, false);
                if (loongSkill != null)
                {
                    loongSkill.gameObject.SetActive(false);
                }
                ShowWindowManager.Instance.FindWindow(Def.eWindowType.TS_BattlePage).GetComponent<BattleController>().magicEffect.SetActive(true);
                thisTime.isCasting = false;
            }));
        }
        /// <summary>
        /// Shows the effect only when this skill has a card and config.canUiShow is set; otherwise
        /// call runs right away. The first use loads the UI effect and then the model, one inside
        /// the other's callback, before LoongSkillHandler starts. Later uses reactivate the cached
        /// objects instead. In both cases the floating layer's CanvasGroup alpha is set to 0 to
        /// hide the HP overlay.
        /// </summary>
        public void OnLoongSuperSkiil(MagicDragonSkillConfig config, MagicDragonConfig lconfig, Action call = null)
        {
            ThirtySixStrategiesView thisTime = null;
            if (LoongSkills.TryGetValue(config.id, out thisTime) && config.canUiShow)
            {
                // Set before the async loads start, and cleared by LoongSkillHandler's 2 s step.
                m_BattleManager.LoongIsSkilling = true;
                var  hps = GameObject.Find("__AorUISystem").GetComponent<HonorFore.GUI.AorUI.AorUIManager>().FloatingLayerT.GetComponent<CanvasGroup>();
                if (loongSkill == null)
                {
                    m_BattleManager.CreateEffectObj(config.uiEffect, (obj) =>
                    {

                        loongSkill = obj;
                        m_BattleManager.CreateEffectObj(config.modelPath, (loong) =>
                        {
                            hps.alpha = 0;
                            loong.transform.SetParent(loongSkill.transform.Find("model"));
                            // Moves the model onto the UI layer so it renders with the UI.
                            loong.transform.SetLayer(LayerMask.NameToLayer("UI"));
                            loong.transform.localPosition = config.GetPosition();
                            // Quaternion.EulerRotation takes radians, so the config's rotation
                            // values are used as radians.
                            loong.transform.localRotation = Quaternion.EulerRotation(config.GetRotate());
                            loong.transform.localScale = config.GetScale();
                            // Renderer.material returns this renderer's own material instance, so
                            // the tint fade affects only this model.
                            loongMaterial = loong.GetComponentInChildren<Renderer>().material;

                            LoongUISet(config);

                            LoongSkillHandler(thisTime, call, config ,hps, lconfig.fireAudio);
                            
                        });
                    });
                }
                else
                {
                    loongSkill.SetActive(true);
                    thisTime.fullEffect.SetActive(false);
                    thisTime.isCasting = true;
                    hps.alpha = 0;
                    // The previous fade left the alpha at 0 or below, so it is set back to 1
                    // before the effect is shown again.
                    var color = loongMaterial.GetColor("_TintColor");
                    color.a = 1f;
                    loongMaterial.SetColor("_TintColor", color);

                    LoongSkillHandler(thisTime, call, config , hps,lconfig.fireAudio);
                    
                }
            }
            else
            {
                if (call != null)
                    call();
            }
        }
        /// <summary>
        /// Picks the lower Z limit for the camera center. Battles with no chief and fewer than two
        /// defender groups use Z_mins[1]; all others index Z_mins by BattleIndex.
        /// </summary>
        float ZValue(SLGBattle battle)
        {
            if (battle.DefenserChiefs.Count < 2 && battle.isNoChief)
                return Z_mins[1];

            return Z_mins[battle.BattleIndex];
        }
        /// <summary>
        /// Screen position from the previous drag event, or null between drags. resetTouch clears
        /// it.
        /// </summary>
        Vector2? starPos = null;
        float? xMinLimit;
        bool isSpring = false;
        float ScreenWidth, ScreenHeight;

        /// <summary>
        /// Ignored while the camera is locked or more than one finger is down. Each event moves the
        /// camera center by the change since the last event, clamped by GetLimit, and also turns
        /// off BattleManager's own camera updates and any glide still running.
        /// </summary>
        void OnDarg(BaseEventData data)
        {
            if (!m_BattleManager.canMoveCamera || Input.touchCount > 1) return;
            isSpring = false;
            var _eventPosition = data as PointerEventData;

            if (starPos != null)
            {
                m_BattleManager.isUpdateCameraSelf = false;
                // Kept as the last step so that OnEndDarg can start a glide in its direction.
                LastChange = MoveVector(_eventPosition.position - (Vector2)starPos);
                var c = m_BattleManager.battleViewCenter.transform.localPosition + LastChange;
                m_BattleManager.battleViewCenter.transform.localPosition = GetLimit(c, X_max, X_min, Z_max, ZValue(m_BattleManager.Battle));
            }
            starPos = _eventPosition.position;
        }

        /// <summary>
        /// Ends the drag. If a drag was in progress and its last step was nonzero, a glide starts
        /// in that direction, scaled to length 0.1, and OnUpdate slows it down.
        /// </summary>
        void OnEndDarg(BaseEventData data)
        {
            if (!m_BattleManager.canMoveCamera || Input.touchCount > 1)
            {
                resetTouch();
                return;
            }
            if (resetTouch() && LastChange != Vector3.zero)
            {
                LastChange = LastChange.normalized * 0.1f;
                isSpring = true;
                springMin = 1f;
            }
        }

        /// <summary>
        /// Returns whether a drag was in progress, clearing its start point. clearSpring also stops
        /// any glide and forgets the last step; pinch uses this.
        /// </summary>
        bool resetTouch(bool clearSpring = false)
        {
            if (clearSpring)
            {
                isSpring = false;
                LastChange = Vector3.zero;
            }
            if (starPos != null)
            {
                starPos = null;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Shrinks the camera-center bounds as the field of view widens. scale is tan(fov/2)
        /// divided by 0.36397. Each bound then keeps 70% of its value and takes 30% of value/scale.
        /// Example: scale 2 and bound 12 give 12/2*0.3 + 12*0.7 = 10.2. Only x and z are clamped; y
        /// passes through unchanged.
        /// </summary>
        Vector3 GetLimit(Vector3 v3, float xmax, float xmin, float zmax, float zmin)
        {
           // fieldOfView / 360 * PI is half the field of view converted to radians.
           var scale = (float)System.Math.Tan(m_BattleManager.battleCamera.fieldOfView / 360 * System.Math.PI) / 0.36397f;
            xmax = setfloat(xmax , scale);
            xmin = setfloat(xmin, scale);
            zmax = setfloat(zmax, scale);
            zmin = setfloat(zmin, scale);

            return new Vector3(Mathf.Clamp(v3.x, xmin, xmax), v3.y, Mathf.Clamp(v3.z, zmin, zmax) );
        }
        
        float per = 0.3f;

        float setfloat(float a, float scale)
        {
            return a / scale * per + a * (1 - per);
        }

        /// <summary>
        /// Maps screen movement onto the ground plane: screen y moves world -x and screen x moves
        /// world z, at 0.02 units per pixel. A 100 px drag to the right gives (0, 0, 2).
        /// </summary>
        Vector3 MoveVector(Vector2 moved)
        {
            return new Vector3(-moved.y, 0, moved.x) * 0.02f;
        }

        /// <summary>
        /// Defaults only. OnStart overwrites all five values from config 108.
        /// </summary>
        private float X_max = 12, X_min = -3, Z_max = 55;
        private float[] Z_mins = new float[] { -10f, -55f };
        private Vector3 LastChange = Vector3.zero;
        /// <summary>
        /// Divisor for the glide step. Each frame the center moves by LastChange / springMin, then
        /// springMin grows by 0.2, and the glide stops once springMin passes 10, after about 46
        /// frames.
        /// </summary>
        private float springMin = 1f;
        private readonly float springMax = 10f;
        private readonly float springSpeed = 0.2f;

        public bool isVisibleOn3dCamera(Vector3 pos, Camera camera3d)
        {
            // Viewport coordinates lie in 0..1 inside the view. The edges are excluded, and for
            // perspective cameras z must be positive.
            pos = camera3d.WorldToViewportPoint(pos);
            bool isVisible = (camera3d.orthographic || pos.z > 0) && (pos.x > 0 && pos.x < 1 && pos.y > 0 && pos.y < 1);//过滤摄像机背后和摄像机外的3dUI

            return isVisible;
        }
        /// <summary>
        /// Frame order matters. The fade runs even without a battle. Everything after that needs
        /// Battle, and zoom input is skipped while BattleManager is animating the field of view or
        /// forbids changing it. After every one-degree change the center is clamped again, because
        /// GetLimit's bounds depend on the field of view.
        /// </summary>
        protected override void OnUpdate()
        {
            base.OnUpdate();
            updateLoongAlpha();

            if (m_BattleManager.Battle == null) return;

            if (m_BattleManager.paManager != null)
            {
                m_BattleManager.paManager.Update();
            }

            CountDown();

            if (isSpring) {
               var  speed = LastChange / springMin;
                m_BattleManager.battleViewCenter.transform.localPosition = GetLimit(m_BattleManager.battleViewCenter.transform.localPosition + speed,
                    X_max, X_min, Z_max, ZValue(m_BattleManager.Battle));
                springMin += springSpeed;
                if (springMin > springMax)
                {
                    isSpring = false;
                }
            }
            // Shows camp 0's magic value every frame.
            MagicValue.text = m_BattleManager.Battle.GetMagicValue(0) + "";
            hpmanager.ChangeHpUiPosition();
            if (m_BattleManager.isUpdatefieldOfView || !m_BattleManager.isCanChangefieldOfView)
                return;

            // Scrolling down widens the view by one degree, up to maxFil. Scrolling up narrows it,
            // down to minFil.
            if (Input.GetAxis("Mouse ScrollWheel") < 0)
            {
                if (m_BattleManager.battleCamera.fieldOfView < m_BattleManager.maxFil)
                {
                    m_BattleManager.battleCamera.fieldOfView += 1;
                    m_BattleManager.battleViewCenter.transform.localPosition = GetLimit(m_BattleManager.battleViewCenter.transform.localPosition,
                        X_max, X_min, Z_max, ZValue(m_BattleManager.Battle));
                }
            }
            if (Input.GetAxis("Mouse ScrollWheel") > 0)
            {
                if (m_BattleManager.battleCamera.fieldOfView > m_BattleManager.minFil)
                {
                    m_BattleManager.battleCamera.fieldOfView -= 1;
                    m_BattleManager.battleViewCenter.transform.localPosition = GetLimit(m_BattleManager.battleViewCenter.transform.localPosition,
                        X_max, X_min, Z_max, ZValue(m_BattleManager.Battle));
                }
            }

            // A second finger cancels any drag and glide. The pinch then zooms by one degree per
            // frame in which either finger moved.
            if (Input.touchCount > 1)
            {
                resetTouch(true);
                if (Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(1).phase == TouchPhase.Moved)
                {
                    var tempPos1 = Input.GetTouch(0).position;
                    var tempPos2 = Input.GetTouch(1).position;

                    if (isEnlarge(_oldPos1, _oldPos2, tempPos1, tempPos2))
                    {
                        //放大手势
                        if (m_BattleManager.battleCamera.fieldOfView > m_BattleManager.minFil)
                        {
                            m_BattleManager.battleCamera.fieldOfView -= 1;
                            m_BattleManager.battleViewCenter.transform.localPosition = GetLimit(m_BattleManager.battleViewCenter.transform.localPosition,
                                X_max, X_min, Z_max, ZValue(m_BattleManager.Battle));
                        }
                    }
                    else
                    {
                        //缩小
                        if (m_BattleManager.battleCamera.fieldOfView < m_BattleManager.maxFil)
                        {
                            m_BattleManager.battleCamera.fieldOfView += 1;
                            m_BattleManager.battleViewCenter.transform.localPosition = GetLimit(m_BattleManager.battleViewCenter.transform.localPosition,
                                X_max, X_min, Z_max, ZValue(m_BattleManager.Battle));
                        }
                    }

                    _oldPos1 = tempPos1;
                    _oldPos2 = tempPos2;
                }
            }
        }


        /// <summary>
        /// Compares the distance between the two fingers before and after. A growing distance means
        /// zoom in; an equal distance counts as zoom out. Example: 100 px apart before and 120
        /// after returns true, so the field of view drops by 1.
        /// </summary>
        protected bool isEnlarge(Vector2 oP1, Vector2 oP2, Vector2 nP1, Vector2 nP2)
        {

            float leng1 = Mathf.Sqrt((oP1.x - oP2.x) * (oP1.x - oP2.x) + (oP1.y - oP2.y) * (oP1.y - oP2.y));
            float leng2 = Mathf.Sqrt((nP1.x - nP2.x) * (nP1.x - nP2.x) + (nP1.y - nP2.y) * (nP1.y - nP2.y));
            if (leng1 < leng2)
            {
                //放大手势
                return true;
            }
            else
            {
                //缩小
                return false;
            }
        }
       /// <summary>
       /// Starts the right-top button column and the bottom panel tweens together. The card tweens
       /// start only after the bottom panel's 0.12 s tween completes.
       /// </summary>
       public void DoAllTween(bool isIn=true) {
            leftDownTween(isIn);
            middleDoTween(isIn, () => {
                DoCardTween(isIn);
            });
        }
        float middleRealY = 202;
        float middlePosY;
        float leftRealY = 44;
        float leftPosY = -200;
        private float cardCf = 0.1f;

        /// <summary>
        /// Moves the bottom panel to middleRealY when showing and to middlePosY when hiding, with
        /// an OutBack ease.
        /// </summary>
        void middleDoTween(bool isIn,Action action=null)
        {
            mMoveDownNode.transform.DOLocalMoveY( isIn?middleRealY:middlePosY, 0.12f).SetEase(Ease.OutBack).OnComplete(()=> {
                if (action != null) action();
            });
        }
        /// <summary>
        /// Despite its name, this moves the right-top button column: to y 44 when showing and y
        /// -200 when hiding, over 0.15 s.
        /// </summary>
        void leftDownTween(bool isIn) {
                mRightUpBtnS.transform.DOLocalMoveY(isIn?leftRealY:leftPosY, 0.15f).SetEase(Ease.InOutExpo);
        }
        /// <summary>
        /// Cascades the cards from right to left. The last child starts at once and child i waits
        /// 0.1 * (count - 1 - i) s. With 4 cards the delays are 0.3, 0.2, 0.1 and 0.
        /// </summary>
        void DoCardTween(bool isIn) {
            
            var count = m_StrategyGrid.childCount;
            for (int i = 0; i < count; i++)
            {
                var trans = m_StrategyGrid.GetChild(i).GetComponent<ThirtySixStrategiesView>();
                if (i == count - 1)
                {
                    trans.DoTween(isIn);
                }
                else
                {
                    StartCoroutine(WaitingFor(cardCf * (count - 1 - i), () =>
                    {
                        trans.DoTween(isIn);
                    }));
                }
            }
        }

        /// <summary>
        /// WaitForSeconds runs on scaled time, so at timeScale 2 every delay scheduled through here
        /// passes in half the real time.
        /// </summary>
        IEnumerator WaitingFor(float time, Action action)
        {
            yield return new WaitForSeconds(time);
            action();
        }

        public void ShowHp(bool active)
        {
            hpmanager.gameObject.SetActive(active);
        }
        /// <summary>
        /// isRefresh makes InitView keep the existing cards. hadTimeLess1Min makes HideStar run
        /// only once per battle.
        /// </summary>
        bool isRefresh;
        bool hadTimeLess1Min;
        /// <summary>
        /// isRefresh must be set before OnStart, because InitView reads it and clears it. Stopping
        /// coroutines afterwards cancels pending delayed steps. Forcing isOpened to true means
        /// tween2 will not schedule OnTelescopic.
        /// </summary>
        public void OnRefresh()
        {
            isRefresh = true;
            OnStart();
            StopAllCoroutines();
            m_BattleInfoUIComponent.OnRefresh();
            isOpened = true;
        }


        /// <summary>
        /// Esc does nothing during teaching before the novice guide ends, or while the pause view
        /// is open during a guide. Otherwise it pauses only a playing, non-report battle with no
        /// GameBackWindow open.
        /// </summary>
        void OnEscClicked(params object[] args)
        {
            if (Main.Inst.IsShowTeach && !TriggerGuideModel.Instance.IsNoviceEnd) return;
            if (_pauseViewRoot != null && _pauseViewRoot.gameObject.activeSelf && TriggerGuideModel.Instance.IsInGuide) return;
            if (mIsPlay && m_BattleManager.Battle.battleType != EBattleType.BattleReport && !ShowWindowManager.Instance.IsWindowExist(Def.eWindowType.GameBackWindow))
            {
                OnGamePause();
            }
        }

        /// <summary>
        /// 加载初始化数据
        /// </summary>
        private void InitView()
        {
            
            // Clears the old HP bars and loads a fresh bar for each defender chief in group 0 and
            // for each attacker chief; scene props get none. The last Init argument is 1 for
            // defenders and 0 for attackers.
            hpmanager.SetOffset(65, 25);
            UIUtils.ClearChildren(hpmanager.transform);
            for (int i = 0; i < m_BattleManager.Battle.DefenserChiefs[0].Count; i++)
            {
                RoleView roleView = m_BattleManager.GetRoleView(m_BattleManager.Battle.DefenserChiefs[0][i]);
                // Declared inside the loop, so each async callback captures its own role.
                var role = m_BattleManager.Battle.DefenserChiefs[0][i];
                if (role.Data.battleRoleType != EBattleRoleType.SceneProp)
                {
                    ResourceTool.CreatObj("CommRes/subs/BattleRolePropUpdateUI", (obj) =>
                    {
                        if (null == obj)
                        {
                            return;
                        }

                        // Unity's == reports a destroyed object as null. A bar that finishes
                        // loading after this window is gone is destroyed instead of being
                        // parented.
                        if (this == null)
                        {
                            Destroy(obj);
                            return;
                        }
                        obj.transform.SetParent(hpmanager.transform, false);
                        obj.GetComponent<BattleRolePropUpdateUI>().Init(m_BattleManager.GetPhalanxViews(role), 1);
                    });
                }
            }


            List<BattleRole> cList = m_BattleManager.Battle.AttackerChiefs;
            for (int i = 0; i < cList.Count; i++)
            {
                var data = cList[i];
                ResourceTool.CreatObj("CommRes/subs/BattleRolePropUpdateUI", (obj) =>
                {
                    if (null == obj)
                    {
                        return;
                    }

                    if (this == null)
                    {
                        Destroy(obj);
                        return;
                    }
                    obj.transform.SetParent(hpmanager.transform, false);
                    obj.GetComponent<BattleRolePropUpdateUI>().Init(m_BattleManager.GetPhalanxViews(data), 0);
                });
            }

            // Starting value for the countdown before CountDown takes over.
            m_CountDownTime = (int)ConfigManager.Instance.GetConfigFromDic<LevelConfig>(m_BattleManager.CurrentLevelSid).time + 3;
            mCountDown.text = TimeUtils.GetTimeDesc(m_CountDownTime, 2);


            // Cards are built only on a first init. A refresh just shows the UI again and clears
            // the flag.
            if ( !isRefresh) {
                UIUtils.ClearChildren(m_StrategyGrid);
                
                GameObject _strategyPrefab = mMoveDownNode.Find("LeftDown/prefab").gameObject;
                var len = m_BattleManager.Battle.attackerStratagemsCaster.Infos.Length;
                LoongSkills.Clear();

                // One card per attacker strategy, named by its index and registered under its
                // behaviorid. Dictionary.Add throws if two strategies share a behaviorid.
                for (int i = 0; i < len; i++)
                {
                    var temp_GameObject_equipped_StrategyCard = UIUtils.AddChild(_strategyPrefab, m_StrategyGrid);
                    temp_GameObject_equipped_StrategyCard.name = i.ToString();
                    temp_GameObject_equipped_StrategyCard.AddComponent<ThirtySixStrategiesView>().InitView(m_BattleManager.Battle.attackerStratagemsCaster.Infos[i].behaviorid, i);
                    LoongSkills.Add((long)m_BattleManager.Battle.attackerStratagemsCaster.Infos[i].behaviorid, temp_GameObject_equipped_StrategyCard.GetComponent<ThirtySixStrategiesView>());
                }
                skillBg.gameObject.SetActive(len > 0);
                magicTrans.gameObject.SetActive(len > 0);
                if (len > 0)
                    skillBg.sizeDelta = new Vector2(320 + (len - 1) * 90, skillBg.sizeDelta.y);
                // The grid lays the cards out for one frame. WaitforFram then turns it off and
                // bends the cards into a fan.
                m_StrategyGrid.GetComponent<GridLayoutGroup>().enabled = true;
                StartCoroutine(WaitforFram());
            }
            else
            {
                OnAppearUI();
                isRefresh = false;
            }
        }
        /// <summary>
        /// Waits one frame so that the layout group has placed the children. Disabling the group
        /// then keeps the manual positions from being overwritten.
        /// </summary>
        IEnumerator WaitforFram() {
            yield return 0;
            m_StrategyGrid.GetComponent<GridLayoutGroup>().enabled = false;
            var center = m_Content.Find("MoveDownAnchorNode/MoveDownNode/LeftDown/center");

            for (int i = 0; i < m_StrategyGrid.childCount; i++)
            {
                SetTrans(m_StrategyGrid.GetChild(i), center, m_StrategyGrid.childCount);
            }
        }
        /// <summary>
        /// Fans a card by its horizontal distance xOff from the center node. It turns -8 degrees
        /// per 160 units of distance. The 0.0 factor keeps the scale at 1. Its stored real position
        /// sits |xOff|/160*16 + 150 lower. Example: xOff 160 gives -8 degrees and a drop of 166.
        /// </summary>
        public void SetTrans(Transform node, Transform center, int maxCount)
        {
            float xOff = node.localPosition.x + m_StrategyGrid.localPosition.x - center.localPosition.x;

            node.localScale =  Vector3.one * (1 - 0.0f * Mathf.Abs(xOff / 160));
            node.localRotation = Quaternion.Euler(0, 0, -xOff / 160 * 8);
            node.GetComponent<ThirtySixStrategiesView>().SetRealPosition(node.localPosition - new Vector3(0, Mathf.Abs(xOff / 160) * 16 + 150, 0));
            // Applied after the real position is stored, so the card's current spot and its stored
            // real position differ.
            node.localPosition -= ThirtySixStrategiesView.yOffset;
        }
        /// <summary>
        /// 倒计时
        /// </summary>
        private void CountDown()
        {
            if (m_BattleManager.Pause || !m_BattleManager.IsPlaying || m_BattleManager.Battle == null) return;

            // Ignores the first 90 frames and counts 30 frames per second. Frame 1890 gives 1800
            // counted frames, which is 60 s, so 120 remains.
            var countedFrames = Math.Max(m_BattleManager.Battle.Frame - 90, 0);
            long elapsedSeconds = (long)(countedFrames * (1.0 / 30));
            int minutes = (int)(elapsedSeconds / 60L % 60L);
            int seconds = (int)(elapsedSeconds % 60L);

            m_CountDownTime = 180 - minutes * 60 - seconds;
            AppMain.Instance.GlobalEvent.DispatchEvent(eName.BattleSurplusTime, m_CountDownTime);
            // The first time 120 or less remains, HideStar runs once.
            if (m_CountDownTime <= 120 && !hadTimeLess1Min)
            {
                m_BattleInfoUIComponent.HideStar();
                hadTimeLess1Min = true;
             }
            mCountDown.text = TimeUtils.GetTimeDesc(m_CountDownTime, 2);// 2是mm:ss的格式
        }
        /// <summary>
        /// Hides the battle UI back to the pre-battle state. Stopping coroutines also cancels
        /// pending effect steps and card delays.
        /// </summary>
        public void ReSet()
        {
            DoAllTween(false);
            if (myLoong != null)
            {
                myLoong.gameObject.SetActive(false);
            }
            mCountDown.gameObject.SetActive(false);
            m_BattleInfoUIComponent.Reset();
            hpmanager.gameObject.SetActive(false);
            StopAllCoroutines();
        }
       
        /// <summary>
        /// Entry sequence in scaled time: the UI slides in at 0.3 s, the countdown appears at 1.7
        /// s, and the info bar's ShowStart runs at 2.2 s.
        /// </summary>
        public void ShowBlood()
        {
            m_BattleInfoUIComponent.TweenOnStart();
            StartCoroutine(WaitingFor(1.7f, ShowTime));
            StartCoroutine(WaitingFor(2.2f, tween1));
            StartCoroutine(WaitingFor(0.3f, tween2));
           
        }
       
        void ShowTime() {

            if (mCountDown != null)
            {
                mCountDown.gameObject.SetActive(true);
            }
        }
        void tween1()
        {
           m_BattleInfoUIComponent.ShowStart();
          
        }
        void tween2()
        {
            DoAllTween(true);
            // When the column is collapsed, it is expanded 0.3 s after the slide-in starts.
            if (!isOpened) {
                StartCoroutine(WaitingFor(0.3f, OnTelescopic));
            }
        }


        /// <summary>
        /// args[0] picks a defender chief group. HP bars are added for that group's non-prop chiefs
        /// on top of the existing bars, following the same pattern as InitView.
        /// </summary>
        void BattleRoundEnd(params object[] args)
        {
            var campIndex = (int)args[0];
            for (int i = 0; i < m_BattleManager.Battle.DefenserChiefs[campIndex].Count; i++)
            {
                RoleView roleView = m_BattleManager.GetRoleView(m_BattleManager.Battle.DefenserChiefs[campIndex][i]);
                var role = m_BattleManager.Battle.DefenserChiefs[campIndex][i];
                if (role.Data.battleRoleType != EBattleRoleType.SceneProp)
                {
                    ResourceTool.CreatObj("CommRes/subs/BattleRolePropUpdateUI", (obj) =>
                    {
                        if (null == obj)
                        {
                            return;
                        }

                        if (this == null)
                        {
                            Destroy(obj);
                            return;
                        }
                        obj.transform.SetParent(hpmanager.transform, false);
                        obj.GetComponent<BattleRolePropUpdateUI>().Init(m_BattleManager.GetPhalanxViews(role), 1);
                    });

                }
            }
        }

        public void OnHideUI(params object[] args)
        {
            m_Content.gameObject.SetActive(false);
        }

        public void OnAppearUI(params object[] args)
        {
            // Once BattleManager reports the battle as ended, the content stays hidden.
            if (m_BattleManager.IsEnd) return;
            m_Content.gameObject.SetActive(true);
        }

        public void RemoveEvent()
        {
            // Called after the end-of-battle flow has been handed off.
            m_BattleManager.Battle.Scene.RemoveEvent(EBattleEvent.BattleEnd, BattleEnd);
        }
        /// <summary>
        /// True only for Common battles.
        /// </summary>
        bool LoseNoNetType(EBattleType type)
        {
            if (type == EBattleType.Common)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Battle reports leave the regular flow. Two seconds later, the report flag is set and map
        /// data is imported. The callback then sets the nickname and level, reports load progress
        /// at 30 and 50, focuses the map view and moves the guide to step 4.
        /// </summary>
        void BattleEnd(params object[] args)
        {
            if (m_BattleManager.Battle.battleType == EBattleType.BattleReport)
            {
                TimerManager.AddTimer(2, () =>
                {
                    SGGame.isBattleReport = true;
                    MapModel.Instance.ImportMapAreaData(() =>
                    {
                        m_BattleInfoUIComponent.EffectActive(false, false);
                        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.SetLoadingCompletePercent, 30);
                        PlayerModel.Inst.Nickname = Lang.get("LoginController_1");
                        PlayerModel.Inst.Lv = 1;
                        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.SetLoadingCompletePercent, 50);
                        FunctionGuide.Instance.GuideMapView_Pos(501,498,() =>
                            {
                                PlayerModel.Inst.guideStep = 4L;
                                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.GuideViewCheckExcute);
                            },MapJumpType.JustShowSelect);
                    });

                },true,false);
                return;
            }

            //统计
            Dictionary<long, bool> myRoleAliveDic = new Dictionary<long, bool>();
            // Records each attacker with a nonzero uid: alive ones first, then dead ones. A uid
            // may appear only once, because Dictionary.Add throws on a repeat.
            for (int i = 0; i < m_BattleManager.Battle.Attackers.Count; i++)
            {
                if (m_BattleManager.Battle.Attackers[i].Data.uid != 0 && m_BattleManager.Battle.Attackers[i].Data[ERoleProperty.Hp] > 0)
                {
                    myRoleAliveDic.Add(m_BattleManager.Battle.Attackers[i].Data.uid, true);
                }
            }

            for (int i = 0; i < m_BattleManager.Battle.Attackers.Count; i++)
            {
                if (m_BattleManager.Battle.Attackers[i].Data.uid != 0 && m_BattleManager.Battle.Attackers[i].Data[ERoleProperty.Hp] <= 0)
                {
                    myRoleAliveDic.Add(m_BattleManager.Battle.Attackers[i].Data.uid, false);
                }
            } 

            // The result goes to the server only for a live battle: not a report, no debug command
            // and not a replay. Otherwise the back window shows after 1.5 s, with victory meaning
            // camp 0 won.
            if (!SGGame.isBattleReport && SGGame.battleDebugCmd == null && !m_BattleManager.IsBack)
            {
                TestDebug();

                ByteBuffer cmd = m_BattleManager.Battle.GetCMD();
                GameNetBase.getNet<FightNet>().FightResult(m_BattleManager.Battle.VictorCamp, cmd,
                    "1.1", (object msg) =>
                    {
                        var arrInfo = msg as HonorCore.Net.Erl.ErlArray;
                        if (arrInfo != null)
                        {
                            // The reply's first element is parsed as an integer result code.
                            result = StringUtils.Str2Int(arrInfo.Value[0].GetValueString());
                        }
                        else
                        {
                            HonorCore.Log.Error("Web 报错");
                        }



                        if (result.Equals(0) && TriggerGuideModel.Instance.IsGuidingById(109))
                        {
                            GameNetBase.getNet<GuideNet>().SetStep(111);
                        }

                        m_Content.gameObject.SetActive(false);

                        // Skipped battles go to GameOver at once. Played-out ones wait 1.3 s
                        // first.
                        if (m_BattleManager.IsPass)
                        {
                            GameOverModel.Inst.GameOver(arrInfo, myRoleAliveDic, m_BattleManager.Battle.BattleRecord, this, m_BattleManager.Battle.attackerStratagemsCaster.Caster.Data.sid, m_BattleManager.winStory, m_BattleManager.loseStory);
                        }
                        else
                        {
                            StartCoroutine(WaitingFor(1.3f, () =>
                            {
                                GameOverModel.Inst.GameOver(arrInfo, myRoleAliveDic, m_BattleManager.Battle.BattleRecord, this, m_BattleManager.Battle.attackerStratagemsCaster.Caster.Data.sid, m_BattleManager.winStory, m_BattleManager.loseStory);
                            })); 
                        }
                        RemoveEvent();
                    });
            }
            else
            {
                m_Content.gameObject.SetActive(false);
                StartCoroutine(WaitingFor(1.5f, () => {
                    GameOverModel.Inst.ShowBackWindow(m_BattleManager.Battle.VictorCamp == 0, this, (obj) => {
                        RemoveEvent();
                    });
                }));
            }
        }

        /// <summary>
        /// Logs the winning side's survivors. Chiefs show remaining troop models against their
        /// total, Mejia roles are counted alive against total, and the last scene prop found is
        /// reported as the wall.
        /// </summary>
        void TestDebug()
        {
            var vData = new List<BattleRole>();
            if (m_BattleManager.Battle.VictorCamp == 1)
            {
                for (int i = 0; i < m_BattleManager.Battle.DefenserChiefs.Count; i++)
                {
                    vData.AddRange(m_BattleManager.Battle.DefenserChiefs[i]);
                }
            }
            else
            {
                vData.AddRange(m_BattleManager.Battle.AttackerChiefs);
            }

            var log = "";
            int mejiaCount = 0;
            int aliveMejiaCount = 0;
            BattleRole wallData = null;
            for (int i = 0; i < vData.Count; i++)
            {
                if (vData[i].Data.battleRoleType == EBattleRoleType.Chief)
                {
                    log += vData[i].name + " 剩余模型：" + vData[i].troopLifeCount + " / " + vData[i].mTroops.Length + "\r\n";
                }
                else if (vData[i].Data.battleRoleType == EBattleRoleType.Mejia)
                {
                    mejiaCount++;
                    if (!vData[i].CheckDeath())
                    {
                        aliveMejiaCount++;
                    }
                }
                else if (vData[i].Data.battleRoleType == EBattleRoleType.SceneProp)
                {
                    wallData = vData[i];
                }
            }
            log += "拒马 剩余模型： " + aliveMejiaCount + " / " + mejiaCount;

            if (wallData != null)
                log += "城墙 剩余模型： " + wallData.troopLifeCount + " / " + wallData.mTroops.Length;

            Debug.LogError(log);

        }
        /// <summary>
        /// Routes to OnAppearUI or OnHideUI. OnAppearUI still refuses once the battle has ended.
        /// </summary>
        public void SetActive(bool active)
        {
            if (active)
                OnAppearUI();
            else
                OnHideUI();
        }

        /// <summary>
        /// Clears mIsPlay and pauses the battle and its audio. The pause window is loaded once,
        /// parented beside this window and reused afterwards. Either way the battle UI is hidden,
        /// and InitView receives true only for Common battles that are not replays.
        /// </summary>
        private void OnGamePause()
        {
            if (mIsPlay && !m_BattleManager.Battle.IsEnd)
            {
                mIsPlay = false;
                m_BattleManager.Pause = true;
                GameAudioManager.Inst.ClearAllAudio();
                if (_pauseViewRoot == null)
                {
                    ResourceTool.CreatObj("TSUprefabs/PauseWindow/PauseWindow", (obj) =>
                    {
                        if (null == obj)
                        {
                            return;
                        }

                        if (this == null)
                        {
                            Destroy(obj);
                            return;
                        }

                        obj.transform.SetParent(transform.parent, false);
                        obj.transform.localPosition = Vector3.zero;
                        _pauseViewRoot = obj.GetComponent<PauseViewController>();
                        _pauseViewRoot.gameObject.SetActive(true);
                        SetActive(false);
                        _pauseViewRoot.InitView(m_BattleManager.Battle.battleType == EBattleType.Common && !m_BattleManager.IsBack);
                    });
                }
                else
                {
                    _pauseViewRoot.gameObject.SetActive(true);
                    SetActive(false);
                    _pauseViewRoot.InitView(m_BattleManager.Battle.battleType == EBattleType.Common && !m_BattleManager.IsBack);
                }
            }
        }

        private void OnGameSpeed()
        {
            if (!mIsPlay) return;
            if (!SGGame.isBattleReport && !FunctionModel.Instance.IsOpenBattle(FUNCTION_ID.Battle_SpeedUp, true)) return;

            // Any speed equal to minSpeed or 1 counts as slow and switches to maxSpeed; every
            // other speed switches to minSpeed. With min 1 and max 2 it alternates 1 and 2.
            if (mCurrentGameSpeed == minSpeed || mCurrentGameSpeed == 1)
            {
                ChangeGameSpeedState(maxSpeed);
            }
            else
            {
                ChangeGameSpeedState(minSpeed);
            }
        }

        /// <summary>
        /// Time.timeScale is global, so this also changes scaled-time tweens and every WaitingFor
        /// delay. The speed is saved under the player's key and restored in OnStart.
        /// </summary>
        private void ChangeGameSpeedState(float _Speed)
        {
            mCurrentGameSpeed = _Speed;
            mAccelerateBtn.transform.GetChild(0).gameObject.SetActive(_Speed == maxSpeed);
            Time.timeScale = _Speed;
            PlayerPrefs.SetFloat(PlayerModel.Inst.Uid + BATTLESPEED, _Speed);
        }

        bool _isAuto;

        /// <summary>
        /// Flips and saves the choice, then sends the command to the battle. The indicator is
        /// updated only when the battle raises BattleModeChange.
        /// </summary>
        private void OnAutoFight()
        {
            if (!mIsPlay || !m_BattleManager.Battle.IsCanManual) return;

            _isAuto = !_isAuto;
            PlayerPrefs.SetInt(PlayerModel.Inst.Uid + BATTLEAUTO, _isAuto ? 1 : 0);

            m_BattleManager.Battle.DoCmdAction(new AutoFightCmdAction(_isAuto));
        }

        /// <summary>
        /// Returns the card for a behaviorid, or null if no card exists for it.
        /// </summary>
        public ThirtySixStrategiesView GetSKillView(long sid)
        {
            if (LoongSkills.ContainsKey(sid))
            {
                return LoongSkills[sid];
            }
            return null;
        }

        /// <summary>
        /// Removes the three global handlers that OnStart added.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            Main.Inst.GlobalEvent.RemoveEvent(eName.RefreshBattleRoleUI, BattleRoundEnd);
            Main.Inst.GlobalEvent.RemoveEvent(eName.OnTickOut, OnTickOut);
            Main.Inst.GlobalEvent.RemoveEvent(eName.OnConnectOut, OnTickOut);
            StopAllCoroutines();
        }

        /// <summary>
        /// Used for both kick and disconnect events. It pauses the battle, hides any active
        /// strategy effect and turns off the info bar effects.
        /// </summary>
        void OnTickOut(params object[] args)
        {
            m_BattleManager.Pause = true;
            if (loongSkill != null && loongSkill.activeSelf)
                loongSkill.SetActive(false);
            m_BattleInfoUIComponent.EffectActive(false,true);
        }
    }
}
