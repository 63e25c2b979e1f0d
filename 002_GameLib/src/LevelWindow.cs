/*
 * Shows the levels of one chapter at a time for the chosen difficulty. Players move between
 * chapters with the arrow buttons or a horizontal swipe, and can claim up to three star-reward
 * boxes per chapter. OnAwake wires the controls and global events and loads the LevelDownBox
 * panel; after that panel and the fight effect have loaded, SelectBtn picks the chapter, loads its
 * background and calls SlideUI and Init. SlideUI alternates two page roots and spawns level items
 * asynchronously, and Init refreshes the title, points, arrows, red points and reward boxes. Every
 * global listener added in OnAwake is removed in OnDestroy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using HonorCore;
using UnityEngine.UI;
using HonorCore.Config;
using DG.Tweening;
using HonorCore.Misc;
using HonorFore.Game;
using HonorCore.Net;
using HonorCore.Net.Erl;
using HonorFore.App;
using HonorFore.GUI.AorUI.layout;
using HonorFore.GUI.AorUI.events;
using GameLib;
using HonorFore;
using HonorFore.Asset;
using UnityEngine.EventSystems;
namespace GameLib
{
    /// <summary>
    /// Window state mostly lives in LevelModel.Instance (CurrentChapter, CurrentDiffcultyType,
    /// DestinationItemData); this class only holds view references and the two sliding page roots.
    /// </summary>
    public class LevelWindow : AorWindowBase
    {
        AorButton btnClose;
        AorButton m_NormalButton;
        AorButton m_DifficultyButton;
        /// <summary>
        /// Red points on the difficulty buttons; SelectBtn hides the one on the selected button and
        /// shows the other.
        /// </summary>
        RedPointPref normalRedPointPref;
        RedPointPref difficultRedPointPref;

        AorButton m_lastChapterBtn;
        AorButton m_nextChapterBtn;
        Toggle m_checkToggle;

        Text m_ChapterTitle;
        Text m_pve;
        private AorRawImage m_backIcon;
        //root
        Transform m_lastRoot;
        /// <summary>
        /// Whichever of m_lastRoot and m_nextRoot is on screen; it is null until the first
        /// SlideUI(0) sets it to m_lastRoot.
        /// </summary>
        Transform m_currentRoot;
        Transform m_nextRoot;
        Transform m_Transform;

        /// <summary>
        /// Red points on the previous/next chapter arrows, refreshed per chapter in UpdateRedPoint.
        /// </summary>
        private RedPointPref m_kRedPoint_Left;
        private RedPointPref m_kRedPoint_Right;


        /// <summary>
        /// Listener on the "mask" object; its down and up events feed the swipe check in DownTouch
        /// and UpTouch.
        /// </summary>
        AorUIEventListener m_AorUIEventListener;

        /// <summary>
        /// Level items of the page being shown. SlideUI clears the list once the new background
        /// image arrives, and each async item load then appends to it.
        /// </summary>
        List<LevelItem> m_LevelItemList = new List<LevelItem>();
        /// <summary>
        /// One reward list per star box that has a matching award config, built in box order by
        /// HandleBoxProgress; box click handlers read it at box number minus one.
        /// </summary>
        List<List<ItemData>> _viewDataList;

        /// <summary>
        /// Horizontal distance the two page roots travel when sliding; OnStart widens it to the
        /// screen width when the screen is wider than 1280.
        /// </summary>
        private int bgWidth = 1280;
        private enum AwardBoxState
        {
            Forbidden, //禁用， 不呈现
            NoGet, //没有领取， 并且可以领取
            Getted //领取
        }
        /// <summary>
        /// Tweens of the two page roots; SlideUI kills both before starting new ones so a fast
        /// second swipe does not fight a running slide.
        /// </summary>
        private Tweener lastSliderUiTweener, nextSliderUiTweener;

        /// <summary>
        /// Created once in LoadLevelDownBox and reparented onto the destination level item's
        /// "effectRoot"; SlideUI and ShowEffect dereference it without a null check, so they need
        /// it loaded.
        /// </summary>
        private GameObject levelFightEffect = null;//关卡特效;
        /// <summary>
        /// Slider inside the LevelDownBox panel; Init also uses its parent to find "BoxRoot", so
        /// Init cannot run before that panel has loaded.
        /// </summary>
        private Slider m_ProgressBarHandler;

        /// <summary>
        /// Pointer positions of the current touch, set on down and up and reset to zero after each
        /// swipe check.
        /// </summary>
        private Vector2 m_startPosition;
        private Vector2 m_endPosition;
        /// <summary>
        /// Caches child references, hooks buttons and global events, and starts the async panel
        /// load that later shows the first page.
        /// </summary>
        public override void OnAwake()
        {
            base.OnAwake();
            this._viewDataList = new List<List<ItemData>>();
            m_Transform = this.transform;
            m_AorUIEventListener = m_Transform.Find("mask").GetComponent<AorUIEventListener>();
            m_AorUIEventListener.onEventDown.AddListener(DownTouch);
            m_AorUIEventListener.onEventUp.AddListener(UpTouch);

            m_backIcon = m_Transform.Find("fbbg").GetComponent<AorRawImage>();
            m_lastRoot = m_Transform.Find("fbdi/lastRoot");
            m_nextRoot = m_Transform.Find("fbdi/nextRoot");

            m_ChapterTitle = m_Transform.Find("Top/ChapterTitle").GetComponent<Text>();
            btnClose = m_Transform.Find("closeBtn").GetComponent<AorButton>(); // 页面关闭按钮
            // Clearing the recorded level for both difficulties and the current level before
            // closing makes the next opening start again from the model's destination level.
            btnClose.onClick.AddListener(() =>
            {
                LevelModel.Instance.SetRecordLevelItemData(LevelDifficultyType.Normal, null);
                LevelModel.Instance.SetRecordLevelItemData(LevelDifficultyType.Difficulty, null);
                ShowWindowManager.Instance.CloseUI(Def.eWindowType.LevelWindow);
                LevelModel.Instance.CurrentLevelItemData = null;
            });
            m_pve = m_Transform.Find("Pve/Text").GetComponent<Text>();
            m_NormalButton = m_Transform.Find("DifficultyLevel/Normal").GetComponent<AorButton>();
            normalRedPointPref = m_NormalButton.transform.Find("RedPointPref").GetComponent<RedPointPref>();
            m_DifficultyButton = m_Transform.Find("DifficultyLevel/Difficulty").GetComponent<AorButton>();
            difficultRedPointPref = m_DifficultyButton.transform.Find("RedPointPref").GetComponent<RedPointPref>();
            // Clicking the difficulty that is already selected is ignored, so the page is not
            // rebuilt.
            m_NormalButton.onClick.AddListener(() =>
            {
                if (LevelModel.Instance.CurrentDiffcultyType == LevelDifficultyType.Normal)
                {
                    return;
                }
                GameAudioManager.Inst.PlayAudioByID(113);
                SelectBtn(LevelDifficultyType.Normal);
            });
            m_DifficultyButton.onClick.AddListener(() =>
            {
                if (LevelModel.Instance.CurrentDiffcultyType == LevelDifficultyType.Difficulty)
                {
                    return;
                }
                GameAudioManager.Inst.PlayAudioByID(113);

                // Switching to Difficulty happens only when IsAbleToFight allows it; otherwise
                // only the click sound plays.
                if (LevelModel.Instance.IsAbleToFight(LevelDifficultyType.Difficulty, true))
                {
                    SelectBtn(LevelDifficultyType.Difficulty);
                }
            });
            m_checkToggle = m_Transform.Find("DownRight/check").GetComponent<Toggle>();
            m_lastChapterBtn = m_Transform.Find("Left/Btn").GetComponent<AorButton>();
            m_nextChapterBtn = m_Transform.Find("Right/Btn").GetComponent<AorButton>();

            m_lastChapterBtn.onClick.AddListener(LastChapterBtn);
            m_nextChapterBtn.onClick.AddListener(NextChapterBtn);

            m_kRedPoint_Left = UIUtils.GetChild<RedPointPref>(m_lastChapterBtn.gameObject, "RedPointPref", true);
            m_kRedPoint_Right = UIUtils.GetChild<RedPointPref>(m_nextChapterBtn.gameObject, "RedPointPref", true);
            // Nothing is drawn yet; the first SelectBtn call happens inside the nested load
            // callbacks.
            LoadLevelDownBox();

            m_checkToggle.onValueChanged.AddListener(CheckDrop);

            AppMain.Instance.GlobalEvent.AddEvent(eName.OnResUpdate, PveUpdate);
            AppMain.Instance.GlobalEvent.DispatchEvent(eNameUI.SetLoadingCompleteClose);

            Main.Inst.GlobalEvent.AddEvent(eNameUI.InLevelViewJumpChapter, JumpToAssignChapter);

            AppMain.Instance.GlobalEvent.AddEvent(GameEvent.SG_OnUIOpened, OnUIOpened);
            AppMain.Instance.GlobalEvent.AddEvent(GameEvent.SG_OnUIClosed, OnUIClosed);
            AppMain.Instance.GlobalEvent.AddEvent(eName.StartGuide, this.OnStartGuide);
            AppMain.Instance.GlobalEvent.AddEvent(eName.EndGuide, this.OnEndGuide);
        }
        /// <summary>
        /// Opens the pending level detail window once if the model asks for it, and sets the slide
        /// width: a 1920-wide screen gives 1920, a 1024-wide screen stays at 1280. It dispatches a
        /// guide check when Difficulty mode is open and loads PVE hero attributes, which OnDestroy
        /// switches back to PVP.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
            if (LevelModel.Instance.NeedShowDetailWindow)
            {
                // The flag is cleared before opening so the detail window is shown only once per
                // request.
                LevelModel.Instance.NeedShowDetailWindow = false;
                LevelModel.Instance.OnShowLevelDetailWindow(-1, true);
            }

            //适配
            bgWidth = Screen.width < 1280 ? 1280 : Screen.width;


            if (LevelModel.Instance.IsAbleToFight(LevelDifficultyType.Difficulty, false))
            {
                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.TriggerGuideCheckExcute, 5100L);
            }

            //加载当前pve阵容。
            BagManager.Inst.UpdateAllHeroPVEAttribute();
        }

        //关卡说明
        void LoadLevelDownBox()
        {
            // Loads the bottom panel, then the fight effect, and only then calls SelectBtn. The
            // window may be destroyed while a load is pending, in which case the loaded object is
            // destroyed instead of attached.
            ResourceTool.CreatObj("TSUprefabs/LevelWindow/LevelDownBox", _panel =>
            {
                if (this == null || gameObject == null)
                {
                    UnityEngine.Object.Destroy(_panel);
                    return;
                }
                _panel.transform.SetParent(this.transform, false);


                m_ProgressBarHandler = _panel.transform.Find("Slider").GetComponent<Slider>();

                var config = LevelModel.Instance.DestinationItemData.config;
                string _name = "";
                // Chapters 1 and 2 use one effect prefab and every other chapter uses the second,
                // chosen from the destination level's chapter.
                if (config.chapterId == 1 || config.chapterId == 2)
                {
                    _name = "Effect/uiEffect/UI_fuben_effect/ui_zhishi_effect_level";
                }
                else
                {
                    _name = "Effect/uiEffect/UI_fuben_effect/UI_fuben_jiaozhan_effect";
                }
                ResourceTool.CreatObj(_name, effect =>
                {
                    if (this == null)
                    {
                        if (null != effect)
                        {
                            GameObject.Destroy(effect);
                        }
                        return;
                    }
                    levelFightEffect = effect;
                    levelFightEffect.SetActive(false);
                    effect.transform.SetParent(this.transform);
                    effect.transform.localRotation = Quaternion.Euler(Vector3.zero);
                    effect.transform.localPosition = Vector3.zero;
                    effect.transform.localScale = Vector3.one;
                    // Registers the effect under this window's name with ParticleHideController.
                    effect.AddComponent<ParticleHideController>().rootName = Def.eWindowType.LevelWindow.ToString();

                    // Called here because SlideUI needs levelFightEffect and Init needs
                    // m_ProgressBarHandler, and both exist only from this point.
                    SelectBtn(LevelModel.Instance.CurrentDiffcultyType);
                });
            });
        }

        /// <summary>
        /// Handles the InLevelViewJumpChapter event. Args[0] is parsed as a chapter id and args[1]
        /// is a CallBack. If the chapter is already current, only the callback runs.
        /// </summary>
        void JumpToAssignChapter(params object[] _Args)
        {
            long chapterId = StringUtils.Str2Long(_Args[0].ToString());
            CallBack _Callback = (CallBack)_Args[1];

            if (LevelModel.Instance.CurrentChapter != null && LevelModel.Instance.CurrentChapter.id == chapterId)
            {
                _Callback();
                return;
            }

            LevelModel.Instance.CurrentChapter = ConfigManager.Instance.GetConfigFromDic<ChapterConfig>(chapterId);

            // Resets to the left root without tweening, keeping no forced selection type.
            SlideUI(0, LevelDifficultyType.end);
            Init();

            // The callback runs right after the redraw starts, before the background and level
            // items finish loading.
            _Callback();
        }
        //选择副本
        void SelectBtn(LevelDifficultyType type)
        {
            //切换副本
            switch (type)
            {
                // The selected button gets its "select" marker and loses its red point, while the
                // other difficulty's red point is shown.
                case LevelDifficultyType.Normal:
                    m_NormalButton.transform.Find("select").gameObject.SetActive(true);
                    m_DifficultyButton.transform.Find("select").gameObject.SetActive(false);

                    this.normalRedPointPref.gameObject.SetActive(false);
                    this.difficultRedPointPref.gameObject.SetActive(true);
                    break;
                case LevelDifficultyType.Difficulty:
                    m_NormalButton.transform.Find("select").gameObject.SetActive(false);
                    m_DifficultyButton.transform.Find("select").gameObject.SetActive(true);

                    this.normalRedPointPref.gameObject.SetActive(true);
                    this.difficultRedPointPref.gameObject.SetActive(false);
                    break;
            }
            // Picks the level whose chapter to show. A level recorded for this difficulty wins;
            // otherwise DestinationItemData is used, then CurrentLevelItemData. If all are null,
            // CurrentChapter is left unchanged.
            LevelModel.Instance.CurrentDiffcultyType = type;
            LevelItemData clickLevelItemData = null;
            LevelItemData recordLevelItemData = LevelModel.Instance.GetRecordLevelItemData(type);
            if (recordLevelItemData != null)
            {
                clickLevelItemData = recordLevelItemData;
            }
            else
            {
                clickLevelItemData = LevelModel.Instance.DestinationItemData ?? LevelModel.Instance.CurrentLevelItemData;
            }
            if (clickLevelItemData != null)
            {
                LevelModel.Instance.CurrentChapter = ConfigManager.Instance.GetConfigFromDic<ChapterConfig>(clickLevelItemData.config.chapterId);
            }
            // The chapter background must finish loading before the page slides in and Init runs.
            m_backIcon.LoadImage(LevelModel.Instance.CurrentChapter.BackIcon, img =>
            {
                //背景图
                SlideUI(0, type);
                Init();
            });
        }

        /// <summary>
        /// Global resource update handler; only Res_Pve changes refresh the "current/max" PVE text.
        /// </summary>
        void PveUpdate(params object[] args)
        {
            ResType _type = (ResType)args[0];
            if (_type == ResType.Res_Pve)
            {
                m_pve.text = PlayerModel.Inst.PvePoint + "/" + PlayerModel.Inst.GetMaxPvePoint();
            }
        }
        /// <summary>
        /// Refreshes everything that depends on CurrentChapter and difficulty. The arrows are
        /// hidden at the first or last chapter of the difficulty. The story check uses the
        /// destination level's id, so DestinationItemData must be set.
        /// </summary>
        void Init()
        {
            m_ChapterTitle.text = LevelModel.Instance.CurrentChapter.name;
            m_pve.text = PlayerModel.Inst.PvePoint + "/" + PlayerModel.Inst.GetMaxPvePoint();

            UpdateRedPoint(LevelModel.Instance.CurrentChapter.id);
            base.transform.Find("DownRight").gameObject.SetActive(true);
            m_lastChapterBtn.gameObject.SetActive(!LevelModel.Instance.IsTheFirstChapter(LevelModel.Instance.CurrentChapter, LevelModel.Instance.CurrentDiffcultyType));
            m_nextChapterBtn.gameObject.SetActive(!LevelModel.Instance.IsTheLastChapter(LevelModel.Instance.CurrentChapter, LevelModel.Instance.CurrentDiffcultyType));

            HandleBoxProgress(m_ProgressBarHandler.transform.parent);
            StoryNodeManager.Instance.CheckAndExecute(PlotType.ChapterType, null, null, LevelModel.Instance.CurrentChapter.id, LevelModel.Instance.DestinationItemData.config.id);
        }

        /// <summary>
        /// Finds the first shown item whose config id equals the destination level's and moves the
        /// fight effect onto it. If no item matches yet, nothing changes; since it runs after every
        /// item load, the effect appears once the matching item arrives.
        /// </summary>
        private void ShowLevelItemEffect()
        {
            LevelItemData destinationItemData = LevelModel.Instance.DestinationItemData;

            for (int i = 0; i < m_LevelItemList.Count; i++)
            {
                long sid = m_LevelItemList[i].CurrentData.config.id;
                if (sid.Equals(destinationItemData.config.id))
                {
                    ShowEffect(m_LevelItemList[i]);
                    break;
                }
            }
        }

        private void ShowEffect(LevelItem levelItem)
        {
            // Hidden while a guide runs. Reparenting with worldPositionStays false keeps the
            // effect's zero local offset under the item's "effectRoot".
            levelFightEffect.SetActive(!TriggerGuideModel.Instance.IsInGuide);
            levelFightEffect.transform.SetParent(levelItem.transform.Find("effectRoot"), false);
        }
        //处理宝箱领取界面和进度条
        private void HandleBoxProgress(Transform _trans)
        {
            // Builds the three boxes Box1..Box3 of BoxRoot, each paired with StarCountArray[0..2]
            // as its star threshold. Init runs this on every chapter change, so listeners are
            // cleared and rebuilt each time.
            long chapterId = LevelModel.Instance.CurrentChapter.id;
            int _starCount = LevelModel.Instance.OnGetCurrentChapterStarCount(chapterId);

            ChapterConfig _ChapterConfig = ConfigManager.Instance.GetConfigFromDic<ChapterConfig>(chapterId);

            m_ProgressBarHandler.value = LevelModel.Instance.OnChapterProgress(chapterId);

            this._viewDataList.Clear();
            Transform m_BoxRooteTransform = _trans.Find("BoxRoot");
            for (int i = 1; i < 4; i++)
            {
                int _select = i;
                Transform m_BoxTransform = m_BoxRooteTransform.Find("Box" + _select);
                AorImage m_BoxIcon = m_BoxTransform.transform.Find("boxIcon").GetComponent<AorImage>();
                AorButton m_BoxBtn = m_BoxIcon.GetComponent<AorButton>();

                Text m_BoxText = m_BoxTransform.transform.Find("Text").GetComponent<Text>();
                GameObject m_effect = m_BoxTransform.transform.Find("effect").gameObject;

                m_BoxBtn.onClick.RemoveAllListeners();
                // The shown count is clamped to the threshold: 14 stars against a threshold of 10
                // shows "10/10", and 6 stars shows "6/10".
                int starCount = _starCount > _ChapterConfig.StarCountArray[i - 1] ? _ChapterConfig.StarCountArray[i - 1] : _starCount;
                m_BoxText.text = starCount + "/" + _ChapterConfig.StarCountArray[i - 1];


                m_effect.SetActive(false);
                // The box effect child is created only once; later calls only toggle the "effect"
                // object.
                if (m_effect.transform.childCount.Equals(0))
                {
                    GameUtils.ShowEffectWithCaller("Effect/uiEffect/UI_fuben_effect/UI_fuben_baoxiang_effect", 0f, m_effect.transform, this, _go =>
                    {
                        ParticleHideController _ParticleHideController = _go.AddComponent<ParticleHideController>();
                        _ParticleHideController.rootName = "LevelWindow";
                        _ParticleHideController.forbidenCount = true;
                    });
                }

                RedPointPref redPoint = UIUtils.GetChild<RedPointPref>(m_BoxTransform, "RedPointPref", true);
                redPoint.InitLevelAward_SpecBox(chapterId, _select);
                AwardBoxState awardBoxState = AwardBoxState.Forbidden;

                // A box is Getted when its number is in StarAwardDic for this chapter, NoGet (with
                // effect shown) when the star count meets its threshold, and Forbidden otherwise.
                if (LevelModel.Instance.StarAwardDic.ContainsKey(chapterId) && LevelModel.Instance.StarAwardDic[chapterId].Contains(_select))
                {
                    awardBoxState = AwardBoxState.Getted; //已领取
                }
                else
                {
                    if (_starCount >= _ChapterConfig.StarCountArray[_select - 1])
                    {
                        awardBoxState = AwardBoxState.NoGet; //未领取
                        m_effect.SetActive(true);
                    }
                    else
                    {
                        awardBoxState = AwardBoxState.Forbidden; //未达到领取条件
                    }
                }

                ChapterStarAwardsConfig chapterStarAwardsConfig = null;
                // Linear search over all star-award configs for the first one with this chapter, a
                // gear equal to the box number and a starNum equal to this box's threshold.
                foreach (var _sid in ConfigManager.Instance.GetConfigSidDic<ChapterStarAwardsConfig>())
                {
                    var data = ConfigManager.Instance.GetConfigFromDic<ChapterStarAwardsConfig>(_sid);
                    if (data.chapterId == LevelModel.Instance.CurrentChapter.id && _select == StringUtils.Str2Int(data.gear) &&
                    _ChapterConfig.StarCountArray[_select - 1] == StringUtils.Str2Int(data.starNum))
                    {
                        chapterStarAwardsConfig = data;
                        break;
                    }
                }

                if (chapterStarAwardsConfig != null)
                {
                    List<ItemData> list = new List<ItemData>();
                    for (int index = 0; index < chapterStarAwardsConfig.awards.Length; index++)
                    {
                        // Each awards row passes its first entry and its second entry (cast to
                        // int) to ItemData.GetNewItemData.
                        ItemData itemData = ItemData.GetNewItemData(chapterStarAwardsConfig.awards[index][0], null, (int)chapterStarAwardsConfig.awards[index][1]);
                        list.Add(itemData);
                    }
                    _viewDataList.Add(list);
                }

                RefreshAwardBoxState(m_BoxIcon, awardBoxState);

                // The handler captures _starCount and the box number from this Init pass, so its
                // decision uses the star count from the last refresh.
                m_BoxBtn.onClick.AddListener(() =>
                {
                    // An already claimed box only opens the award check window, with true as the
                    // final argument.
                    if (LevelModel.Instance.StarAwardDic.ContainsKey(chapterId) && LevelModel.Instance.StarAwardDic[chapterId].Contains(_select))
                    {
                        string content = Lang.get("CommonAwardCheckWindow_1", _starCount, _ChapterConfig.StarCountArray[_select - 1]);
                        ShowWindowManager.Instance.OpenUI(Def.eWindowType.CommonAwardCheckWindow, ELoadType.Sync, _viewDataList[_select - 1], CommonAwardCheckWindow.CheckType.Dupilcate, content, true);
                        return;
                    }

                    // When the threshold is met, StarAward is sent. On the reply the awards are
                    // parsed and shown, the box is added to StarAwardDic (creating the chapter
                    // entry if missing), the effect is hidden, the red point is refreshed and
                    // Level_AwardUpdate is dispatched.
                    if (_starCount >= _ChapterConfig.StarCountArray[_select - 1])
                    {
                        (GameNetBase.getNet<LevelNet>()).StarAward((int)chapterId, _select, (object obj) =>
                        {
                            ErlArray _ErlArray = obj as ErlArray;
                            List<AwardData> _avardDataList = PlayerModel.Inst.ParseAward(_ErlArray);
                            GetAwardManager.Instance.ShowGetAwardWindow(_avardDataList);
                            if (!LevelModel.Instance.StarAwardDic.ContainsKey(chapterId))
                            {
                                LevelModel.Instance.StarAwardDic.Add(chapterId, new List<int>());
                            }
                            LevelModel.Instance.StarAwardDic[chapterId].Add(_select);
                            m_effect.SetActive(false); //隐藏特效
                            redPoint.InitLevelAward_SpecBox(chapterId, _select);
                            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.Level_AwardUpdate);
                        });
                        // The icon switches to the claimed sprite right after the request is sent,
                        // without waiting for the reply.
                        RefreshAwardBoxState(m_BoxBtn.GetComponent<AorImage>(), AwardBoxState.Getted);
                        return;
                    }
                    else
                    {
                        // Below the threshold, the same check window opens with false as the final
                        // argument.
                        string content = Lang.get("CommonAwardCheckWindow_1", _starCount, _ChapterConfig.StarCountArray[_select - 1]);
                        ShowWindowManager.Instance.OpenUI(Def.eWindowType.CommonAwardCheckWindow, ELoadType.Sync, _viewDataList[_select - 1], CommonAwardCheckWindow.CheckType.Dupilcate, content, false);
                        return;
                    }
                });
            }
        }

        //刷新宝箱状态
        private void RefreshAwardBoxState(AorImage boxIcon, AwardBoxState awardBoxState)
        {
            // Forbidden and NoGet share the locked sprite and differ only by the gray effect;
            // Getted loads the unlocked sprite. Each image is resized to its native size after
            // loading.
            switch (awardBoxState)
            {
                case AwardBoxState.Forbidden:
                    boxIcon.SetGray(true);
                    boxIcon.LoadImage("Atlas/LevelWindow/RGBA/LevelWindowAtlas_RGBA", "Active treasure chest_lock", Image =>
                    {
                        Image.SetNativeSize();
                    }, "Atlas/LevelWindow/RGBA/LevelWindowAtlasMat");
                    break;
                case AwardBoxState.NoGet:
                    boxIcon.SetGray(false);
                    boxIcon.LoadImage("Atlas/LevelWindow/RGBA/LevelWindowAtlas_RGBA", "Active treasure chest_lock", Image =>
                    {
                        Image.SetNativeSize();
                    }, "Atlas/LevelWindow/RGBA/LevelWindowAtlasMat");
                    break;
                case AwardBoxState.Getted:
                    boxIcon.SetGray(false);
                    boxIcon.LoadImage("Atlas/LevelWindow/RGBA/LevelWindowAtlas_RGBA", "Active treasure chest_unlock", Image =>
                    {
                        Image.SetNativeSize();
                    }, "Atlas/LevelWindow/RGBA/LevelWindowAtlasMat");
                    break;
                default:

                    break;
            }
        }

        //上个章节
        void LastChapterBtn()
        {
            // A lastCId of 0 means there is no previous chapter, so only the sound plays.
            // SlideUI(-1) runs while CurrentChapter still names the old chapter and takes its page
            // from LevelModel.LastChapter. The new chapter is saved locally only if it is
            // activated.
            GameAudioManager.Inst.PlayAudioByID(113);
            if (LevelModel.Instance.CurrentChapter.lastCId.Equals(0))
            {
                return;
            }
            SlideUI(-1);
            LevelModel.Instance.CurrentChapter = ConfigManager.Instance.GetConfigFromDic<ChapterConfig>(LevelModel.Instance.CurrentChapter.lastCId);
            if (LevelModel.Instance.IsThisChapterActived(LevelModel.Instance.CurrentChapter.id))
            {
                LevelModel.Instance.OnRecordCurrentChapterIdForLocal(LevelModel.Instance.CurrentChapter);
            }
            Init();
        }

        //下个章节
        void NextChapterBtn()
        {
            // Mirrors LastChapterBtn. A nextCId of 0 ends after the sound, and SlideUI(1) reads
            // LevelModel.NextChapter before CurrentChapter moves forward.
            if (LevelModel.Instance.CurrentChapter.nextCId.Equals(0))
            {
                GameAudioManager.Inst.PlayAudioByID(113);
                return;
            }

            GameAudioManager.Inst.PlayAudioByID(113);
            SlideUI(1);
            LevelModel.Instance.CurrentChapter = ConfigManager.Instance.GetConfigFromDic<ChapterConfig>(LevelModel.Instance.CurrentChapter.nextCId);
            if (LevelModel.Instance.IsThisChapterActived(LevelModel.Instance.CurrentChapter.id))
            {
                LevelModel.Instance.OnRecordCurrentChapterIdForLocal(LevelModel.Instance.CurrentChapter);
            }
            Init();
        }


        //界面滑动
        void SlideUI(int direction, LevelDifficultyType CurChooseType = LevelDifficultyType.end)
        {
            // Only m_lastRoot and m_nextRoot are used, alternating roles. With bgWidth 1920 and
            // direction 1, the incoming root starts at x 1920 and tweens to 0 while the outgoing
            // one tweens from 0 to -1920 over one second. Direction -1 mirrors this, and direction
            // 0 snaps to m_lastRoot with no tween. Only direction 0 keeps the passed
            // CurChooseType; the other directions force it to end.
            lastSliderUiTweener.Kill();
            nextSliderUiTweener.Kill();

            float _time = 1;

            ChapterConfig nextChapter = null;
            if (direction.Equals(1))
            {
                if (m_currentRoot == m_lastRoot)
                {
                    m_lastRoot.localPosition = new Vector3(0, 0, 0);
                    m_nextRoot.localPosition = new Vector3(bgWidth, 0, 0);
                    nextSliderUiTweener = m_nextRoot.DOLocalMove(new Vector3(0, 0, 0), _time, true);
                    lastSliderUiTweener = m_lastRoot.DOLocalMove(new Vector3(-bgWidth, 0, 0), _time, true);
                    m_currentRoot = m_nextRoot;
                }
                else if (m_currentRoot == m_nextRoot)
                {
                    m_lastRoot.localPosition = new Vector3(bgWidth, 0, 0);
                    m_nextRoot.localPosition = new Vector3(0, 0, 0);
                    nextSliderUiTweener = m_nextRoot.DOLocalMove(new Vector3(-bgWidth, 0, 0), _time, true);
                    lastSliderUiTweener = m_lastRoot.DOLocalMove(new Vector3(0, 0, 0), _time, true);
                    m_currentRoot = m_lastRoot;
                }
                nextChapter = LevelModel.Instance.NextChapter;
                CurChooseType = LevelDifficultyType.end;
            }
            else if (direction.Equals(0))
            {
                m_currentRoot = m_lastRoot;
                m_lastRoot.localPosition = new Vector3(0, 0, 0);
                m_nextRoot.localPosition = new Vector3(bgWidth, 0, 0);
                nextChapter = LevelModel.Instance.CurrentChapter;
            }
            else if (direction.Equals(-1))
            {
                if (m_currentRoot == m_lastRoot)
                {
                    m_lastRoot.localPosition = new Vector3(0, 0, 0);
                    m_nextRoot.localPosition = new Vector3(-bgWidth, 0, 0);
                    lastSliderUiTweener = m_lastRoot.DOLocalMove(new Vector3(bgWidth, 0, 0), _time, true);
                    nextSliderUiTweener = m_nextRoot.DOLocalMove(new Vector3(0, 0, 0), _time, true);
                    m_currentRoot = m_nextRoot;
                }
                else if (m_currentRoot == m_nextRoot)
                {
                    m_lastRoot.localPosition = new Vector3(-bgWidth, 0, 0);
                    m_nextRoot.localPosition = new Vector3(0, 0, 0);

                    nextSliderUiTweener = m_nextRoot.DOLocalMove(new Vector3(bgWidth, 0, 0), _time, true);
                    lastSliderUiTweener = m_lastRoot.DOLocalMove(new Vector3(0, 0, 0), _time, true);
                    m_currentRoot = m_lastRoot;
                }

                CurChooseType = LevelDifficultyType.end;
                nextChapter = LevelModel.Instance.LastChapter;
            }
            // The effect moves to the incoming page and stays hidden until ShowLevelItemEffect
            // finds its item.
            levelFightEffect.transform.SetParent(m_currentRoot, false);
            levelFightEffect.SetActive(false);

            Transform _levelRoot = m_currentRoot.Find("levelRoot");
            // Old level items on the incoming page are removed before its new items are requested.
            UIUtils.ClearChildren(_levelRoot);

            AorRawImage _image = m_currentRoot.Find("back").GetComponent<AorRawImage>();
            // The chapter's localPosition pair places the page background.
            _image.transform.localPosition = new Vector2(nextChapter.localPosition[0], nextChapter.localPosition[1]);
            List<LevelItemData> _list = LevelModel.Instance.OnGetLevelesByChapter(LevelModel.Instance.CurrentDiffcultyType, nextChapter.id);

            _image.LoadImage(nextChapter.icon, image =>
            {
                // m_LevelItemList is cleared only when the background image arrives, so items from
                // the previous page stay in the list until then.
                m_LevelItemList.Clear();
                if (image != null)
                {
                    image.SetNativeSize();
                }
                CreateLevelItemes(_levelRoot, _list, CurChooseType);
            });
        }

        /// <summary>
        /// Requests one levelItem prefab per level, loaded asynchronously under _root, so items can
        /// arrive in any order.
        /// </summary>
        void CreateLevelItemes(Transform _root, List<LevelItemData> _list, LevelDifficultyType CurChooseType = LevelDifficultyType.end)
        {
            UIUtils.ClearChildren(_root);
            for (int i = 0; i < _list.Count; i++)
            {
                // Copies of i are needed because a C# for-loop variable is shared across
                // iterations, and the callbacks run after the loop has finished.
                int _index = i;

                int index = i;
                ResourceTool.CreatObj("TSUprefabs/LevelWindow/levelItem", _go =>
                {
                    // The window may already be destroyed when a load finishes; the item is then
                    // discarded.
                    if (this == null)
                    {
                        GameObject.Destroy(_go);
                        return;
                    }
                    // Each item is placed at its config's positionX/positionY and given its data,
                    // index, the window and the selection type.
                    _go.transform.localRotation = Quaternion.Euler(Vector3.zero);
                    _go.transform.localScale = Vector3.one;
                    (_go.transform as RectTransform).localPosition = new Vector3(_list[_index].config.positionX, _list[_index].config.positionY, 0);
                    LevelItem _levelItem = _go.GetComponent<LevelItem>();
                    _levelItem.OnInitData(_list[_index], this, _index, CurChooseType);
                    m_LevelItemList.Add(_levelItem);
                    // When the item with the last index loads, the drop toggle is reset. Setting
                    // isOn fires CheckDrop only if the toggle was on; CheckDrop2 then hides
                    // rewards without the click sound.
                    if (index == _list.Count - 1)
                    {
                        m_checkToggle.isOn = false;
                        CheckDrop2(false);
                    }
                    ShowLevelItemEffect();
                }, ELoadType.Async, true, _root);
            }
        }

        /// <summary>
        /// Refreshes both difficulty red points and the arrow red points for the chapters before
        /// and after chapterId.
        /// </summary>
        void UpdateRedPoint(long chapterId)
        {
            normalRedPointPref.InitLevelAward_Difficulty(LevelDifficultyType.Normal);
            difficultRedPointPref.InitLevelAward_Difficulty(LevelDifficultyType.Difficulty);
            this.m_kRedPoint_Left.InitLevelAward_Before(chapterId);
            this.m_kRedPoint_Right.InitLevelAward_After(chapterId);
        }

        void DownTouch(GameObject go, PointerEventData pd)
        {
            m_startPosition = pd.position;
        }

        /// <summary>
        /// A swipe counts when the horizontal travel exceeds 200 pixels. For example, a start at x
        /// 800 and an end at 550 gives -250, a left swipe that moves to the next chapter unless
        /// this is the last chapter of the difficulty. A right swipe calls LastChapterBtn, which
        /// checks for a previous chapter itself.
        /// </summary>
        void UpTouch(GameObject go, PointerEventData pd)
        {
            float _x = 200;
            m_endPosition = pd.position;
            float offsetPosition = m_endPosition.x - m_startPosition.x;
            if (Mathf.Abs(offsetPosition) > _x)
            {
                if (offsetPosition < 0)
                {
                    if (!LevelModel.Instance.IsTheLastChapter(LevelModel.Instance.CurrentChapter, LevelModel.Instance.CurrentDiffcultyType))
                    {
                        NextChapterBtn();
                    }
                }
                else
                {
                    LastChapterBtn();
                }
            }
            m_startPosition = Vector3.zero;
            m_endPosition = Vector3.zero;
        }

        protected override void OnDestroy()
        {
            // Restores PVP hero attributes, removes the global listeners added in OnAwake and asks
            // for a background music change.
            base.OnDestroy();

            BagManager.Inst.UpdateAllHeroPVPAttribute();
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.OnResUpdate, PveUpdate);

            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.InLevelViewJumpChapter, JumpToAssignChapter);

            AppMain.Instance.GlobalEvent.DispatchEvent(eName.NeedChangeBGMusic);
            AppMain.Instance.GlobalEvent.RemoveEvent(GameEvent.SG_OnUIClosed, OnUIClosed);
            AppMain.Instance.GlobalEvent.RemoveEvent(GameEvent.SG_OnUIOpened, OnUIOpened);
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.StartGuide, this.OnStartGuide);
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.EndGuide, this.OnEndGuide);
        }

        /// <summary>
        /// Toggle handler with the click sound that shows or hides the drop rewards on every listed
        /// level item.
        /// </summary>
        private void CheckDrop(bool state)
        {
            GameAudioManager.Inst.PlayAudioByID(113);
            if (state)
            {
                foreach (var item in m_LevelItemList)
                {
                    item.OnShowReward();
                }
            }
            else
            {
                foreach (var item in m_LevelItemList)
                {
                    item.OnHideReward();
                }
            }
        }

        /// <summary>
        /// Same show or hide as CheckDrop without the sound, for calls made from code.
        /// </summary>
        private void CheckDrop2(bool state)
        {
            if (state)
            {
                foreach (var item in m_LevelItemList)
                {
                    item.OnShowReward();
                }
            }
            else
            {
                foreach (var item in m_LevelItemList)
                {
                    item.OnHideReward();
                }
            }
        }

        /// <summary>
        /// When a guide starts, the fight effect is hidden and parked on the current page root.
        /// </summary>
        private void OnStartGuide(params object[] args)
        {
            if (levelFightEffect != null)
            {
                levelFightEffect.SetActive(false);
                levelFightEffect.transform.SetParent(m_currentRoot);
            }
        }

        /// <summary>
        /// When a guide ends, the effect is shown unless another guide is still running; it stays
        /// on the page root until ShowLevelItemEffect moves it back to the item.
        /// </summary>
        private void OnEndGuide(params object[] args)
        {
            if (levelFightEffect != null)
            {
                levelFightEffect.SetActive(!TriggerGuideModel.Instance.IsInGuide);
                levelFightEffect.transform.SetParent(m_currentRoot);
            }
        }

        /// <summary>
        /// Opening any window other than FloatTipWindow re-places the effect when this window is
        /// current and no guide runs, and hides it otherwise.
        /// </summary>
        private void OnUIOpened(params object[] args)
        {
            var _name = args[0] as string;
            if (_name == "FloatTipWindow")
            {
                return;
            }

            // Unity's overloaded equality makes a destroyed window compare equal to null, so a
            // destroyed window skips the rest.
            if (null == this)
            {
                return;
            }
            if ((ShowWindowManager.Instance.CurrentWindow == Def.eWindowType.LevelWindow) && !TriggerGuideModel.Instance.IsInGuide)
            {
                ShowLevelItemEffect();
                return;
            }
            if (levelFightEffect != null)
            {
                levelFightEffect.SetActive(false);
            }
        }

        /// <summary>
        /// Same rule as OnUIOpened, run when a window closes.
        /// </summary>
        private void OnUIClosed(params object[] args)
        {
            var _name = args[0] as string;
            if (_name == "FloatTipWindow" || null == this)
            {
                return;
            }

            if ((ShowWindowManager.Instance.CurrentWindow == Def.eWindowType.LevelWindow) && !TriggerGuideModel.Instance.IsInGuide)
            {
                ShowLevelItemEffect();
                return;
            }
            if (levelFightEffect != null)
            {
                levelFightEffect.SetActive(false);
            }
        }
    }
}
