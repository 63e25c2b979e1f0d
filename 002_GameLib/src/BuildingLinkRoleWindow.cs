/*
 * Shows, for one building area, a tabbed scrolling list of the player's buildings, split into
 * functional and resource buildings, with each row showing the role linked to that building and
 * what the role adds. The start arguments give the area SID and an optional callback. InitData
 * loads and sorts both building lists and picks the opening tab and row from that area,
 * InitPageTag builds the tabs, and RefreshView fills the scroll list through RefreshItem. Tapping
 * a row's role slot opens BuildingLinkSelectRoleWindow with that row's data and a callback that
 * redraws this list. The remove button sends an unlink request and redraws the list on success.
 */
using HonorCore.Misc;
using HonorFore.GUI.AorUI.layout;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;
using HonorFore.App;
using HonorFore.Asset;
namespace GameLib
{
    public class BuildingLinkRoleWindow : AorWindowBase
    {
        /// <summary>
        /// Tab kinds. Their declared order is the tab order, and their integer values are used
        /// directly as tab indices, so FunctionBuilding is tab 0 and ResoureceBuilding is tab 1.
        /// </summary>
        public enum PageTagType
        {
            FunctionBuilding,
            ResoureceBuilding,
        }

        long mBuildingAreaSID = -1; //建筑区域
        //和建筑主体关联的一个事件,在制造召回或者制作完返回从新刷新建筑链接界面
        CallBack m_closeCallBack; 

        PageTagType mCurSelectType; //当前是什么类型的页签
        /// <summary>
        /// Maps a tab index to its tab kind; InitPageTag fills it in enum order and OnTagChange
        /// reads it.
        /// </summary>
        List<PageTagType> mNowSoldierTyps; 

        List<BuildingAreaItemData> mFunctionBuildings; //功能建筑
        List<BuildingAreaItemData> mResoureceBuildings; //资源建筑
        /// <summary>
        /// Refers to one of the two lists above rather than a separate list, so reading through it
        /// sees the same sorted data.
        /// </summary>
        List<BuildingAreaItemData> mCurShowBuildings; //当前展示的建筑
        /// <summary>
        /// Starts as the row of the area the window was opened for; RefreshItem then overwrites it
        /// with each row index it fills.
        /// </summary>
        int mCurSelectBuildingIndex; //当前选择建筑的索引

        PageTagManager mPageManager; //页签管理
        MyScrollList mMyScrollList; //建筑scrollList
        AorButton mCloseBtn; //关闭按钮
      

        #region 生命周期

        public override void OnAwake()
        {
            base.OnAwake();

            // These child paths must match the prefab hierarchy; if a child is missing, Find
            // returns null and the GetComponent call throws.
            mPageManager = transform.Find("RightPageTagPref").GetComponent<PageTagManager>();
            mMyScrollList = transform.Find("ScrollList").GetComponent<MyScrollList>();
            mCloseBtn = transform.Find("Background/closeBtn/close").GetComponent<AorButton>();
            
        }
        protected override void OnStart()
        {
            base.OnStart();
            mCloseBtn.onClick.AddListener(OnCloseBtn);
            // Order matters: InitData sets the tab and row that InitPageTag and RefreshView read.
            InitData();
            InitPageTag();
            RefreshView();
            AorButton.IsDisableAllBtn = false;
        }
        #endregion

        #region 初始化
        void InitData()
        {
            mFunctionBuildings = new List<BuildingAreaItemData>();
            mResoureceBuildings = new List<BuildingAreaItemData>();
            // Argument 0 is the area SID, read through ToString so any boxed number parses;
            // argument 1 is optional but, if present, must be a CallBack or the cast throws.
            object[] args = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.BuildingLinkRoleWindow, null);

            mBuildingAreaSID = long.Parse(args[0].ToString());

            if (args.Length>1)
            {
                m_closeCallBack = (CallBack)args[1];
            }
            
            BuildingAreaItemData curAreaData = BuildingManager.Inst.GetMatchBuildingAreaModel(mBuildingAreaSID);
            // The opening tab follows the kind of building in the requested area: a resource
            // building opens the resource tab, and anything else opens the functional tab.
            mCurSelectType = BuildingManager.Inst.IsResourceBuilding((BuildingSID)curAreaData.BuildingItemData.SID) ? PageTagType.ResoureceBuilding : PageTagType.FunctionBuilding;
            // Element 0 holds functional buildings and element 1 resource buildings; these replace
            // the empty lists created above.
            List<BuildingAreaItemData>[] allBuildings = BuildingManager.Inst.GetBuildingLinkBuildingS();
            mFunctionBuildings =allBuildings[0];
            mResoureceBuildings =allBuildings[1];

            // Both lists are sorted in place by ascending link sort ID, so the returned list
            // objects themselves are reordered.
            mFunctionBuildings.Sort(LinkCompare);
            mResoureceBuildings.Sort(LinkCompare);


            mCurShowBuildings = mCurSelectType == PageTagType.FunctionBuilding ? mFunctionBuildings : mResoureceBuildings;
            // There is no break, so if several rows match, the last one wins; if none match, the
            // index keeps its previous value, which is 0 on a fresh window.
            for (int i = 0; i < mCurShowBuildings.Count; i++)
            {
                if (mCurShowBuildings[i].BuildingAreaSID == mBuildingAreaSID)
                {
                    mCurSelectBuildingIndex = i;
                }
            }
           
        }

        void InitPageTag()
        {
            List<string> tagTitles = new List<string>();
            mNowSoldierTyps = new List<PageTagType>();
            // Enum.GetValues returns values in ascending numeric order, which here is declaration
            // order, so tag i maps to mNowSoldierTyps[i]. Titles come from keys such as
            // BuildingLinkType_FunctionBuilding.
            Array tempList = Enum.GetValues(typeof(PageTagType));
            for (int i = 0; i < tempList.Length; i++)
            {
                PageTagType soldierType = (PageTagType)tempList.GetValue(i);
                mNowSoldierTyps.Add(soldierType);
                tagTitles.Add(Lang.get("BuildingLinkType_" + soldierType));
            }

            // The initial tab index is the enum value of the tab chosen in InitData.
            mPageManager.InitData(tagTitles, OnTagChange, null, new Vector2(0, -100), (int)mCurSelectType, false, "Atlas/NewTagIcon/NewTagIconAtlas_RGB");

         }
        void OnTagChange(int index, GameObject nobj, GameObject oldobj)
        {
            mCurSelectType = mNowSoldierTyps[index];
            mCurShowBuildings = mCurSelectType == PageTagType.FunctionBuilding ? mFunctionBuildings : mResoureceBuildings;
            // A newly chosen tab always starts at its first row.
            mCurSelectBuildingIndex = 0;
            RefreshView();
        }
        #endregion

        #region 按钮事件
        void OnCloseBtn()
        {
            // Closes the window first, then runs the callback taken from argument 1, if there was
            // one.
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.BuildingLinkRoleWindow);
            if (m_closeCallBack != null)
            {
                m_closeCallBack();
            }
        }
       
        #endregion

        #region 数据事件

        void RefreshViewEvent(params object[] Args)
        {
            // Args[0] must be a MSGQueueType; only a building upgrade message triggers a full
            // redraw.
            MSGQueueType type = (MSGQueueType)Args[0];
            if (type == MSGQueueType.BuildingUpgrade)
                RefreshView();
        }

        #endregion 

        #region 刷新显示

        void RefreshView()
        {
            // Rebuilds the scroll list with one entry per building in the current tab, filling
            // each entry through RefreshItem and passing the selected row index as the last
            // argument.
            mMyScrollList.StartUpdataDragInfo(mCurShowBuildings.Count, RefreshItem, null, mCurSelectBuildingIndex);
        }

        /// <summary>
        /// Sorts in ascending order of link sort ID, and equal IDs give 0, so List.Sort may reorder
        /// them. Example: IDs 3 and 5 give -1, so the building with ID 3 comes first.
        /// </summary>
        int LinkCompare(BuildingAreaItemData _Left, BuildingAreaItemData _Right)
        {
            int Result = 0;
            if (_Left.GetBuildingLinkSortID() < _Right.GetBuildingLinkSortID())
                Result = -1;
            else if (_Left.GetBuildingLinkSortID() > _Right.GetBuildingLinkSortID())
                Result = 1;
            else
                Result = 0;
            return Result;
        }

        /// <summary>
        /// Fills one row. The lambdas below capture this row's curAreaData, so later clicks act on
        /// the building the row showed when it was filled.
        /// </summary>
        void RefreshItem(Transform _Item, int _Index)
        {
            mCurSelectBuildingIndex = _Index;
            BuildingAreaItemData curAreaData = mCurShowBuildings[_Index];
            //标题
            _Item.Find("Title/Writing").GetComponent<Text>().text = curAreaData.BuildingItemData.GetName() + (mCurSelectType == PageTagType.FunctionBuilding?" Lv." + curAreaData.BuildingItemData.LV:"");
            //图标
            _Item.Find("BuildingIcon/InnerIcon").GetComponent<AorRawImage>().LoadImage(curAreaData.BuildingItemData.GetIcon());
            //选中标记
            _Item.Find("Hint").gameObject.SetActive(curAreaData.BuildingAreaSID == mBuildingAreaSID);
            //加减按钮
            AorButton removeBtn = _Item.Find("RoleItem/CancleBtn").GetComponent<AorButton>();
            GameObject addButton = _Item.Find("RoleItem/AddBtn").gameObject;
            //信息
            ItemPref linkRoleItem = _Item.Find("RoleItem").GetComponent<ItemPref>();
            Text linkRoleName =  _Item.Find("Condition1/Value").GetComponent<Text>();
            Text linkRolePower = _Item.Find("Condition2/Value").GetComponent<Text>();
            Text buildfunctionDesc = _Item.Find("Condition3").GetComponent<Text>();
            Text linkRoleSpeed = _Item.Find("Condition3/Value").GetComponent<Text>();

            // Passed to the select window, which calls it when it closes so every visible row is
            // redrawn with the new link state.
            CallBack tempback = new CallBack(delegate 
            { 
                RefreshMyScrollList();
            });
            // When a role is linked, the info fields are filled and the remove button is shown;
            // otherwise placeholders appear and only the add button is shown.
            if ( curAreaData.BuildingItemData.LinkRole != null)
            {
                linkRoleItem.SetData(curAreaData.BuildingItemData.LinkRole);
                linkRoleItem.transform.Find("quality").gameObject.SetActive(true);
                // Switches the quality frame to the role's icon variant with the _Link suffix.
                linkRoleItem.transform.GetComponentInChildren<ItemPrefBase>().SetData(curAreaData.BuildingItemData.LinkRole.baseConfig.quality, curAreaData.BuildingItemData.LinkRole.baseConfig.icon + "_Link");
                linkRoleName.text = curAreaData.BuildingItemData.LinkRole.name;
                // Political power is shown rounded to one decimal.
                linkRolePower.text = Math.Round(curAreaData.BuildingItemData.LinkRole.CurrentPoliticalPower, 1).ToString();

                string buildingFunctonDescLangKey = GameUtils.GetFunctionDescLangKey((BuildingSID)curAreaData.BuildingItemData.SID);
                buildfunctionDesc.text = Lang.get(buildingFunctonDescLangKey);

                // Resource buildings show the output gain the role adds, which is the rate with
                // the role minus the rate without it; for example, 100 without and 130 with shows
                // +30. Functional buildings show a speed percentage derived from the role's
                // political power.
                if (this.mCurSelectType == PageTagType.ResoureceBuilding)
                {
                    int old = curAreaData.BuildingItemData.GetOutputRateForShow();
                    int newv = curAreaData.BuildingItemData.GetOutputRateForShow(curAreaData.BuildingItemData.LinkRole);
                    int advance = newv - old;
                    linkRoleSpeed.text = ColorTools.HandlerTextAddColor(ColorTools.Color_NewGreen, "+" + advance);
                }
                else
                {
                    linkRoleSpeed.text = ColorTools.HandlerTextAddColor(ColorTools.Color_NewGreen, GameUtils.LinkRoleSpeedPercentDesc(curAreaData.BuildingItemData.LinkRole.CurrentPoliticalPower));
                }

                removeBtn.gameObject.SetActive(true);
                // Unlinking sends the building type with role UID 0; on success a tip floats and
                // all visible rows are redrawn.
                UIUtils.JustAddOneButtonEvent(removeBtn, delegate { 
                    int displayNavySid = (int)curAreaData.BuildingAreaSID;
                    BuildingDispatchModel.Instance.BuildingDispatchRole(curAreaData.BuildingItemData.BuildingType,"0",delegate
                    {
                        //解除连接
                        PopViewManager.Instance.ShowFloatView(Lang.get("BuildingLinkRole_Tip3"), 0.5f);
                        mMyScrollList.RefreshAllShowItem();
                    });
                 });
                addButton.gameObject.SetActive(false);

            }
            else
            {

                buildfunctionDesc.text = Lang.get("BuildingLinkRole_BuildingFunctionDesc_50"); 
                linkRoleSpeed.text = Lang.get("BuildingLinkRole_BuildingFunctionDesc_51"); 
                linkRoleName.text = Lang.get("BuildingLinkRole_BuildingFunctionDesc_51"); 
                linkRolePower.text = Lang.get("BuildingLinkRole_BuildingFunctionDesc_51");
                linkRoleItem.SetData(null);
                linkRoleItem.transform.Find("quality").gameObject.SetActive(false);
                removeBtn.gameObject.SetActive(false);
                addButton.gameObject.SetActive(true);

            }

            // The click handler is set in both branches, so the slot opens the picker whether it
            // is empty or linked.
            linkRoleItem.SetClick(new Action<GameObject>(delegate(GameObject obj)
                {
                    int roleCount = 0;
                    roleCount = BagManager.Inst.GetRoleData().Count;
                    // Replacing a role needs a second role besides the linked one. With a link and
                    // at most one role in the bag, Tip5 shows; with no link and no roles at all,
                    // Tip4 shows.
                    if (curAreaData.BuildingItemData.LinkRole!=null && roleCount <= 1)
                    {
                       PopViewManager.Instance.ShowFloatView(Lang.get("BuildingLinkRole_Tip5"), 0.5f);
                       return;
                    }
                    if (curAreaData.BuildingItemData.LinkRole == null && roleCount <= 0)
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("BuildingLinkRole_Tip4"), 0.5f);
                        return;
                    }
                    //打开关联角色界面
                    ShowWindowManager.Instance.OpenUI(Def.eWindowType.BuildingLinkSelectRoleWindow, ELoadType.Default, curAreaData, tempback);
                }), true);
        }
        void RefreshMyScrollList()
        {
            mMyScrollList.RefreshAllShowItem();
        }

        #endregion
    }
}
