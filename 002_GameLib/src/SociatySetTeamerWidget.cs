/*
 * Shows a pop-up list of sociaty members from which one is picked as a teammate for a
 * SociatyTeamCreatWindow. SetInfo fills the list either from an existing team's member uids or
 * from members whose TeamID is 0, then sorts it and binds it to a scroll list whose items are
 * given this widget. SetTeamerName passes the chosen member back to the creating window and
 * destroys the widget. Three header buttons choose the sort key, and pressing a header again flips
 * between ascending and descending. The current direction of each header is stored in the name of
 * its indicator transform, "0" or "1".
 */
using System.Collections.Generic;
using System.Linq;
using HonorFore.App;
using HonorFore.GUI.AorUI.layout;
using UnityEngine;
using HonorFore.Utils;
using UnityEngine.UI;

namespace GameLib
{
    public class SociatySetTeamerWidget : MonoSwitch
    {
        private AorButton mClose;
        
        private AorButton position;
        private AorButton lastLoginTime;
        private AorButton level;


        
        private Transform panel;
        private MyScrollList myScroll;
        /// <summary>
        /// Each sort replaces this with a new sorted list; it starts empty, so the sort and list
        /// build run from OnAwake before SetInfo show no items.
        /// </summary>
        private List<SociatyMemberData> memberDatas = new List<SociatyMemberData>();
        private AorRawImage mBG;
        private string itemPath = "TSUprefabs/SociatySystemView/Item/SociatyTeamMemberItem";

        /// <summary>
        /// The current sort key, read by both sort methods.
        /// </summary>
        private SociatySystemView.SortEnum mSortEnum;

        private SociatyTeamCreatWindow mCreatWindow;

        /// <summary>
        /// The first child under each header's "Root"; its name holds the direction, and its
        /// children "0" and "1" are shown one at a time.
        /// </summary>
        private Transform positionTrans;
        private Transform lastLoginTimeTrans;
        private Transform levelTrans;

        public override void OnAwake()
        {
            base.OnAwake();
            panel = UIUtils.GetChild(transform, "Window");

            position = panel.Find("root/position").GetComponent<AorButton>();
            mBG = UIUtils.GetChild<AorRawImage>(panel, "Background");
            lastLoginTime = panel.Find("root/lastLoginTime").GetComponent<AorButton>();
            level = panel.Find("root/level").GetComponent<AorButton>();
            
            myScroll = UIUtils.GetChild<MyScrollList>(panel, "ScrollList");
            
            mClose = panel.Find("closeBtn").GetComponent<AorButton>();
            mClose.onClick.AddListener(ClsoeClick);

            // Runs in OnAwake, before SetInfo has supplied any members.
            InitData();
        }

        protected override void OnStart()
        {
            base.OnStart();
            mBG.LoadImage("Texture/Common/bg_common_04");
        }
        
        private void ClsoeClick()
        {
            Object.Destroy(gameObject);
        }

        /// <summary>
        /// 交换面板1
        /// </summary>
        /// <param name="root">参数</param>
        private void Panel1Sort(Transform root)
        {
            // Tracing one header: a name of "0" becomes "1", child "0" is shown and the list sorts
            // ascending; the next press turns "1" back into "0" and sorts descending. Any name
            // other than "0" takes the second branch.
            if (root.name == "0")
            {
                root.name = "1";
                root.Find("0").gameObject.SetActive(true);
                root.Find("1").gameObject.SetActive(false);
                
                SelectUpToDown();
            }
            else
            {
                root.name = "0";
                root.Find("0").gameObject.SetActive(false);
                root.Find("1").gameObject.SetActive(true);
                
                SelectDownToUp();
            }

            // The scroll list is rebuilt after every sort, so the rows always follow the current
            // order.
            InitItem();
        }

        /// <summary>
        /// 界面数据初始化
        /// </summary>
        private void InitData()
        {
            positionTrans = position.transform.Find("Root").GetChild(0);
            lastLoginTimeTrans = lastLoginTime.transform.Find("Root").GetChild(0);
            levelTrans = level.transform.Find("Root").GetChild(0);
            
            
            mSortEnum = SociatySystemView.SortEnum.position;
            positionTrans.gameObject.SetActive(true);
            lastLoginTimeTrans.gameObject.SetActive(false);
            levelTrans.gameObject.SetActive(false);
            // This startup call already flips the position header's name, so its direction state
            // has changed once before any click.
            Panel1Sort(positionTrans);

            // Each header shows only its own indicator, sets its sort key and then toggles its
            // direction.
            UIUtils.JustAddOneButtonEvent(position, () =>
            {
                positionTrans.gameObject.SetActive(true);
                lastLoginTimeTrans.gameObject.SetActive(false);
                levelTrans.gameObject.SetActive(false);
                mSortEnum = SociatySystemView.SortEnum.position;
                Panel1Sort(positionTrans);
            });

            UIUtils.JustAddOneButtonEvent(lastLoginTime, () =>
            {
                positionTrans.gameObject.SetActive(false);
                lastLoginTimeTrans.gameObject.SetActive(true);
                levelTrans.gameObject.SetActive(false);
                mSortEnum = SociatySystemView.SortEnum.lastLoginTime;
                Panel1Sort(lastLoginTimeTrans);
            });

            UIUtils.JustAddOneButtonEvent(level, () =>
            {
                positionTrans.gameObject.SetActive(false);
                lastLoginTimeTrans.gameObject.SetActive(false);
                levelTrans.gameObject.SetActive(true);
                mSortEnum = SociatySystemView.SortEnum.level;
                Panel1Sort(levelTrans);
            });
        }

        /// <summary>
        /// 初始化item
        /// </summary>
        private void InitItem()
        {
            // The row at index gets memberDatas[index] and this widget, so the list must not be
            // replaced between binding and use.
            myScroll.StartUpdataDragInfo(memberDatas.Count, (tra, index) =>
            {
                var item = tra.GetComponent<SociatyTeamMemberItem>();

                item.InitData(memberDatas[index], this);
            }, itemPath);
        }



        //从军团创建界面传值过来
        public void SetInfo(SociatyTeamCreatWindow mWindow, bool isChange, SociatyTeamData teamData)
        {
            mCreatWindow = mWindow;
            // When editing a team, its uids are resolved through the sociaty member list; when
            // creating one, every member with TeamID 0, meaning not in a team, is offered. Both
            // branches append to memberDatas.
            if (isChange)
            {
                for (int i = 0; i < teamData.MemberDatas.Count; i++)
                {
                    // When editing a team, its members are looked up by uid; GetMemberByUid may
                    // return null and that entry is skipped.
                    SociatyMemberData teamer = SociatySystemModel.Inst.MySociatyData.GetMemberByUid(teamData.MemberDatas[i]);
                    if (teamer != null)
                    {
                        memberDatas.Add(teamer);
                    }
                }
            }
            else
            {
                for (int i = 0; i < SociatySystemModel.Inst.MySociatyData.MemberList.Count; i++)
                {
                    var teamer = SociatySystemModel.Inst.MySociatyData.MemberList[i];

                    if (teamer.TeamID == 0)
                    {
                        memberDatas.Add(teamer);
                    }
                }
            }
            
            
            // SetInfo always sorts ascending by the current key, whatever direction the header
            // currently shows.
            SelectUpToDown();
            InitItem();
        }
        
        /// <summary>
        /// 设置队员信息
        /// </summary>
        public void SetTeamerName(SociatyMemberData teamerData)
        {
            // mCreatWindow is only set by SetInfo, so this needs SetInfo to have run first; the
            // widget closes right after passing the choice back.
            mCreatWindow.SetTeamerName(teamerData);

            ClsoeClick();
        }

        /// <summary>
        /// 正序排序逻辑
        /// </summary>
        private void SelectUpToDown()
        {
            if (memberDatas == null)
            {
                return;
            }

            switch (mSortEnum)
            {
                case SociatySystemView.SortEnum.position:
                    // Ascending by Position; ties are broken by online first, then higher level,
                    // then higher contribution. For example, two members with equal Position and
                    // equal onLine are ordered by level, 30 before 20.
                    memberDatas = memberDatas.OrderBy(v => v.Position).ThenByDescending(v => v.onLine)
                        .ThenByDescending(v => v.Level).ThenByDescending(v => v.Contribution).ToList();
                    break;
                case SociatySystemView.SortEnum.level:
                    memberDatas = memberDatas.OrderByDescending(v => v.Level).ToList();
                    break;
                case SociatySystemView.SortEnum.lastLoginTime:
                    // The lastLoginTime key sorts by the onLine field, highest first.
                    memberDatas = memberDatas.OrderByDescending(v => v.onLine).ToList();
                    break;
            }
        }

        /// <summary>
        /// 倒序排序逻辑
        /// </summary>
        private void SelectDownToUp()
        {
            if (memberDatas == null)
            {
                return;
            }

            switch (mSortEnum)
            {
                case SociatySystemView.SortEnum.position:
                    // The exact reverse of each ascending ordering, including the tie-breakers.
                    memberDatas = memberDatas.OrderByDescending(v => v.Position).ThenBy(v => v.onLine)
                        .ThenBy(v => v.Level).ThenBy(v => v.Contribution).ToList();
                    break;
                case SociatySystemView.SortEnum.level:
                    memberDatas = memberDatas.OrderBy(v => v.Level).ToList();
                    break;
                case SociatySystemView.SortEnum.lastLoginTime:
                    memberDatas = memberDatas.OrderBy(v => v.onLine).ToList();
                    break;
            }
        }
        
        
        protected override void OnDestroy() 
        {
            base.OnDestroy();
            
            Destroy(gameObject);
        }
    }
}
