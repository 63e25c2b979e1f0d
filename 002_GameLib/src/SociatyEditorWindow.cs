/*
 * A window with two tabs, one for editing guild position names and one for permissions. Each tab
 * is hosted by a widget prefab that is loaded into mPanel on first use. OnStart reads the start
 * tab from the window's start arguments and builds the tag bar. A tag change calls the matching
 * click handler, which sets the title and mCurTab, hides the other widget, and shows or loads its
 * own. mCurTab is read again when a load finishes, so a widget that arrives after the player has
 * switched tabs stays hidden.
 */
using HonorFore.Asset;
using HonorFore.GUI.AorUI.layout;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using HonorFore.App;

namespace GameLib
{
    class SociatyEditorWindow : AorWindowBase
    {

        private AorButton mClose;
        private AorText mTittle;
        private Transform mPanel;
        private PageTagManager mPageTagManager;
        private SociatyPosNameEditorWidget mNameEditorWidget;
        private SociatyPermissionsWidget mPermissionsWidget;
        /// <summary>
        /// Starts at -1, which matches neither tab, until a handler runs.
        /// </summary>
        private int mCurTab = -1;
        private bool mNameEditorLoading;
        private bool mPermissionsLoading;
        /// <summary>
        /// The tag labels are empty strings. The tabs are told apart by the icon name lists below,
        /// unselected and selected, in the same tab order.
        /// </summary>
        List<string> nameList = new List<string>(){"",""};
        List<string> m_unselectedIconNameList = new List<string>(2) { "UnPosNameEditor", "UnPermissionsEditor" };
        List<string> m_selectedIconNameList = new List<string>(2) { "PosNameEditor", "PermissionsEditor" };
        private AorRawImage mBG;
        public override void OnAwake()
        {
            base.OnAwake();
            mTittle = UIUtils.GetChild<AorText>(transform, "Window/Background/Top/Txt_Title");
            mClose = UIUtils.GetChild<AorButton>(transform, "Window/Background/closeBtn/close");
            mBG = UIUtils.GetChild<AorRawImage>(transform, "Window/Background");
            mPanel = UIUtils.GetChild(transform, "Window/Panel");
            mPageTagManager = UIUtils.GetChild<PageTagManager>(transform, "Window/RightPageTagPref");
            mClose.onClick.AddListener(CloseClick);
        }

        private void InitRight(int index = 0)
        {
            mPageTagManager.needInitCallBack = true;
            mPageTagManager.InitData(nameList, m_unselectedIconNameList, m_selectedIconNameList, OnTagChange, null, new Vector2(1, -93), 0, false, "Atlas/NewTagIcon/NewTagIconAtlas_RGB", null);
            if (index != 0)
            {
                mPageTagManager.TagClick(index);
            }
        }

        void OnTagChange(int index, GameObject newObj, GameObject oldObj)
        {
            // Index 0 maps to the name editor, and every other index opens permissions.
            if (index == 0)
            {
                PosNameEditorClick();
            }
            else
            {
                PermissionsEditorClick();
            }
        }

        protected override void OnStart()
        {
            base.OnStart();
            object[] args = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.SociatyEditorWindow);
            // The start arguments must be non-null and hold an int tab index first, or the
            // indexing or the cast throws.
            InitRight((int)args[0]);
        }

        private void CloseClick()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.SociatyEditorWindow);
        }

        private void PosNameEditorClick()
        {
            mTittle.text = Lang.get("SociatySystemTips2");
            // mCurTab is set before any load starts, so the load callback sees whichever tab is
            // current when the load finishes.
            mCurTab = 0;
            // The other widget is hidden here if it has loaded. If it is still loading, its
            // callback hides it, because mCurTab no longer matches.
            if (mPermissionsWidget != null)
            {
                mPermissionsWidget.gameObject.SetActive(false);
            }
            if (mNameEditorWidget ==null)
            {
                // Loading is asynchronous, so the field stays null until it finishes. The load is
                // started once, and the widget is shown only if its tab is still current.
                if (!mNameEditorLoading)
                {
                    mNameEditorLoading = true;
                    ResourceTool.CreatObj("TSUprefabs/SociatySystemView/SociatyPosNameEditorWidget", view =>
                    {
                        view.transform.SetParent(mPanel, false);
                        mNameEditorWidget = view.GetComponent<SociatyPosNameEditorWidget>();
                        mNameEditorLoading = false;
                        mNameEditorWidget.gameObject.SetActive(mCurTab == 0);
                    });
                }
            }
            else
            {
                mNameEditorWidget.gameObject.SetActive(true);
            }
        }

        private void PermissionsEditorClick()
        {
            mTittle.text = Lang.get("SociatySystemTips1");
            mCurTab = 1;
            if (mNameEditorWidget != null)
            {
                mNameEditorWidget.gameObject.SetActive(false);
            }
            if (mPermissionsWidget == null)
            {
                // Uses the same guard as the name editor: one load at a time, and the widget is
                // shown on arrival only if mCurTab is still 1. For example, open permissions,
                // switch to names before it loads, and it arrives hidden.
                if (!mPermissionsLoading)
                {
                    mPermissionsLoading = true;
                    ResourceTool.CreatObj("TSUprefabs/SociatySystemView/SociatyPermissionsWidget", view =>
                    {
                        view.transform.SetParent(mPanel, false);
                        mPermissionsWidget = view.GetComponent<SociatyPermissionsWidget>();
                        mPermissionsLoading = false;
                        mPermissionsWidget.gameObject.SetActive(mCurTab == 1);
                    });
                }
            }
            else
            {
                mPermissionsWidget.gameObject.SetActive(true);
            }
        }
    }
}
