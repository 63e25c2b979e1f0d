/*
 * Shows the guild log in five tabs, each with its own log type, title and pair of icons. OnStart
 * builds the tag bar and lists, and each tag click sets m_nCurType and calls UpdateView. The first
 * time a type is shown, UpdateView requests it through SociatySystemNet. Once that type's callback
 * has run, later visits read it straight from SociatySystemModel. In both cases MyScrollList then
 * creates the rows and fills each one through RefreshItem.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using HonorCore.Net;
using HonorFore.App;
using HonorCore.Misc;
using UnityEngine.UI;
using HonorCore;
using HonorFore.GUI.AorUI.layout;
using HonorFore.Asset;
using System.Linq;

namespace GameLib
{
    public class SociatyLogWindow : AorWindowBase
    {
        private AorWindowBase m_AorWindowBase;

        private List<string> m_logList;

        private PageTagManager m_kPageTagManager;

        //滚动界面
        private MyScrollList _MyScrollList;

        private RectTransform m_rectGrid;

        /// <summary>
        /// Records whether each log type's data has come back from the server in this window.
        /// OnStart sets all five to false, and only UpdateView's network callback sets a type to
        /// true.
        /// </summary>
        Dictionary<SociatyLogType,bool> m_bHasGetInfo = new Dictionary<SociatyLogType, bool>();

        private AorRawImage mBG;

        /// <summary>
        /// The current tab's log type. UpdateView uses it to index m_bHasGetInfo, so it must be one
        /// of the five keys that OnStart adds.
        /// </summary>
        private SociatyLogType m_nCurType = SociatyLogType.Annoucement;

        private List<string> m_unselectedIconNameList;
        private List<string> m_selectedIconNameList;
        private List<string> logTittleList;
        private AorText mTittle;
        public override void OnAwake()
        {
            base.OnAwake();
            mTittle = UIUtils.GetChild<AorText>(transform, "Window#/Panel/Background/Txt_Title");
            mBG = UIUtils.GetChild<AorRawImage>(transform, "Window#/Panel/Background");
        }

        protected override void OnStart()
        {
            base.OnStart();

            m_AorWindowBase = transform.GetComponent<AorWindowBase>();

            mBG.LoadImage("Texture/Common/bg_common_04");

            m_kPageTagManager = UIUtils.GetChild<PageTagManager>(gameObject, "Window#/Panel/TopPageTagPref");

            // The three lists below are indexed by tab position 0 to 4 and must stay in the same
            // order, because OnTag maps tab index i to log type i + 1.
            logTittleList = new List<string>(5)
            {
                Lang.get("SociatyLogTittle1"),
                Lang.get("SociatyLogTittle2"),
                Lang.get("SociatyLogTittle3"),
                Lang.get("SociatyLogTittle4"),
                Lang.get("SociatyLogTittle5")
            };
            m_unselectedIconNameList = new List<string>(5)
            {
                "UnAnnoucement",
                "UnCityFight",
                "UnTask",
                "UnCityDonate",
                "UnOther"
            };
            m_selectedIconNameList = new List<string>(5)
            {
               "Annoucement",
               "CityFight",
               "Task",
               "CityDonate",
               "Other"
            };
            List<string> tagNameList = new List<string>();
            // Adds one empty label per tab and marks log types 1 through 5 (cast from i + 1) as
            // not yet fetched.
            for (int i = 0; i < 5; i++)
            {
                tagNameList.Add("");
                m_bHasGetInfo[(SociatyLogType)(i + 1)] = false;
            }
            GameObject nameText = UIUtils.GetChild(gameObject, "Window#/Panel/TopPageTagPref/Pref");
            // The tags get empty names, so they are told apart only by the unselected and selected
            // icon lists. OnTag is their click handler.
            m_kPageTagManager.InitData(tagNameList, m_unselectedIconNameList, m_selectedIconNameList, OnTag, nameText, new Vector2(-4, -63), 0, _AtlasPath: "Atlas/NewTagIcon/NewTagIconAtlas_RGB");

            _MyScrollList = transform.Find("Window#/Panel/ScrollList").GetComponent<MyScrollList>();

            m_rectGrid = transform.Find("Window#/Panel/ScrollList/Panel").GetComponent<RectTransform>();

            AorButton closeBtn = transform.Find("Window#/closeBtn").GetComponent<AorButton>();
            closeBtn.onClick.AddListener(OnClickCloseBtn);

            // Runs only after _MyScrollList is found, because UpdateView fills it. It loads the
            // initial type's logs.
            UpdateView();

            mTittle.text = logTittleList[0];
        }

        /// <summary>
        /// Tag click handler. For example, index 2 selects log type 3 and the title
        /// logTittleList[2], then reloads the list.
        /// </summary>
        private void OnTag(int index, GameObject obj, GameObject newObj)
        {
            m_nCurType = (SociatyLogType)(index + 1);
            mTittle.text = logTittleList[index];
            UpdateView();
        }

        void UpdateView()
        {
            // A type that has already been fetched skips the network and reads the cached list
            // again.
            if (m_bHasGetInfo[m_nCurType])
            {
                m_logList = SociatySystemModel.Inst.MySociatyData.GetSociatyLogByType(m_nCurType);
                // m_logList must be set before this call, because the scroll list passes row
                // indexes into RefreshItem, which reads m_logList.
                _MyScrollList.StartUpdataDragInfo(m_logList.Count, RefreshItem, "TSUprefabs/SociatySystemView/Item/SociatyLogItem");

            }
            else
            {
                // The callback reads m_nCurType when the response arrives, not when the request
                // was sent.
                GameNetBase.getNet<SociatySystemNet>().SociatyLog(m_nCurType, () =>
                {
                    m_bHasGetInfo[m_nCurType] = true;
                    m_logList = SociatySystemModel.Inst.MySociatyData.GetSociatyLogByType(m_nCurType);
                    _MyScrollList.StartUpdataDragInfo(m_logList.Count, RefreshItem, "TSUprefabs/SociatySystemView/Item/SociatyLogItem");
                });
                
            }
        }

        /// <summary>
        /// Called by the scroll list for each row it fills. The index picks the entry in m_logList.
        /// </summary>
        void RefreshItem(Transform t, int index)
        {
            SociatyLogItem giftItem = t.GetComponent<SociatyLogItem>();
            giftItem.InitView(m_logList[index]);
        }

        public void OnClickCloseBtn()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.SociatyLogWindow);
            SociatySystemModel.Inst.MySociatyData.LogInfoDic.Clear();
        }

    }
}
