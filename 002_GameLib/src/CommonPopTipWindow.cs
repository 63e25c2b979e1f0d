/*
 * Shows a small tip popup anchored at a world point. OnAwake finds the panel, its background, the
 * title, the close button, the row template and the RichGrid that holds rows. OnStart fetches a
 * CommonPopTipData and a Vector3 from ShowWindowManager's stored args, wires the close button,
 * then calls InitWindow. InitWindow sets the title and clones one row per DescData, then asks the
 * grid to relayout. It also chooses the panel pivot from the point's screen quadrant and grows the
 * background to fit the rows.
 */
using HonorFore.App;
using HonorFore.GUI.AorUI.layout;
using UnityEngine;

namespace GameLib
{
    public class CommonPopTipWindow : AorWindowBase
    {
        private RectTransform mPanelRect;
        private Transform mPanelTran;
        private Transform mTran;
        private CommonPopTipData mData;
        private Vector3 mShowPos;
        private GameObject mDescItem;
        private AorButton mCloseBtn;
        private AorText mTitleText;
        private Transform mInfoTran;
        private RichGrid mInfoRichGrid;
        private RectTransform mBgRect;
        /// <summary>
        /// The template row's height, measured in InitWindow and used to size the background.
        /// </summary>
        private float mDescItemHeight;

        public override void OnAwake()
        {
            base.OnAwake();
            mTran = transform;
            mPanelTran = mTran.Find("Panel");
            mPanelRect = mPanelTran.GetComponent<RectTransform>();
            mCloseBtn = UIUtils.GetChild<AorButton>(mTran, "closeBtn");
            mDescItem = mPanelTran.Find("BG/Desc").gameObject;
            mBgRect = mPanelTran.Find("BG").GetComponent<RectTransform>();
            mTitleText = UIUtils.GetChild<AorText>(mPanelTran, "BG/Title");
            mInfoTran = mPanelTran.Find("BG/Info");
            mInfoRichGrid = mInfoTran.GetComponent<RichGrid>();
        }

        protected override void OnStart()
        {
            base.OnStart();
            // The args are looked up by window type from the manager rather than read from
            // StartArgs. Index 0 must be the CommonPopTipData and index 1 a boxed Vector3.
            object[] startArgs = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.CommonPopTipWindow);

            // The as cast gives null when index 0 holds another type.
            mData = startArgs[0] as CommonPopTipData;
            mShowPos = (Vector3)startArgs[1];
            InitBtnEvent();
            InitWindow();
        }

        private void CloseView()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.CommonPopTipWindow);
        }

        #region tools
        private void InitBtnEvent()
        {
            UIUtils.JustAddOneButtonEvent(mCloseBtn, CloseView);
        }

        /// <summary>
        /// Rows must exist before the grid refresh and the size calculation, which is why the steps
        /// run in this order.
        /// </summary>
        private void InitWindow()
        {
            mTitleText.text = mData.Title;
            // Measured on the template before any rows are cloned from it.
            mDescItemHeight = mDescItem.GetComponent<RectTransform>().rect.height;
            for (int i = 0; i < mData.DescList.Count; ++i)
            {
                var descI = mData.DescList[i];
                // Rows are added in list order.
                InitDescItem(descI.left, descI.right);
            }
            // Set after all rows are added so the grid lays out the full set.
            mInfoRichGrid.repositionNow = true;
            mInfoRichGrid.ForceRefresh = true;
            SetShowPosition();
            InitShowRectSize();
        }

        private void InitDescItem(string _leftDesc, string _rightDesc)
        {
            // Clones the template with no parent, then activates it and moves it under the info
            // grid.
            GameObject descItem = UIUtils.AddChild(mDescItem, null);
            descItem.SetActive(true);
            Transform descItemTran = descItem.transform;
            descItemTran.SetParent(mInfoTran);
            // SetParent without a second argument keeps world scale, so local scale is reset to
            // one after moving.
            descItemTran.localScale = Vector3.one;
            // Keeps the info container last under BG, so it draws above its sibling elements.
            mInfoTran.SetAsLastSibling();
            // Each row needs children named "Left" and "Right".
            AorText leftText = UIUtils.GetChild<AorText>(descItemTran, "Left");
            AorText rightText = UIUtils.GetChild<AorText>(descItemTran, "Right");
            leftText.text = _leftDesc;
            rightText.text = _rightDesc;
        }

        /// <summary>
        /// Uses the same quadrant rule as the hero preview. For example, viewport (0.3, 0.2) is
        /// lower left, which gives pivot (0, 0), so the panel extends up and right from the point.
        /// </summary>
        private void SetShowPosition()
        {
            //计算坐标系
            Vector3 localPos = Main.Inst.GetManager<HonorFore.GUI.AorUI.AorUIManager>().UICamera.WorldToViewportPoint(mShowPos);
            if (localPos.x == 0.5f && localPos.y == 0.5f)
            {
                //屏幕中心位置
                mPanelRect.pivot = new Vector2(0.5f, 0f);
            }
            if (localPos.x == 0.5f)
            {
                //x轴中间位置
                if (localPos.y > 0.5f)
                {
                    mPanelRect.pivot = new Vector2(1f, 0.5f);
                }
                else if (localPos.y < 0.5f)
                {
                    mPanelRect.pivot = new Vector2(0f, 0.5f);
                }
            }
            else if (localPos.y == 0.5f)
            {
                if (localPos.x > 0.5f)
                {
                    mPanelRect.pivot = new Vector2(0.5f, 1f);
                }
                else if (localPos.x < 0.5f)
                {
                    mPanelRect.pivot = new Vector2(0.5f, 0f);
                }
            }
            else
            {
                if (localPos.x > 0.5f && localPos.y > 0.5f)
                {
                    mPanelRect.pivot = new Vector2(1f, 1f);
                }
                else if (localPos.x < 0.5f && localPos.y > 0.5f)
                {
                    mPanelRect.pivot = new Vector2(0f, 1f);
                }
                else if (localPos.x < 0.5f && localPos.y < 0.5f)
                {
                    mPanelRect.pivot = new Vector2(0f, 0f);
                }
                else if (localPos.x > 0.5f && localPos.y < 0.5f)
                {
                    mPanelRect.pivot = new Vector2(1f, 0f);
                }
            }
            mPanelRect.position = mShowPos;
        }

        private void InitShowRectSize()
        {
            // The height is 100 plus row count times row height, and the width is unchanged. For
            // example, 3 rows of 40 give a height of 220.
            mBgRect.sizeDelta = new Vector2(mBgRect.sizeDelta.x, 100f + mData.DescList.Count * mDescItemHeight);
        }
        #endregion
    }
}
