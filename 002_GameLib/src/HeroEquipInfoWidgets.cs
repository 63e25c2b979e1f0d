/*
 * Drives the equipment sub-panel of the hero equipment window: it shows either the piece worn in
 * the current slot or a candidate picked from a scrolling list, and lets the player put a piece on
 * or take it off. OnAwake finds the child widgets and wires both buttons. OnStart then loads two
 * info panels one after the other and calls RefreshView, which reads HeroEquipModel's ShowList and
 * NowEquipData and rebuilds the list through RefreshItem. Clicking a row (OnItemClick) changes
 * CurrentItem and m_currentIndex, which RefreshView, UpdateBtn and PutEquipment all read. The
 * put-on and take-off handlers send the request through BagManager; their callbacks show floating
 * attribute changes, update the model and the window, and refresh this view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HonorCore;
using HonorFore.App;
using HonorFore.Asset;
using HonorFore.GUI.AorUI.layout;
using UnityEngine;
using UnityEngine.UI;
using HonorCore.Enent;
using HonorCore.Misc;

namespace GameLib
{
    /// <summary>
    /// 装备界面信息切换小界面
    /// </summary>
    public class HeroEquipInfoWidgets : MonoSwitch
    {
        GameObject m_objEquipNow;           //当前装备
        GameObject m_objEquipSelect;        //列表选定装备
        AorText m_txtTipNotEquip;           //加载背包中装备为空时的提示
        AorText m_txtReqLevel;              //需求等级Tip
        AorButton m_btnPutOff;             //脱下装备
        AorButton m_btnReplace;            //替换装备
        MyScrollList m_kScrolllist;         //滑动列表控件
        private HeroEquipWindow mHeroEquipWindow;

        EquipInfoPanel nowEquipPanel;          //当前装备信息
        EquipInfoPanel showEquipPanel;         //选择装备信息

        /// <summary>
        /// Set to true only after a successful put-on; Close uses it to decide whether CurrentItem
        /// is passed to the close callback.
        /// </summary>
        public bool m_bChangeEquip;

        public ItemData CurrentItem;             //当前选定装备实体数据
        private int m_oldFighting;
        List<ItemData> nowDataList;         //对应的显示列表
        /// <summary>
        /// Each list row is scaled to 90% in X and Y when RefreshItem fills it.
        /// </summary>
        Vector3 m_nItemScale = new Vector3(0.9f, 0.9f, 1);
        /// <summary>
        /// Position in nowDataList of the selected candidate; OnStart resets it to 0 and
        /// OnItemClick sets it from the clicked row.
        /// </summary>
        public int m_currentIndex;          //当前显示位置
        //-------------------------------------------------
        //生命周期函数
        public override void OnAwake()
        {
            base.OnAwake();

            m_objEquipNow = gameObject.GetChild("CurEquip");
            m_objEquipSelect = gameObject.GetChild("ReplaceEquip");
            m_txtTipNotEquip = gameObject.GetChild<AorText>("listPanel/Txt_NotEquipTip");
            m_txtTipNotEquip.text = Lang.get("Tips_NotAvailabeEquip");
            m_txtReqLevel = m_objEquipSelect.GetChild<AorText>("Txt_ReqLv");
            m_btnPutOff = m_objEquipNow.GetChild<AorButton>("Btn_Putoff");            //脱下装备
            m_btnReplace = m_objEquipSelect.GetChild<AorButton>("Btn_replace");       //替换装备
            m_kScrolllist = gameObject.GetChild<MyScrollList>("listPanel/scrollView");      //滑动列表控件
            m_btnPutOff.onClick.AddListener(OffEquipment);
            m_btnReplace.onClick.AddListener(PutEquipment);
        }

        protected override void OnStart()
        {
            base.OnStart();
            ResourceTool.CreatObj("TSUprefabs/HeroEquipView/HeroSelectEquipInfo", (_panel) =>
            {
                // Unity's overloaded == is true for a destroyed component, so if the widget was
                // torn down while the prefab was loading, the new panel is destroyed instead of
                // being left without a parent.
                if (this == null || gameObject == null)
                {
                    UnityEngine.Object.Destroy(_panel);
                    return;
                }
                _panel.transform.SetParent(m_objEquipNow.transform, false);
                // Puts the info panel third among the container's children, which sets its draw
                // order and place in the layout.
                _panel.transform.SetSiblingIndex(2);
                nowEquipPanel = _panel.GetComponent<EquipInfoPanel>();
                // The second load is nested inside the first so that both nowEquipPanel and
                // showEquipPanel exist before RefreshView uses them.
                ResourceTool.CreatObj("TSUprefabs/HeroEquipView/HeroSelectEquipInfo", (_panel) =>
                {
                    if (this == null || gameObject == null)
                    {
                        UnityEngine.Object.Destroy(_panel);
                        return;
                    }
                    _panel.transform.SetParent(m_objEquipSelect.transform, false);
                    _panel.transform.SetSiblingIndex(2);
                    showEquipPanel = _panel.GetComponent<EquipInfoPanel>();
                    m_currentIndex = 0;
                    RefreshView(mHeroEquipWindow);
                });

            });
        }

        /// <summary>
        /// 点击装备
        /// </summary>
        void OnItemClick(GameObject item)
        {
            // Recycled rows share one handler, so every live row is visited and only the clicked
            // one stays highlighted; null slots in the list are skipped.
            for (int i = 0; i < m_kScrolllist.Items.Count; i++)
            {
                if (null != m_kScrolllist.Items[i])
                {
                    m_kScrolllist.Items[i].GetComponent<ItemPref>().SetSelect(m_kScrolllist.Items[i] == item);
                }
            }
            GameAudioManager.Inst.PlayAudioByID(113);
            // Expects the row GameObject's name to be its decimal data index; int.Parse throws if
            // it is not.
            m_currentIndex = int.Parse(item.name);
            // Indexes nowDataList, the same list RefreshView took from
            // HeroEquipModel.Inst.ShowList.
            CurrentItem = nowDataList[m_currentIndex];
            // Switches from the worn-item view to the candidate view, so the two info panels are
            // never shown together after a click.
            m_objEquipSelect.SetActive(true);
            showEquipPanel.RefreshPanel(CurrentItem, HeroEquipModel.Inst.roleData);
            m_objEquipNow.SetActive(false);
            //替换当前装备
            UpdateBtn();
        }

        //单个Item的刷新
        public void RefreshItem(Transform itemTrans, int index)
        {
            // Called by the scroll list for each visible row; index counts into
            // HeroEquipModel.Inst.ShowList, and the row's selection is kept when recycled rows are
            // refilled.
            var itemPref = itemTrans.GetComponent<ItemPref>();
            ItemData itemData = HeroEquipModel.Inst.ShowList[index];
            if (CurrentItem != null)
            {
                itemPref.SetSelect(itemData.uid == CurrentItem.uid);
            }
            else
            {
                itemPref.SetSelect(false);
            }
            itemPref.SetData(itemData);
            itemPref.SetScale(m_nItemScale);
            itemPref.SetClick(OnItemClick);
            var redPoint = itemTrans.gameObject.GetChild("RedPointPref");
            // Only the first entry of the list can show a red point; every other row has it
            // hidden.
            if (index == 0)
            {
                // Assumes every ShowList entry is an EquipData carrying an EquipConfig.
                EquipData newEquipData = itemData as EquipData;
                EquipConfig newEquipConfig = newEquipData.GetBaseData<EquipConfig>();
                // With the slot empty, the red point shows whenever the role is high enough level
                // to wear the piece.
                if (HeroEquipModel.Inst.NowEquipData == null)
                {
                    //说明装备位为空
                    redPoint.SetActive(newEquipConfig.limitLevel <= HeroEquipModel.Inst.roleData.Lv);
                }
                else
                {
                    EquipData nowEquipData = HeroEquipModel.Inst.NowEquipData as EquipData;
                    EquipConfig nowEquipConfig = HeroEquipModel.Inst.NowEquipData.GetBaseData<EquipConfig>();
                    bool isUp = false;
                    // Upgrades compare level requirement first, then quality, then intensify
                    // level. For example, worn 30/3/5 against new 30/3/6 is an upgrade, but new 40
                    // with role level 35 never is.
                    if (newEquipConfig.limitLevel > HeroEquipModel.Inst.roleData.Lv)
                    {
                        //此装备等级超过角色受限等级
                        isUp = false;
                    }
                    else
                    {
                        if (newEquipConfig.limitLevel > nowEquipConfig.limitLevel)
                        {
                            isUp = true;
                        }
                        else if (newEquipConfig.limitLevel == nowEquipConfig.limitLevel)
                        {
                            if (newEquipConfig.quality > nowEquipConfig.quality)
                            {
                                isUp = true;
                            }
                            else if (newEquipConfig.quality == nowEquipConfig.quality)
                            {
                                if (newEquipData.intersify > nowEquipData.intersify)
                                {
                                    isUp = true;
                                }
                            }
                        }
                    }
                    redPoint.SetActive(isUp);
                }
            }
            else
            {
                redPoint.SetActive(false);
            }

        }

        /// <summary>
        /// 装备上穿菜单按钮检查
        /// </summary>
        void UpdateBtn()
        {
            // Does nothing when no candidate is selected, so the buttons keep their previous
            // state.
            if (CurrentItem != null)
            {
                int needLv = CurrentItem.GetBaseData<EquipConfig>().limitLevel;
                m_btnReplace.SetGray(CurrentItem == null || needLv > HeroEquipModel.Inst.roleData.Lv);
                // When the role's level is too low, the put-on button is hidden and the required
                // level text takes its place.
                if (needLv > HeroEquipModel.Inst.roleData.Lv)
                {
                    m_btnReplace.gameObject.SetActive(false);
                    m_txtReqLevel.gameObject.SetActive(true);
                    m_txtReqLevel.text = Lang.get("HeroView_ReqLv_Red", needLv);
                }
                else
                {
                    m_btnReplace.gameObject.SetActive(true);
                    m_txtReqLevel.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// 卸载装备
        /// </summary>
        void OffEquipment()
        {
            m_oldFighting = HeroEquipModel.Inst.roleData.Fighting;
            // The callback passed to OffEquip holds all the follow-up work: prop refresh, sound,
            // event dispatch, floating text and view refresh.
            BagManager.Inst.OffEquip(HeroEquipModel.Inst.roleData.uid, HeroEquipModel.Inst.NowEquipData.uid, () =>
            {
                HeroEquipModel.Inst.roleData.OnUpdateProp(RoleData.PropModelType.Equipment);
                GameAudioManager.Inst.PlayAudioByID((long)AudioId.TakeOffEquip);
                Main.Inst.GlobalEvent.DispatchEvent(eName.RoleEquipUpdate);
                // Reads the worn piece before ChangeSelectEquipData below replaces the selection.
                EquipData newData = HeroEquipModel.Inst.NowEquipData as EquipData;
                List<FloatAttrInfo> mClampTest = new List<FloatAttrInfo>();
                // Each intensify attribute of the removed piece is shown as a red loss.
                List<KeyValuePair<string, string>> data = EquipmentModel.Instance.GetIntensifyAttr(newData, newData.intersify);
                for (int i = 0; i < data.Count; i++)
                {
                    double parseValue = StringUtils.ToDouble(data[i].Value);
                    int formatValue = (int)parseValue;
                    // Whole numbers print without decimals and others with one: 12.0 gives "12"
                    // and 12.46 gives "12.5".
                    string clampTestStr = parseValue == formatValue ? formatValue.ToString() : parseValue.ToString("f1");
                    FloatAttrInfo mClampInfo = new FloatAttrInfo("", Lang.get(data[i].Key), ColorTools.HandlerTextAddColor(ColorTools.Color_NewRed, " -" + clampTestStr));
                    mClampTest.Add(mClampInfo);
                }
                PopViewManager.Instance.ShowFloatView_Alone(mClampTest, false, true);

                //更新界面信息
                HeroEquipModel.Inst.ChangeSelectEquipData(null, HeroEquipModel.Inst.NowEquipPart);
                // Passes EquipPart.None to the window after removal, while a put-on passes the
                // piece's own part.
                mHeroEquipWindow.InitRoleEquip(EquipPart.None);
                RefreshView(mHeroEquipWindow);


            });
        }

        private void Close()
        {
            if (HeroEquipModel.Inst.CloseCallback != null)
            {
                // The close callback gets the selected equipment only if a put-on succeeded while
                // the panel was open; otherwise it gets null.
                if (m_bChangeEquip)       //内部装备信息发生更换，装备发生变化
                {
                    HeroEquipModel.Inst.CloseCallback(CurrentItem as EquipData);
                }
                else
                {
                    HeroEquipModel.Inst.CloseCallback(null);
                }
            }
            // After closing the window, the new-item tags in the equipment bag are cleared and any
            // floating texts are removed.
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.HeroEquipWindow);
            BagManager.Inst.GetBag(ItemBagType.equipment).ClearAllItemNewTag();
            PopViewManager.Instance.ClearAloneShowFloatText();
        }

        void PutEquipment()
        {
            // Rejects the request on the client with a short floating tip when nothing is selected
            // or the role's level is below the piece's limitLevel.
            if (CurrentItem == null)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("HeroView_NoSelectEquip"), .5f);
                return;
            }
            int needLv = CurrentItem.GetBaseData<EquipConfig>().limitLevel;
            if (needLv > HeroEquipModel.Inst.roleData.Lv)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("HeroView_PutEquipLimit", needLv), .5f);
                return;
            }
            // m_oldFighting is taken before the request so that NewFighting inside the callback is
            // the change in combat power caused by the swap.
            m_oldFighting = HeroEquipModel.Inst.roleData.Fighting;
            BagManager.Inst.PutEquip(HeroEquipModel.Inst.roleData.uid, CurrentItem.uid, () =>
            {
                HeroEquipModel.Inst.roleData.OnUpdateProp(RoleData.PropModelType.Equipment);
                GameAudioManager.Inst.PlayAudioByID((long)AudioId.PutOnEquip);
                m_bChangeEquip = true;
                EquipData newData = CurrentItem as EquipData;
                // The previously worn piece is read before ChangeSelectEquipData below replaces
                // it; it is null when the slot was empty.
                EquipData oldEquipData = HeroEquipModel.Inst.NowEquipData as EquipData;
                Main.Inst.GlobalEvent.DispatchEvent(eName.RoleEquipUpdate, newData);   //装备界面刷新数据
                List<FloatAttrInfo> mClampTest = new List<FloatAttrInfo>();
                int NewFighting = HeroEquipModel.Inst.roleData.Fighting - m_oldFighting;
                List<KeyValuePair<string, string>> curAttr = EquipmentModel.Instance.GetIntensifyAttr(newData, newData.intersify);
                List<KeyValuePair<string, string>> oldAttr = new List<KeyValuePair<string, string>>();
                if (oldEquipData != null)
                {
                    oldAttr = EquipmentModel.Instance.GetIntensifyAttr(oldEquipData, oldEquipData.intersify);
                }
                for (int i = 0; i < curAttr.Count; i++)
                {
                    // An attribute found on both pieces is shown as a difference. For example, new
                    // "+120" and old "+100" give 20 and show green "+20", while 80 against 100
                    // gives red "-20".
                    bool isEquipment = oldAttr.Exists(v => v.Key == curAttr[i].Key);
                    if (isEquipment)
                    {
                        // Removes the "+" sign so that Str2Float gets a plain number.
                        string nowStr = curAttr[i].Value.Replace("+", "");
                        string oldStr = oldAttr.Find(v => v.Key == curAttr[i].Key).Value.Replace("+", "");
                        float changeValue = StringUtils.Str2Float(nowStr) - StringUtils.Str2Float(oldStr);
                        int formatValue = (int)changeValue;
                        string clampTestStr = changeValue == formatValue ? formatValue.ToString() : changeValue.ToString("f1");
                        if (formatValue >= 0)
                        {
                            clampTestStr = "+" + clampTestStr;
                        }
                        FloatAttrInfo mClampInfo = new FloatAttrInfo("", Lang.get(curAttr[i].Key), ColorTools.HandlerTextAddColor(changeValue < 0 ? ColorTools.Color_NewRed : ColorTools.Color_NewGreen, clampTestStr));
                        mClampTest.Add(mClampInfo);
                    }
                    else
                    {
                        // An attribute found only on the new piece is shown as a full green gain.
                        double parseValue = StringUtils.ToDouble(curAttr[i].Value);
                        int formatValue = (int)parseValue;
                        string clampTestStr = parseValue == formatValue ? formatValue.ToString() : parseValue.ToString("f1");
                        FloatAttrInfo mClampInfo = new FloatAttrInfo("", Lang.get(curAttr[i].Key), ColorTools.HandlerTextAddColor(ColorTools.Color_NewGreen, " +" + clampTestStr));
                        mClampTest.Add(mClampInfo);
                    }
                }
                PopViewManager.Instance.ShowFloatView_Alone(mClampTest, false, true);
                //更新界面信息
                HeroEquipModel.Inst.ChangeSelectEquipData(CurrentItem, (EquipPart)newData.baseConfig.equipPart);
                mHeroEquipWindow.InitRoleEquip((EquipPart)newData.baseConfig.equipPart);
                RefreshView(mHeroEquipWindow);        //刷新列表
            });
        }

        public void InitHeroEquipWindow(HeroEquipWindow view)
        {
            // Only stores the window; RefreshView also stores it each time it is called.
            mHeroEquipWindow = view;
        }

        public void RefreshView(HeroEquipWindow view)
        {
            // nowDataList refers to the model's ShowList itself, so OnItemClick indexes the same
            // entries the scroll list shows.
            nowDataList = HeroEquipModel.Inst.ShowList;
            mHeroEquipWindow = view;
            // With a piece worn, that piece is shown and the selection is cleared. Otherwise the
            // entry at m_currentIndex is preselected, or nothing when the list is empty.
            bool isEquip = HeroEquipModel.Inst.NowEquipData != null;
            if (isEquip)
            {
                CurrentItem = null;
                m_objEquipNow.SetActive(true);
                nowEquipPanel.RefreshPanel(HeroEquipModel.Inst.NowEquipData, HeroEquipModel.Inst.roleData);
                m_objEquipSelect.gameObject.SetActive(false);
            }
            else
            {
                if (CurrentItem == null || HeroEquipModel.Inst.NowEquipData == null)
                {
                    // With no fitting equipment listed, nothing is selected.
                    CurrentItem = nowDataList.Count > 0 ? nowDataList[m_currentIndex] : null;
                }
                m_objEquipSelect.SetActive(true);
                showEquipPanel.RefreshPanel(CurrentItem, HeroEquipModel.Inst.roleData);
                m_objEquipNow.SetActive(false);
            }

            // The "no available equipment" tip shows exactly when the list is empty.
            if (nowDataList != null && nowDataList.Count > 0)
            {
                m_txtTipNotEquip.gameObject.SetActive(false);
            }
            else
            {
                m_txtTipNotEquip.gameObject.SetActive(true);
            }

            // The take-off button appears only when the slot holds a piece, and the other button
            // reads "change" or "put on" to match.
            m_btnPutOff.gameObject.SetActive(isEquip);
            string changeBtnStr = HeroEquipModel.Inst.NowEquipData != null ? Lang.get("Common_Change") : Lang.get("Common_PutEquip");
            if (CurrentItem != null)
            {
                int needLv = CurrentItem.GetBaseData<EquipConfig>().limitLevel;
                m_btnReplace.SetGray(CurrentItem == null || needLv > HeroEquipModel.Inst.roleData.Lv);
            }
            var text = m_btnReplace.transform.Find("Text").GetComponent<Text>();
            text.text = changeBtnStr;
            UpdateBtn();
            // Rebuilds the rows with the list's count, so RefreshItem runs again and the red point
            // on the first row is recomputed.
            m_kScrolllist.StartUpdataDragInfo(nowDataList.Count, RefreshItem, "TSUprefabs/HeroEquipView/HeroEquipItem");  //直接刷新小红点数剧
        }

    }
}
