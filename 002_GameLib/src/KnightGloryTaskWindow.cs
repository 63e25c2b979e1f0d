/*
 * Loads the sorted knight glory task list, splits it by child type into four tabs on a right-side
 * tag bar, and shows the selected tab's tasks in a scroll list. Switching tabs refilters the
 * cached list and restarts the scroll list. Claiming a reward in a row calls RefreshTaskPanel,
 * which reloads the list from TaskSystemModel and re-initializes the current tab's red point. Tab
 * order, child types and red point ids are all tied together through the icon names in
 * m_selectedIconNameList.
 */
using HonorCore.Net;
using HonorCore.Net.Erl;
using HonorCore.Time;
using HonorFore.App;
using HonorFore.GUI.AorUI.layout;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GameLib
{
    public class KnightGloryTaskWindow : AorWindowBase
    {
        /// <summary>
        /// Prefab that the scroll list creates for each row; it must carry a KnightGloryTaskItem
        /// for RefreshItem.
        /// </summary>
        const string ItemPath = "TSUprefabs/KnightGloryTaskWindow/KnightGloryTaskItem";
        Transform mContent;
        AorButton mClose;
        MyScrollList myScroll;

        PageTagManager mRightPageTagPref;

        List<string> nameList = new List<string>();

        /// <summary>
        /// mCurDatas holds every knight glory task; mCurSelectDatas is the current tab's subset and
        /// is what RefreshItem indexes.
        /// </summary>
        List<TaskItemData> mCurDatas = new List<TaskItemData>();
        List<TaskItemData> mCurSelectDatas = new List<TaskItemData>();
        /// <summary>
        /// Starts on Gather, the first tab, so the filter and title set in OnStart match the
        /// initially selected tab.
        /// </summary>
        ShowPanelType childType = ShowPanelType.Gather;
        List<string> m_unselectedIconNameList;
        List<string> m_selectedIconNameList;

        RedPointPref m_kRedPoint_Gather;
        RedPointPref m_kRedPoint_Collect;
        RedPointPref m_kRedPoint_TownCityDefence;
        RedPointPref m_kRedPoint_BowTower;
        RedPointPref m_kRedPoint_Other;

        AorText m_TitleText;
        public override void OnAwake()
        {
            base.OnAwake();
            mContent = transform.Find("Content");
            mClose = UIUtils.GetChild<AorButton>(mContent, "Background/closeBtn/close");
            myScroll = UIUtils.GetChild<MyScrollList>(mContent, "ScrollList");
            mRightPageTagPref = UIUtils.GetChild<PageTagManager>(mContent, "RightPageTagPref");

            m_TitleText = UIUtils.GetChild<AorText>(mContent, "Background/Top/Txt_Title");
        }

        protected override void OnStart()
        {
            base.OnStart();
            mClose.onClick.AddListener(CloseClick);
            mCurDatas = TaskSystemModel.Inst.GetTypeSortedTaskList(TaskType.KnightGloryTask);
            mCurSelectDatas = mCurDatas.FindAll(p => p.BaseData.TaskChildType == (int)childType);
            // The title key is KnightGlory_ plus the enum name, for example KnightGlory_KillNum
            // for the BowTower tab.
            m_TitleText.text = Lang.get("KnightGlory_" + childType.ToString());
            InitPage();
        }

        void CloseClick()
        {
            // Tells red point listeners to update before the window closes, passing -1 as the
            // event argument.
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RedPoint_Update, -1);

            ShowWindowManager.Instance.CloseUI(Def.eWindowType.KnightGloryTaskWindow);
        }

        void InitPage()
        {
            if (nameList != null)
            {
                nameList.Clear();
            }
            if (m_unselectedIconNameList != null)
            {
                m_unselectedIconNameList.Clear();
            }
            if (m_selectedIconNameList != null)
            {
                m_selectedIconNameList.Clear();
            }

            // Four empty labels, one per tab, matching the length of each icon list below.
            for (int i = 0; i < 4; i++)
            {
                nameList.Add("");
            }

            m_unselectedIconNameList = new List<string> { "UnGather", "UnCollect", "UnBowTower", "UnOther" };
            m_selectedIconNameList = new List<string> { "Gather", "Collect", "BowTower", "Other" };

            // The scroll list is filled only from OnChangeTagIndex, so this flag is set before
            // InitData.
            mRightPageTagPref.needInitCallBack = true;
            mRightPageTagPref.IconAtlasPath = "Atlas/NewTagIcon/NewTagIconAtlas_RGB";
            mRightPageTagPref.IconAtlasMatPath = "Atlas/NewTagIcon/NewTagIconMat";
            // Tab i uses unselected icon i and selected icon i; OnChangeTagIndex maps the selected
            // icon name back to a child type.
            mRightPageTagPref.InitData(nameList, m_unselectedIconNameList, m_selectedIconNameList, OnChangeTagIndex, null, new Vector2(5, -100));
            InitRedPoint();
        }

        void InitRedPoint()
        {
            // Tag objects follow the icon list order, so objs[i] belongs to the tab named
            // m_selectedIconNameList[i]; InitData must already have created them.
            var objs = mRightPageTagPref.GetTagObjects();
            for (int i = 0; i < m_selectedIconNameList.Count; i++)
            {
                switch (m_selectedIconNameList[i])
                {
                    case "Gather":
                        m_kRedPoint_Gather = UIUtils.GetChild<RedPointPref>(objs[i], "RedPointPref");
                        // The ids 23, 24, 26 and 27 used here are repeated in RefreshTaskPanel and
                        // have to stay in step with it.
                        m_kRedPoint_Gather.Init(RedPointType.KnightGloryTask, 23);
                        break;
                    case "Collect":
                        m_kRedPoint_Collect = UIUtils.GetChild<RedPointPref>(objs[i], "RedPointPref");
                        m_kRedPoint_Collect.Init(RedPointType.KnightGloryTask, 24);
                        break;
                    case "BowTower":
                        m_kRedPoint_BowTower = UIUtils.GetChild<RedPointPref>(objs[i], "RedPointPref");
                        m_kRedPoint_BowTower.Init(RedPointType.KnightGloryTask, 26);
                        break;
                    case "Other":
                        m_kRedPoint_Other = UIUtils.GetChild<RedPointPref>(objs[i], "RedPointPref");
                        m_kRedPoint_Other.Init(RedPointType.KnightGloryTask, 27);
                        break;
                }
            }
        }


        void OnChangeTagIndex(int index, GameObject selectedTag, GameObject lastSelectedTag)
        {
            // The BowTower tab filters by ShowPanelType.KillNum; a name outside the four cases
            // leaves childType and the selection unchanged but still restarts the list.
            switch (m_selectedIconNameList[index])
            {
                case "Gather":
                    childType = ShowPanelType.Gather;
                    mCurSelectDatas = mCurDatas.FindAll(p => p.BaseData.TaskChildType == (int)childType);
                    break;
                case "Collect":
                    childType = ShowPanelType.Collect;
                    mCurSelectDatas = mCurDatas.FindAll(p => p.BaseData.TaskChildType == (int)childType);
                    break;
                case "BowTower":
                    childType = ShowPanelType.KillNum;
                    mCurSelectDatas = mCurDatas.FindAll(p => p.BaseData.TaskChildType == (int)childType);
                    break;
                case "Other":
                    childType = ShowPanelType.Other;
                    mCurSelectDatas = mCurDatas.FindAll(p => p.BaseData.TaskChildType == (int)childType);
                    break;
            }
            m_TitleText.text=Lang.get("KnightGlory_"+childType.ToString());
            // Restarts the scroll list with the new count; RefreshItem then fills each row from
            // mCurSelectDatas.
            myScroll.StartUpdataDragInfo(mCurSelectDatas.Count, RefreshItem, ItemPath);
        }

        void RefreshTaskPanel()
        {
            // Reloads from the model because the claimed task's state and sort position can change
            // after a reward.
            mCurDatas = TaskSystemModel.Inst.GetTypeSortedTaskList(TaskType.KnightGloryTask);
            mCurSelectDatas = mCurDatas.FindAll(p => p.BaseData.TaskChildType == (int)childType);
            myScroll.StartUpdataDragInfo(mCurSelectDatas.Count, RefreshItem, ItemPath);

            // Only the current tab's red point is re-initialized; the other tabs keep what they
            // already show.
            switch (childType)
            {
                case ShowPanelType.Gather:
                    m_kRedPoint_Gather.Init(RedPointType.KnightGloryTask, 23);
                    break;
                case ShowPanelType.Collect:
                    m_kRedPoint_Collect.Init(RedPointType.KnightGloryTask, 24);
                    break;
                case ShowPanelType.KillNum:
                    m_kRedPoint_BowTower.Init(RedPointType.KnightGloryTask, 26);
                    break;
                case ShowPanelType.Other:
                    m_kRedPoint_Other.Init(RedPointType.KnightGloryTask, 27);
                    break;
            }
        }

        /// <summary>
        /// index ranges from 0 up to the count passed to StartUpdataDragInfo, so mCurSelectDatas
        /// must keep that count while rows are being filled.
        /// </summary>
        void RefreshItem(Transform item, int index)
        {
            KnightGloryTaskItem kItem = item.GetComponent<KnightGloryTaskItem>();
            kItem.InitData(mCurSelectDatas[index],RefreshTaskPanel);
        }
    }
}
