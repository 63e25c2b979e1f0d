/*
 * Window showing one floor's details. OnStart reads the MagicDragonHoleData passed as the first
 * start argument, sets the title, and builds the enemy formation grid from the config's
 * ShowFormationType pairs. RefreshView then sets the description and fills a five-row scroll list,
 * one row per reward tier, each driven by a MagicDragonTierItem.
 */
using HonorFore.GUI.AorUI.layout;
using UnityEngine;
using UnityEngine.UI;
using HonorFore.App;

namespace GameLib
{
    class MagicDragonTierInfoView:AorWindowBase
    {
        private Transform mTran;
        private Transform mEnemyFormationPanelGrid;
        private GameObject mSoldierItem;
        private Transform mTierContent;
        private AorText mEnemyDescText;
        private AorButton mCloseBtn;
        private MagicDragonHoleData mData;
        private MyScrollList mTierScrollList;

        private AorText mTopTitleText;
        public override void OnAwake()
        {
            base.OnAwake();
            mTran = transform;
            mEnemyFormationPanelGrid = mTran.Find("Bg/Background/back2/Grid");
            mSoldierItem = mTran.Find("SoldierItem").gameObject;
            mTierContent = mTran.Find("Bg/scrollRect/Content");
            mEnemyDescText = UIUtils.GetChild<AorText>(mTran, "Bg/enemyDesc/Text");
            mCloseBtn = UIUtils.GetChild<AorButton>(mTran, "Bg/btn_close");
            mTierScrollList = UIUtils.GetChild<MyScrollList>(mTran, "Bg/scrollRect");
            mTopTitleText = UIUtils.GetChild<AorText>(mTran, "Bg/Top/Text");
        }
        protected override void OnStart()
        {
            base.OnStart();
            InitBtnEvent();
            object[] _Args = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.MagicDragonTierInfoView);
            // The opener must pass a MagicDragonHoleData first, as the challenge item's check
            // button does.
            mData = _Args[0] as MagicDragonHoleData;
            // Same title format as the list item: the localised Num_{id} text plus a suffix.
            mTopTitleText.text = Lang.get(string.Format("Num_{0}", mData.id))+Lang.get("MagicDragonHole_Item_Desc2");
            Init();
        }

        private void InitBtnEvent()
        {
            UIUtils.JustAddOneButtonEvent(mCloseBtn, CloseBtnOnClick);
        }

        private void CloseBtnOnClick()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.MagicDragonTierInfoView);
        }



        private void Init()
        {
            //编队显示
            UIUtils.ClearChildren(mEnemyFormationPanelGrid);
            // All formationHeroMaxCount slots are created first, so every grid position exists
            // even when the config fills only some.
            FormationSoliderItem[] _preArray = new FormationSoliderItem[FormationData.formationHeroMaxCount];
            for (int i = 0; i < FormationData.formationHeroMaxCount; i++)
            {
                GameObject _obj = UIUtils.AddChild(mSoldierItem, mEnemyFormationPanelGrid);
                Transform _GridTrans = _obj.transform.Find("Icon");
                FormationSoliderItem _pref = GameUtils.AddComponent<FormationSoliderItem>(_GridTrans.gameObject);
                _preArray[i] = _pref;
            }
            for (int i = 0; i < mData.mConfig.ShowFormationType.Length; i++)
            {
                // Each entry is a pair of slot index and id: {2, 1001} initialises the third slot
                // with id 1001, and the index must be below formationHeroMaxCount.
                int[] _Array = mData.mConfig.ShowFormationType[i];
                int _Index = _Array[0];
                int _Id = _Array[1];
                FormationSoliderItem _pref = _preArray[_Index];
                _pref.Init(_Id);
            }
            RefreshView();
        }

        private void RefreshView()
        {
            mEnemyDescText.text = mData.mConfig.magicDragonDesc;
            //刷新每层奖励
            mTierScrollList.StartUpdataDragInfo(5, RefreshItem, "TSUprefabs/MagicDragonTierInfoView/MagicDragonTierItem");
        }

        private void RefreshItem(Transform tran,int index)
        {
            // Rows can be recycled, so the component is added once and then reused.
            if (tran.gameObject.GetComponent<MagicDragonTierItem>()==null)
            {
                tran.gameObject.AddComponent<MagicDragonTierItem>();
            }
            MagicDragonTierItem mItem = tran.gameObject.GetComponent<MagicDragonTierItem>();
            //根据数据来初始化
            mItem.Init(index+1, mData.mConfig.GetAwardDataByIndex(index+1));
        }
    }
}
