// Stand-in for HonorFore's AorWindowBase (HonorFore.GUI.AorUI.layout): a UI window made from a
// prefab by AorUIManager; it is opened with its start arguments and closed (destroyed) again.
using HonorCore.Misc;
using HonorFore.App;
using HonorFore.Game;
using UnityEngine;

namespace HonorFore.GUI.AorUI.layout
{
    /// <summary>
    /// Made by AorUIManager.GetUI (Awake calls OnAwake), given its StartArgs, then opened: Open shows
    /// it, raises GameEvent.SG_OnUIOpened (name, GameObject) and calls back; Unity's Start then calls
    /// OnStart and after it the OnEventInit hook. Close calls closeCallBack, raises SG_OnUIClosed and the
    /// caller's callback, and destroys the window (OnDestroy follows at the end of the frame).
    /// </summary>
    public partial class AorWindowBase : MonoSwitch
    {
        /// <summary>The arguments the window was opened with.</summary>
        public object[] StartArgs;

        /// <summary>Plays the open animation (windows here open at once).</summary>
        public bool IsUseOpenAni;

        public WindowType WindowType;

        /// <summary>Its parts play their open sound (no sound is heard here).</summary>
        public bool IsOpenAudio = true;

        /// <summary>Its parts play their close sound (no sound is heard here).</summary>
        public bool IsCloseAudio = true;

        /// <summary>Called once after OnStart (the window's events are set up by then).</summary>
        public CallBack OnEventInit;

        /// <summary>Called when the window closes.</summary>
        public CallBack closeCallBack;

        private bool _closed;

        /// <summary>The prefab path the window was made from.</summary>
        public string Path { get; internal set; }

        public bool IsOpen { get; private set; }

        protected override void Start()
        {
            base.Start();
            if (OnEventInit != null)
            {
                CallBack call = OnEventInit;
                OnEventInit = null;
                call();
            }
        }

        public void Open(CallBack finish = null)
        {
            _closed = false;
            IsOpen = true;
            gameObject.SetActive(true);
            AppMain.Instance.GlobalEvent.DispatchEvent(GameEvent.SG_OnUIOpened, name, gameObject);
            if (finish != null)
            {
                finish();
            }
        }

        public void Close(CallBack finish = null)
        {
            if (_closed)
            {
                if (finish != null)
                {
                    finish();
                }
                return;
            }
            _closed = true;
            IsOpen = false;
            if (closeCallBack != null)
            {
                CallBack call = closeCallBack;
                closeCallBack = null;
                call();
            }
            AppMain.Instance.GlobalEvent.DispatchEvent(GameEvent.SG_OnUIClosed, name, gameObject);
            if (finish != null)
            {
                finish();
            }
            Destroy(gameObject);
        }

        /// <summary>Shows or hides the window without closing it.</summary>
        public virtual void ShowActive(bool isShow)
        {
            gameObject.SetActive(isShow);
        }
    }
}
