/*
 * Lists society members for one city in a scroll list on this panel, flagging the member whose Uid
 * matches the city's CityerUID. OnAwake finds the widgets and wires three header buttons. Each
 * header sets mSortEnum and flips its own sort direction. InitData sorts and filters the members
 * and starts the scroll list. The row callback reads the memberlist field when a row is bound, so
 * a re-sort that reassigns the field changes which member lands in each row.
 */
using UnityEngine;
using UnityEngine.UI;
using HonorFore.App;
using System.Collections.Generic;
using System.Linq;


namespace GameLib
{
    public class SoicatyCityerSetting : MonoSwitch
    {
        private string path = "TSUprefabs/SociatySystemView/Item/SociatyCityerSetItem";
        /// <summary>
        /// Starts empty, so the first sort in OnAwake sorts nothing. InitData replaces it with a
        /// sorted copy, never the caller's list.
        /// </summary>
        private List<SociatyMemberData> memberlist=new List<SociatyMemberData> ();
        private AorButton position;
        private AorButton level;
        private AorButton lastLoginTime;
        private AorButton mClose;
        private MyScrollList mScroll;
        private Transform mScrollRoot;
        private Transform panel;

        private SociatySystemView.SortEnum mSortEnum;
        /// <summary>
        /// This is the first child under each header's "root". Its name, "0" or "1", stores that
        /// header's current direction, and its children "0" and "1" are the two arrow images.
        /// </summary>
        private Transform positionTrans;
        private Transform lastLoginTimeTrans;
        private Transform levelTrans;

        private SociatyCityData mCityData;

        public override void OnAwake()
        {
            base.OnAwake();
            panel = this.transform;
            position = panel.Find("root/position").GetComponent<AorButton>();
            lastLoginTime = panel.Find("root/lastLoginTime").GetComponent<AorButton>();
            level = panel.Find("root/level").GetComponent<AorButton>();

            mScroll = panel.Find("ScrollList").GetComponent<MyScrollList>();
            mScrollRoot = panel.Find("ScrollList/Panel");

            mClose = panel.Find("close").GetComponent<AorButton>();
            mClose.onClick.AddListener(ClickClose);

            positionTrans = position.transform.Find("root").GetChild(0);
            lastLoginTimeTrans = lastLoginTime.transform.Find("root").GetChild(0);
            levelTrans =level.transform.Find("root").GetChild(0);

            // Position sort is the default, so only its arrow group is visible. This Panel1Sort
            // runs before InitData, so it mainly sets the arrow and flips positionTrans's name.
            positionTrans.gameObject.SetActive(true);
            lastLoginTimeTrans.gameObject.SetActive(false);
            levelTrans.gameObject.SetActive(false);
            mSortEnum = SociatySystemView.SortEnum.position;
            Panel1Sort(positionTrans);
            // Each header hides the other two arrow groups and keeps its own direction in its
            // transform name. Clicking the same header again toggles between the two directions.
            position.JustAddOneButtonEvent(() =>
            {
                positionTrans.gameObject.SetActive(true);
                lastLoginTimeTrans.gameObject.SetActive(false);
                levelTrans.gameObject.SetActive(false);
                mSortEnum = SociatySystemView.SortEnum.position;
                Panel1Sort(positionTrans);
            }
            );
            lastLoginTime.JustAddOneButtonEvent(() =>
            {
                positionTrans.gameObject.SetActive(false);
                lastLoginTimeTrans.gameObject.SetActive(true);
                levelTrans.gameObject.SetActive(false);
                mSortEnum = SociatySystemView.SortEnum.lastLoginTime;
                Panel1Sort(lastLoginTimeTrans);
            }
            );
            level.JustAddOneButtonEvent(() =>
            {
                positionTrans.gameObject.SetActive(false);
                lastLoginTimeTrans.gameObject.SetActive(false);
                levelTrans.gameObject.SetActive(true);
                mSortEnum = SociatySystemView.SortEnum.level;
                Panel1Sort(levelTrans);
            }
            );

        }
        /// <summary>
        /// root must have children named "0" and "1". A name of "0" becomes "1", shows arrow "0"
        /// and sorts with SelectUpToDown; any other name becomes "0", shows arrow "1" and sorts
        /// with SelectDownToUp.
        /// </summary>
        private void Panel1Sort(Transform root)
        {
            if (root.name == "0") 
            {
                root.name = "1";
                root.Find("0").gameObject.SetActive(true);
                root.Find("1").gameObject.SetActive(false);
                SelectUpToDown();
                return;
            }
            root.name = "0";
            root.Find("0").gameObject.SetActive(false);
            root.Find("1").gameObject.SetActive(true);
            SelectDownToUp();
        }

        protected override void OnStart()
        {
            base.OnStart();

        }


        void ClickClose()
        {
            Destroy(this.gameObject);
        }

        SociatySystemView mInfoWindow;
        /// <summary>
        /// Must run after OnAwake, because it uses mScroll. The first sort matches the default
        /// position order: Position ascending, then onLine, Level and Contribution descending.
        /// </summary>
        public void InitData(List<SociatyMemberData> list,SociatyCityData data, SociatySystemView infoWindow)
        {
         var   SociatyCityDatalist = SociatySystemModel.Inst.MySociatyData.m_OccupatedCitySidList;
            mInfoWindow = infoWindow;
            mCityData = data;
            memberlist = list;
            // ToList makes a new list, so the Remove calls below leave the caller's list
            // unchanged.
            memberlist = memberlist.OrderBy(v => v.Position).ThenByDescending(v => v.onLine).ThenByDescending(v => v.Level).ThenByDescending(v => v.Contribution).ToList();

            // Drops members who hold another occupied city but keeps this city's own holder,
            // comparing UIDs as strings. Example: cities held by 101 and 202, this city held by
            // 202: "101" is removed and "202" stays. The break removes at most one member per
            // city.
            var RemoveUid = data.GetMiniData().CityerUID.ToString();
            for (int i = 0; i < SociatyCityDatalist.Count; i++)
            {
                var cityData = SociatyCityDatalist[i];
                for (int j = 0; j < memberlist.Count; j++)
                {
                    if (memberlist[j].Uid == cityData.GetMiniData().CityerUID.ToString() && memberlist[j].Uid != RemoveUid)
                    {
                        memberlist.Remove(memberlist[j]);
                        break;
                    }
                }
            }
            base.gameObject.SetActive(true);
            // The row callback indexes the memberlist field rather than a captured copy. The bool
            // it passes marks the current holder's row.
            mScroll.StartUpdataDragInfo(memberlist.Count, (tran, index) =>
            {
                SociatyCityerSetItem item = tran.GetComponent<SociatyCityerSetItem>();
                item.InitItem(data, memberlist[index], data.GetMiniData().CityerUID.ToString() == memberlist[index].Uid,this);


            }, path,
            0, null, null, true);
        }
        /// <summary>
        /// Position sorts ascending with the same tie-breaks as InitData; level and lastLoginTime
        /// sort by Level or onLine descending alone. LINQ's stable sort keeps the earlier order
        /// among ties. The guard checks the model's member list, not memberlist.
        /// </summary>
        private void SelectUpToDown()
        {
            if (SociatySystemModel.Inst.MySociatyData.MemberList == null)
                return;

            switch (mSortEnum)
            {
                case SociatySystemView.SortEnum.position:
                    memberlist = memberlist.OrderBy(v => v.Position).ThenByDescending(v => v.onLine).ThenByDescending(v => v.Level).ThenByDescending(v => v.Contribution).ToList();
                    break;
                case SociatySystemView.SortEnum.level:
                    memberlist = memberlist.OrderByDescending(v => v.Level).ToList();
                    break;
                case SociatySystemView.SortEnum.lastLoginTime:
                    memberlist = memberlist.OrderByDescending(v => v.onLine).ToList();
                    break;
            }
            mScroll.RefreshAllShowItem();
        }
        /// <summary>
        /// Exactly reverses the position key chain of SelectUpToDown; level and lastLoginTime sort
        /// ascending.
        /// </summary>
        private void SelectDownToUp()
        {
            if (SociatySystemModel.Inst.MySociatyData.MemberList == null)
                return;
            switch (mSortEnum)
            {
                case SociatySystemView.SortEnum.position:
                    memberlist = memberlist.OrderByDescending(v => v.Position).ThenBy(v => v.onLine).ThenBy(v => v.Level).ThenBy(v => v.Contribution).ToList();
                    break;
                case SociatySystemView.SortEnum.level:
                    memberlist = memberlist.OrderBy(v => v.Level).ToList();
                    break;
                case SociatySystemView.SortEnum.lastLoginTime:
                    memberlist = memberlist.OrderBy(v => v.onLine).ToList();
                    break;
            }
            mScroll.RefreshAllShowItem();
        }


       /// <summary>
       /// Calling this before InitData throws, because mInfoWindow is still null.
       /// </summary>
       public void CloseViewAndRefreshPanel()
        {
            mInfoWindow.RefreshView(false);
            ClickClose();
        }
    }

}
