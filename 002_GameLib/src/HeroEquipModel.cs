/*
 * Holds the state behind the hero equipment window as one shared instance. OpenPanel takes the
 * candidate items, the role, the selected item, the slot and a close callback, sorts the list when
 * a role is given, and then opens the window. ChangeSelectEquipData rebuilds the list from the
 * equipment bag for another slot without reopening anything. Dispose empties this state while the
 * instance stays in place.
 */
using System.Collections.Generic;
using System.Linq;
using GameLib;
using HonorCore.Misc;
using UnityEngine;
using HonorFore.Asset;

// 英雄装备面板
namespace GameLib
{
    public class HeroEquipModel : ModelBase
    {
        /// <summary>
        /// Created on the first Inst read and never set back to null, so later reads reuse the same
        /// object even after Dispose.
        /// </summary>
        private static HeroEquipModel instance;
        public static HeroEquipModel Inst
        {
            get
            {
                if (instance == null)
                {
                    instance = new HeroEquipModel();
                }
                return instance;
            }
        }

        private List<ItemData> m_ShowList = new List<ItemData>();
        public  List<ItemData> ShowList
        {
            get { return m_ShowList; } 
        }

        private RoleData m_roleData;
        public RoleData roleData
        {
            get { return m_roleData; }
        }

        private ItemData m_NowEquipData;
        public ItemData NowEquipData
        {
            get { return m_NowEquipData; }
        }

        private EquipPart m_NowEquipPart;
        public EquipPart NowEquipPart
        {
            get { return m_NowEquipPart; }
        }

        private CallBack<EquipData> m_closeCallback;
        public CallBack<EquipData> CloseCallback
        {
            get { return m_closeCallback; }
        }


        public void OpenPanel(List<ItemData> dataList,RoleData role, ItemData itemdata, EquipPart nowEquipPart, CallBack<EquipData> _callback, object[] args = null)
        {
            // With a null role the caller's own list is kept unsorted, by reference, so the Clear
            // in Dispose empties that list too.
            m_ShowList = dataList;
            if (role != null)
            {
                // Order is highest starLv first, then new items before old, then higher intersify.
                // For example, two star-5 items where only one is new put the new one first. Every
                // item must be an EquipData or the cast throws.
                m_ShowList = m_ShowList.OrderByDescending(x => x.GetBaseData<EquipConfig>().starLv).ThenByDescending(p => p.IsNew).ThenByDescending(b=>
                    {

                        EquipData equip = (EquipData)b;
                        return equip.intersify;
                    }).ToList();
            }
            m_NowEquipData = itemdata;
            m_roleData = role;
            m_NowEquipPart = nowEquipPart;
            m_closeCallback = _callback;
  

            // Opened only after every field is set, so the window finds the new state when it
            // loads.
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.HeroEquipWindow, ELoadType.Default,args);
        }

        public void ChangeSelectEquipData(ItemData itemdata, EquipPart nowEquipPart)
        {
            List<ItemData> _allEquips = BagManager.Inst.GetBag(ItemBagType.equipment).GetAllList;
                List<ItemData> equipList = _allEquips.FindAll(equ => 
                    {
                     // Null bag entries are skipped, and only items whose config equipPart equals
                     // the slot's integer value are kept.
                     return equ != null && ((EquipData)equ).GetBaseData<EquipConfig>().equipPart == (int)nowEquipPart;
                    });
                m_ShowList = equipList;

                m_ShowList = m_ShowList.OrderByDescending(x => x.GetBaseData<EquipConfig>().starLv).ThenByDescending(p => p.IsNew).ThenByDescending(b =>
                {

                    EquipData equip = (EquipData)b;
                    return equip.intersify;
                }).ToList();
            // Role and close callback are left as OpenPanel set them.
            m_NowEquipData = itemdata;
            m_NowEquipPart = nowEquipPart;
        }
        public override void Dispose()
        {
            base.Dispose();
            m_ShowList.Clear();
            m_roleData = null;
            m_NowEquipData = null;
            m_closeCallback = null;
        }
    }
}
