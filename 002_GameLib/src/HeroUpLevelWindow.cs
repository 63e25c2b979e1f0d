/*
 * Runs the hero level-up panel, which shows the current level, an experience bar and the
 * experience-pool cost of raising one or five levels. OnStart takes the RoleData from StartArgs,
 * sets the bar at once through RoleExpUpdate(true) and fills the texts through InitData(true).
 * Each button checks the hero level cap and the experience pool, then upExp sends the request
 * through HeroNet. Its reply saves the previous level and experience, stores the new experience,
 * and runs a callback that plays a sound, animates the bar with RoleExpUpdate and refreshes the
 * texts with InitData. The animation plays one full fill for each level between lastLv and the
 * role's current level, then settles on expRate.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using HonorCore.Enent;
using HonorCore.Misc;
using HonorCore.Net;
using HonorCore.Config;
using HonorFore.GUI.AorUI.layout;
using HonorFore.App;

namespace GameLib
{
    class HeroUpLevelWindow : AorWindowBase
    {
        /// <summary>
        /// Root "Window#" under which every other widget of this panel is looked up.
        /// </summary>
        private Transform mWindow;
        private AorButton mClose;
        private AorRawImage mBg;
        private Slider _expSlider;
        private AorText _lvExp;
        private AorButton mOneBtn;
        private AorButton mFiveBtn;
        private AorText mOneCost;
        private AorText mFiveCost;
        private AorText mLv;
        private RoleData m_RoleData;
        private Transform mMax;
        private Transform mEffect;
        public override void OnAwake()
        {
            base.OnAwake();
            mWindow = transform.Find("Window#");
            mClose = UIUtils.GetChild<AorButton>(mWindow, "closeBtn", true);
            mBg = UIUtils.GetChild<AorRawImage>(mWindow, "Confirm/Background", true);
            _expSlider = UIUtils.GetChild<Slider>(mWindow, "Confirm/Level/Sld_Exp", true);
            _lvExp = UIUtils.GetChild<AorText>(mWindow, "Confirm/Level/Sld_Exp/Lbl_Exp", true);
            mOneBtn = UIUtils.GetChild<AorButton>(mWindow, "Confirm/Op/Btn_One", true);
            mFiveBtn = UIUtils.GetChild<AorButton>(mWindow, "Confirm/Op/Btn_Five", true);
            mOneCost = UIUtils.GetChild<AorText>(mWindow, "Confirm/cost/OneCost/Text", true);
            mFiveCost = UIUtils.GetChild<AorText>(mWindow, "Confirm/cost/FiveCost/Text", true);
            mLv = UIUtils.GetChild<AorText>(mWindow, "Confirm/Level/Lbl_Level", true);
            mMax = UIUtils.GetChild(mWindow, "Confirm/Level/Max", true);
            mEffect = UIUtils.GetChild(mWindow, "Confirm/Level/Sld_Exp/Effect", true);
        }

        #region 数据

        private int m_DomainThreshold = 10;
        /// <summary>
        /// Snapshot of the role's experience and level, taken on each InitData call.
        /// </summary>
        private long tempExp;
        private int tempLv;
        /// <summary>
        /// Fraction of the current level's experience span already filled. RoleExpUpdate computes
        /// it and TweenExp uses it as the final slider target.
        /// </summary>
        private float expRate;
        private bool m_ExpAccessing;
        private long m_useExpTime = 0;

        /// <summary>
        /// Level saved by the last upExp reply. RoleExpUpdate subtracts it from the current level
        /// to count how many full-bar fills to play. It starts at 1.
        /// </summary>
        private int lastLv = 1;
        /// <summary>
        /// Experience the role had before the last upExp reply.
        /// </summary>
        private long lastExp = 0;
        #endregion

        protected override void OnStart()
        {
            base.OnStart();

            // The window must be opened with the hero's RoleData as the first start argument,
            // because every method below reads m_RoleData.
            m_RoleData = StartArgs[0] as RoleData;

            // The progress-bar effect loads asynchronously. Passing false to SetParent keeps its
            // local layout under mEffect.
            HonorFore.Asset.ResourceTool.CreatObj("Effect/uiEffect/jindutiao_Effect/jindutiao_Effect", (game) => {
                game.transform.SetParent(mEffect, false);
            });

            mBg.LoadImage("Texture/Common/bg_common_04");
            mOneBtn.onClick.AddListener(UpLevelOne);
            mFiveBtn.onClick.AddListener(UpLevelFive);

            // The init flag sets the slider directly without a tween. This call has to follow the
            // m_RoleData assignment.
            RoleExpUpdate(true);
            InitData(true);
            mClose.onClick.AddListener(CloseClick);
            // Subscribes to the global experience event. OnDestroy removes the handler again.
            Main.Inst.GlobalEvent.AddEvent(eName.RoleExpUpdate, OnReceiveRoleExpUpdate);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            HonorFore.App.AppMain.Instance.GlobalEvent.RemoveEvent(eName.RoleExpUpdate, OnReceiveRoleExpUpdate);
        }

        private void OnReceiveRoleExpUpdate(params object[] args)
        {

        }

        private void InitData(bool isInit = false)
        {
            // Cost texts come from the config span that starts at the previous level's threshold,
            // not from current experience. For example, at Lv 3 with thresholds Lv2=100, Lv3=250
            // and Lv7=900, the one-level cost is 150 and the five-level cost (Lv3+4) is 800.
            long levelOneExp = CalculateExpNumber(0);
            long levelFiveExp = CalculateExpNumber(4);

            mOneCost.text = "x" + levelOneExp.ToString();
            mFiveCost.text = "x" + levelFiveExp.ToString();
            tempExp = m_RoleData.Exp;
            tempLv = m_RoleData.Lv;
            mLv.text = Lang.get("Common_Level_4", m_RoleData.Lv);

            // Config Exp values act as cumulative thresholds, so the previous level's value is the
            // base of the current span. At level 1 that base is 0.
            long lastExp = 0;
            if (m_RoleData.Lv > 1)
            {
                RoleExpConfig lastConfig = ConfigManager.Instance.GetConfigFromDic<RoleExpConfig>(m_RoleData.Lv - 1) ;
                lastExp = lastConfig.Exp;
            }

            RoleExpConfig config = ConfigManager.Instance.GetConfigFromDic<RoleExpConfig>(m_RoleData.Lv);
            long levelMaxExp = config.Exp;
            // Shows progress within the level. For example, with Exp 180, base 100 and threshold
            // 250, the text reads "80/150".
            _lvExp.text = (m_RoleData.Exp - lastExp) + "/" + (levelMaxExp - lastExp);

            // The Max marker is hidden first so it only shows while the role is at MaxLv, where it
            // replaces the experience label.
            mMax.gameObject.SetActive(false);
            if (m_RoleData.Lv >= m_RoleData.MaxLv)
            {
                _lvExp.gameObject.SetActive(false);
                mMax.gameObject.SetActive(true);

                // The bar is forced full only on the first fill. After an upgrade, TweenExp
                // already leaves the bar at 1 when the role ends at MaxLv.
                if (isInit)
                {
                    _expSlider.value = 1;
                }
            }
        }

        /// <summary>
        /// 预计算经验等级，不改变数据
        /// </summary>
        /// <param name="lv">+1即预计提升等级</param>
        /// <returns></returns>
        private long CalculateExpNumber(int lv)
        {
            long lastExp = 0;
            long maySelfExp = 0;

            if (m_RoleData.Lv > 1)
            {
                RoleExpConfig lastConfig = ConfigManager.Instance.GetConfigFromDic<RoleExpConfig>(m_RoleData.Lv - 1);
                lastExp = lastConfig.Exp;
            }

            // The target level is clamped to MaxLv. For example, at Lv 8 with MaxLv 10, lv 4 gives
            // 12, which is clamped to 10.
            int level = m_RoleData.Lv + lv;

            if (level >= m_RoleData.MaxLv)
            {
                level = m_RoleData.MaxLv;
            }

            var config = ConfigManager.Instance.GetConfigFromDic<RoleExpConfig>(level);

            maySelfExp = config.Exp - lastExp;

            return maySelfExp;
        }

        /// <summary>
        /// Plays one full-bar fill per gained level, recursing from each fill's completion
        /// callback, then animates to the fractional value stored in expRate.
        /// </summary>
        private void TweenExp(int count)
        {
            // A local copy is captured by the completion closure, which decrements it and recurses
            // until it reaches 0.
            int tempCount = count;
            if (tempCount > 0) //升级
            {
                mEffect.gameObject.SetActive(true);
                // Stops any running slider tween before starting a new full fill.
                _expSlider.DOKill();
                _expSlider.DOValue(1, 0.5f).OnComplete(() =>
                {
                    mEffect.gameObject.SetActive(false);
                    // After each fill the bar snaps back to 0 for the next level, but stays full
                    // at MaxLv. For example, count 2 with expRate 0.4 gives fill, reset, fill,
                    // reset, then a tween to 0.4.
                    _expSlider.value = m_RoleData.Lv == m_RoleData.MaxLv ? 1 : 0;

                    tempCount--;
                    TweenExp(tempCount);
                });
            }
            else
            {
                // The effect is shown only when there is partial progress to animate.
                if (expRate > 0)
                {
                    mEffect.gameObject.SetActive(true);
                }

                _expSlider.DOValue(expRate, 0.5f).OnComplete(() =>
                {
                    mEffect.gameObject.SetActive(false);
                });
            }
        }
         
        public void RoleExpUpdate(params object[] args)
        {
            // The optional first argument is an init flag. The button callbacks pass no arguments,
            // so they take the animated path.
            bool init = false;
            if (args.Length > 0)
            {
                init = (bool)args[0];
            }

            long lastExp = 0;
            long curExp = m_RoleData.Exp;
            int curLv = m_RoleData.Lv;
            // Number of levels gained since the last upExp reply, which is the number of full
            // fills TweenExp plays.
            int upLv = curLv - lastLv;
            if (m_RoleData.Lv > 1)
            {
                RoleExpConfig lastConfig = ConfigManager.Instance.GetConfigFromDic<RoleExpConfig>(m_RoleData.Lv - 1);
                lastExp = lastConfig.Exp;
            }

            RoleExpConfig curConfig = ConfigManager.Instance.GetConfigFromDic<RoleExpConfig>(m_RoleData.Lv);

            _lvExp.text = (m_RoleData.Exp - lastExp) + "/" + (curConfig.Exp - lastExp);

            // Ratio of progress within the level. For example, 80 of 150 gives about 0.533.
            float value = (float)(m_RoleData.Exp - lastExp) / (float)(curConfig.Exp - lastExp);
            expRate = value;

            if (init)
            {
                mEffect.gameObject.SetActive(false);
                _expSlider.value = expRate;
            }
            else
            {
                mEffect.gameObject.SetActive(!init);
                // The tween starts from the slider's current value and ends at expRate.
                TweenExp(upLv);
            }


        }

        private void UpLevelOne()
        {
            // Refuses the upgrade once the role's level has reached the hero level cap that
            // PlayerModel reports.
            if (PlayerModel.Inst.GetHeroLvLimit() <= m_RoleData.Lv)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("HeroWindowInfo_Tips5"));
                return;
            }
            // Only checks that the experience pool is not empty. The amount against the shown cost
            // is not compared here.
            if (PlayerModel.Inst.GetCoinCount(ResType.Res_HeroCardExpPool) <= 0)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("HeroView_Tips1"));
                return;
            }
            // In the reply callback, RoleExpUpdate runs before InitData, so the bar animates from
            // the new level while the texts refresh.
            upExp(1, () => {
                GameAudioManager.Inst.PlayAudioByID(10018);
                RoleExpUpdate();
                InitData();
            });
        }

        private void UpLevelFive()
        {
            if (PlayerModel.Inst.GetHeroLvLimit() <= m_RoleData.Lv)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("HeroWindowInfo_Tips5"));
                return;
            }
            if (PlayerModel.Inst.GetCoinCount(ResType.Res_HeroCardExpPool)  <= 0)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("HeroView_Tips1"));
                return;
            }
            // Same flow as UpLevelOne, with 5 passed to the request.
            upExp(5, () => {
                GameAudioManager.Inst.PlayAudioByID(10018);
                RoleExpUpdate();
                InitData();
            });
        }


        private void CloseClick()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.HeroUpLevelWindow);
        }

        /// <summary>
        /// type is passed unchanged to HeroNet.UPExp as 1 or 5. A null m_RoleData returns without
        /// sending anything or invoking the callback.
        /// </summary>
        private void upExp(int type, CallBack callBack = null)
        {
            if (m_RoleData == null)
            {
                return;
            }

            m_ExpAccessing = true;
            GameNetBase.getNet<HeroNet>().UPExp(m_RoleData.uid, type, (int exp) =>
            {
                // Previous level and experience are saved before the reply's experience replaces
                // Exp. The level itself is not set in this method.
                lastLv = m_RoleData.Lv;
                lastExp = m_RoleData.Exp;

                m_ExpAccessing = false;
                m_RoleData.Exp = exp;

                if (callBack != null)
                {
                    callBack();
                }
            });
        }
    }
}
