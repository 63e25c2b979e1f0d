/*
 * Shows the permission table for the seven vice-president ranks. InitContent adds one localized
 * header per permission type into PermissionsGrid. MyScrollList then creates one PermissionsItem
 * row per rank, and each row gets its rank and the full permission list. The left and right
 * buttons jump the scroll list, and OnUpdate keeps one of them visible based on the list's current
 * index.
 */
using HonorCore;
using HonorFore.App;
using HonorFore.Asset;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
namespace GameLib
{
    class SociatyPermissionsWidget : MonoSwitch
    {
        private Transform mText;
        private Transform mItem;
        private Transform mPermissionsGrid;

        private MyScrollList myScroll;
        private ScrollRect mScrollRect;
        /// <summary>
        /// Header order for the grid. The same list is passed to every row.
        /// </summary>
        private List<SociatyPermissionsType> mSociatyPositionTypeList = new List<SociatyPermissionsType>() {
            SociatyPermissionsType.Set_Recruiting,//招募管理
            SociatyPermissionsType.SociatyTec,//科技研究
            SociatyPermissionsType.SendMail,//系统发送邮件
            SociatyPermissionsType.SociatyNotice,//联盟通知
            SociatyPermissionsType.SociatyUpStage,//联盟升阶
            SociatyPermissionsType.SociatyFight,//攻占其他帮派领地
        };
        /// <summary>
        /// One scroll row per entry, in this order.
        /// </summary>
        private List<SociatyPositionType> positionList = new List<SociatyPositionType>()
        {
            SociatyPositionType.Vice_President1,
            SociatyPositionType.Vice_President2,
            SociatyPositionType.Vice_President3,
            SociatyPositionType.Vice_President4,
            SociatyPositionType.Vice_President5,
            SociatyPositionType.Vice_President6,
            SociatyPositionType.Vice_President7
        };
        private AorButton mLeftBtn;
        private AorButton mRightBtn;
        public override void OnAwake()
        {
            base.OnAwake();
            mPermissionsGrid = UIUtils.GetChild(transform, "PermissionsGrid");
            mText = UIUtils.GetChild(transform, "Pre/Text");
            mItem = UIUtils.GetChild(transform, "Pre/Item");
            mLeftBtn = UIUtils.GetChild<AorButton>(transform, "left");
            mRightBtn = UIUtils.GetChild<AorButton>(transform, "right");

            myScroll = UIUtils.GetChild<MyScrollList>(transform, "ScrollList");
            mScrollRect = UIUtils.GetChild<ScrollRect>(transform, "ScrollList");

            mLeftBtn.onClick.AddListener(OnLeftBtn);
            mRightBtn.onClick.AddListener(OnRightBtn);
        }

        void OnLeftBtn()
        {
            // Stops scroll inertia so leftover velocity does not carry the list past the jump
            // target.
            mScrollRect.StopMovement();
            mLeftBtn.gameObject.SetActive(false);
            mRightBtn.gameObject.SetActive(true);
            // Jumps to index 0; OnRightBtn jumps to index 2.
            myScroll.ResetItemListShow(0);
        }
        void OnRightBtn()
        {
            mScrollRect.StopMovement();
            mLeftBtn.gameObject.SetActive(true);
            mRightBtn.gameObject.SetActive(false);
            myScroll.ResetItemListShow(2);
        }

        protected override void OnStart()
        {
            base.OnStart();
            InitContent();
        }

        
        void InitContent()
        {
            for (int i = 0; i < mSociatyPositionTypeList.Count; i++)
            {
                SociatyPermissionsType type = mSociatyPositionTypeList[i];
                // Clones the Pre/Text template under the grid and labels it using the enum name as
                // the Lang key.
                GameObject obj = UIUtils.AddChild(mText.gameObject, mPermissionsGrid);
                AorText label = obj.GetComponentInChildren<AorText>();
                label.text = Lang.get(type.ToString());
            }
            // Rows are built after the headers. InitItem indexes positionList, so every index it
            // receives must be below its count of seven.
            myScroll.StartUpdataDragInfo(positionList.Count, InitItem, "TSUprefabs/SociatySystemView/Item/PermissionsItem");
        }
        void InitItem(Transform tra, int index)
        {
            SociatyPositionType type = positionList[index];
            SelectPermissionsItem it = tra.GetComponent<SelectPermissionsItem>();
            it.InitInfo(type, mSociatyPositionTypeList);
        }
        protected override void OnUpdate()
        {
            base.OnUpdate();
            // Runs every frame. At index 0 the right button is shown and the left hidden; anywhere
            // else the reverse. Each branch only checks the button it wants visible, so SetActive
            // runs only when that button is hidden.
            int index = myScroll.NowShowIndex();
            if (index == 0)
            {
                if (!mRightBtn.gameObject.activeSelf)
                {
                    mRightBtn.gameObject.SetActive(true);
                    mLeftBtn.gameObject.SetActive(false);
                }
            }
            else
            {
                if (!mLeftBtn.gameObject.activeSelf)
                {
                    mLeftBtn.gameObject.SetActive(true);
                    mRightBtn.gameObject.SetActive(false);
                }
            }
        }
    }
}
