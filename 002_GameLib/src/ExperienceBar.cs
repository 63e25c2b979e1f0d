/*
 * Drives an experience slider and its label from an ExpInfo by tweening, with DOTween, from the
 * slider's current value up to the new total. Setting ExpInfo, directly or through Init, runs
 * RefreshUI, which first kills any running tween. An OldExp of -1 sizes the bar for the new
 * total's level and jumps to it. Any other OldExp goes to HasEffectUp, which resets the slider
 * range, invokes the level-up callback and may replay an effect object each time a level is
 * crossed. OnAwake must run before any refresh, because it finds the slider and label.
 */
using UnityEngine;
using HonorFore.App;
using HonorFore.Asset;
using UnityEngine.UI;
using HonorCore.Misc;
using DG.Tweening;

namespace GameLib
{
    public class ExperienceBar : MonoSwitch
    {
        const float GunDongTime = 1.0f;

        private Slider m_ExpSlider;
        private GameObject m_FillMask;
        private AorText m_ExpLabel;
        private ExpInfo m_ExpInfo;
        private CallBack m_FinishSilderCallBack;
        private CallBack<int> m_UpLvCallBack;

        private Coroutine m_SliderShowCoroutine;
        private GameObject m_EffectObj;

        /// <summary>
        /// Start value of each tween, read by the tween getter; it is copied from the slider before
        /// every tween.
        /// </summary>
        private long m_JinDu;
        private Tweener m_Tweener;

        public ExpInfo ExpInfo
        {
            get { return m_ExpInfo; }
            set
            {
                m_ExpInfo = value;
                // Assigning, even the same object again, restarts the display.
                RefreshUI();
            }
        }

        public override void OnAwake()
        {
            base.OnAwake();
            m_ExpSlider = transform.Find("slider").GetComponent<Slider>();

            m_FillMask = transform.Find("slider/Fill Area/Fill/Mask").gameObject;

            m_ExpLabel = transform.Find("Lbl_Exp").GetComponent<AorText>();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            if (m_EffectObj != null)
            {
                m_EffectObj.SetActive(false);
            }
            DOTween.Kill(m_Tweener);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            DOTween.Kill(m_Tweener);
        }

        public void Init(ExpInfo info, CallBack callBack = null, CallBack<int> upLvCallBack = null)
        {
            // The tween lambdas read these fields when they fire, so the callbacks are stored
            // before the setter starts the tween.
            m_FinishSilderCallBack = callBack;
            m_UpLvCallBack = upLvCallBack;
            ExpInfo = info;
        }

        private void RefreshUI()
        {
            if (m_ExpInfo == null) { return; }
            // The old tween is killed so that two tweens never write to the slider at once.
            if (m_Tweener != null && m_Tweener.IsPlaying())
            {
                m_Tweener.Kill();
            }
            m_ExpLabel.text = "";
            if (m_ExpInfo.OldExp == -1)
            {
                m_ExpLabel.text = m_ExpInfo.ExpUtils.GetExpBarStr(m_ExpInfo.NewExp);
                int lv = m_ExpInfo.ExpUtils.GetLvByExp(m_ExpInfo.NewExp);
                // At max level the range runs from the previous level's threshold; at level 10
                // that is GetExpByLv(9) up to GetExpByLv(11).
                m_ExpSlider.minValue = m_ExpInfo.ExpUtils.IsMaxlv(lv) ? m_ExpInfo.ExpUtils.GetExpByLv(lv - 1) : m_ExpInfo.ExpUtils.GetExpByLv(lv);
                m_ExpSlider.maxValue = m_ExpInfo.ExpUtils.GetExpByLv(lv + 1);
                m_ExpSlider.value = m_ExpSlider.minValue;
                m_JinDu = (long)m_ExpSlider.value;
                // With a duration of 0 the bar reaches NewExp at once; the setter clamps to
                // NewExp, and the label follows each value.
                m_Tweener = DOTween.To(() => { return m_JinDu; }, (p) =>
                {
                    if (p > m_ExpInfo.NewExp) { p = m_ExpInfo.NewExp; }
                    m_ExpSlider.value = p;
                    m_ExpLabel.text = m_ExpInfo.ExpUtils.GetExpBarStr(p);
                }, m_ExpInfo.NewExp, 0.0f).OnComplete(() =>
                {
                    if (m_FinishSilderCallBack != null) { m_FinishSilderCallBack(); }
                }).SetEase(Ease.OutSine);
            }
            else
            {
                HasEffectUp();
            }
        }

        /// <summary>
        /// 带升级特效
        /// </summary>
        private void HasEffectUp()
        {
            // The tween continues from whatever the slider currently shows, and the starting level
            // is worked out from that value.
            m_JinDu = (long)m_ExpSlider.value;
            int lv = m_ExpInfo.ExpUtils.GetLvByExp(m_JinDu);
            // The levels gained set both the duration, at 0.2 s per level (3 levels give 0.6 s,
            // none give 0.2 s), and how many effects play.
            int upLv = m_ExpInfo.ExpUtils.GetCanUpLvNum(m_ExpInfo.OldExp, m_ExpInfo.NewExp - m_ExpInfo.OldExp);
            m_ExpSlider.minValue = m_ExpInfo.ExpUtils.IsMaxlv(lv) ? m_ExpInfo.ExpUtils.GetExpByLv(lv - 1) : m_ExpInfo.ExpUtils.GetExpByLv(lv);
            m_ExpSlider.maxValue = m_ExpInfo.ExpUtils.GetExpByLv(lv + 1);
            m_ExpSlider.value = m_JinDu;
            m_Tweener = DOTween.To(() => { return m_JinDu; }, (p) =>
            {
                if (p > m_ExpInfo.NewExp) { p = m_ExpInfo.NewExp; }
                int couLv = m_ExpInfo.ExpUtils.GetLvByExp(p);
                // On a crossing, upLv drops and the effect replays while it stays above 0; with
                // upLv 3 the effect plays at the start, then on the first two crossings, but not
                // on the third. When a frame skips several levels, lv jumps straight to couLv and
                // the callback fires once.
                if (couLv > lv)
                {
                    if (--upLv > 0) { SetEffect(); }
                    lv = couLv;
                    m_ExpSlider.minValue = m_ExpInfo.ExpUtils.IsMaxlv(lv) ? m_ExpInfo.ExpUtils.GetExpByLv(lv - 1) : m_ExpInfo.ExpUtils.GetExpByLv(lv);
                    m_ExpSlider.maxValue = m_ExpInfo.ExpUtils.GetExpByLv(lv + 1);
                    m_UpLvCallBack?.Invoke(lv);
                }
                m_ExpSlider.value = p;
                m_ExpLabel.text = m_ExpInfo.ExpUtils.GetExpBarStr(p);
            }, m_ExpInfo.NewExp, upLv > 0 ? 0.2f * upLv : 0.2f).OnComplete(() =>
            {
                if (m_FinishSilderCallBack != null) { m_FinishSilderCallBack(); }
            }).SetEase(Ease.Linear);
            // The first effect plays at the start whenever at least one level is gained.
            if (upLv > 0) { SetEffect(); }
        }

        private void NoEffectUP()
        {
            m_JinDu = (long)m_ExpSlider.value;
            int lv = m_ExpInfo.ExpUtils.GetLvByExp(m_JinDu);
            int upLv = m_ExpInfo.ExpUtils.GetCanUpLvNum(m_ExpInfo.OldExp, m_ExpInfo.NewExp);
            m_ExpSlider.minValue = m_ExpInfo.ExpUtils.IsMaxlv(lv) ? m_ExpInfo.ExpUtils.GetExpByLv(lv - 1) : m_ExpInfo.ExpUtils.GetExpByLv(lv);
            m_ExpSlider.maxValue = m_ExpInfo.ExpUtils.GetExpByLv(lv + 1);
            m_ExpSlider.value = m_JinDu;
            m_Tweener = DOTween.To(() => { return m_JinDu; }, (p) =>
            {
                if (p > m_ExpInfo.NewExp) { p = m_ExpInfo.NewExp; }
                int couLv = m_ExpInfo.ExpUtils.GetLvByExp(p);
                if (couLv > lv)
                {
                    lv = couLv;
                    m_ExpSlider.minValue = m_ExpInfo.ExpUtils.IsMaxlv(lv) ? m_ExpInfo.ExpUtils.GetExpByLv(lv - 1) : m_ExpInfo.ExpUtils.GetExpByLv(lv);
                    m_ExpSlider.maxValue = m_ExpInfo.ExpUtils.GetExpByLv(lv + 1);
                    m_UpLvCallBack?.Invoke(lv);
                }
                m_ExpSlider.value = p;
                m_ExpLabel.text = m_ExpInfo.ExpUtils.GetExpBarStr(p);
            }, m_ExpInfo.NewExp, upLv > 3 ? 2.5f : 1f).OnComplete(() =>
            {
                if (m_FinishSilderCallBack != null) { m_FinishSilderCallBack(); }
            }).SetEase(Ease.OutSine);
        }

        private void SetEffect()
        {
            // Deactivating first makes the SetActive(true) that follows a fresh off-to-on toggle.
            if (m_EffectObj != null) { m_EffectObj.SetActive(false); }
            if (m_EffectObj == null)
            {
                // The load is asynchronous; its callback ignores a null result and destroys the
                // object if this component was destroyed meanwhile, since Unity's == treats a
                // destroyed component as null.
                ResourceTool.CreatObj("Effect/uiEffect/jindutiao_Effect/Jindutiao_Effect", obj =>
                {
                    if (obj == null) return;
                    if (this == null)
                    {
                        Destroy(obj);
                        return;
                    }
                    obj.transform.SetParent(transform, false);
                    obj.transform.localScale = new Vector3(0.75f, 1f, 1f);
                    m_EffectObj = obj;
                    m_EffectObj.SetActive(true);
                });
            }
            else
            {
                m_EffectObj.SetActive(true);
            }
        }
    }
}
