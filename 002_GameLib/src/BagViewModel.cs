/*
 * Keeps the bag window's view state in a singleton that is created on first access: the bag tab
 * shown, the selected slot index, a value stored per bag type, and a flag for a preset opening.
 * OpenViewInChild writes that state and then asks the window manager to open BagWindow, which
 * reads it back through Inst. The view model also finds the goods-bag position of an item whose
 * config yields a given resource type. It builds bag names from localized keys and pads item lists
 * through a shared helper.
 */
using UnityEngine;
using HonorFore.GUI.AorUI.layout;
using System.Collections.Generic;
using HonorCore.Enent;
using HonorCore.Config;
using HonorCore.Misc;
using HonorFore.GUI.AorUI.Components;
using HonorCore.Net;
using HonorCore.Net.Erl;
using UnityEngine.UI;
using DG.Tweening;
using HonorFore.Asset;


namespace GameLib
{
    public class BagViewModel
    {
        private static BagViewModel instance;
        public static BagViewModel Inst
        {
            get
            {
                if (instance == null)
                {
                    instance = new BagViewModel();
                }
                return instance;
            }
        }

        private ItemBagType nowShowBagType;
        public ItemBagType NowShowBagType
        {
            get { return nowShowBagType; }
            set
            {
                nowShowBagType = value;
            }
        }

        private int selectIndex;

        public int SelectIndex
        {
            get { return selectIndex; }
            set
            {
                selectIndex = value;
            }
        }
        /// <summary>
        /// Set by OpenViewInChild. BagWindow's tab callback consumes it once, so the first tab
        /// change after opening keeps the preset SelectIndex instead of resetting it to 0.
        /// </summary>
        public bool IsInitOpen = false;

        private List<ItemData> GetItemDataList(ItemBagType type)
        {
            return BagManager.Inst.GetBag(type).GetAllList;
        }

        //根据使用表类型，获取该类型中第一个可使用资源道具的所在列表的位置
        public int GetResPropBagViewIndex(ResType type)
        {
            // Only recovery_goods and box_Res configs are scanned, in the order this lookup
            // returns them. useResult[0][0] holds the resource type as text, and "0" is skipped. A
            // matching config that is not in the goods bag does not end the search; the next
            // config is tried. The result is an index into the goods bag list, or -1 when no match
            // is owned.
            List<ItemConfig> itemList = BagManager.GetItemConfigListByChildType(new ItemChildType[] { 
            ItemChildType.recovery_goods,ItemChildType.box_Res});
            for (int i = 0; i < itemList.Count; i++)
            {
                string[][] _arr = itemList[i].useResult;
                if (_arr != null && _arr.Length > 0 && _arr[0][0] != "0")
                {
                    ResType _resType = (ResType)(StringUtils.Str2Int(_arr[0][0]));
                    if (_resType == type)
                    {
                        List<ItemData> itemDatelist = GetItemDataList(ItemBagType.goods);
                        for (int j = 0; j < itemDatelist.Count; j++)
                        {
                            if (itemList[i].id == itemDatelist[j].baseData.id)
                            {
                                return j;
                            }
                        }
                    }
                }
            }
            return -1;

        }

        /// <summary>
        /// Holds one value per bag type, keyed by NowShowBagType. Either accessor creates the
        /// dictionary on first use.
        /// </summary>
        private Dictionary<ItemBagType, int> ScreenTypeDis;
        public int NowScreenType
        {
            set
            {
                if (ScreenTypeDis == null) ScreenTypeDis = new Dictionary<ItemBagType, int>();
                if (ScreenTypeDis.ContainsKey(NowShowBagType) == false)
                {
                    ScreenTypeDis.Add(NowShowBagType, value);
                }
                else
                {
                    ScreenTypeDis[NowShowBagType] = value;
                }
            }
            get
            {
                if (ScreenTypeDis == null)
                {
                    ScreenTypeDis = new Dictionary<ItemBagType, int>();
                }
                // Reading a bag type that has not been seen adds 0 for it, so the getter also
                // writes. Changing NowShowBagType switches which entry both accessors use.
                if (ScreenTypeDis.ContainsKey(NowShowBagType) == false)
                {
                    ScreenTypeDis.Add(NowShowBagType, 0);
                }
                return ScreenTypeDis[NowShowBagType];
            }
        }

        public List<ItemData> NowBagScreenList
        {
            get
            {
                // Returns the current bag's full list from BagManager; no filtering by
                // NowScreenType is applied.
                return GetItemDataList(NowShowBagType);
            }
        }

        public void OpenViewInChild(ItemBagType tag = ItemBagType.goods, int tag2 = 0, int Select = 0)
        {
            // NowShowBagType must be set before NowScreenType, because the screen value is stored
            // under the current bag type. All of this state is written before OpenUI so the window
            // finds it when it starts.
            NowShowBagType = tag;
            NowScreenType = tag2;
            SelectIndex = Select;
            IsInitOpen = true;
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.BagWindow, ELoadType.Default);
        }

        public string GetBagNameByType(ItemBagType type)
        {
            // The localization key is the enum name with a prefix, e.g. goods → "BagName_goods".
            return Lang.get("BagName_" + type.ToString());
        }

        public List<ItemData> SetListSize(List<ItemData> _list, int needSize)
        {
            // BagWindow calls this with 250 and uses the returned list's Count as the number of
            // grid slots.
            return GameUtils.SetListSize<ItemData>(_list, needSize);
        }
    }
}
