/*
 * Shows the ranking for the current level in two tabs, one per RankDuplicateReferType, and fills a
 * recycled scroll list with DuplicateRankItem rows. OnStart wires the buttons and then requests
 * the ranks through RankModel. The tabs are built and the first view is drawn only when the reply
 * arrives, because every refresh indexes the received lists. Switching tabs changes _referType,
 * which picks both the header texts and the list the scroll list reads. A help button shows a tip
 * panel that states the level needed to appear in the ranking.
 */
using System;
using System.Collections.Generic;
using HonorCore.Misc;
using HonorCore.Net;
using HonorFore.App;
using HonorFore.GUI.AorUI.layout;
using UnityEngine;
using UnityEngine.UI;

namespace GameLib
{
    public class DuplicateRankWindow : AorWindowBase
    {
        private AorText _textDesc;
        private AorText _txt_Title;
        private PageTagManager m_TagManager;
        private Text _titleRefer;
        private AorText _text;
        private AorButton _closeBtn;

        private AorButton _helpBtn;
        private List<List<RankData>> _rankList;
        /// <summary>
        /// The outer list is indexed by the refer type's underlying value, so the reply must hold
        /// one list for each value used.
        /// </summary>
        private List<RankData> RankListData { get { return _rankList[(int)_referType]; } }
        private AorButton m_btnHide;

        RankDuplicateReferType _referType;
        MyScrollList _myScrollList;

        /// <summary>
        /// These four lists run in parallel by tab index: empty labels, selected icon names,
        /// unselected icon names and the refer type each tab shows.
        /// </summary>
        List<string> m_TagList = new List<string>() { "", "" };
        List<string> m_TagIconStr = new List<string>() { "page_FC", "page_MS" };
        List<string> m_TagUnIconStr = new List<string>() { "Unpage_FC", "Unpage_MS" };
        List<RankDuplicateReferType> m_TagType = new List<RankDuplicateReferType>()
        {
            RankDuplicateReferType.BattleTime, 
            RankDuplicateReferType.BattlePower,
        };
        /// <summary>
        /// Starts at 0, so OnTagChange treats the first tab as already shown.
        /// </summary>
        private int m_TagIndex = 0;

        public override void OnAwake()
        {
            base.OnAwake();
            m_TagManager = transform.Find("root/tagPanel").GetComponent<PageTagManager>();
            _titleRefer = transform.Find("root/GridView/battleRankHeader/Title4").GetComponent<Text>();
            _helpBtn = transform.Find("root/GridView/battleRankHeader/Btn_Help").GetComponent<AorButton>();
            _myScrollList = transform.Find("root/GridView/ScrollList").GetComponent<MyScrollList>();
            _text = transform.Find("root/GridView/Text").GetComponent<AorText>();
            _closeBtn = transform.Find("root/CloseBtn").GetComponent<AorButton>();

            m_btnHide = UIUtils.GetChild<AorButton>(gameObject, "tipDesc");
            _txt_Title = transform.Find("root/titlePanel/Text").GetComponent<AorText>();
            _textDesc = transform.Find("tipDesc/Bg/Text").GetComponent<AorText>();

        }

        protected override void OnStart()
        {
            base.OnStart();
            UIUtils.JustAddOneButtonEvent(m_btnHide, OnBtnHideClick);
            UIUtils.JustAddOneButtonEvent(_closeBtn, OnCloseClick);
            UIUtils.JustAddOneButtonEvent(_helpBtn, () =>
            {
                GameAudioManager.Inst.PlayAudioByID(113);
                m_btnHide.gameObject.SetActive(true);
            });
            // Stays empty until the reply arrives; nothing reads it before then, because the view
            // is only drawn from the callback.
            _rankList = new List<List<RankData>>();            
            // InitLeftTab runs in the callback because RefreshView reads RankListData, which would
            // index into an empty list before the reply.
            GetRankListNet(() =>
            {
                InitLeftTab();
            });
            // The tip's level is the level's openLevel plus the global limit parsed as an int,
            // e.g. 20 and "5" give 25.
            _textDesc.text = Lang.get("DuplicateRankWindow_03", LevelModel.Instance.CurrentLevelItemData.config.openLevel + StringUtils.ToInt( GameUtils.GetGlobalDef(GlobalDef.DuplicateRanLvLimit)));
        }

        private void OnCloseClick()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.DuplicateRankWindow);
        }

        private void RefreshView()
        {
            RefreshRankTitle();
            RefreshRankContent();
        }

        void InitLeftTab()
        {
            RefreshView();
            m_TagManager.IconAtlasPath = "Atlas/DuplicateRankWindowAtlas/RGB/DuplicateRankWindowAtlas_RGB";
            m_TagManager.IconAtlasMatPath = "Atlas/DuplicateRankWindowAtlas/RGB/DuplicateRankWindowAtlasRGBMat";
            m_TagManager.InitData(m_TagList, m_TagUnIconStr, m_TagIconStr, OnTagChange, null,
                new Vector2(2.5f, -100.0f), 0, true, "Atlas/DuplicateRankWindowAtlas/RGB/DuplicateRankWindowAtlas_RGB");
        }

        private void OnTagChange(int index, GameObject newObj, GameObject oldObj)
        {
            // Selecting the tab that is already active returns early, so the list is not rebuilt.
            if (m_TagIndex == index) {
                return;
            }
            _referType = m_TagType[index];
            RefreshView();
            m_TagIndex = index;
        }

        private void GetRankListNet(CallBack call )
        {
            long levelId = LevelModel.Instance.CurrentLevelItemData.config.id;
            RankModel.Inst.GetDuplicateRankData((int)levelId, (_list) =>
            {
                // The reply replaces the stored lists before the caller's continuation runs.
                _rankList = _list;
                call.Invoke();
            });            
        }

        private void RefreshRankTitle()
        {
            // Both keys are built from the enum name, so each refer type needs matching entries,
            // e.g. "RankClassicBattleReferType_BattleTime".
            _txt_Title.text = Lang.get("RankClassicBattleReferType_"+_referType.ToString());
            _titleRefer.text = Lang.get("BattleReferType_"+_referType.ToString());
        }

        private void RefreshRankContent()
        {
            // The empty-list text is shown only when the current tab has no entries.
            _text.gameObject.SetActive(RankListData.Count>0?false:true);
            // The scroll list gets the row count and the prefab path, and calls RefreshItem with a
            // row's index for each row it needs to fill.
            _myScrollList.StartUpdataDragInfo(RankListData.Count, RefreshItem, "TSUprefabs/DuplicateRankWindow/DuplicateRankItem");
        }

        private void RefreshItem(Transform t, int index)
        {
            DuplicateRankItem item = t.GetComponent<DuplicateRankItem>();
            item.InitView(RankListData[index], _referType);
        }

        private void OnBtnHideClick()
        {
            GameAudioManager.Inst.PlayAudioByID(102);
            m_btnHide.gameObject.SetActive(false);
        }

        protected override void OnDestroy()
        {            
            base.OnDestroy();
        }
    }
}
