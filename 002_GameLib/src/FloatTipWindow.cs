/*
 * Shows floating tip popups. Each tip is a clone of a hidden template row, filled with text lines,
 * item rewards or attribute rows, sized to its content, then faded in and slid upward before it
 * destroys itself. The window builds its first tip from its start arguments and adds more when the
 * FloatTipUpdate global event arrives, keeping every live tip in a list. A tip flagged for
 * exclusive display raises FloatTipClear with its own hash, which makes every other tip finish
 * early. Each finished tip removes itself from the list, and the window asks to be closed once no
 * listed tip is still showing.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using HonorCore.Enent;
using HonorCore.Misc;
using HonorFore.GUI.AorUI.layout;

namespace GameLib
{
    class FloatTipWindow : AorWindowBase
    {
        /// <summary>
        /// Each tip sets this as it lays out, so it points at the Bottom/Top_1 child of the most
        /// recently laid-out tip; being static, it is shared by every instance.
        /// </summary>
        public static Transform BottomTransform;

        private GameObject m_objItemPref;

        private GameObject m_objItemParent;

        private AorWindowBase m_kWindow;

        /// <summary>
        /// Holds the tips created and not yet finished. ShowFinish removes each one through
        /// OnChildShowFinish, and OnShowFinish scans the list to decide whether the window may
        /// close.
        /// </summary>
        private List<SpecFloatItem> m_kFloatList = new List<SpecFloatItem>();

        protected override void OnStart()
        {
            base.OnStart();
            m_objItemPref = transform.Find("Content/Item").gameObject;
            // The template stays inactive; its clones are switched on in SpecFloatItem.Init.
            m_objItemPref.SetActive(false);
            m_objItemParent = transform.Find("Content").gameObject;
            m_kWindow = GetComponent<AorWindowBase>();

            // Both listeners are registered before OnOpen, so a FloatTipClear raised while the
            // first tip initialises already reaches OnReceiveClose. OnDestroy removes them.
            Main.Inst.GlobalEvent.AddEvent(eNameUI.FloatTipClear, OnReceiveClose);
            Main.Inst.GlobalEvent.AddEvent(eNameUI.FloatTipUpdate, OnReceiveUpdate);
            OnOpen();
        }

        /// <summary>
        /// Handles FloatTipUpdate by building one more tip from arg[0]. The tip is added to the
        /// list before Init, so it is already listed if Init raises FloatTipClear.
        /// </summary>
        private void OnReceiveUpdate(params object[] arg)
        {
            if (arg != null)
            {
                FloatInfo info = arg[0] as FloatInfo;
                SpecFloatItem item = null;
                GameObject obj = UIUtils.AddChild(m_objItemPref, m_objItemParent.transform, true);
                item = new SpecFloatItem(obj, this);
                m_kFloatList.Add(item);
                item.Init(info);
            }
        }

        /// <summary>
        /// Handles FloatTipClear. With an int argument it finishes every listed tip whose hash
        /// differs from it, sparing the tip that asked for exclusive display. With an empty
        /// argument array it closes the window only if no tip is still showing.
        /// </summary>
        private void OnReceiveClose(params object[] args)
        {
            if (args != null)
            {
                if (args.Length > 0)
                {
                    int arg = (int)args[0];
                    // Walks backward because each ShowFinish removes that tip from the list
                    // through OnChildShowFinish. The bounds check skips any index the list has
                    // shrunk past.
                    for (int i = m_kFloatList.Count - 1; i >= 0; i--)
                    {
                        if (i < m_kFloatList.Count && arg != m_kFloatList[i].GetHashCode())
                        {
                            m_kFloatList[i].ShowFinish();
                        }
                    }
                }
                else
                {
                    OnShowFinish();
                }
            }
        }

        private void OnOpen()
        {
            object[] obj = m_kWindow.StartArgs;

            // The direct cast requires StartArgs[0] to be a FloatInfo or null; any other type
            // throws.
            FloatInfo info = (FloatInfo)obj[0];
            SpecFloatItem item = null;
            GameObject objInstance = UIUtils.AddChild(m_objItemPref, m_objItemParent.transform, true);
            item = new SpecFloatItem(objInstance, this);
            m_kFloatList.Add(item);
            item.Init(info);
        }

        //FloatTip完成第一次动画
        void OnChildShowFinish(SpecFloatItem item)
        {
            // Called from a tip's ShowFinish. The tip is removed first, so the scan in
            // OnShowFinish sees only the remaining tips.
            m_kFloatList.Remove(item);
            OnShowFinish();
        }


        /// <summary>
        /// Closes the window only when no listed tip has m_bShow set; an empty list closes it
        /// straight away. During a clear, the tip that asked for exclusivity has already set
        /// m_bShow, so finishing the other tips does not close the window.
        /// </summary>
        private void OnShowFinish()
        {
            for (int i = 0; i < m_kFloatList.Count; i++)
            {
                if (m_kFloatList[i].m_bShow) return;
            }

            ShowWindowManager.Instance.CloseUI(Def.eWindowType.FloatTipWindow);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.FloatTipClear, OnReceiveClose);
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.FloatTipUpdate, OnReceiveUpdate);
        }

        /// <summary>
        /// Handles one tip: wraps a clone of the row template, fills its grid with rows and runs
        /// the fade-in and upward move. The grid's reposition callback starts the animation, and
        /// ShowFinish ends the tip and reports to the parent window.
        /// </summary>
        class SpecFloatItem
        {
            private GameObject m_objItem;
            private RectTransform m_kTransItem;

            private FloatTipWindow m_parent;
            private RichGrid m_gridContent;
            private GameObject m_objContent;

            private GameObject m_objAttr;

            private FloatInfo m_kInfo;
            private GameObject m_objMask;
            private CanvasGroup m_kCanvasGroup;
            /// <summary>
            /// The tip's start position, taken from FloatInfo.m_nOffset; the upward tween also ends
            /// relative to its y.
            /// </summary>
            private Vector2 m_nOffset;

            public bool m_bShowAlone; //独占展示
            /// <summary>
            /// True from Init until ShowFinish. The parent keeps the window open while any listed
            /// tip has it set.
            /// </summary>
            public bool m_bShow;

            public SpecFloatItem(GameObject obj, FloatTipWindow parent)
            {
                m_objItem = obj;
                m_kTransItem = UIUtils.GetChild(m_objItem, "Item", true).GetComponent<RectTransform>();
                m_parent = parent;
                m_kCanvasGroup = m_kTransItem.GetComponent<CanvasGroup>();
                m_objMask = UIUtils.GetChild(m_objItem, "Mask", true);

                // A nested Canvas with override sorting draws this tip at sorting order 100,
                // whatever order the window itself uses.
                Canvas canvas = m_kTransItem.gameObject.AddComponent<Canvas>();
                canvas.overrideSorting = true;
                canvas.sortingOrder = 100;
                m_gridContent = UIUtils.GetChild<RichGrid>(obj, "Item/Grid", true);
                // Ties the start of the animation to the grid laying out its rows, which each
                // Update method requests through repositionNow.
                m_gridContent.onReposition = UpdateScrollContent;
                m_objContent = UIUtils.GetChild(m_gridContent.gameObject, "Lbl_Content", true);
                m_objAttr = UIUtils.GetChild(m_gridContent.gameObject, "Attr", true);

                // Kept invisible until UpdateScrollContent runs, so rows are not seen before the
                // layout settles.
                m_kCanvasGroup.alpha = 0;
            }

            public void Init(FloatInfo info)
            {
                m_kInfo = info;
                // Set before any FloatTipClear dispatch, so the parent does not close the window
                // while the other tips finish.
                m_bShow = true;
                m_objItem.SetActive(true);
                if (m_kInfo.m_bAloneShow)
                {
                    m_bShowAlone = true;
                    // The parent spares only the tip whose hash equals this argument, which is
                    // this one, and finishes all the others.
                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.FloatTipClear, GetHashCode());
                }

                if (m_kInfo.m_bLockScreen)
                {
                    m_objMask.SetActive(true);
                }
                if (m_kInfo.m_Type == FloatTipType.Text)
                {
                    UpdateText();
                }
                else if (m_kInfo.m_Type == FloatTipType.Item)
                {
                    UpdateItem();
                }
                else if (m_kInfo.m_Type == FloatTipType.Attr)
                {
                    UpdateAttr();
                }
            }

            //更新文本
            private void UpdateText()
            {
                List<string> contentList = m_kInfo.m_strContents;
                m_nOffset = (Vector2)m_kInfo.m_nOffset;

                // With no lines the grid never repositions, so this tip finishes at once.
                if (contentList.Count == 0)
                {
                    ShowFinish();
                    return;
                }
                m_kTransItem.localPosition = new Vector3(m_nOffset.x, m_nOffset.y, 0);
                // The tip starts at its offset; UpdateScrollContent later moves it to 170 above
                // that y.
                BottomTransform = m_kTransItem.Find("Bottom/Top_1");

                float width = 0;
                for (int i = 0; i < contentList.Count; i++)
                {
                    SpecContent contentItem = CreateContent();
                    contentItem.UpdateData(contentList[i]);

                    var rect = contentItem.m_objItem.transform as RectTransform;
                    // Forces the fitter to size the row now, so sizeDelta.x holds the text's width
                    // before the widest row is taken.
                    rect.GetComponent<ContentSizeFitter>().SetLayoutHorizontal();
                    width = Mathf.Max(width, rect.sizeDelta.x);

                }
                // Width grows only by how far the widest row exceeds 354. A 400-wide row on a
                // 380-wide tip gives 380 + 46 = 426, while rows up to 354 wide keep the current
                // width. Height is 30 plus the grid's summed row height.
                m_kTransItem.sizeDelta = new Vector2((width > 354 ? m_kTransItem.sizeDelta.x + width - 354 : m_kTransItem.sizeDelta.x), 30 + m_gridContent.GetSumHeight());
                // Requests a grid reposition, whose onReposition callback runs
                // UpdateScrollContent.
                m_gridContent.repositionNow = true;
            }
            //更新物品
            private void UpdateItem()
            {
                List<ItemData> itemList = m_kInfo.m_ItemList;
                m_nOffset = (Vector2)m_kInfo.m_nOffset;
                // A null item list ends the tip at once, before any position is set.
                if (itemList == null) { ShowFinish(); return; }
                m_kTransItem.localPosition = new Vector3(m_nOffset.x, m_nOffset.y, 0);
                BottomTransform = m_kTransItem.Find("Bottom/Top_1");

                float width = 0;
                for (int i = 0; i < itemList.Count; i++)
                {
                    SpecContent contentItem = CreateContent();
                    contentItem.UpdateData(itemList[i]);

                    var rect = contentItem.m_objItem.transform as RectTransform;
                    rect.GetComponent<ContentSizeFitter>().SetLayoutHorizontal();
                    width = Mathf.Max(width, rect.sizeDelta.x);

                }
                m_kTransItem.sizeDelta = new Vector2((width > 354 ? m_kTransItem.sizeDelta.x + width - 354 : m_kTransItem.sizeDelta.x), 30 + m_gridContent.GetSumHeight());
                m_gridContent.repositionNow = true;
            }
            //更新属性
            private void UpdateAttr()
            {
                List<FloatAttrInfo> attrList = m_kInfo.m_AttrList;
                // A null list finishes the tip at once, before the offset is read.
                if (attrList == null) { ShowFinish(); return; }
                m_nOffset = (Vector2)m_kInfo.m_nOffset;
                m_kTransItem.localPosition = new Vector3(m_nOffset.x, m_nOffset.y, 0);
                BottomTransform = m_kTransItem.Find("Bottom/Top_1");
                float width = 0;
                for (int i = 0; i < attrList.Count; i++)
                {
                    if (m_kInfo.m_Type == FloatTipType.Attr)
                    {
                        // Attribute rows are cloned from the Attr template and never update width,
                        // so the size rule below keeps the tip's current width.
                        SpecAttr attrItem = CreateAttr();
                        attrItem.UpdateData(attrList[i].icon, attrList[i].attrName, attrList[i].attrNum);
                    }
                    else
                    {
                        SpecContent attrItem = CreateContent();
                        attrItem.UpdateData(string.Format("{0}{1}", attrList[i].attrName, attrList[i].attrNum));
                        var rect = attrItem.m_objItem.transform as RectTransform;
                        rect.GetComponent<ContentSizeFitter>().SetLayoutHorizontal();
                        width = Mathf.Max(width, rect.sizeDelta.x);
                    }
                }
                m_kTransItem.sizeDelta = new Vector2((width > 354 ? m_kTransItem.sizeDelta.x + width - 354 : m_kTransItem.sizeDelta.x), 30 + m_gridContent.GetSumHeight());
                m_gridContent.repositionNow = true;
                
            }

            private void UpdateScrollContent()
            {
                GameAudioManager.Inst.PlayAudioByID(113);
                // Sets the height again from the grid's summed height now that the grid has
                // repositioned; the width is kept.
                m_kTransItem.sizeDelta = new Vector2(m_kTransItem.sizeDelta.x, 30 + m_gridContent.GetSumHeight());
                m_kCanvasGroup.alpha = 1;
                // Slides the tip to 170 above its start y over 2 seconds at constant speed; a
                // start y of -50 ends at 120. SetUpdate(true) makes DOTween ignore Time.timeScale.
                // Completion finishes the tip.
                m_kTransItem.DOLocalMoveY(170 + m_nOffset.y, 2f)
                    .SetEase(Ease.Linear)
                    .SetUpdate(true)
                    .OnComplete(() =>
                    {
                        ShowFinish();
                    });
            }

            /// <summary>
            /// Ends the tip: hides it and its mask, clears m_bShow, destroys the clone, then
            /// reports to the parent, which drops it from the list and may close the window. It
            /// runs on tween completion, on empty or null content, and when the parent handles a
            /// FloatTipClear.
            /// </summary>
            public void ShowFinish()
            {
                m_kTransItem.gameObject.SetActive(false);
                m_objMask.SetActive(false);
                m_bShow = false;
                m_objItem.SetActive(false);
                // Unity's Destroy takes effect at the end of the frame, so the SetActive calls
                // above hide the clone right away.
                UnityEngine.Object.Destroy(m_objItem);
                m_parent.OnChildShowFinish(this);
                 
                
            }

            /// <summary>
            /// Clones the inactive text-row template into the grid; SpecContent.UpdateData
            /// activates the clone.
            /// </summary>
            private SpecContent CreateContent()
            {
                GameObject obj = UIUtils.AddChild(m_objContent, m_gridContent.transform, true);
                SpecContent content = new SpecContent(obj);
                return content;
            }

            private SpecAttr CreateAttr()
            {
                GameObject obj = UIUtils.AddChild(m_objAttr, m_gridContent.transform, true);
                SpecAttr attr = new SpecAttr(obj);
                return attr;
            }
        }

        /// <summary>
        /// Represents one text row in a tip's grid, filled either from a plain string or from an
        /// item reward.
        /// </summary>
        class SpecContent
        {
            public GameObject m_objItem;
            private Text m_txtContent;

            public SpecContent(GameObject obj)
            {
                m_objItem = obj;
                m_txtContent = m_objItem.GetComponent<Text>();
            }

            public void UpdateData(string content)
            {
                m_objItem.SetActive(true);
                m_txtContent.text = content;
            }

            public void UpdateData(ItemData item)
            {
                m_objItem.SetActive(true);
                string icon = "";
                // Resource-type items use their alphaIcon and other items their icon, each turned
                // into an inline picture string.
                if (item.IsResType)
                {
                    icon = BriefTextPicHandler.GetPicString(item.baseData.alphaIcon);
                }
                else
                {
                    icon = BriefTextPicHandler.GetPicString(item.baseData.icon);
                }
                // The label shows the icon string, then the item name, then the count as +count in
                // a fixed colour. The finished Text is then passed to
                // BriefTextPicHandler.ShowLabel.
                m_txtContent.text = string.Format("{0}{1} <color=#e2d5bf>+{2}</color>", icon, item.baseData.name, item.count);
                BriefTextPicHandler.ShowLabel(m_txtContent);
            }
        }

        /// <summary>
        /// Represents one attribute row, with separate labels for name and value.
        /// </summary>
        class SpecAttr
        {
            private GameObject m_objItem;
            private Text m_txtAttrName;
            private Text m_txtAttrNum;

            public SpecAttr(GameObject obj)
            {
                m_objItem = obj;
                m_txtAttrName = UIUtils.GetChild<Text>(m_objItem, "Lbl_AttrName", true);
                m_txtAttrNum = UIUtils.GetChild<Text>(m_objItem, "Lbl_AttrNum", true);
            }

            public void UpdateData(string icon, string attrName, string attrNum)
            {
                m_objItem.SetActive(true);
                m_txtAttrName.text = attrName;
                m_txtAttrNum.text = attrNum;
            }
        }
    }    
}
