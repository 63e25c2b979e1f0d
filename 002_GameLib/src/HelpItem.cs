/*
 * Shows one help entry as a list row and, when its button is clicked, expands an inline page under
 * it with the entry's icon and text. Awake caches child components by path. drawListItem binds the
 * row's data and wires the click, which fills the page, animates its content and reports the extra
 * height to the owning window. CheckItemHeight gives that extra height, sent negated both on
 * opening (through ThisCallBack) and on closing (through RestPointMessageView), so it needs
 * mSelectHelpItemData set by SetItemPageData first. Rows coordinate through global events:
 * CloseItemMessageView carries an index, and each row keeps its page open only when the index
 * equals its id_mask.
 */
using HonorFore.GUI.AorUI.Components;using UnityEngine.UI;using System;using System.Collections;using System.Collections.Generic;using UnityEngine;using HonorCore.Enent;using GameLib;using DG.Tweening;
using HonorFore.App;
namespace GameLib {
public class HelpItem:ListItem {

    Text mTitle;
    AorButton mItemBtn;
    HelpItemData mHelpItemData;
    GameObject mOpenHelpPage;
    /// <summary>
    /// Rect of the page's visible view; its bottom offset is lowered to make room for the text or
    /// the icon.
    /// </summary>
    RectTransform mask_tr;

    Text mPageItemTitle;
    AorButton mPageItemBtn;
    RectTransform mOpenPageContent;
    AorRawImage mPageItemIcon;
    LayoutElement mIconSizeController;
    Text mPageRightWriting;
    Text mPageDownWriting;
    HelpItemData mSelectHelpItemData;

    /// <summary>
    /// Row's index in the list, copied from HelpItemData._index_id; compared against the index that
    /// CloseItemMessageView carries.
    /// </summary>
    int id_mask = 0;
    protected override void Awake()
    {
        base.Awake();
        mTitle = transform.Find("Title").GetComponent<Text>();
        mItemBtn = transform.Find("Btn").GetComponent<AorButton>();

        mask_tr = transform.Find("OpenHelpPage/OpenView").GetComponent<RectTransform>();

        mOpenHelpPage = transform.Find("OpenHelpPage").gameObject;

        mPageItemTitle = mOpenHelpPage.transform.Find("ItemTitle/Title").GetComponent<Text>();
        mPageItemBtn = mOpenHelpPage.transform.Find("ItemTitle/Btn").GetComponent<AorButton>();
	    mOpenPageContent = mOpenHelpPage.transform.Find("OpenView/Content").GetComponent<RectTransform>();
        mPageItemIcon = mOpenHelpPage.transform.Find("OpenView/Content/Icon").GetComponent<AorRawImage>();
        mIconSizeController = mPageItemIcon.transform.GetComponent<LayoutElement>();
        mPageRightWriting = mOpenHelpPage.transform.Find("OpenView/Content/RightWriting").GetComponent<Text>();
        mPageDownWriting = mOpenHelpPage.transform.Find("OpenView/Content/DownWriting").GetComponent<Text>();

        // Registered once here, because the page button always calls the same method; the row
        // button is rewired in drawListItem instead.
        mPageItemBtn.onClick.AddListener(OnPageItemBtn);
    }

	void SetItemPageData(HelpItemData _HelpItemData)
	{
        mOpenHelpPage.SetActive(true);
        mSelectHelpItemData = _HelpItemData;
        mPageItemTitle.text = mSelectHelpItemData.ThisHelpItemConfig.Title;

        if (string.IsNullOrEmpty(mSelectHelpItemData.ThisHelpItemConfig.Icon))
        {
            mPageItemIcon.gameObject.SetActive(false);
            mPageRightWriting.gameObject.SetActive(false);
            mPageDownWriting.text = string.IsNullOrEmpty(mSelectHelpItemData.ThisHelpItemConfig.Desc1) ? "" : Lang.get(mSelectHelpItemData.ThisHelpItemConfig.Desc1);
            // Without an icon, the view's bottom edge moves down by the text's preferred height
            // plus 25; text 60 high lowers it by 85.
            mask_tr.offsetMin = new Vector2(mask_tr.offsetMin.x, mask_tr.offsetMin.y - mPageDownWriting.preferredHeight - 25);
        }
        else
        {
            // The icon sits at x -210 when there is text to its right, and at -160 when Desc1 is
            // empty.
            mPageItemIcon.transform.localPosition = string.IsNullOrEmpty(mSelectHelpItemData.ThisHelpItemConfig.Desc1) ? new Vector3(-160, mPageItemIcon.transform.localPosition.y, mPageItemIcon.transform.localPosition.z) : new Vector3(-210, mPageItemIcon.transform.localPosition.y, mPageItemIcon.transform.localPosition.z);
            mPageItemIcon.gameObject.SetActive(true);
            mPageRightWriting.gameObject.SetActive(true);
            // LoadImage completes through a callback, so the view is only resized after the
            // texture is known; a 200-pixel-high texture lowers the bottom edge by 275. The icon
            // is then forced to 420 by 225.
            mPageItemIcon.LoadImage(mSelectHelpItemData.ThisHelpItemConfig.Icon,(_ReturnImage)=>{
                mask_tr.offsetMin = new Vector2(mask_tr.offsetMin.x ,mask_tr.offsetMin.y - _ReturnImage.mainTexture.height - 75);
	            mPageItemIcon.transform.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 420);
                mPageItemIcon.transform.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 225);
            });
            mPageRightWriting.text = string.IsNullOrEmpty(mSelectHelpItemData.ThisHelpItemConfig.Desc1) ? "" : Lang.get(mSelectHelpItemData.ThisHelpItemConfig.Desc1);
            mPageDownWriting.text = string.IsNullOrEmpty(mSelectHelpItemData.ThisHelpItemConfig.Desc2) ? "" : Lang.get(mSelectHelpItemData.ThisHelpItemConfig.Desc2);
        }

        float Height = mOpenPageContent.sizeDelta.y;
        // The content slides to y 0 over 0.6 seconds. ForbiddenHelpWindow is raised with true at
        // the start and false at the end, so the window's mask blocks input only while the slide
        // runs.
        mOpenPageContent.DOAnchorPosY(0, 0.6f, false).OnStart(() =>
        {
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.ForbiddenHelpWindow, true);
            mOpenHelpPage.gameObject.SetActive(true);
            mOpenPageContent.anchoredPosition = new Vector2(mOpenPageContent.anchoredPosition.x, 0);
        }).OnComplete(() =>
        {
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.ForbiddenHelpWindow, false);
        });
	}

    void OnPageItemBtn()
    {
        mOpenHelpPage.SetActive(false);
        // Closing passes the same negated height used on opening, so the window can restore this
        // row's size.
        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RestPointMessageView, id_mask,-CheckItemHeight());
    }

    protected override void OnStart()
    {
        base.OnStart();
        // Paired with the RemoveEvent in OnDestroy.
        Main.Inst.GlobalEvent.AddEvent(eNameUI.CloseItemMessageView, RefreshPanelInfo);
    }

    protected override void drawListItem()
    {
        mHelpItemData = _data as HelpItemData;
        mTitle.text = mHelpItemData.ThisHelpItemConfig.Title;
        // drawListItem can run again for the same row, so old listeners are cleared; otherwise
        // each redraw would add another handler.
        mItemBtn.onClick.RemoveAllListeners();
        id_mask = mHelpItemData._index_id;
        mItemBtn.onClick.AddListener(() =>
        {
            // Must come before CheckItemHeight, which reads mSelectHelpItemData and the text that
            // this call sets.
            SetItemPageData(mHelpItemData);
            mHelpItemData.ThisCallBack(mHelpItemData, -CheckItemHeight());
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.CloseItemMessageView, id);
        });
    }

    void RefreshPanelInfo(params object[] args)
    {
        // The sender must box an int here, or the cast throws InvalidCastException.
        int index_id = (int)args[0];

        // Only the row whose id_mask matches stays open; HelpWindow sends 10000 so that no row
        // matches.
        mOpenHelpPage.SetActive(index_id == id_mask);
    }

    float CheckItemHeight()
    {
        if (string.IsNullOrEmpty(mSelectHelpItemData.ThisHelpItemConfig.Icon))
        {
            // With no icon, the height is the lower text plus 35; text 60 high gives 95.
            return 35 + mPageDownWriting.preferredHeight;
        }
        else
        {
            // With an icon, the height is 5 plus the text height plus the LayoutElement's
            // preferred height.
            return 5 + mPageDownWriting.preferredHeight + mPageItemIcon.gameObject.GetComponent<LayoutElement>().preferredHeight;
        }
    }

    protected override void OnDestroy()
    {
        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.CloseItemMessageView, RefreshPanelInfo);
    }

}
}
