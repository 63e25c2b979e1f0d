/*
 * Lets the player pick a role to link to one building and previews the effect before confirming.
 * The window is opened with the building's area data and a callback. InitData loads the bag's
 * roles, sorts them by political power, moves the linked or recommended role to the front and
 * preselects the first entry. RefreshRole fills the scroll list through RefreshItem, and each tap
 * updates the selection and redraws both the preview panel and the list. Confirming sends link and
 * unlink requests through BuildingDispatchModel, starting each request from the previous one's
 * callback, and every completing path ends in OnCloseBtn, which runs the callback after closing.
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

namespace GameLib
{
    public class BuildingLinkSelectRoleWindow : AorWindowBase
    {

        Color32 promoteColor = new Color32(127, 176, 94, 0);
        Color32 titleColor = new Color32(219, 219, 219, 0);
        Color32 contentColor = new Color32(219, 219, 219, 0);
        Color32 HintColor = new Color32(255, 78, 78, 0);
        BuildingAreaItemData mBuildingAreaItemData; //当前的建筑数据
        ItemPref mAddRoleItem; //添加新角色
        ItemPref mReplaceRoleItem1; //被替换的角色
        ItemPref mReplaceRoleItem2; //即将替换上去的角色
        /// <summary>
        /// The roles shown in the scroll view. Index 0 holds the linked role when there is one, and
        /// otherwise the recommended role.
        /// </summary>
        List<RoleData> mNowHeroList = new List<RoleData>(); //通用列表
        MyScrollList mLinkHeroScrollList; //角色列表
        AorButton mSureBtn; //确认按钮
        AorButton mCloseBtn; 
        /// <summary>
        /// Index of the highlighted entry; RefreshItem compares each row's index against it.
        /// </summary>
        int mSelectIndex; //当前选择的索引
        /// <summary>
        /// Kept in step with mSelectIndex: both are set together in InitData and in the row click
        /// handler.
        /// </summary>
        RoleData mSelectData; //当前选择的角色信息
        CallBack mCallBack;
        #region 生命周期
        public override void OnAwake()
        {
            base.OnAwake();
            mCloseBtn = transform.Find("root/Background/closeBtn").GetComponent<AorButton>();
            mAddRoleItem = transform.Find("root/AddRoleItem").GetComponent<ItemPref>();
            mReplaceRoleItem1 = transform.Find("root/ReplaceRoleItem1").GetComponent<ItemPref>();
            mReplaceRoleItem2 = transform.Find("root/ReplaceRoleItem2").GetComponent<ItemPref>();
            mLinkHeroScrollList = transform.Find("root/ScrollView").GetComponent<MyScrollList>();
            mSureBtn = transform.Find("root/SureBtn").GetComponent<AorButton>();
        }
        protected override void OnStart()
        {
            base.OnStart();
            mCloseBtn.onClick.AddListener(OnCloseBtn);
            mSureBtn.onClick.AddListener(OnSureBtn);
            // InitData must run first, because it sets the list and the selection that both
            // refreshes read.
            InitData();
            RefreshRole();
            RefreshShowRoleItem();
            AorButton.IsDisableAllBtn = false;
        }



        #endregion

        void OnCloseBtn()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.BuildingLinkSelectRoleWindow);
            if (mCallBack!=null)
            {
                mCallBack();
            }

        }
        /// <summary>
        /// Confirming takes one of three paths. If the selected role is already this building's
        /// link, the window just closes. If the role is linked elsewhere, the player confirms
        /// moving it. Otherwise the role links directly, with the duplicate sid check.
        /// </summary>
        void OnSureBtn()
        {
            // Roles are matched by both uid and sid throughout this window.
            if (mBuildingAreaItemData.BuildingItemData.LinkRole!=null &&mSelectData.uid== mBuildingAreaItemData.BuildingItemData.LinkRole.uid && mBuildingAreaItemData.BuildingItemData.LinkRole.sid == mSelectData.sid)
            {
                OnCloseBtn();
                return;
            }
            if (mSelectData.LinkBuildingItemData!=null)
	        {
                // The confirm text names the role, the building it is linked to now, and this
                // building.
                PopViewManager.Instance.ShowConfirmView(Lang.get("BuildingLikkRole_HasBuilding_Confirm_Tip", mSelectData.name, mSelectData.LinkBuildingItemData.GetName(), mBuildingAreaItemData.BuildingItemData.GetName()), "", "",
                delegate(object[] _Data)
                {
                   
                    // Finds the area of the building the role is linked to now and unlinks the
                    // role there with role UID 0. Only from that request's callback does the link
                    // run, and it runs without the duplicate sid check.
                    BuildingAreaItemData cur = BuildingManager.Inst.GetMatchBuildingAreaModelByBuildingSID((BuildingSID)mSelectData.LinkBuildingItemData.SID);
                    int displayNavySid = (int)cur.BuildingAreaSID;


                    BuildingDispatchModel.Instance.BuildingDispatchRole(cur.BuildingItemData.BuildingType, "0",
                        delegate
                        {
                            LinkRoleToBuilding();
                        });

                });
               return;

	        }

            // A direct link passes true, so a role that shares a sid with one already linked is
            // refused.
            LinkRoleToBuilding(true);
        }


        /// <summary>
        /// Links mSelectData to this building. _NeedCheck turns on the duplicate sid check, which
        /// the move path in OnSureBtn skips.
        /// </summary>
        void LinkRoleToBuilding(bool _NeedCheck = false)
        {
             if (mBuildingAreaItemData.BuildingItemData.LinkRole == null)
             {//这个建筑没有链接角色
                // For an empty building, a role whose sid is already linked somewhere is refused
                // with Tip1.
                if (_NeedCheck && BuildingManager.Inst.IsHasSameSIDRoleInlink(mSelectData))
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("BuildingLinkRole_Tip1"), 0.5f);
                    return;
                }
                 int displayNavySid = (int)mBuildingAreaItemData.BuildingAreaSID;
                 string rsquestRolUId = mSelectData.uid;

                 // The link request carries the selected role's uid. In its callback Tip2 floats
                 // and the window closes, which runs the stored callback.
                 BuildingDispatchModel.Instance.BuildingDispatchRole(mBuildingAreaItemData.BuildingItemData.BuildingType, rsquestRolUId,
                 delegate
                 {
                     PopViewManager.Instance.ShowFloatView(Lang.get("BuildingLinkRole_Tip2"), 0.5f);
                     OnCloseBtn();
                 });

              }
             else{
                // For a linked building, choosing the current role again just closes the window.
                if (mSelectData.uid == mBuildingAreaItemData.BuildingItemData.LinkRole.uid && mBuildingAreaItemData.BuildingItemData.LinkRole.sid == mSelectData.sid)
                {
                    OnCloseBtn();
                    return;
                }
                // The check passes the outgoing role's sid as an exception, so that role's own
                // link does not count against its replacement.
                if (_NeedCheck && BuildingManager.Inst.IsHasSameSIDRoleInlinkAndExcept(mSelectData, mBuildingAreaItemData.BuildingItemData.LinkRole.sid))
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("BuildingLinkRole_Tip1"), 0.5f);
                    return;
                }
                int displayNavySid = (int)mBuildingAreaItemData.BuildingAreaSID;
                string roleUID = mSelectData.uid;

                // Replacing takes two requests: first an unlink with UID 0, then a link with the
                // new uid, sent only from the first request's callback. Tip6 and closing follow
                // the second request.
                BuildingDispatchModel.Instance.BuildingDispatchRole(mBuildingAreaItemData.BuildingItemData.BuildingType, "0",
                  delegate
                  {
                      BuildingDispatchModel.Instance.BuildingDispatchRole(mBuildingAreaItemData.BuildingItemData.BuildingType, roleUID,
                    delegate{
                        PopViewManager.Instance.ShowFloatView(Lang.get("BuildingLinkRole_Tip6"), 0.5f);
                        OnCloseBtn();
                    }); 
                  }); 
             }

        }

        #region 数据设置

        void InitData()
        {
            // Both arguments are required: argument 0 is the building area data and argument 1 the
            // close callback, as BuildingLinkRoleWindow passes them.
            object[] args = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.BuildingLinkSelectRoleWindow, null);
            
            mBuildingAreaItemData = (BuildingAreaItemData)args[0];
            mCallBack = (CallBack)args[1];
            // An empty building shows the single add panel; a linked building shows the two
            // replace panels side by side.
            if (mBuildingAreaItemData.BuildingItemData.LinkRole == null)
            {
                mAddRoleItem.gameObject.SetActive(true);
                mReplaceRoleItem1.gameObject.SetActive(false);
                mReplaceRoleItem2.gameObject.SetActive(false);
            }
            else
            {
                mAddRoleItem.gameObject.SetActive(false);
                mReplaceRoleItem1.gameObject.SetActive(true);
                mReplaceRoleItem2.gameObject.SetActive(true);
            }
            // Sorted in place, so the list object returned by the bag is reordered too.
            mNowHeroList = BagManager.Inst.GetRoleData();
            mNowHeroList.Sort(LinkRoleCompare);
            // After sorting, FrontLinkRole moves one role to index 0, which then becomes the
            // default selection.
            FrontLinkRole();
            // With no roles, nothing is selected and mSelectData stays null.
            if (mNowHeroList.Count > 0 && mSelectData == null)
            {
                mSelectData = mNowHeroList[0];
                mSelectIndex = 0;
            }

        }
        /// <summary>
        /// The add panel shows the selection alone. The replace panels show the current link on the
        /// left and the selection compared with it on the right, or an empty right panel when both
        /// are the same role.
        /// </summary>
        void RefreshShowRoleItem()
        {
            if (mBuildingAreaItemData.BuildingItemData.LinkRole == null)
            {
                SetOneShowItem(mAddRoleItem, mSelectData);
            }
            else
            {
                SetOneShowItem(mReplaceRoleItem1, mBuildingAreaItemData.BuildingItemData.LinkRole);

                if (mSelectData.uid == mBuildingAreaItemData.BuildingItemData.LinkRole.uid && mBuildingAreaItemData.BuildingItemData.LinkRole.sid == mSelectData.sid)
                {
                    SetOneShowItem(mReplaceRoleItem2, null);
                    mReplaceRoleItem2.transform.Find("Condition3/Hint").gameObject.SetActive(false);
                }
                else
                {
                    SetOneShowItem(mReplaceRoleItem2, mSelectData, mBuildingAreaItemData.BuildingItemData.LinkRole);
                }
            }
        }

        /// <summary>
        /// This overload compares _Data against _CurRoleData and marks the difference with an up or
        /// down arrow.
        /// </summary>
        void SetOneShowItem(ItemPref _ItemScript, RoleData _Data, RoleData _CurRoleData)
        {
            Text name = _ItemScript.transform.Find("Condition1/Value").GetComponent<Text>();
            Text power = _ItemScript.transform.Find("Condition2/Value").GetComponent<Text>();
            Text desc = _ItemScript.transform.Find("Condition3").GetComponent<Text>();
            Text speed = _ItemScript.transform.Find("Condition3/Value").GetComponent<Text>();
            AorImage hintImage = _ItemScript.transform.Find("Condition3/Hint").GetComponent<AorImage>();
            if (_Data != null)
            {

                _ItemScript.SetData(_Data);
                _ItemScript.transform.Find("quality").gameObject.SetActive(true);
                name.text = _Data.name;
                power.text = Math.Round(_Data.CurrentPoliticalPower, 1).ToString();

              
                string buildingFunctonDescLangKey = GameUtils.GetFunctionDescLangKey((BuildingSID)mBuildingAreaItemData.BuildingItemData.SID);
                desc.text = Lang.get(buildingFunctonDescLangKey);


                // Resource buildings compare output gains over the building's base rate. Example:
                // with a base of 100, the current role giving 120 (+20) and the candidate giving
                // 115 (+15), the text reads +15 in red with the down arrow. When the two gains are
                // equal, the arrow is hidden.
                if (BuildingManager.Inst.IsResourceBuilding((BuildingSID)mBuildingAreaItemData.BuildingItemData.SID))
                {
                    int old = mBuildingAreaItemData.BuildingItemData.GetOutputRateForShow();

                    int now_Old = mBuildingAreaItemData.BuildingItemData.GetOutputRateForShow(_CurRoleData);
                    int advance_Old = now_Old - old;


                    int now = mBuildingAreaItemData.BuildingItemData.GetOutputRateForShow(_Data);
                    int advance = now - old;
                    hintImage.gameObject.SetActive(!(advance == advance_Old));
                    Color32 speedColor = advance >= advance_Old ? ColorTools.Color_NewGreen : ColorTools.Color_NewRed;
                    hintImage.LoadImage("Atlas/Common/RGB/Common_RGB", advance >= advance_Old ? "sign_up_01" : "sign_down_01");
                    speed.text = ColorTools.HandlerTextAddColor(speedColor, "+" + advance);
                }
                else
                {
                    // Functional buildings compare speed percentages rounded to three decimals, so
                    // differences below that precision count as equal; such a case hides the arrow
                    // and shows green.
                    double now_old = Math.Round(GameUtils.LinkRoleSpeedPercent(_CurRoleData.CurrentPoliticalPower), 3);
                    double now = Math.Round(GameUtils.LinkRoleSpeedPercent(_Data.CurrentPoliticalPower), 3);
                    hintImage.gameObject.SetActive(!(now_old == now));

              

                    Color32 speedColor = (now>=now_old) ? ColorTools.Color_NewGreen : ColorTools.Color_NewRed;
                    hintImage.LoadImage("Atlas/Common/RGB/Common_RGB", (now >= now_old) ? "sign_up_01" : "sign_down_01");

                    speed.text = ColorTools.HandlerTextAddColor(speedColor,GameUtils.LinkRoleSpeedPercentDesc(_Data.CurrentPoliticalPower));
                
                }

                // Because of this early return, the two lines after the else block only run for a
                // null role.
                return;
            }
            else
            {
                // A null role shows placeholder texts and hides the arrow.
                desc.text = Lang.get("BuildingLinkRole_BuildingFunctionDesc_50"); 
                name.text = Lang.get("BuildingLinkRole_BuildingFunctionDesc_51"); 
                power.text = Lang.get("BuildingLinkRole_BuildingFunctionDesc_51"); 
                speed.text = Lang.get("BuildingLinkRole_BuildingFunctionDesc_51");
                hintImage.gameObject.SetActive(false);
            }
            _ItemScript.SetData(null);
            _ItemScript.transform.Find("quality").gameObject.SetActive(false);
        }

        /// <summary>
        /// This overload makes no comparison: the gain or percentage is always green and no arrow
        /// is shown.
        /// </summary>
        void SetOneShowItem(ItemPref _ItemScript, RoleData _Data)
        {
            Text name = _ItemScript.transform.Find("Condition1/Value").GetComponent<Text>();
            Text power = _ItemScript.transform.Find("Condition2/Value").GetComponent<Text>();
            Text desc = _ItemScript.transform.Find("Condition3").GetComponent<Text>();
            Text speed = _ItemScript.transform.Find("Condition3/Value").GetComponent<Text>();
            if (_Data != null)
            {

                _ItemScript.SetData(_Data);
                _ItemScript.transform.Find("quality").gameObject.SetActive(true);
                name.text = _Data.name;
                power.text = Math.Round(_Data.CurrentPoliticalPower, 1).ToString();
                string buildingFunctonDescLangKey = GameUtils.GetFunctionDescLangKey((BuildingSID)mBuildingAreaItemData.BuildingItemData.SID);
				desc.text = Lang.get(buildingFunctonDescLangKey);
                if (BuildingManager.Inst.IsResourceBuilding((BuildingSID)mBuildingAreaItemData.BuildingItemData.SID))
                {
                    int old = mBuildingAreaItemData.BuildingItemData.GetOutputRateForShow();
                    int now = mBuildingAreaItemData.BuildingItemData.GetOutputRateForShow(_Data);
                    int advance = now - old;
                    speed.text = ColorTools.HandlerTextAddColor(ColorTools.Color_NewGreen, "+" + advance);
                }
                else
                {
                    speed.text = ColorTools.HandlerTextAddColor(ColorTools.Color_NewGreen, GameUtils.LinkRoleSpeedPercentDesc(_Data.CurrentPoliticalPower));
                }

                // Returns early, so the trailing SetData(null) only runs for a null role.
                return;
            }
            else
            {
                desc.text = Lang.get("BuildingLinkRole_BuildingFunctionDesc_50");
                name.text = Lang.get("BuildingLinkRole_BuildingFunctionDesc_51");
                power.text = Lang.get("BuildingLinkRole_BuildingFunctionDesc_51");
                speed.text = Lang.get("BuildingLinkRole_BuildingFunctionDesc_51");

            }

            _ItemScript.SetData(null);
            _ItemScript.transform.Find("quality").gameObject.SetActive(true);
        }


        void RefreshRole()
        {
            // One entry per role, each filled by RefreshItem.
            mLinkHeroScrollList.StartUpdataDragInfo(mNowHeroList.Count, RefreshItem, null);
        }

        #endregion

        #region 自动排序

        /// <summary>
        /// Sorts in descending order of political power, and equal powers give 0. Example: 50
        /// against 30 gives -1, so the role with 50 comes first.
        /// </summary>
        int LinkRoleCompare(RoleData _Left, RoleData _Right)
        {
            int Result = 0;
            if (_Left.CurrentPoliticalPower > _Right.CurrentPoliticalPower)
                Result = -1;
            else if (_Left.CurrentPoliticalPower < _Right.CurrentPoliticalPower)
                Result = 1;
            return Result;
        }

        /// <summary>
        /// Without a link, the recommended role moves to the front; with a link, the linked role
        /// moves there, found by uid and sid. All other roles keep their sorted order.
        /// </summary>
        void FrontLinkRole()
        {
            if (mBuildingAreaItemData.BuildingItemData.LinkRole == null)
            {
                int Index = GetRecommandedRole();
                if (Index != -1)
                {
                    RoleData recommendedRole = mNowHeroList[Index];
                    mNowHeroList.RemoveAt(Index);
                    mNowHeroList.Insert(0, recommendedRole);
                }
            }
            else
            {
                // Scans from the end and stops at the first match.
                for (int i = mNowHeroList.Count - 1; i >= 0; i--)
                {
                    if ( mNowHeroList[i].uid == mBuildingAreaItemData.BuildingItemData.LinkRole.uid && mNowHeroList[i].sid == mBuildingAreaItemData.BuildingItemData.LinkRole.sid)
                    {
                        RoleData linkedRole = mNowHeroList[i];
                        mNowHeroList.RemoveAt(i);
                        mNowHeroList.Insert(0, linkedRole);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the index of the strongest role not linked to any building; if every role is
        /// linked, it returns the strongest linked one, and -1 for an empty list. Scanning from the
        /// end with a strict comparison means a tie keeps the higher index. Example: powers 90
        /// (linked), 70 and 60 (both unlinked) give index 1.
        /// </summary>
        int GetRecommandedRole()
        {
            double NoLinkPow = double.MinValue;
            int NoLinkBuilding = -1;
            double LinkPow = double.MinValue;
            int LinkBuilding = -1;

            for (int i = mNowHeroList.Count - 1; i >= 0; i--)
            {
                RoleData F = mNowHeroList[i];
                if (F.LinkBuildingItemData == null)
                {
                    if (F.CurrentPoliticalPower > NoLinkPow)
                    {
                        NoLinkPow = F.CurrentPoliticalPower;
                        NoLinkBuilding = i;
                    }
                }
                else
                {
                    if (F.CurrentPoliticalPower > LinkPow)
                    {
                        LinkPow = F.CurrentPoliticalPower;
                        LinkBuilding = i;
                    }
                }
            }

            if (NoLinkBuilding == -1)
                return LinkBuilding;
            return NoLinkBuilding;
        }

        #endregion

        #region List里面对Item的刷新

        /// <summary>
        /// Draws one role entry: the icon in its _Small variant, a highlight when its index equals
        /// mSelectIndex, and a caption.
        /// </summary>
        void RefreshItem(Transform _Item, int _Index)
        {
            RoleData curData = mNowHeroList[_Index];
            ItemPref roleData = _Item.GetComponent<ItemPref>();
            roleData.SetData(curData);
            roleData.transform.GetComponentInChildren<ItemPrefBase>().SetData(curData.baseConfig.quality,curData.baseConfig.icon+ "_Small");
            roleData.SetSelect(_Index == mSelectIndex, false);

            Text name = _Item.Find("ShowTitle/Text").GetComponent<Text>();
            // Entry 0 always has a yellow caption: a fixed title when the building is empty, and
            // otherwise the building's name, since FrontLinkRole puts the linked role at index 0.
            // Other entries show the name of the building they are linked to, or hide the caption.
            if (_Index == 0)
            {
                name.transform.parent.gameObject.SetActive(true);
                if (mBuildingAreaItemData.BuildingItemData.LinkRole==null)
                {
                    name.text = ColorTools.HandlerTextAddColor(Def.YellowColor, Lang.get("BuildingLinkRoleTitle_4"));
                }
                else{
                    name.text = ColorTools.HandlerTextAddColor(Def.YellowColor, mBuildingAreaItemData.BuildingItemData.GetName());
                }


               
            }
            else if (curData.LinkBuildingItemData!=null)
            {
                 name.transform.parent.gameObject.SetActive(true);
                 name.text = curData.LinkBuildingItemData.GetName();
            }
            else
            {
                name.transform.parent.gameObject.SetActive(false);
            }
            // Tapping updates both selection fields, redraws the preview, and redraws every
            // visible row so the highlight moves.
            roleData.SetClick((obj) =>
            {
                mSelectIndex = _Index;
                mSelectData = curData;
                RefreshShowRoleItem();
                mLinkHeroScrollList.RefreshAllShowItem();
            }
                , true);
        }

        #endregion

        /// <summary>
        /// Adds nothing to the base window teardown.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
        }
    }
}
