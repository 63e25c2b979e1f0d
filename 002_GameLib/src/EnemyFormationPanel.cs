/*
 * Shows an enemy formation as a grid of soldier-type icons, one per formation slot, and pins each
 * icon over a matching object in the 3D scene. OnAwake clones the SoldierItem template into Grid
 * for each slot. The floating links to the scene are made by whichever of Init or InitSceneUIRoot
 * runs once the grid, scene root and camera all exist. Either RefreshView overload then sets each
 * slot's icon.
 */
using System.Collections.Generic;
using UnityEngine;
using HonorFore.GUI.AorUI;
using HonorFore.GUI.AorUI.Components;

namespace GameLib
{
    internal class EnemyFormationPanel : HonorFore.App.MonoSwitch
    {
        GameObject itemPrefab;
        Transform grid;
        List<FormationSoliderItem> itemList;

        private FormationData formationData;

        List<BattleSystem.FightRoleData> fightList;

        float oldX;

        private Transform mSceneUIRoot;
        private Camera mSceneCamera;
        private Transform mTran;

        public override void OnAwake()
        {
            base.OnAwake();
            mTran = base.transform;
            // Both child names must exist under this panel, or Find returns null and OnAwake
            // throws.
            itemPrefab = mTran.Find("SoldierItem").gameObject;
            grid = mTran.Find("Grid");
            oldX = grid.transform.localPosition.x;
            Init();
        }


        /// <summary>
        /// 初始化场景角色编号
        /// </summary>
        /// <param name="_tran"></param>
        /// <param name="_sceneCamera"></param>
        public void InitSceneUIRoot(Transform _tran,Camera _sceneCamera)
        {
            mSceneUIRoot = _tran;
            mSceneCamera = _sceneCamera;
            // This repeats the floating-item setup that Init skips while the scene root or camera
            // is still unset.
            InitSceneUIItem();
        }

        void Init()
        {
            UIUtils.ClearChildren(grid);
            for (int i = 0; i < FormationData.formationHeroMaxCount; i++)
            {
                GameObject item = UIUtils.AddChild(itemPrefab, null);
                item.transform.parent = grid;
                // Index i in itemList, the clone named i and formation slot i all refer to the
                // same position.
                item.name = i.ToString();
                item.SetActive(true);
                FormationSoliderItem aorItem = item.GetComponent<FormationSoliderItem>();
                if (null == aorItem)
                {
                    aorItem = item.AddComponent<FormationSoliderItem>();
                }
                if (null == itemList)
                {
                    itemList = new List<FormationSoliderItem>();
                }
                itemList.Add(aorItem);
            }
            InitSceneUIItem();
        }

        public void SetShowUIState(bool _state)
        {
            for (int i = 0; i < mFloatItemList.Count; i++)
            {
                FloatingItemHandler mFloatItem = mFloatItemList[i];
                if (null != mFloatItem.gameObject)
                {
                    mFloatItem.gameObject.SetActive(_state);
                }
            }
        }

        public void InitSceneUIItem()
        {
            if (null == mSceneUIRoot || grid.transform.childCount == 0 || null == mSceneCamera)
            {
                return;
            }
            AorUIManager aorManager = HonorFore.App.AppMain.Instance.GetManager<AorUIManager>();
            // Grid child i is tied to scene child i, so mSceneUIRoot needs at least as many
            // children as the grid.
            for (int i = grid.transform.childCount - 1; i >= 0; --i)
            {
                RectTransform rectTransform = grid.transform.GetChild(i).GetComponent<RectTransform>();
                Transform target = mSceneUIRoot.GetChild(i);
                FloatingItemHandler mFloatItem = aorManager.AddFloatingUiItemToUIBackLayerB(target, rectTransform, mSceneCamera);
                mFloatItemList.Add(mFloatItem);
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            for (int i = 0; i < mFloatItemList.Count; i++)
            {
                FloatingItemHandler mFloatItem = mFloatItemList[i];
                if (null != mFloatItem.gameObject)
                {
                    GameObject.Destroy(mFloatItem.gameObject);
                }
            }
        }

        /// <summary>
        /// 刷新界面显示
        /// </summary>
        /// <param name="_data"></param>
        public void RefreshView(FormationData _data)
        {
            formationData = _data;
            for (int i = 0; i < FormationData.formationHeroMaxCount; i++)
            {
                // An empty slot has no roleData and gets 0, which hides its icon.
                if(null != formationData.PositionDataArray[i].roleData)
                {
                    itemList[i].Init(formationData.PositionDataArray[i].roleData.baseConfig.commanderType);
                }
                else{
                    itemList[i].Init(0);
                }
            }
        }

        public void RefreshView(List<BattleSystem.FightRoleData> _list)
        {
            fightList = _list;
            // Every slot is reset to hidden first, so slots with no fighter in the list stay
            // empty.
            for (int i = 0; i < FormationData.formationHeroMaxCount; i++)
            {
                itemList[i].Init(0);
            }
            for (int i = 0; i < _list.Count; ++i)
            {
                // The fighter's config is found by sid, and its ArmsType is converted to the
                // game's SoldierType. For example, a fighter with positionIndex 2 sets only
                // itemList[2], so positionIndex must be below formationHeroMaxCount.
                SoldierType sdType = HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<BattleSystem.BattleRoleConfig>(_list[i].sid).ArmsType;
                SoldierType type = GameUtils.BattleSoldierTypeToGame(sdType);
                itemList[_list[i].positionIndex].Init((int)type);
            }
        }


        /// <summary>
        /// The list is initialised here, so SetShowUIState and OnDestroy can loop over it even when
        /// no floating items were made.
        /// </summary>
        private List<FloatingItemHandler> mFloatItemList = new List<FloatingItemHandler>();

    }

}
