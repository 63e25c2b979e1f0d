/*
 * Drives a general sure/confirm popup whose content comes from a PopViewInfo in the window's first
 * start argument. OnStart caches the child widgets under "root" and wires the buttons. It also
 * makes sure a GraphicRaycaster exists, with its reversed-graphics setting tied to the language
 * direction. OnOpen then reads the info, and InitView lays out the title, text, buttons, optional
 * cost and don't-show-again toggle. A click hides the panel, stores a callback in m_nCloseDoFunc
 * and asks ShowWindowManager to close the pop window. OnDestroy removes the timer, runs that
 * stored callback and tells PopViewManager to stop showing popups. When the info carries an end
 * time, a timer cancels the popup once Unix time reaches it.
 */
using UnityEngine;
using HonorFore.GUI.AorUI.layout;
using UnityEngine.UI;
using HonorFore.App;

namespace GameLib
{
    internal class PopViewController : AorWindowBase
    {
        PopViewInfo m_curShowInfo;

        GameObject m_objConfirm;
        AorText m_txtTitle;
        Text m_txtContent;
        Text m_txtTip;
        private AorButton m_btnSure;
        AorText m_txtSure;
        private AorButton m_btnCancel;
        AorText m_txtCancel;
        AorButton m_btnClose;

        GameObject m_objSureCost;
        AorImage m_imgSureCost;
        Text m_txtSureCost;
        Text m_txtSureFree;


        Toggle m_togShow;
        Text m_togShowText;


        private Color m_colorContent;
        /// <summary>
        /// Set by InitView to the same info as m_curShowInfo; the click callbacks read this field.
        /// </summary>
        private PopViewInfo m_curInfo;


        HonorFore.GUI.AorUI.layout.AorWindowBase m_kAorWindow;

        /// <summary>
        /// Set by a sure or cancel click and run only in OnDestroy, so the OK or cancel handler
        /// fires as the window is torn down. If the window closes any other way, this stays null
        /// and no handler runs.
        /// </summary>
        HonorCore.Misc.CallBack m_nCloseDoFunc;

        protected override void OnStart()
        {
            base.OnStart();

            m_objConfirm = UIUtils.GetChild(gameObject, "root");
            m_txtTitle = UIUtils.GetChild<AorText>(m_objConfirm, "Lbl_Title");
            m_txtContent = UIUtils.GetChild<Text>(m_objConfirm, "Lbl_Content");
            m_txtTip = UIUtils.GetChild<Text>(m_objConfirm, "Lbl_Tip");
            // Saves the prefab's content color so InitView can restore it whenever it resets the
            // text.
            m_colorContent = m_txtContent.color;
            m_btnSure = UIUtils.GetChild<AorButton>(m_objConfirm, "Op/Btn_Sure");
            m_btnSure.onClick.AddListener(OnBtnSureClick);
            m_txtSure = UIUtils.GetChild<AorText>(m_objConfirm, "Op/Btn_Sure/Text");
            m_btnCancel = UIUtils.GetChild<AorButton>(m_objConfirm, "Op/Btn_Cancel");
            m_btnCancel.onClick.AddListener(OnBtnCancelClick);
            m_txtCancel = UIUtils.GetChild<AorText>(m_objConfirm, "Op/Btn_Cancel/Text");
            m_btnClose = UIUtils.GetChild<AorButton>(m_objConfirm, "btn_close");
            // The close button shares the cancel path, so it also runs the cancel handler.
            m_btnClose.onClick.AddListener(OnBtnCancelClick);

            m_objSureCost = UIUtils.GetChild(m_objConfirm, "Op/Btn_Sure/Cost");
            m_imgSureCost = UIUtils.GetChild<AorImage>(m_objSureCost, "Icon");
            m_txtSureCost = UIUtils.GetChild<Text>(m_objSureCost, "Text");

            m_txtSureFree = UIUtils.GetChild<Text>(m_btnSure.gameObject, "Free");

            m_togShow = UIUtils.GetChild<Toggle>(m_objConfirm, "Bg/TogShow");
            m_togShowText = UIUtils.GetChild<Text>(m_objConfirm, "Bg/TogShow/Label");

            UnityEngine.UI.GraphicRaycaster r = transform.GetComponent<UnityEngine.UI.GraphicRaycaster>();
            if (r == null)
            {
                r = this.gameObject.AddComponent<UnityEngine.UI.GraphicRaycaster>();
            }
            // For right-to-left languages this is false, so graphics facing backwards still
            // receive raycasts.
            r.ignoreReversedGraphics = !Lang.isRTL;


            m_kAorWindow = this.GetComponent<HonorFore.GUI.AorUI.layout.AorWindowBase>();

            OnOpen();
        }

        void OnOpen()
        {
            m_curShowInfo = m_kAorWindow.StartArgs[0] as PopViewInfo;
            InitData();
        }

        void InitData()
        {
            // Sure and Confirm both go to InitView. Any other type leaves the widgets untouched
            // but can still start the end-time timer below.
            switch (m_curShowInfo.m_Type)
            {
                case PopView_Type.Sure:
                    {
                        InitView(m_curShowInfo);
                        break;
                    }
                case PopView_Type.Confirm:
                    {
                        InitView(m_curShowInfo);
                        break;
                    }
            }
            // Zero means no timeout; any other value is compared against the current Unix time in
            // OnTimer.
            if (m_curShowInfo.m_nEndTime != 0)
            {
                HonorCore.Time.TimerManager.AddTimer(1f, OnTimer);
            }
        }
        void OnTimer()
        {
            // Once the current time reaches the end time, the popup is cancelled as if the player
            // had pressed cancel.
            if (HonorCore.Time.TimeKit.GetNowUnixTime() >= m_curShowInfo.m_nEndTime)
            {
                this.OnBtnCancelClick();
            }
        }
        public void InitView(PopViewInfo info)
        {
            m_curInfo = info;
            if (info.m_strTitle.Equals(string.Empty))
            {
                m_txtTitle.text = Lang.get("Common_Title");
            }
            else
            {
                m_txtTitle.text = info.m_strTitle;
            }

            m_btnClose.gameObject.SetActive(info.m_bShowExitBtn);

            m_txtContent.text = info.m_strContent;
            m_txtContent.color = m_colorContent;

            // Confirm shows both buttons side by side; Sure hides cancel and moves the sure button
            // to x 25.
            if (info.m_Type == PopView_Type.Confirm)
            {
                m_btnCancel.gameObject.SetActive(true);
                m_btnSure.gameObject.SetActive(true);
                m_btnCancel.transform.localPosition = new Vector3(-92, -102, 0);
                m_btnSure.transform.localPosition = new Vector3(142, -102, 0);
            }
            else if (info.m_Type == PopView_Type.Sure)
            {
                m_btnCancel.gameObject.SetActive(false);
                m_btnSure.gameObject.SetActive(true);
                m_btnSure.transform.localPosition = new Vector3(25, -102, 0);
            }

            // Any pop type other than NONE offers the don't-show-again toggle. Its state is saved
            // for that type only on the sure path.
            if (info.m_PopType != POP_TYPE.NONE)
            {
                m_togShow.gameObject.SetActive(true);
                m_togShowText.text = Lang.get("Common_NowShowAnymore");
            }
            else
            {
                m_togShow.gameObject.SetActive(false);
            }

            // Null or empty button texts fall back to the localized Cancel and Sure labels.
            if (info.m_strCancelText != null && !info.m_strCancelText.Equals(string.Empty))
            {
                m_txtCancel.text = info.m_strCancelText;
            }
            else
            {
                m_txtCancel.text = Lang.get("Common_Cancel");
            }
            if (info.m_strSureText != null && !info.m_strSureText.Equals(string.Empty))
            {
                m_txtSure.text = info.m_strSureText;
            }
            else
            {
                m_txtSure.text = Lang.get("Common_Sure");
            }

            // A positive cost shows the icon and the amount, e.g. a cost of 50 shows "50", in red
            // when the player cannot afford it. A cost type with amount zero shows the Free label
            // instead, and no cost type hides both.
            if (m_curInfo.m_nCostType != ResType.Null && m_curInfo.m_nCostNum > 0)
            {
                m_txtSureFree.gameObject.SetActive(false);
                m_objSureCost.SetActive(true);
                m_imgSureCost.LoadImage("Atlas/Common/RGB/Common_RGB", GameUtils.GetResSpriteNameByType_2(m_curInfo.m_nCostType));
                m_txtSureCost.text = m_curInfo.m_nCostNum.ToString();
                m_txtSureCost.color = PlayerModel.Inst.CheckCoinEnough(m_curInfo.m_nCostType, (int)m_curInfo.m_nCostNum) ? ColorTools.Color_White : ColorTools.red;
            }
            else if (m_curInfo.m_nCostType != ResType.Null && m_curInfo.m_nCostNum == 0)
            {
                m_txtSureFree.gameObject.SetActive(true);
                m_objSureCost.SetActive(false);
            }
            else
            {
                m_txtSureFree.gameObject.SetActive(false);
                m_objSureCost.SetActive(false);
            }

            if (string.IsNullOrEmpty(m_curInfo.m_strBottomTip))
            {
                m_txtTip.gameObject.SetActive(false);
            }
            else
            {
                m_txtTip.gameObject.SetActive(true);
                m_txtTip.text = m_curInfo.m_strBottomTip;
            }

            m_objConfirm.SetActive(true);
        }

        void OnBtnSureClick()
        {
            // The panel is hidden at once, and the OK handler is deferred into m_nCloseDoFunc so
            // it runs from OnDestroy.
            m_objConfirm.SetActive(false);
            m_nCloseDoFunc = () =>
            {
                if (null != m_curInfo.m_okHandler)
                {
                    m_curInfo.m_okHandler(m_curInfo.m_opArgs);
                    m_curInfo.m_nEndTime = 0;
                }
                // The toggle is read when the deferred callback runs, not at click time.
                if (m_togShow.isOn)
                {
                    PlayerPrefsManager.Instance.SetNotPopState(m_curInfo.m_PopType);
                }
            };
            CloseView();
        }

        void OnBtnCancelClick()
        {
            m_objConfirm.SetActive(false);
            m_nCloseDoFunc = () =>
            {
                if (null != m_curInfo.m_cancelHandler)
                {
                    // Here the end time is reset before the handler runs; on the sure path it is
                    // reset after the handler, and only when a handler exists.
                    m_curInfo.m_nEndTime = 0;
                    m_curInfo.m_cancelHandler(m_curInfo.m_cancelArgs);
                }
            };
            CloseView();
        }



        int GetSpacingByContent(string content)
        {
            if (content.Length <= 2)
            {
                return 40;
            }
            return 0;
        }

        void CloseView(HonorCore.Misc.CallBack back = null)
        {
            // Closes through the window manager by window type rather than through this instance,
            // passing the optional callback along.
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.PopWindow, back);
        }

        protected override void OnDestroy()
        {
            // Removing the timer first stops further end-time checks before the stored handler
            // runs.
            HonorCore.Time.TimerManager.RemoveTimer(OnTimer);
            base.OnDestroy();
            if (null != m_nCloseDoFunc)
            {
                m_nCloseDoFunc.Invoke();
            }
            // Runs after the stored handler, so the popup manager is told the view has stopped
            // only once its callback has finished.
            PopViewManager.Instance.StopShowPopView();
        }

    }
}
