/*
 * Reads its start args in a fixed order, fills the content with one item prefab per award, and
 * plays a sound. The prefabs load asynchronously, so each load callback checks that the window
 * still exists and destroys a prefab that arrives too late. OnDestroy is the one exit for every
 * way of closing. It removes the auto-close timer, runs the callback and sends the close event,
 * whether the window was closed by the timer, the button or from outside.
 */
using System.Collections.Generic;
using HonorCore.Misc;
using HonorCore.Time;
using HonorFore.App;
using HonorFore.GUI.AorUI.layout;
using UnityEngine;

namespace GameLib
{
    /// <summary>
    /// Shows the awards just gained. Start args: [List&lt;ItemData&gt;, AwardCloseType, title
    /// (null for the default), close callback, first-award flag]. AutoClose closes it after two
    /// seconds; BtnClose waits for the button. Closing runs the callback and sends
    /// GetAwardWindow_Close.
    /// </summary>
    public class GetAwardWindow : AorWindowBase
    {
        private const float AUTO_CLOSE_TIME = 2f;

        private List<ItemData> m_itemList;
        private CallBack m_closeCallBack;
        private bool m_bFirst;

        protected override void OnStart()
        {
            base.OnStart();
            object[] args = StartArgs;
            // All five args must be present: args[1] and args[4] are unboxed directly and throw if
            // they are missing or of another type.
            m_itemList = args[0] as List<ItemData>;
            AwardCloseType closeType = (AwardCloseType)args[1];
            string title = args[2] as string;
            m_closeCallBack = args[3] as CallBack;
            m_bFirst = (bool)args[4];

            UIUtils.GetChild<AorText>(gameObject, "Title").text = string.IsNullOrEmpty(title) ? Lang.get("Common_GetAward") : title;
            AorButton closeBtn = UIUtils.GetChild<AorButton>(gameObject, "CloseBtn");
            closeBtn.gameObject.SetActive(closeType == AwardCloseType.BtnClose);
            UIUtils.JustAddOneButtonEvent(closeBtn, CloseView);
            Transform content = UIUtils.GetChild<Transform>(gameObject, "Content");
            for (int i = 0; i < m_itemList.Count; i++)
            {
                // Taken per pass so that each load callback sets its own item.
                ItemData item = m_itemList[i];
                ItemPref.LoadPref((GameObject obj) =>
                {
                    // Unity's overloaded null check, true once the window has been destroyed
                    // before the prefab finished loading.
                    if (null == this)
                    {
                        Object.Destroy(obj);
                        return;
                    }
                    ItemPref itemPref = obj.GetComponent<ItemPref>();
                    itemPref.SetData(item);
                    itemPref.ShowCount(true);
                    itemPref.ShowName(true);
                    obj.SetActive(true);
                }, content);
            }
            GameAudioManager.Inst.PlayAudioByID(18);
            if (closeType == AwardCloseType.AutoClose)
            {
                // The window closes after AUTO_CLOSE_TIME seconds; with BtnClose only the button
                // or an outside close ends it.
                TimerManager.AddTimer(AUTO_CLOSE_TIME, CloseView, true, false);
            }
        }

        private void CloseView()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.GetAwardWindow);
        }

        protected override void OnDestroy()
        {
            // The timer is removed first, so a pending auto close cannot fire after the window is
            // gone.
            TimerManager.RemoveTimer(CloseView);
            base.OnDestroy();
            if (m_closeCallBack != null)
            {
                m_closeCallBack();
            }
            // The first-award flag is passed on to the listeners.
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.GetAwardWindow_Close, m_bFirst);
        }
    }
}
