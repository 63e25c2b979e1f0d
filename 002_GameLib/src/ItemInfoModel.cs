/*
 * Holds the data an item info window reads (showData, showCount, itemPos) in one lazily created
 * shared instance. OpenPanel fills these fields and then opens either the hero preview window or
 * the item info window.
 */
using UnityEngine;
using HonorFore.Asset;

namespace GameLib
{
    public class ItemInfoModel
    {
        static ItemInfoModel instance;
        public object showData;
        public bool showCount;
        public Vector3 itemPos;
        public static ItemInfoModel Inst
        {
            get
            {
                if (instance == null)
                {
                    instance = new ItemInfoModel();
                }
                return instance;
            }
        }
        // 打开界面
        public void OpenPanel(object _showData, Vector3 _itemPos, bool needShowHeroInfo = false, bool showCount = true)
        {
            // showData and showCount are stored before branching, so they change even when the
            // hero preview opens instead.
            showData = _showData;
            this.showCount = showCount;
            if (needShowHeroInfo)
            {
                // The hero preview only opens when needShowHeroInfo is set and the data is a
                // RoleData or RoleConfig; any other data falls through to the item window.
                if (_showData is RoleData || _showData is RoleConfig)
                {
                    if (_showData is RoleData)
                    {
                        ShowWindowManager.Instance.OpenUI(Def.eWindowType.CommonHeroPreView, ELoadType.Sync, new object[] { (RoleData)_showData });

                    }
                    else
                    {
                        // A RoleConfig is turned into a RoleData built from its id, 0 and
                        // originalStar, because the preview is given a RoleData.
                        RoleData data = new RoleData(((RoleConfig)_showData).id, 0, ((RoleConfig)_showData).originalStar);
                        ShowWindowManager.Instance.OpenUI(Def.eWindowType.CommonHeroPreView, ELoadType.Sync, new object[] { data });
                    }
                    return;
                }
            }
            // itemPos is only updated on the item-window path, so the hero path leaves the
            // previous position in place.
            itemPos = _itemPos;
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.ItemInfoWindow, ELoadType.Sync);
        }
    }
}
