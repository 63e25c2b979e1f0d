/*
 * Displays one hero palace of a group: a scrollable list of eligible heroes that can be dragged
 * onto the palace's numbered slots, the palace's total score, its level label and the attribute
 * bonuses that score yields. OnStart reads the palace data and group id from StartArgs, filters
 * the bag's heroes by the palace's race or commander types, sorts them, fills the scroll list and
 * slot items, and subscribes to the global drag and drop events. Slot contents live in
 * mData.mRoleArr, one uid per slot with 0 for empty. The drop handlers edit that array directly,
 * then re-sort the list, rebuild it and redraw the info through InitInfo. AttItem rows show each
 * bonus and animate the difference when a value changes after the first draw.
 */
using System;
using DG.Tweening;
using DG.Tweening.Core;
using HonorCore;
using HonorFore.Asset;
using HonorFore.GUI.AorUI.layout;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using HonorFore.App;

namespace GameLib
{
    internal class HeroPalaceInfoWindow : AorWindowBase
    {
        const string DragItemPath = "TSUprefabs/HeroPalaceInfoWindow/Item/HeroPalaceDragItem";

        Transform mContent;
        AorButton mClose;

        Text mTotalSorce;

        Image mTotalSorceImg;

        Transform mAttItem;
        Transform mAddAttribute;

        /// <summary>
        /// Pool of bonus rows that only grows; rows beyond the current attribute count are hidden
        /// rather than destroyed.
        /// </summary>
        private List<AttItem> mList = new List<AttItem>();

        MyScrollList myScroll;
        ScrollRect mScrollRect;
        private Transform mPosRoot;
        private Transform mGrid;
        private GridLayoutGroup mGridLayoutGroup;
        private Transform mDragContent;

        private HeroPalaceData mData;
        private long mCurGroupID;
        private HeroPalaceGroupData mGroupData;

        private AorButton mPalaceUpBtn;

        /// <summary>
        /// Heroes eligible for this palace, kept in display order; the scroll list's item indexes
        /// point into this list.
        /// </summary>
        private List<RoleData> m_RoleList = new List<RoleData>();
        DropHeroPalace mDropHeroPalace;
        private AorText mPalaceUpText;
        private AorText mPalaceAddSorceText;
        RedPointPref mPointPref;
        /// <summary>
        /// One drop item per slot, filled by InitPosItem's load callbacks and indexed by slot
        /// number in the drop handlers.
        /// </summary>
        private List<HeroPalaceDropItem> mDropItems = new List<HeroPalaceDropItem>();
        public override void OnAwake()
        {
            base.OnAwake();
            mContent = transform.Find("Content");
            mClose = mContent.GetChild<AorButton>("Btn_Close");

            mTotalSorce = mContent.GetChild<AorText>("TotalScore/Text");
            mTotalSorceImg = mContent.GetChild<Image>("TotalScore");
            myScroll = mContent.GetChild<MyScrollList>("HeadList/ScrollList");
            mScrollRect = mContent.GetChild<ScrollRect>("HeadList/ScrollList");
            mAttItem = mContent.GetChild("Pref/AttItem");
            mAddAttribute = mContent.GetChild("Info/grid");
            mGrid = mContent.GetChild("HeadList/ScrollList/Content");
            mGridLayoutGroup = mContent.GetChild<GridLayoutGroup>("HeadList/ScrollList/Content");
            mDragContent = mContent.GetChild("DragContent");
            mPosRoot = mContent.GetChild("PosRoot");
            mDropHeroPalace = mContent.GetChild<DropHeroPalace>("HeadList/dorpRect");
            mPalaceUpBtn = mContent.GetChild<AorButton>("Palace/PalaceUpBtn");
            mPalaceUpText = mContent.GetChild<AorText>("Palace/PalaceUpBtn/Text");
            mPalaceAddSorceText = mContent.GetChild<AorText>("Palace/AddSorce");
            mPointPref = mContent.GetChild<RedPointPref>("Palace/PalaceUpBtn/RedPointPref");

            mHelpBtn = mContent.GetChild<AorButton>("TotalScore/HelpBtn");
            mHelpRoot = mContent.GetChild("mask");
            mTypeDes = mContent.GetChild<AorText>("Info/tittle");
            mCloseHelpBtn = mContent.GetChild<AorButton>("mask");
        }
        private AorButton mHelpBtn;
        private Transform mHelpRoot;
        private AorButton mCloseHelpBtn;
        private AorText mTypeDes;
        private void OpenHelpView() {
            GameAudioManager.Inst.PlayAudioByID(113, false, null);
            mHelpRoot.gameObject.SetActive(true);
        }

        private void CloseHelpView() {
            mHelpRoot.gameObject.SetActive(false);
        }

        protected override void OnStart()
        {
            base.OnStart();
            // StartArgs must hold the palace data first and its group id as a boxed long second;
            // the unboxing cast throws if another numeric type is passed.
            mData = StartArgs[0] as HeroPalaceData;
            mCurGroupID = (long)StartArgs[1];
            HeroPalaceModel.Instance.mCurPalaceID = mData.mBaseConfig.id;
            mGroupData = HeroPalaceModel.Instance.FindGroupDataByID(mCurGroupID);
            var roledatalist = BagManager.Inst.GetRoleData();
            for (int i = 0; i < roledatalist.Count; i++) {
                // A nonzero heroRace filters by race only; a race of 0 falls back to matching the
                // hero's commander type against the palace's list of commander types.
                if (mData. mBaseConfig.heroRace != 0) {
                    if (roledatalist[i].baseConfig.heroRace == mData.mBaseConfig.heroRace){ 
                        m_RoleList.Add(roledatalist[i]);
                    }
                } else {
                    if (mData.mBaseConfig.commanderType.Contains(roledatalist[i].baseConfig.commanderType)) {
                        m_RoleList.Add(roledatalist[i]);
                    }
                }
               
            }
            // Heroes already in one of this palace's slots come first (Sort returns 1 for them),
            // then the rest by Sorce, Fighting and sid, each descending.
            m_RoleList = m_RoleList.OrderByDescending(p => Sort(p)).ThenByDescending(p => p.Sorce).ThenByDescending(p => p.Fighting).ThenByDescending(p => p.sid).ToList();
            mPalaceUpBtn.onClick.AddListener(PalaceUpLevelClcik);
            mClose.onClick.AddListener(CloseClick);
            mHelpBtn.onClick.AddListener(OpenHelpView);
            mCloseHelpBtn.onClick.AddListener(CloseHelpView);
            // The scroll list calls InitDragItem with indexes into m_RoleList, so the list must be
            // filled and sorted before this call.
            myScroll.StartUpdataDragInfo(m_RoleList.Count, InitDragItem, DragItemPath);
            InitPosItem();
            InitEvent();
            InitInfo(true);
        }
        /// <summary>
        /// Returns 1 when the hero's uid is one of the uids in mRoleArr and 0 otherwise; as the
        /// primary sort key this puts placed heroes at the head of the list.
        /// </summary>
        private float Sort(RoleData data) {
            if (mData.mRoleArr.Contains(StringUtils.ToLong(data.uid))) {
                return 1;
            } else {
                return 0;
            }
        }
        /// <summary>
        /// Redraws the header, the level label and the bonus rows from mData. isInit is true only
        /// from OnStart, so on the first draw the bonus rows set their baseline without playing the
        /// change animation.
        /// </summary>
        private void InitInfo(bool isInit = false) {
            mTypeDes.text = Lang.get("HeroPalaceInfoType_"+mData.mBaseConfig.id);
            mDropHeroPalace.SetCurPalaceID((int)mData.mBaseConfig.id);
            mPointPref.Init(RedPointType.HeroPalaceCanUpLevel, mData.mBaseConfig.id); 
            var addSorce = mData.AddSorce(mData.Level);
            mTotalSorce.text = Lang.get("HeroPalaceTips5", mData.TotalSorce());
            // The score background keeps a minimum width of 440. Past 285 it becomes the text
            // width plus 155, so a 300-wide text gives 455; both branches meet at 285 + 155 = 440.
            if (mTotalSorce.preferredWidth > 285) {
                var rect = mTotalSorceImg.transform as RectTransform;
                rect.sizeDelta = new Vector2(mTotalSorce.preferredWidth + 155, rect.sizeDelta.y);
            } else {
                var rect = mTotalSorceImg.transform as RectTransform;
                rect.sizeDelta = new Vector2(440, rect.sizeDelta.y);
            }
            // A positive level suffix appends "+n" to the palace type, so a suffix of 2 shows the
            // type followed by "+2", coloured with the level's quality colour.
            var levelnum = GameUtils.GetColorByQualityToNum(mData.Level);
            var type = mData.mBaseConfig.type;
            if (levelnum > 0) {
                type = type + "+" + levelnum;
            }
            mPalaceUpText.text = ColorTools.HandlerTextAddColor(GameUtils.GetColorByQuality2(mData.Level), type);
            mPalaceAddSorceText.text = Lang.get("HeroPalaceTips13", addSorce);
            SetAddAttribute(isInit);
        }
        /// <summary>
        /// Handler for HeroPalaceUpLevel, which the upgrade window raises after a level-up; the
        /// drop handlers also call it directly.
        /// </summary>
        void RefreshView(params object[] args) {
            InitInfo();
        }
        /// <summary>
        /// Every row is hidden first, then each attribute entry reuses or creates a row. entry[0]
        /// is the attribute type and entry[1] a per-score value parsed by GetValue, so the shown
        /// bonus is that value multiplied by the total score.
        /// </summary>
        void SetAddAttribute(bool isInit) {
            for (int i = 0; i < mList.Count; i++) {
                mList[i].SetShow(false);
            }
            var sorce = mData.TotalSorce();
            var Attribute = mData.GetAddBaseAttribute();
            if (Attribute != null) {
                for (int i = 0; i < Attribute.Length; i++) {
                    var attrs = Attribute[i];
                    var attrtype = attrs[0];

                    double attrValue = 0;
                    string ac = "";
                    attrValue = GameUtils.GetValue(attrs[1]);
                    if (GameUtils.CheckIsPercentAttr(attrs[1])) {
                        ac = "%";
                    }
                    // A new row is created only when the pool is shorter than the attribute list.
                    if (mList.Count <= i) {
                        var go = UIUtils.AddChild(mAttItem.gameObject, mAddAttribute, true);
                        var item = new AttItem(go);
                        mList.Add(item);
                    }
                    mList[i].SetShow(true);
                    mList[i].InitSorce(isInit, attrValue * sorce, attrtype, ac);
                }
            }
        }
        /// <summary>
        /// Raises HeroPalaceRefresh with the model's current group id, then removes the five
        /// handlers that InitEvent added.
        /// </summary>
        protected override void OnDestroy() {
            base.OnDestroy();
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.HeroPalaceRefresh,HeroPalaceModel.Instance.mCurGroupID);
            RemoveEvent();
        }
        /// <summary>
        /// Called once from OnStart. Each AddEvent here has a matching call in RemoveEvent, which
        /// OnDestroy runs.
        /// </summary>
        private void InitEvent() {
            Main.Inst.GlobalEvent.AddEvent(eNameUI.HeroPalaceItemDragStart, HeroItemStartDrag);
            Main.Inst.GlobalEvent.AddEvent(eNameUI.HeroPalaceItemDropDown, HeroItemDropDown);
            Main.Inst.GlobalEvent.AddEvent(eNameUI.HeroPalaceItemDropUp, HeroItemDropUp);
            Main.Inst.GlobalEvent.AddEvent(eNameUI.HeroPalaceItemDragEnd, HeroItemEndDrag);
            Main.Inst.GlobalEvent.AddEvent(eNameUI.HeroPalaceUpLevel, RefreshView);
        }

        private void RemoveEvent() {
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.HeroPalaceItemDragStart, HeroItemStartDrag);
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.HeroPalaceItemDropUp, HeroItemDropUp);
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.HeroPalaceItemDropDown, HeroItemDropDown);
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.HeroPalaceItemDragEnd, HeroItemEndDrag);
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.HeroPalaceUpLevel, RefreshView);
        }

        /// <summary>
        /// The scroll list calls this to bind a list index to a visual. It adds a DragItem
        /// component when the visual lacks one and gives it this window's ScrollRect.
        /// </summary>
        private void InitDragItem(Transform tran,int index) {
            var item = tran.GetComponent<HeroPalaceDragItem>();
            var dragitem = tran.GetComponent<DragItem>();
            if (dragitem == null) {
                dragitem = tran.gameObject.AddComponent<DragItem>();
            }
            dragitem.SetScrollRect(mScrollRect);
            item.InitData(m_RoleList[index],null,mData,mCurGroupID);
        }

        /// <summary>
        /// The first call instantiates one drop item per child of mPosRoot, looking the children up
        /// by the names "0", "1" and so on. Later calls rebind the existing items to the current
        /// mRoleArr.
        /// </summary>
        private void InitPosItem() {
            if (mDropItems.Count == 0) {
                for (int i = 0; i < mPosRoot.childCount; i++) {
                    Transform root = mPosRoot.Find(i.ToString());
                    // Each load callback keeps its own copy of the slot number instead of the
                    // shared loop variable.
                    int slot = i;
                    ResourceTool.CreatObj("TSUprefabs/HeroPalaceInfoWindow/Item/HeroPalaceDropItem", (GameObject obj) => {
                        obj.transform.SetParent(root, false);
                        var item = obj.GetComponent<HeroPalaceDropItem>();
                        RoleData roleData = null;
                        // A uid above 0 marks an occupied slot; 0 leaves the item empty with null
                        // role data.
                        if (mData.mRoleArr[slot] > 0) {
                            roleData = BagManager.Inst.GetRoleDataByUid(mData.mRoleArr[slot].ToString());
                        }
                        item.InitData(slot, mData, roleData);
                        item.SetDropHeroPalace(mDropHeroPalace);
                        mDropItems.Add(item);
                    });
                }
            } else {
                for (int i = 0; i < mDropItems.Count; i++) {
                    RoleData roleData = null;
                    if (mData.mRoleArr[i] > 0) {
                        roleData = BagManager.Inst.GetRoleDataByUid(mData.mRoleArr[i].ToString());
                    }
                    mDropItems[i].InitData(i, mData, roleData);
                }
            }
        }

        private void CloseClick() {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.HeroPalaceInfoWindow);
        }

        private void PalaceUpLevelClcik() {
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.HeroPalaceUpLevelWindow, ELoadType.Default, mData);
        }
        
        private void HeroItemStartDrag(params object[] arg) {
        }

        private void HeroItemEndDrag(params object[] arg) {
        }

        /// <summary>
        /// Handles a hero dropped on a slot; arg[0] is the hero's uid string and arg[1] is the
        /// target slot index.
        /// </summary>
        private void HeroItemDropUp(params object[] arg) {
            var id = (string)arg[0];
            var index =(int)arg[1];
            // When a hero already placed in this palace is moved, its old slot is cleared and
            // redrawn. The hero in the target slot is then announced through
            // HeroPalaceItemDropDown while the slot still holds it, an event this window also
            // handles in HeroItemDropDown. Only after that is the moved hero written into the
            // slot.
            if (mData.mRoleArr.Contains(StringUtils.ToLong(id))) {
                var oldIndex = Array.IndexOf(mData.mRoleArr, StringUtils.ToLong(id));
                mData.mRoleArr[oldIndex] = 0;
                mDropItems[oldIndex].InitData(oldIndex, mData, null);
                var replacedId = mData.mRoleArr[index];
                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.HeroPalaceItemDropDown, replacedId.ToString());
                mData.mRoleArr[index] = StringUtils.ToLong(id);
            } else {
                // A hero not yet in this palace simply overwrites whatever uid the target slot
                // held.
                mData.mRoleArr[index] = StringUtils.ToLong(id);
            }
            var roleData = (RoleData)null;
            if (mData.mRoleArr[index] > 0) {
                roleData = BagManager.Inst.GetRoleDataByUid(mData.mRoleArr[index].ToString());
            }
            mDropItems[index].InitData(index, mData, roleData);
            // Re-sorts because Sort reads mRoleArr, then rebuilds the scroll list and redraws the
            // score and bonuses.
            m_RoleList = m_RoleList.OrderByDescending(p => Sort(p)).ThenByDescending(p => p.Sorce).ThenByDescending(p => p.Fighting).ThenByDescending(p => p.sid).ToList();
            myScroll.StartUpdataDragInfo(m_RoleList.Count, InitDragItem, DragItemPath);
            RefreshView();
            GameAudioManager.Inst.PlayAudioByID(111, false, null);
        }

        /// <summary>
        /// Removes a hero whose uid is arg[0]. With a second argument, a palace id as a long, the
        /// first match is cleared from that palace of the current group instead, and this branch
        /// plays no sound and redraws no slot.
        /// </summary>
        private void HeroItemDropDown(params object[] arg) {
            var id = (string)arg[0];
            if (arg.Length > 1) {
                var oldid = (long)arg[1];
                 var newData = HeroPalaceModel.Instance.FindPalaceDataByID(mCurGroupID, oldid);
                for (int i = 0; i < newData.mRoleArr.Length; i++) {
                    if (newData.mRoleArr[i] == StringUtils.ToLong(id)) {
                        newData.mRoleArr[i] = 0;
                        break;
                    }
                }
            } else {
                // Without a second argument the uid must be in this palace. Its first matching
                // slot is emptied and redrawn, and the uid is recorded in the model's
                // mCurDropDownHeroUID.
                GameAudioManager.Inst.PlayAudioByID(112, false, null);
                if (mData.mRoleArr.Contains(StringUtils.ToLong(id))) {
                    for (int i = 0; i < mData.mRoleArr.Length; i++) {
                        if (mData.mRoleArr[i] == StringUtils.ToLong(id)) {
                            HeroPalaceModel.Instance.mCurDropDownHeroUID = id;
                            mData.mRoleArr[i] = 0;
                            RoleData roleData = null;
                            mDropItems[i].InitData(i, mData, roleData);
                            break;
                        }
                    }
                } else {
                    Log.Error("此殿堂无此英雄" + id);
                }
            }
            // The callback is set before the rebuild, so the drop-down effect event is raised once
            // the scroll list reports its items finished.
            myScroll.InitItemFinish = () => {
                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.HeroPalaceItemDropDownEffect);
            };
            m_RoleList = m_RoleList.OrderByDescending(p => Sort(p)).ThenByDescending(p => p.Sorce).ThenByDescending(p => p.Fighting).ThenByDescending(p =>p.sid).ToList();
            myScroll.StartUpdataDragInfo(m_RoleList.Count, InitDragItem, DragItemPath);
            RefreshView();
        }
    }

    /// <summary>
    /// One bonus row, made of an icon, a value text and a floating arrow that shows the last
    /// change.
    /// </summary>
    internal class AttItem {
        GameObject mItem;
        AorImage mIcon;
        AorText mText;
        AorImage mTweenIcon;
        AorText mChangeValue;
        /// <summary>
        /// The last value shown; InitSorce compares against it, and it starts at 0.
        /// </summary>
        double sorce = 0;
        public AttItem(GameObject go) {
            mItem = go;
            mIcon = go.transform.Find("Image").GetComponent<AorImage>();
            mText = go.transform.Find("TempText").GetComponent<AorText>();
            mTweenIcon = go.transform.Find("tween").GetComponent<AorImage>();
            mChangeValue = go.transform.Find("tween/Text").GetComponent<AorText>();

        }

        /// <summary>
        /// s is the full bonus and ac the unit suffix, "%" or empty. On a later call with a changed
        /// value, the arrow restarts from (-31,-50) at full alpha, rises to y -40 and fades out
        /// over 2 seconds, then hides. Going from 3.5 to 4.25 with "%" shows a green "+0.75%";
        /// going back shows a red "-0.75%", where the minus sign comes from ToString.
        /// </summary>
        public void InitSorce(bool isInit,double s, string addtype,string ac) {
            var change = s - sorce;
            if (!isInit && change != 0) {
                mTweenIcon.DOKill();
                mTweenIcon.transform.localPosition = new Vector3(-31, -50, 0);
                mTweenIcon.Alpha = 1;
                mTweenIcon.gameObject.SetActive(true);
                mTweenIcon.LoadImage("Atlas/Common/RGB/Common_RGB", change>0? "sign_up_01": "sign_down_01", null);
                var text = (change>0 ? "+" : "")+ change.ToString("f2") + ac;
                mChangeValue.text = ColorTools.HandlerTextAddColor(change>0? ColorTools.HeadQulity_Green: ColorTools.red, text);
                mTweenIcon.transform.DOLocalMoveY(-40, 2);
                mTweenIcon.DOFade(0, 2).OnComplete(() => {
                    mTweenIcon.gameObject.SetActive(false);
                });
            }
            // The new value becomes the baseline for the next call whether or not an animation
            // ran.
            this.sorce = s;
            mIcon.LoadImage("Atlas/Common/RGB/Common_RGB", "icon_"+addtype, (AorImage img) => {
                img.SetNativeSize();
            });
            // Math.Round keeps at most two decimals, so 4.256 shows "+4.26" and 4.5 shows "+4.5";
            // unlike the "f2" change text, trailing zeros are not padded.
            mText.text = "+" + Math.Round(sorce, 2) + ac;
        }

        public void SetShow(bool isShow) {
            mItem.SetActive(isShow);
        }
    }
}
