/*
 * Acts as a drop target for hero palace items: when a dragged object carrying a HeroPalaceDropItem
 * with role data is released here, it asks HeroPalaceNet to place that hero in the current palace.
 * SetCurPalaceID must be called first, since the drop uses the stored palace ID.
 */
using HonorFore.App;
using HonorCore.Misc;
using HonorCore.Net;
using UnityEngine;
using UnityEngine.EventSystems;

namespace GameLib
{
    internal class DropHeroPalace : MonoSwitch, IDropHandler, IPointerEnterHandler, IPointerExitHandler
    {
        private int mCurPalaceID;

        public void SetCurPalaceID(int palaceID)
        {
            mCurPalaceID = palaceID;
        }

        public void OnDrop(PointerEventData data)
        {
            if (data.pointerDrag == null)
                return;

            HeroPalaceDropItem mDragItem = data.pointerDrag.GetComponent<HeroPalaceDropItem>();
            if (mDragItem == null || mDragItem.mRoleData == null)
                return;

            // The position sent is one-based, so an item with mIndex 0 goes to position 1. The
            // global drop event is dispatched only from the network callback.
            GameNetBase.getNet<HeroPalaceNet>().SetHeroPos(mCurPalaceID, "0", mDragItem.mIndex + 1, (int)HeroPalaceModel.Instance.mCurGroupID, new CallBack(() =>
            {
                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.HeroPalaceItemDropDown, mDragItem.mRoleData.uid);
            }));
        }


        public void OnPointerEnter(PointerEventData eventData)
        {
        }

        public void OnPointerExit(PointerEventData eventData)
        {
        }
    }
}
