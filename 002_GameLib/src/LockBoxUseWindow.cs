/*
 * Shows one bag item with its description, the owned count, a preview of what it yields, and the
 * item and amount it costs to use; a button uses one of the item through the bag network request.
 * OnAwake caches widgets under "Confirm". OnStart reads the item and an optional close callback
 * from the window manager's start args, renders once, and subscribes RefreshView to the bag add
 * and remove events so the panel redraws whenever the bag changes. RefreshView closes the window
 * once the count of the shown item reaches zero. OnDestroy removes both subscriptions.
 */
namespace GameLib
{
    using HonorCore.Enent;
    using HonorCore.Misc;
    using HonorCore.Net;
    using HonorFore.GUI.AorUI.layout;
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;
    using HonorFore.App;

    /// <summary>
    /// 锦囊使用界面
    /// </summary>
    public class LockBoxUseWindow : AorWindowBase
    {
        /// <summary>
        /// 展示的道具数据
        /// </summary>
        ItemData showData;
        /// <summary>
        /// 锦囊预制节点列表
        /// </summary>
        ItemPref showItem;
        /// <summary>
        /// 道具描述Text
        /// </summary>
        Text itemDescText;
        /// <summary>
        /// 道具数量Text
        /// </summary>
        Text itemNumText;
        /// <summary>
        /// 道具预览ScrollRect
        /// </summary>
        MyScrollList scrollList;
        /// <summary>
        /// 使用需求的Icon
        /// </summary>
        AorRawImage costIcon;
        /// <summary>
        /// 使用需求的数量
        /// </summary>
        Text costText;
        /// <summary>
        /// 前往需求道具产出途径
        /// </summary>
        AorButton gotoBtn;
        /// <summary>
        /// 点击使用按钮
        /// </summary>
        AorButton useBtn;
        /// <summary>
        /// 能获取到的道具物品列表
        /// </summary>
        List<ItemData> canGetItemList;
        /// <summary>
        /// 界面关闭时回调函数
        /// </summary>
        Action closeCallBack;

        /// <summary>
        /// Each widget is resolved once by path from the "Confirm" child. If a prefab node is
        /// renamed, Find returns null and the chained GetComponent call throws here.
        /// </summary>
        public override void OnAwake()
        {
            base.OnAwake();
            Transform BottomTrans = transform.Find("Confirm");
            showItem = BottomTrans.Find("BagItem").GetComponent<ItemPref>();
            BottomTrans.Find("btn_close").GetComponent<AorButton>().onClick.AddListener(Close);
            itemDescText = BottomTrans.Find("Info").GetComponent<Text>();
            itemNumText = BottomTrans.Find("Num").GetComponent<Text>();
            scrollList = BottomTrans.Find("ItemsList").GetComponent<MyScrollList>();
            costIcon = BottomTrans.Find("Tip2/Icon").GetComponent<AorRawImage>();
            costText = BottomTrans.Find("Tip2/JumpBtn/Cost").GetComponent<Text>();
            gotoBtn = BottomTrans.Find("Tip2/JumpBtn/Cost/Jump").GetComponent<AorButton>();
            useBtn = BottomTrans.Find("UseBtn/UseBtn").GetComponent<AorButton>();
        }

        /// <summary>
        /// The window closes through the manager first and then runs the opener's callback. This
        /// happens both for the close button and for the automatic close in RefreshView when the
        /// stack runs out.
        /// </summary>
        private void Close()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.LockBoxUseWindow);
            if (closeCallBack != null)
            {
                closeCallBack();
            }
        }
        protected override void OnStart()
        {
            base.OnStart();
            var startArgs = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.LockBoxUseWindow);
            showData = startArgs[0] as ItemData;
            // Start args are read as [item, callback]. The "as" cast gives null when the second
            // slot is not an Action, and Close then skips the callback.
            closeCallBack = startArgs[1] as Action;
            RefreshView();
            Main.Inst.GlobalEvent.AddEvent(eName.OnBagItemDel, RefreshView);
            Main.Inst.GlobalEvent.AddEvent(eName.OnBagItemAdd, RefreshView);
        }

        /// <summary>
        /// The params signature lets this method act as the global bag event handler; the event
        /// arguments are ignored.
        /// </summary>
        private void RefreshView(params object[] args)
        {
            // The count is looked up by sid. For example, after the last unit is used,
            // OnBagItemDel lands here with cnt 0 and the window closes before anything else is
            // drawn.
            var cnt = BagManager.Inst.GetItemDataCountBySid(showData.sid);
            if (cnt <= 0)
            {
                Close();//没有物品时直接关闭
                return;
            }
            showItem.SetData(showData);
            itemDescText.text = showData.baseData.desc;
            itemNumText.text = Lang.get("Bag_HasCount", cnt);
            canGetItemList = BagManager.Inst.GetItemListForConfig(showData.baseData.useResult, 1);
            // Rows of the scroll list are filled by index from canGetItemList. The lambda reads
            // the field, so it always sees the list built by the latest refresh.
            scrollList.StartUpdataDragInfo(canGetItemList.Count, (trans, index) =>
            {
                trans.GetComponent<ItemPref>().SetData(canGetItemList[index],true);
            });
            // useRequirement is read as [sid, amount]. For example, {sid, 3} means three of that
            // item are needed.
            long[] needs = showData.baseData.useRequirement;
            // This requirement item supplies the cost icon, the amount removed locally after a
            // successful use, and the target of the drop-source button.
            var _needItem = ItemData.GetNewItemData(needs[0], null, (int)needs[1]);
            if (_needItem == null)
            {
                Debug.LogError("道具的使用需求有误");
            }
            else
            {
                costIcon.LoadImage(_needItem.baseData.icon, null);
            }
            var value = BagManager.Inst.GetItemDataCountBySid(needs[0]);
            // Worked example: owning 2 with 3 needed gives "2/3" with the 2 in red and a gray
            // button. Owning 5 gives a plain "5/3".
            var enoughNum = value >= (int)needs[1];
            var vStr = !enoughNum ? ColorTools.HandlerTextAddColor(ColorTools.Qulity_red, value.ToString()) : value.ToString();
            costText.text = vStr + "/" + (int)needs[1];
            UIUtils.SetButtonGray(useBtn,!enoughNum);
            // Replacing the whole click event discards the listener from the previous refresh, so
            // one click sends one request instead of one per refresh.
            useBtn.onClick = new Button.ButtonClickedEvent();
            useBtn.onClick.AddListener(() =>
            {
                // A grayed button can still be clicked. This check uses the enoughNum captured
                // when the panel was drawn.
                if (!enoughNum)
                {
                    return;
                }
                // The request uses one unit of the shown item. Only in the response callback is
                // _needItem.count of the requirement removed from the local bag.
                GameNetBase.getNet<BagNet>().UseBagPropInfo(showData.sid,1, (erlArray) =>
                {
                    BagManager.Inst.RemoveItemData(_needItem, _needItem.count);
                });
            });

            gotoBtn.onClick = new Button.ButtonClickedEvent();
            gotoBtn.onClick.AddListener(() =>
            {
                DropSourceModel.Instance.ShowDropSourceInfo(_needItem);
            });
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Unsubscribing stops bag events from calling RefreshView on a destroyed window.
            Main.Inst.GlobalEvent.RemoveEvent(eName.OnBagItemDel, RefreshView);
            Main.Inst.GlobalEvent.RemoveEvent(eName.OnBagItemAdd, RefreshView);
        }


    }
}
