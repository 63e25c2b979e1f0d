/*
 * Plays the effect prefab chosen by TownChangeEffectModel inside this window, then closes after a
 * fixed delay. The asynchronous load and the close timer start independently in OnStart, and each
 * callback first checks whether the window still exists. Close runs the model's pending
 * closeCallback once, closes the window and resets the model's effectType to end.
 */
using HonorCore;
using HonorCore.Time;
using HonorFore.Asset;
using HonorFore.GUI.AorUI.layout;
using UnityEngine;

namespace GameLib
{
    public class TownChangeEffectWindow : AorWindowBase
    {
        public override void OnAwake()
        {
            base.OnAwake();
        }
        protected override void OnStart()
        {
            base.OnStart();
            ResourceTool.CreatObj(TownChangeEffectModel.Inst.GetEffectPath(), (GameObject res) =>
            {
                // Unity's null check skips a load that finishes after the window was destroyed or
                // that produced nothing.
                if (null == res || this == null || this.gameObject == null)
                {
                    return;
                }
                // With worldPositionStays false the prefab keeps its local layout; the zero
                // offsets then make its rect match its anchors.
                res.transform.SetParent(transform, false);
                RectTransform rt = res.GetComponent<RectTransform>();          
                rt.offsetMin = Vector2.zero;
                rt.offsetMax = Vector2.zero;
                Animator anim = res.GetComponent<Animator>();
            });
            // The 2.88-second delay runs regardless of when the load finishes, so the window may
            // close before the effect appears.
            float delyTime = 2.88f;
            TimerManager.AddTimer(delyTime, delegate {
                if (this == null || this.gameObject == null)
                {
                    return;
                }
                Close();
            }, true, false);
        }

        private void Close(params object[] arms)
        {
            // The callback is cleared right after it runs, so it fires only once per opening, and
            // before CloseUI.
            if (TownChangeEffectModel.Inst.closeCallback != null)
            {
                TownChangeEffectModel.Inst.closeCallback();
                TownChangeEffectModel.Inst.closeCallback = null;
            }
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.TownChangeEffectWindow);
            // effectType is reset last, so NeedShowEffect reads false once the window has closed.
            TownChangeEffectModel.Inst.effectType = TownChangeEffectModel.EffectType.end;
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
        }
    }

}
