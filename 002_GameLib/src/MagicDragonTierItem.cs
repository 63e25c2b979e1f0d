/*
 * One reward-tier row: Awake caches the label, the content grid and the awardItem template, and
 * Init sets the tier label and clones the template once per award.
 */
using System.Collections.Generic;
using HonorFore.App;
using UnityEngine;
using UnityEngine.UI;
namespace GameLib
{
    class MagicDragonTierItem:MonoSwitch
    {
        private Transform mTran;
        private AorText mDescText;
        //奖励列表
        private Transform mContent;
        private GridLayoutGroup mContentGrid;
        private RectTransform mScrollRect;
        private GameObject mAwardItem;
        /// <summary>
        /// Uses Unity's Awake, which runs when the component is added to an active object, so the
        /// fields exist before the tier window calls Init.
        /// </summary>
        private void Awake()
        {
            mTran = transform;
            mDescText = UIUtils.GetChild<AorText>(mTran, "Desc");
            mScrollRect = mTran.Find("ScrollRect").GetComponent<RectTransform>();
            mContent = mTran.Find("ScrollRect/Content");
            mContentGrid = mContent.GetComponent<GridLayoutGroup>();
            mAwardItem = mTran.Find("awardItem").gameObject;
        }


        public void Init(int id, List<AwardData> dataList)
        {
            mDescText.text = Lang.get("MagicDragonHole_Item_Desc5", id);
            // Old awards are cleared first so a reused row keeps no previous entries; an empty
            // list leaves the grid empty.
            UIUtils.ClearChildren(mContent);
            for (int i = 0; i < dataList.Count; i++)
            {
                GameObject item = UIUtils.AddChild(mAwardItem, mContent);
                ItemPref mpref = item.GetComponent<ItemPref>();
                mpref.SetData(dataList[i]);
            }
        }
    }
}
