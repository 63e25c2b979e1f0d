/*
 * Lists help topics as tabs and shows the selected topic's entries in a scroll list of HelpItem
 * rows. Only configs whose IsShow is "1" become tabs, in config order. Picking a tab closes any
 * open row and rebuilds the list from the topic's item ids. When a row opens, ClickHelpItem
 * resizes it and grows the content. When it closes, ResetPoint shrinks the row back and restores
 * the content size recorded in _baseContentSize. ForbiddenHelpWindow toggles an input mask while a
 * row animates.
 */
using HonorCore.Config;using System.Collections.Generic;using UnityEngine;using HonorFore.GUI.AorUI.layout;using GameLib;using HonorCore.Misc;using UnityEngine.UI;using HonorFore.GUI.AorUI.Components;using HonorCore.Enent;
using HonorFore.App;
namespace GameLib {
public class HelpWindow:AorWindowBase {

    PageTagManager mPageTagManager;

    AorButton mCloseBtn;
    ScrollList mScrollList;
    RectTransform contentTrans;
    /// <summary>
    /// Content size taken before the first row opens in the current tab; a y of 0 means it has not
    /// been captured yet.
    /// </summary>
    Vector2 _baseContentSize;

    List<HelpConfig> mHelpConfigs = new List<HelpConfig>();
    HelpConfig mCurrentHelpConfig;
    HelpItemData mSelectHelpItemData;
    GameObject m_UIMask;

    public override  void OnAwake()
    {
        base.OnAwake();
        mPageTagManager = transform.Find("RightPageTagPref").GetComponent<PageTagManager>();
        mCloseBtn = transform.Find("CloseBtn").GetComponent<AorButton>();

        mScrollList = transform.Find("GridViewNode/HelpView").GetComponent<ScrollList>();
        contentTrans = transform.Find("GridViewNode/HelpView/HelpContent").GetComponent<RectTransform>();
        m_UIMask = transform.Find("UIMask").gameObject;
        // Moved to the last sibling so the mask draws above the other children and catches clicks.
        m_UIMask.transform.SetAsLastSibling();
        Main.Inst.GlobalEvent.AddEvent(eNameUI.ForbiddenHelpWindow, ForbiddenHelpWindow);
	}

    void ForbiddenHelpWindow(params object[] args)
    {
        // Senders box a bool: true shows the mask, false hides it.
        bool isShow = (bool)args[0];
        m_UIMask.SetActive(isShow);
    }

    protected override void OnStart()
    {
        base.OnStart();
        mCloseBtn.onClick.AddListener(OnCloseClick);
        ConfigManager.Instance.GetConfigDic(mHelpConfigs);
        List<string> mStrings = new List<string>();
        List<string> tempImgUrlNor = new List<string>();
        List<string> tempImgUrlPress = new List<string>();
        for (int i = 0; i < mHelpConfigs.Count; i++)
        {
            // IsShow is a string compared with "1". Only matching configs are added, so the three
            // lists stay the same length and in the same order as the tabs.
            if (mHelpConfigs[i].IsShow == "1")
            {
                mStrings.Add(mHelpConfigs[i].Title);
                // The normal-state image name is the icon name with "Nor" appended; the pressed
                // state uses the bare name.
                tempImgUrlNor.Add(mHelpConfigs[i].Icon + "Nor");
                tempImgUrlPress.Add(mHelpConfigs[i].Icon);
            }
        }
        mPageTagManager.needInitCallBack = true;
        mPageTagManager.InitData(mStrings, tempImgUrlNor, tempImgUrlPress, OnTagChang, null, new Vector2(0, -92), 0, false, "Atlas/NewTagIcon/NewTagIconAtlas_RGB");
        // Removed again in OnDestroy.
        Main.Inst.GlobalEvent.AddEvent(eNameUI.RestPointMessageView, ResetPoint);
    }

    void OnTagChang(int index, GameObject newobj, GameObject oldobj)
    {
        // Zeroed so that the first row opened in the new tab captures the new list's content size.
        _baseContentSize = new Vector2(0, 0);
        // A height of 0 calls CheckItemSize for row 0 but skips restoring the content size.
        ResetPoint(0, 0f);
        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.CloseItemMessageView, 10000);//关闭打开的说明,传入一个较大值即可
        HelpItem oldCache = newobj.GetComponent<HelpItem>();
        mScrollList.ListDataClear();
        // Maps the tab index to its config before the item ids are read from it.
        ChangeConfig(mHelpConfigs, index);
        long[] items = mCurrentHelpConfig.Items;
        var _ListData = new List<HelpItemData>();
        for (int i = 0; i < items.Length; i++)
        {
            // The loop index becomes _index_id, so row ids run from 0 in item order.
            _ListData.Add(new HelpItemData(ConfigManager.Instance.GetConfigFromDic<HelpItemConfig>(items[i]), ClickHelpItem, i));
        }
        mScrollList.AddListDataRange(_ListData.ToArray());
    }

    //筛选出应该展示的说明（IsShow=1）
    void ChangeConfig(List<HelpConfig> mHelpConfigs, int index)
    {
        for (int i = 0; i < mHelpConfigs.Count; i++)
        {
            // index counts down only over shown configs. With IsShow "1","0","1" and index 1, the
            // first shown config takes index to 0, the hidden one is skipped, and the third
            // matches. If no config matches, mCurrentHelpConfig keeps its previous value.
            if (mHelpConfigs[i].IsShow == "1" && index-- == 0)
            {
                mCurrentHelpConfig = mHelpConfigs[i];
                return;
            }
        }
    }

    void ClickHelpItem(HelpItemData _HelpItemData, float _CheckItemHeight)
    {
        mSelectHelpItemData = _HelpItemData;
        mScrollList.CheckItemSize(_HelpItemData._index_id, _CheckItemHeight, true);
        if (_baseContentSize.y == 0)
        {
            // Captured only once per tab, so later openings are all measured from the same base.
            _baseContentSize = new Vector2(contentTrans.sizeDelta.x, contentTrans.sizeDelta.y);
        }
        // The height arrives negated, so subtracting grows the content: a base of 800 and a height
        // of -95 give 895.
        contentTrans.sizeDelta = new Vector2(contentTrans.sizeDelta.x, _baseContentSize.y - _CheckItemHeight);
    }

    void ResetPoint(params object[] args)
    {
        int point = (int)args[0];
        float _CheckItemHeight = (float)args[1];
        mScrollList.CheckItemSize(point, _CheckItemHeight, false);
        // Skipped for the zero-height reset from OnTagChang.
        if (_CheckItemHeight != 0f)
        {
            contentTrans.sizeDelta = _baseContentSize;
        }
    }
    void OnCloseClick()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.HelpWindow);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.RestPointMessageView, ResetPoint);
        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.ForbiddenHelpWindow, ForbiddenHelpWindow);
    }
}
}
