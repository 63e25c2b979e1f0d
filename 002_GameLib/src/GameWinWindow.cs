/*
 * Shows the victory screen after a battle. OnStart reads five start arguments: the result tuple,
 * the player's role ids, a dragon id, per-role battle records and a battle controller. It may
 * close at once, or pass the result through _InitiView, which parses PVE rewards and then calls
 * _ShowWin to rate stars, wire the buttons and fill the panels in ShowWinData. Pop-in animations
 * and sounds are staggered through TimerManager and DOTween, and OnDestroy stops those sounds. Its
 * buttons replay the battle, open a statistics window, or leave through _OnCloseWindow, which
 * picks the next screen from flags on shared models.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using HonorCore.Net;
using HonorFore.GUI.AorUI.layout;
using HonorCore.Net.Erl;
using System.Collections.Generic;
using BattleSystem;
using static BattleSystem.SLGBattle;
using HonorFore.App;
using HonorCore.Config;
using HonorCore.Time;
using DG.Tweening;
using System.Linq;
using HonorFore.Asset;

namespace GameLib
{
    class GameWinWindow : AorWindowBase
    {
        public GameObject commonItem;
        public GameObject roleItem;
        public GameObject effect;

        private readonly Vector2 PlayBackBtnRootAnchorPosition = new Vector2(150, 80);

        /// <summary>
        /// Starts at one and is raised by _ShowWin for each condition met, so it ends between 1 and
        /// 3; OnDestroy also uses it to count the star sound timers it cancels.
        /// </summary>
        private int _starCount = 1;
        AorWindowBase _aorWindowBase;

        /// <summary>
        /// Static, and reset from the first start argument each time the window opens, so a null
        /// argument clears it.
        /// </summary>
        static ErlArray _resultInfo = null;

        /// <summary>
        /// Keys are role uids; only the keys are read, turned into strings for BagManager lookups.
        /// </summary>
        Dictionary<long, bool> _myRoleList = null;
        long _DragonSid;
        private Dictionary<BattleRole, RoleBattleRecord> _battleRecordDic;
        BattleController _battleController;
        BattleManager _battleManager;

        int _deathCount = 0;
        int _times = 0;
        long _exp = 0;
        int _dragonExp = 0;
        int _battleFrame = 0;
        ErlArray _award = null;
        ErlArray _firstPassAward = null;
        bool _battleReport = false;
        /// <summary>
        /// Built on the first statistics click and reused by later ones.
        /// </summary>
        private List<BattleReportStatisticsWindow.BattleStatisticsData> m_BattleStatisticsDataList;

        private Transform winRoot;
        private GameObject star2;
        private GameObject star2_effect;
        private GameObject star3;
        private GameObject star3_effect;
        private List<Transform> awardTrans = new List<Transform>();
        private List<Transform> roleItemTrans = new List<Transform>();

        protected override void OnStart()
        {
            base.OnStart();

            _battleManager = AppMain.Instance.GetManager<BattleManager>();
            _aorWindowBase = GetComponent<AorWindowBase>();
            // StartArgs must hold at least five entries in this order: result, role dictionary,
            // dragon sid, battle records, controller.
            if (_aorWindowBase.StartArgs[0] != null)
            {
                _resultInfo = _aorWindowBase.StartArgs[0] as ErlArray;
            }
            else
            {
                _resultInfo = null;
            }

            _myRoleList = _aorWindowBase.StartArgs[1] as Dictionary<long, bool>;
            // Unboxing cast, so index 2 must hold a boxed long.
            _DragonSid = (long)_aorWindowBase.StartArgs[2];
            _battleRecordDic = _aorWindowBase.StartArgs[3] as Dictionary<BattleRole, RoleBattleRecord>;
            _battleController = _aorWindowBase.StartArgs[4] as BattleController;

            // In an SLG battle with no result and IsBack false, nothing is drawn and the window
            // closes at once.
            if (_resultInfo == null && _battleManager.Battle.battleType == EBattleType.SLGBattle && !_battleManager.IsBack)
            {
                _OnCloseWindow();
                return;
            }

            _battleReport = SGGame.isBattleReport;

            _InitiView(_resultInfo);
        }

        /// <summary>
        /// Hides this object and closes the window before the navigation callback runs.
        /// </summary>
        void _OnCloseWindow()
        {
            gameObject.SetActive(false);

            ShowWindowManager.Instance.CloseUI(Def.eWindowType.GameWinWindow);
            // With no pending jump, JumpFunction returns to PreSceneType and the callback takes
            // the first match: drop mode, a destination level, a battle report source, or else the
            // default fight guide. Each flag it handles is cleared so it fires only once.
            if (SGGame.jumpType == NewSpaperType.None)  //进入主界面
            {
                FunctionGuide.Instance.JumpFunction(delegate()
                {
                    if (LevelModel.Instance.IsFromDropMode)
                    {
                        LevelModel.Instance.IsFromDropMode = false;
						return;
                    }

                    if (LevelModel.Instance.DestinationItemData != null)
                    {
                        // Records the destination as the current level item for the current
                        // difficulty before guiding the player to that level's id.
                        LevelModel.Instance.SetRecordLevelItemData(LevelModel.Instance.CurrentDiffcultyType, LevelModel.Instance.DestinationItemData);
                        FunctionGuide.Instance.GuideFightFB(LevelModel.Instance.DestinationItemData.config.id);
						return;
                    }

                    // Report viewing reopens the screen it came from. If neither the mail nor the
                    // chat source flag is set, nothing further opens.
                    if (SGGame.isBattleReport)
                    {
                        SGGame.isBattleReport = false;
                        if (BattleReportWindow.FromBattleReportView)
                        {
                            BattleReportWindow.FromBattleReportView = false;
                            ShowWindowManager.Instance.OpenUI(Def.eWindowType.MailView, ELoadType.Sync);
                            ShowWindowManager.Instance.OpenUI(Def.eWindowType.ReadMailForTeamReportWindow, ELoadType.Sync, ReadMailForTeamReportWindow.CurrentArgs);
                            return;
                        }

                        if (ChatModel.FromChatModel)
                        {
                            ChatModel.FromChatModel = false;
                            ShowWindowManager.Instance.OpenUI(Def.eWindowType.ChatWindow);
                            ShowWindowManager.Instance.OpenUI(Def.eWindowType.ReadMailForTeamReportWindow, ELoadType.Async, ReadMailForTeamReportWindow.CurrentArgs);
                            return;
                        }

                    }
                    else
                    {
                        FunctionGuide.Instance.GuideFightFB();

                    }
                    return;
                }
                , AppMain.Instance.GetManager<StageManager>().PreSceneType);

            }
            else //进入活动界面
            {
                FunctionGuide.Instance.JumpFunction(delegate()
                {
                    // A pending jump opens the mail view with SGGame.jumpArgs, then resets
                    // jumpType so the next victory takes the main branch.
                    ShowWindowManager.Instance.OpenUI(Def.eWindowType.MailView, ELoadType.Default, SGGame.jumpArgs);
                    SGGame.jumpType = NewSpaperType.None;

                }, AppMain.Instance.GetManager<StageManager>().PreSceneType);
            }

        }

        /// <summary>
        /// Only PVE levels parse erlArray; other level types keep the field defaults, zero deaths
        /// and zero frames, so _ShowWin gives them 3 stars.
        /// </summary>
        void _InitiView(ErlArray erlArray)
        {
            if (LevelModel.Instance.CurrentLevelType == eSceneType.PVE)
            {
                // Element 2 of the result is a seven-field tuple: death count, award, first-pass
                // award, times, exp, battle frames and dragon exp, in that order.
                ErlArray Info = erlArray.Value[2] as ErlArray;
                _deathCount = StringUtils.Str2Int(Info.Value[0].GetValueString());
                _award = Info.Value[1] as ErlArray;
                _firstPassAward = Info.Value[2] as ErlArray;
                _times = StringUtils.Str2Int(Info.Value[3].GetValueString());
                _exp = StringUtils.Str2Int(Info.Value[4].GetValueString());
                _battleFrame = StringUtils.Str2Int(Info.Value[5].GetValueString());
                _dragonExp = StringUtils.Str2Int(Info.Value[6].GetValueString());
                // Dragon exp is applied here, before any UI is built.
                MagicDragonModel.Instance.GetMagicDragonData(_DragonSid).AddExp(_dragonExp);
            }
            GameAudioManager.Inst.PlayAudioByID(34);
            // _ShowWin runs GameOverPassed before the fight counter and resource cost below are
            // applied.
            _ShowWin();
            if (LevelModel.Instance.CurrentLevelType == eSceneType.PVE)
            {
                LevelModel.Instance.CurrentLevelItemData.AllFightTimes++;
                // Charges strength minus costPve of the PVE resource; for example strength 6 and
                // costPve 1 charge 5.
                PlayerModel.Inst.UseCoinResource(ResType.Res_Pve, (LevelModel.Instance.CurrentLevelItemData.config.strength - LevelModel.Instance.CurrentLevelItemData.config.costPve));
                AppMain.Instance.GlobalEvent.DispatchEvent(TaskChangeEvent.RefreshTaskModel);
            }
            else if (LevelModel.Instance.CurrentLevelType == eSceneType.Sociaty)
            {
                SociatyLevelModel.Instance.FightCount++;
            }
        }

        /// <summary>
        /// Node paths under WinRoot must match the prefab or Find returns null.
        /// </summary>
        void _ShowWin()
        {
            winRoot = transform.Find("Window#/WinRoot");
            winRoot.gameObject.SetActive(true);

            star2 = winRoot.Find("BG/Top/stars2").gameObject;
            star2_effect = winRoot.Find("BG/Top/victory_effect/stars2_effect").gameObject;
            star3 = winRoot.Find("BG/Top/stars3").gameObject;
            star3_effect = winRoot.Find("BG/Top/victory_effect/stars3_effect").gameObject;

            // Frames times 1/30 gives seconds, so 1800 frames shows as 60 seconds.
            winRoot.Find("BG/Top/time/text").GetComponent<AorText>().text = TimeUtils.GetTimeDesc((long)(_battleFrame * 0.03333333333333333), 2);
            var roleData = BagManager.Inst.GetRoleDataByUid(_myRoleList.First().Key.ToString());

            // One star for fewer than 3 deaths and one for at most 60 seconds. For example, 2
            // deaths and 1950 frames (65 s) give 2 stars.
            if (_deathCount < 3)
            {
                _starCount++;
            }
            if (_battleFrame * 0.0333333333333333333333 <= 60)
            {
                _starCount++;
            }

            // The stored star count only rises, so a weaker replay keeps the earlier best.
            if (LevelModel.Instance.CurrentLevelType == eSceneType.PVE)
            {
                if (_starCount > LevelModel.Instance.CurrentLevelItemData.GotStarCount)
                {
                    LevelModel.Instance.CurrentLevelItemData.GotStarCount = _starCount;
                }
                LevelModel.Instance.GameOverPassed(LevelModel.Instance.CurrentLevelItemData);
            }

            // The prefab shows all three stars by default; lower counts hide the upper stars and
            // their effects.
            if (_starCount == 1)  //一星
            {
                star2.SetActive(false);
                star2_effect.SetActive(false);
                star3.SetActive(false);
                star3_effect.SetActive(false);
            } else if (_starCount == 2)    //二星
            {
                star3.SetActive(false);
                star3_effect.SetActive(false);
            }//3星

            for (int i = 0; i < _starCount; i++)
            {
                // One chime per star at 1.16 s, 1.41 s and 1.66 s for three stars.
                TimerManager.AddTimer(1.16f + i * 0.25f, PlayStarAudio);
            }

            winRoot.Find("btns/backBtn").GetComponent<AorButton>().onClick.AddListener(_BtnReview);
            winRoot.Find("btns/exitBtn").GetComponent<AorButton>().onClick.AddListener(_OnCloseWindow);
            winRoot.Find("btns/tongjiBtn").GetComponent<AorButton>().onClick.AddListener(_BattleReport);

            ShowWinData();
        }

        private void PlayStarAudio()
        {
            GameAudioManager.Inst.PlayAudioByID(100001);
        }

        /// <summary>
        /// First-pass awards go first and are flagged isFirst, then normal awards follow, so
        /// totalList keeps that order.
        /// </summary>
        void ShowWinData()
        {
            ErlArray currentAward = _award;
            ErlArray currentFirstAward = _firstPassAward;

            List<AwardData> firstList = PlayerModel.Inst.ParseAward(currentFirstAward, 2);
            List<AwardData> awardList = PlayerModel.Inst.ParseAward(currentAward, 2);
            List<AwardData> totalList = new List<AwardData>();

            for (int i = 0; i < firstList.Count; i++)
            {
                firstList[i].isFirst = true;
                totalList.Add(firstList[i]);
            }

            for (int i = 0; i < awardList.Count; i++)
            {
                totalList.Add(awardList[i]);
            }

            var awardParent = winRoot.Find("panelAward/grid");
            var itemModel = awardParent.parent.Find("item");
            // commonItem is added under the template itself, so every award clone made from
            // itemModel carries it at 0.8333 scale.
            GameObject item = UIUtils.AddChild(commonItem, itemModel);
            item.transform.localScale = Vector3.one * 0.8333f;
            item.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
            TimerManager.AddTimer(0.5f, delegate ()
            {
                GameAudioManager.Inst.PlayAudioByID(100002);
            });

            for (int i = 0; i < totalList.Count; i++)
            {
                GameObject awardItem = UIUtils.AddChild(itemModel.gameObject, awardParent);
                // Clones start at zero scale and grow in later from the timers below.
                awardItem.transform.localScale = Vector3.zero;
                ItemPref itemPref = awardItem.GetComponentInChildren<ItemPref>();
                // Only clones with an ItemPref get data and join awardTrans, so only they are
                // animated.
                if (null != itemPref)
                {
                    itemPref.SetData(new AwardGroup(totalList[i]).ThisItemData, true);
                    itemPref.ShowFirstPass(totalList[i].isFirst);    //首通奖励
                    itemPref.transform.Find("bottonRightTextBG").gameObject.SetActive(true);
                    itemPref.transform.Find("nameBG").gameObject.SetActive(false);
                    itemPref.transform.Find("bottonRightTextBG/Text").GetComponent<AorText>().text = totalList[i].num.ToString();

                    GameObject effect_item = UIUtils.AddChild(effect,awardItem.transform);
                    effect_item.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
                    effect_item.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
                    awardTrans.Add(awardItem.transform);
                }
            }

            for (int i = 0; i < awardTrans.Count; i++)
            {
                int index = i;
                // Each award pops to full size 0.15 s after the one before, starting at 0.3 s:
                // 0.3, 0.45, 0.6 and so on.
                TimerManager.AddTimer(0.3f + index * 0.15f, delegate()
                {
                    // The null check covers an item destroyed before its timer fires.
                    if (awardTrans[index] != null)
                    {
                        awardTrans[index].DOScale(Vector3.one, 0.2f);
                    }
                });
            }

            

            // levels holds RoleExpConfig sids in level order. levels[Lv] and levels[Lv - 1] are
            // read below, so each role's Lv must be at least 1 and below levels.Length.
            long[] levels = ConfigManager.Instance.GetConfigSidDic<RoleExpConfig>();
            int maxLvIndex = (levels.Length - 1);

            var heroGrid = winRoot.Find("panelHero/grid");
            var heroExpMsg = winRoot.Find("panelHero/heroMsg");
            // Clearing the grid first removes any leftover children before the role items are
            // added.
            UIUtils.ClearChildren(heroGrid);
            foreach (var pair in _myRoleList)
            {
                var uid = pair.Key.ToString();
                RoleData roleData = BagManager.Inst.GetRoleDataByUid(uid);
                if (roleData != null)
                {
                    GameObject roleItemObj = UIUtils.AddChild(roleItem, heroGrid);
                    roleItemObj.transform.localScale = Vector3.zero;
                    roleItemObj.GetComponent<RoleItem>().SetData(roleData.Stage, roleData.baseConfig.icon + "_big");

                    GameObject heroExp = UIUtils.AddChild(heroExpMsg.gameObject, roleItemObj.transform);
                    heroExp.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
                    heroExp.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
                    heroExp.GetComponent<RectTransform>().localScale = Vector3.one;
                    Slider expSlider = heroExp.transform.Find("Slider").GetComponent<Slider>();

                    Transform expTrans = heroExp.transform.Find("exp");

                    RoleExpConfig currentLvConfig = ConfigManager.Instance.GetConfigFromDic<RoleExpConfig>(levels[roleData.Lv]);
                    RoleExpConfig lastLvConfig = ConfigManager.Instance.GetConfigFromDic<RoleExpConfig>(levels[roleData.Lv - 1]);

                    if (roleData.Lv < roleData.MaxLv)
                    {
                        float tempExp = 0;
                        var text = expTrans.Find("exp").GetComponent<AorText>();
                        // Counts the shown exp up from 0 to the gained amount over 1.5 s, printing
                        // whole numbers.
                        DOTween.To(delegate () { return tempExp; }, delegate (float x)
                        {
                            tempExp = x;
                        }, _exp, 1.5f).OnUpdate(delegate ()
                        {
                            if (text != null)
                                text.text =((int)tempExp).ToString();
                        });

                        // Sets the bar to progress within the current level before the gain. If
                        // the previous level needs 100, this one 300 and the role has 150, the
                        // value is 0.25.
                        expSlider.value = ((float)roleData.Exp - (float)lastLvConfig.Exp) /
                            ((float)currentLvConfig.Exp - (float)lastLvConfig.Exp);
                        // Tween adds the exp to roleData itself, so this must come after the
                        // starting value above is read.
                        Tween(heroExp, roleData, expSlider);
                    }
                    else
                    {
                        // Max-level roles get a label instead of a count, with the text moved down
                        // and the bar empty.
                        expTrans.GetComponent<AorText>().text = Lang.get("Common_ReachMaxLevel");
                        expTrans.localPosition = new Vector3(0, -160, 0);
                        expSlider.value = 0;

                    }
                    heroExp.transform.Find("Lv").GetComponent<AorText>().text = "Lv." + roleData.Lv;

                    GameObject effect_role = UIUtils.AddChild(effect, roleItemObj.transform);
                    effect_role.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
                    effect_role.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
                    effect_role.transform.GetChild(0).localScale = new Vector3(1.0f, 1.35f, 1.0f);
                    roleItemTrans.Add(roleItemObj.transform);
                }
            }
            for (int i = 0; i < roleItemTrans.Count; i++)
            {
                int index = i;
                TimerManager.AddTimer(0.3f + index * 0.1f, delegate ()
                {
                    if (roleItemTrans[index] != null)
                    {
                        // Role cards pop in 0.1 s apart from 0.3 s, growing to 0.48 scale rather
                        // than full size.
                        roleItemTrans[index].DOScale(Vector3.one * 0.48f, 0.2f);
                    }
                });
            }
        }

        /// <summary>
        /// Fills the bar once per level gained, with a level-up effect after each, then tweens to
        /// the final fraction expRate.
        /// </summary>
        private void TweenExp(GameObject mItem, Slider mSlider, RoleData _roleData, int count, float expRate, bool isMax)
        {
            // Each fill to 1 lasts 1.5 s; its OnComplete plays the rising UpLevel image, sets the
            // level text, resets the bar and recurses with one fewer level. For count 2 and
            // expRate 0.4 the bar fills twice, then eases to 0.4.
            int tempCount = count;
            if (tempCount > 0)
            {
                mSlider.DOKill();
                mSlider.DOValue(1, 1.5f).OnComplete(delegate ()
                {
                    RectTransform uplv = (mItem.transform.Find("UpLevel")) as RectTransform;
                    AorImage image = mItem.transform.Find("UpLevel").GetComponent<AorImage>();
                    uplv.transform.localPosition = new Vector3(0, -112, 0);
                    uplv.gameObject.SetActive(true);
                    uplv.DOLocalMoveY(0, 1.5f).OnComplete(delegate () { uplv.gameObject.SetActive(false); });
                    image.DOFade(0, 1.5f);
                    mItem.transform.Find("Lv").GetComponent<AorText>().text = "Lv." + _roleData.Lv;
                    // A role now at max level keeps a full bar between fills instead of restarting
                    // from empty.
                    mSlider.value = isMax ? 1:0;

                    TweenExp(mItem, mSlider, _roleData, --tempCount, expRate, isMax);
                });
            }
            else
            {
                mSlider.DOValue(expRate, 1.5f);
            }
        }
        
        /// <summary>
        /// Adds the battle exp to the role, then counts levels gained as the change in Lv seen
        /// after the addition.
        /// </summary>
        private void Tween(GameObject mItem, RoleData _roleData, Slider mSlider)
        {
            int tempLv = _roleData.Lv;
            _roleData.Exp += _exp;
            int count = _roleData.Lv - tempLv;
            // The config is looked up through the levels array, as in ShowWinData.
            long[] levels = ConfigManager.Instance.GetConfigSidDic<RoleExpConfig>();
            RoleExpConfig currentLvConfig = ConfigManager.Instance.GetConfigFromDic<RoleExpConfig>(levels[_roleData.Lv]);
            RoleExpConfig lastLvConfig = ConfigManager.Instance.GetConfigFromDic<RoleExpConfig>(levels[_roleData.Lv - 1]);
            long totalExp = currentLvConfig.Exp - lastLvConfig.Exp;
            long hasExp = _roleData.Exp - lastLvConfig.Exp;
            long remainExp = currentLvConfig.Exp - _roleData.Exp;

            long temp = 0;
            // The final fraction uses the level reached after the gain. With previous level 500,
            // next 800 and exp 650, it is 150 / 300 = 0.5.
            float expRate = ((float)hasExp) / totalExp;
            TweenExp(mItem, mSlider, _roleData, count, expRate, _roleData.Lv >= _roleData.MaxLv);
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
            GameAudioManager.Inst.StopAudioByID(34);
            GameAudioManager.Inst.StopAudioByID(100002);
            // Calls RemoveTimer for PlayStarAudio once for each star that scheduled it.
            for (int i = 0; i < _starCount; i++)
            {
                TimerManager.RemoveTimer(PlayStarAudio);
                GameAudioManager.Inst.StopAudioByID(100001);
            }

        }

        void _BattleReport()
        {
            if (m_BattleStatisticsDataList == null)
            {
                m_BattleStatisticsDataList = new List<BattleReportStatisticsWindow.BattleStatisticsData>();

                // Values are copied to an array, so the statistics rows follow the dictionary's
                // enumeration order.
                int roleCount = _battleRecordDic.Count;
                RoleBattleRecord[] allrole = new RoleBattleRecord[roleCount];
                _battleRecordDic.Values.CopyTo(allrole, 0);

                for (int key = 0; key < allrole.Length; ++key)
                {
                    m_BattleStatisticsDataList.Add(new BattleReportStatisticsWindow.BattleStatisticsData(allrole[key].role.Data.sid, allrole[key].role.name,
                        allrole[key].attackDamage, allrole[key].recoverNum, allrole[key].affectedDamage, allrole[key].injuredTroopNum,
                        allrole[key].lossTroopNum, allrole[key].role.Camp, allrole[key].role.Data.battleRoleType, allrole[key].role.Data.level,
                        allrole[key].role.Data.starOrder, allrole[key].role.Data.stage));
                }
            }

            // Opened with the cached list and the attacker and defender names from
            // SGGame._battleData.
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.BattleReportStatisticsWindow, ELoadType.Sync, m_BattleStatisticsDataList, SGGame._battleData.AttackName, SGGame._battleData.DefenceName);

        }

        void _BtnReview()
        {
            // Resets ReportBattleRet, closes this window and clears audio, then restarts the
            // battle with the same battle data.
            SGGame.ReportBattleRet = 0;
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.GameWinWindow);
            GameAudioManager.Inst.ClearAllAudio();
            _battleManager.ReStart(SGGame._battleData, false);
        }
    }
}
