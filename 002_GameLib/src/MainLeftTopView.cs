/*
 * Runs the top-left panel of the main view: a shop button labelled with a buff count, an activity
 * button, and a level reward box. The box's visibility, label and glow follow LvRewardModel's
 * state. OnAwake caches widgets by child path. OnStart wires the clicks, draws the buff count and
 * box once, and subscribes to three global events, which OnDestroy removes. Effects load
 * asynchronously through GameUtils.CreateContinueEffect, so their fields stay null until the load
 * callback runs. The guide effect and the icon shake last for a time passed with the jump event,
 * guarded by IsGuiding.
 */
using DG.Tweening;
using HonorCore.Misc;
using HonorFore.App;
using UnityEngine;
using UnityEngine.Events;
using HonorFore.Asset;
using HonorCore.Time;

namespace GameLib
{
    public class MainLeftTopView : HonorFore.App.MonoSwitch
    {
        private AorButton m_btnActivity;
        /// <summary>
        /// 商店按钮
        /// </summary>
        private AorButton m_btnShop;
        private AorText m_txtShopBuff;
        /// <summary>
        /// 宝箱按钮
        /// </summary>
        private AorButton m_btnLvAwardBox;
        private AorText m_txtLvAwardBox;
        private Transform m_effectRoot;
        private Transform m_effectGuideRoot;
        private Transform m_IconLvAwardBox;
        /// <summary>
        /// Glow effect on the reward box. It is created or reactivated in the CanGet state,
        /// destroyed in NotFinish and FinishAll, and null whenever none exists.
        /// </summary>
        private GameObject m_effectObj;
        /// <summary>
        /// Guide effect from JunpLvAwardBoxEffect; its own timer destroys it and resets this field
        /// to null.
        /// </summary>
        private GameObject m_effectGuideObj;

        private LvRewardModel m_lvRewardModel;
        private Transform mTran;
        /// <summary>
        /// Set while a guide effect is on screen; a second jump event arriving during that time is
        /// ignored.
        /// </summary>
        private bool isGuiding;
        private string effectPath = "";

        public Transform AwardEffectRoot { get { return m_effectRoot; } }

        public override void OnAwake()
        {
            base.OnAwake();
            mTran = transform;
            m_btnShop = UIUtils.GetChild<AorButton>(mTran, "shopBtn");
            m_btnActivity = UIUtils.GetChild<AorButton>(mTran, "activityBtn");
            m_txtShopBuff = UIUtils.GetChild<AorText>(mTran, "shopBtn/Text");
            m_btnLvAwardBox = UIUtils.GetChild<AorButton>(mTran, "lvBoxBtn");
            m_txtLvAwardBox = UIUtils.GetChild<AorText>(mTran, "lvBoxBtn/Text");
            m_effectRoot = UIUtils.GetChild<Transform>(mTran, "lvBoxBtn/effectRoot");
            m_effectGuideRoot = UIUtils.GetChild<Transform>(mTran, "lvBoxBtn/effectGuideRoot");
            m_IconLvAwardBox = UIUtils.GetChild<Transform>(mTran, "lvBoxBtn/Icon");
        }

        protected override void OnStart()
        {
            base.OnStart();
            UIUtils.JustAddOneButtonEvent(m_btnShop, OnBtnShopClick);
            UIUtils.JustAddOneButtonEvent(m_btnActivity, OnBtnActivityClick);
            UIUtils.JustAddOneButtonEvent(m_btnLvAwardBox, OnBtnLvAwardBoxClick);

            // The model is cached before the first UpdateLvAwardBox because that method reads it
            // straight away. The event handlers are added only after the first draw.
            m_lvRewardModel = LvRewardModel.Inst;

            UpdateMainBuff();
            UpdateLvAwardBox();

            // UpdateMainBuff is called above with no args, which takes its unconditional path.
            // QueueChange events pass the queue type as args[0].
            Main.Inst.GlobalEvent.AddEvent(MSGQueueState.QueueChange, UpdateMainBuff);
            Main.Inst.GlobalEvent.AddEvent(eNameUI.MainLeftTopView_Refresh, UpdateLvAwardBox);
            Main.Inst.GlobalEvent.AddEvent(eNameUI.MainLeftTopView_JunpEffect, JunpLvAwardBoxEffect);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Each handler added in OnStart is removed here with the same event key and method.
            Main.Inst.GlobalEvent.RemoveEvent(MSGQueueState.QueueChange, UpdateMainBuff);
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.MainLeftTopView_Refresh, UpdateLvAwardBox);
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.MainLeftTopView_JunpEffect, JunpLvAwardBoxEffect);
        }

        private void UpdateLvAwardBox(params object[] args)
        {
            // CalculateCurID runs first so that rewardState and GetAwardLv match the player's
            // current level before the switch reads them.
            m_lvRewardModel.CalculateCurID();
            switch (m_lvRewardModel.rewardState)
            {
                case LvRewardState.CanGet:
                    m_btnLvAwardBox.gameObject.SetActive(true);
                    m_txtLvAwardBox.text = Lang.get("BoxByLv", m_lvRewardModel.GetAwardLv);
                    // At most one glow is kept. An existing glow is only reactivated; otherwise a
                    // new one is loaded and stored in the load callback.
                    if (m_effectObj == null)
                    {
                        GameUtils.CreateContinueEffect("Effect/uiEffect/Qishi_rongyao/qishi_rongyao_Effect_02", m_effectRoot, delegate (GameObject obj)
                        {
                            m_effectObj = obj;
                            m_effectObj.SetActive(true);
                        }, CurWindowType());
                    }
                    else
                    {
                        m_effectObj.SetActive(true);
                    }
                    break;
                case LvRewardState.NotFinish:
                    m_btnLvAwardBox.gameObject.SetActive(true);
                    m_txtLvAwardBox.text = Lang.get("BoxByLv", m_lvRewardModel.GetAwardLv);
                    // NotFinish keeps the button and its level label but removes the glow.
                    m_effectObj?.SetActive(false);
                    if (m_effectObj != null)
                    {
                        Destroy(m_effectObj);
                        m_effectObj = null;
                    }
                    break;
                case LvRewardState.FinishAll:
                    // FinishAll hides the whole button and removes the glow.
                    m_btnLvAwardBox.gameObject.SetActive(false);
                    if (m_effectObj != null)
                    {
                        Destroy(m_effectObj);
                        m_effectObj = null;
                    }
                    break;
                default:
                    break;
            }
        }

        private void UpdateMainBuff(params object[] args)
        {
            // Recounts when called with no args, or when the changed queue is Buff or Protect;
            // other queue types are ignored. args[0] has to be a boxed MSGQueueType for the cast.
            if (args.Length <= 0 || (MSGQueueType)args[0] == MSGQueueType.Buff || (MSGQueueType)args[0] == MSGQueueType.Protect)
            {
                int buffCount = 0;
                var buffList = MSGQuequeManager.Inst.GetMSGQueueListByType(MSGQueueType.Buff);
                if (buffList != null)
                {
                    // Only FightBenefit and ResBenefit buffs count. Example: with 3 Buff queue
                    // entries of which 2 are benefit types, and a model sum of 5, the label is
                    // built from (2, 5).
                    for (int i = 0; i < buffList.Count; i++)
                    {
                        var type = BuffModel.Instance.GetBuffType(buffList[i].SID);
                        if (type == BuffType.FightBenefit || type == BuffType.ResBenefit)
                            buffCount++;
                    }
                }
                var buffSum = MainBuffModel.Instance.GetBuffSumCount();
                m_txtShopBuff.text = Lang.get("Buff_BtnName", buffCount, buffSum);
            }
        }

        private void OnBtnActivityClick()
        {
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.ActivityWindow, ELoadType.Default);
        }
        
        private void OnBtnLvAwardBoxClick()
        {
            LvRewardState rewardState = m_lvRewardModel.rewardState;
            switch (rewardState)
            {
                // What a click does depends on the state: CanGet claims the reward, NotFinish
                // previews the current reward list, and FinishAll only logs.
                case LvRewardState.CanGet:
                    m_lvRewardModel.GetAward();//显示UI弹框
                    break;
                case LvRewardState.NotFinish:
                    // The preview window's title is the reward level as text.
                    string title = m_lvRewardModel.GetAwardLv.ToString();
                    ShowWindowManager.Instance.OpenUI(Def.eWindowType.CommonAwardCheckWindow, ELoadType.Default
                        , m_lvRewardModel.GetCurAwardList(),                        // 奖励列表 
                        CommonAwardCheckWindow.CheckType.UserLvAward,               // 显示类型
                        title,                                                      // 标题      （可填可不填）
                        false);                                                     // 是否全部领取（可填可不填，默认true）
                    break;
                case LvRewardState.FinishAll:
                    // UpdateLvAwardBox hides the button in FinishAll, so a click in this state
                    // only logs.
                    Debug.LogError("###有问题");
                    break;
                default:
                    break;
            }
        }

        public bool IsGuiding { get => isGuiding; private set => isGuiding = value; }

        public void JunpLvAwardBoxEffect(params object[] args)
        {
            // args[0] holds the guide duration in seconds as a boxed float. Without it, or while a
            // guide is already running, nothing happens.
            if (args == null || args.Length < 1)
                return;

            if (IsGuiding)
                return;
            GameUtils.CreateContinueEffect("Effect/uiEffect/UI_shouzhi_effect/ui_zhishi_effect_2", m_effectGuideRoot, delegate (GameObject obj)
            {
                // If the view was destroyed before the effect finished loading, the new effect is
                // destroyed at once so it is not left behind.
                if (this == null)
                {
                    Destroy(obj);
                    return;
                }
                IsGuiding = true;
                m_effectGuideObj = obj;
                // DOTween shake on the icon: 1 second, up to 20 degrees around z, vibrato 10,
                // randomness 180, repeated 5 times yoyo.
                m_IconLvAwardBox.DOShakeRotation(1, Vector3.forward * 20, 10, 180).SetLoops(5, LoopType.Yoyo);
                // After args[0] seconds the guide effect is removed and IsGuiding is cleared,
                // which lets the next jump event play.
                TimerManager.AddTimer((float)args[0], () =>
                {
                    if (m_effectGuideObj != null)
                    {
                        Destroy(m_effectGuideObj);
                    }
                    m_effectGuideObj = null;
                    IsGuiding = false;
                });
            }, CurWindowType());
        }

        /// <summary>
        /// Supplies the window type passed to CreateContinueEffect: the main page in the MainGame
        /// scene, the map view page in any other scene.
        /// </summary>
        private Def.eWindowType CurWindowType()
        {
            if (AppMain.Instance.GetManager<StageManager>().CurSceneType == SceneType.MainGame)
            {
                return Def.eWindowType.TS_MainPage;
            }
            else
            {
                return Def.eWindowType.MapViewPage;
            }
        }

        /// <summary>
        /// 设置指引特效状态
        /// </summary>
        public void SetAllEffectState(bool _state)
        {
            // Only toggles visibility and destroys nothing. A later UpdateLvAwardBox in CanGet
            // reactivates the glow whatever was set here.
            if (m_effectObj != null)
            {
                m_effectObj.gameObject.SetActive(_state);
            }
            if (m_effectGuideObj != null)
            {
                m_effectGuideObj.gameObject.SetActive(_state);
            }
        }


        private void OnBtnShopClick()
        {
            ShopMallModel.Inst.OpenPanel(Def.ShopType.Mall, 4);
        }
    }
}
