/*
 * A lazily created singleton that holds the state shared with TownChangeEffectWindow: which effect
 * to play and the callbacks for the effect window. A caller sets effectType, then opens the window
 * through OpenPanel or OpenEffectPanel. The window reads GetEffectPath on start. On close, it
 * invokes and clears closeCallback and resets effectType to end, which makes NeedShowEffect false.
 */
using UnityEngine;
using HonorCore;
using HonorCore.Misc;
using HonorFore.Asset;
using HonorFore.GUI.AorUI.layout;

namespace GameLib
{
    public class TownChangeEffectModel
    {
        public enum EffectType
        {
            GongChengShengLi,
            /// <summary>
            /// end is the "no effect pending" value. It is also the default, since it is not the
            /// first member, so a fresh instance starts with GongChengShengLi.
            /// </summary>
            end,
        }

        private static TownChangeEffectModel instance;
        public static TownChangeEffectModel Inst
        {
            get
            {
                if (instance == null)
                {
                    instance = new TownChangeEffectModel();
                }
                return instance;
            }
        }

        public CallBack EventUpcallback = null;
        public bool autoClose;

        public EffectType effectType;

        /// <summary>
        /// Run once by TownChangeEffectWindow.Close and then cleared.
        /// </summary>
        public CallBack closeCallback = null; 

        public void OpenPanel(CallBack _eventUpcallback, bool _autoClose = true)
        {
            EventUpcallback = _eventUpcallback;
            autoClose = _autoClose;
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.TownChangeEffectWindow);
        }

        public bool NeedShowEffect
        {
            get
            {
                // True for any value other than end, so it stays true until the window closes.
                return !(effectType == EffectType.end);
            }
        }

        public void OpenEffectPanel(CallBack _callback)
        {
            closeCallback = _callback;
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.TownChangeEffectWindow);
        }

        /// <summary>
        /// Only GongChengShengLi maps to a prefab path; end and any unhandled value return null.
        /// </summary>
        public string GetEffectPath()
        {
            string path = null;
            switch (effectType)
            {
                case EffectType.GongChengShengLi:
                    path = "Effect/uiEffect/gongcheng_effect/gongcheng_effect";
                    break;
            }
            return path;
        }

    }
}
