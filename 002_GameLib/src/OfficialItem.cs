/*
 * Shows one official rank row. Given its config and the player's current rank id, the row enlarges
 * and colours itself orange when it is the current rank. It shows a "current" or "next level" tip
 * on the current row and the row after it. It then lists the attribute lines and the award item
 * icons. The award button opens a preview of the config's first-award items. InitData can run
 * repeatedly: the attribute and award grids are cleared and rebuilt each time, and
 * mAwardLoadVersion makes item loads left over from earlier calls destroy themselves.
 */
using DG.Tweening;
using HonorFore.App;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using HonorFore.Asset;

namespace GameLib {
    public class OfficialItem : MonoSwitch {
        private AorText mPosTittle;
        private GameObject mAttItem;
        private AorText mAttributeTittle;
        private Transform mAttRoot;
        private AorText mAwardTittle;
        private Transform mAwardRoot;

        private AorImage mHit;
        private AorText mHitText;
        private AorButton mAward;

        /// <summary>
        /// Channel values given on a 0–255 scale and divided by 255.0f into Unity's 0–1 Color
        /// range.
        /// </summary>
        private Color gray = new Color(142 / 255.0f, 142 / 255.0f, 142 / 255.0f);
        private Color orange = new Color(240 / 255.0f, 123 / 255.0f, 52 / 255.0f);
        private Color purple = new Color(185 / 255.0f, 189 / 255.0f, 226 / 255.0f);
        private OfficialConfig curConfig;
        private int mAwardLoadVersion;

        public override void OnAwake() {
            base.OnAwake();

            mPosTittle = UIUtils.GetChild<AorText>( transform, "PosTittle");
            mAttItem = UIUtils.GetChild( transform, "Attribute/Prefab/Item").gameObject;
            mAttributeTittle = UIUtils.GetChild<AorText>( transform, "Attribute/AttributeTittle");
            mAttRoot = UIUtils.GetChild( transform, "Attribute/Grid");
            mAwardTittle = UIUtils.GetChild<AorText>( transform, "Down/Tittle");
            mAwardRoot = UIUtils.GetChild( transform, "Down/Grid");
            mHit = UIUtils.GetChild<AorImage>( transform, "Hit");
            mHitText = UIUtils.GetChild<AorText>( transform, "Hit/Text");
            mAward = UIUtils.GetChild<AorButton>( transform, "Attribute/AwardBtn");
        }

        protected override void OnStart()
        {
            base.OnStart();
            mAward.onClick.AddListener(LookAward);
        }

        private void LookAward()
        {
            // Uses curConfig from the most recent InitData call.
            List<ItemData> itemList = BagManager.Inst.GetItemListForConfig(curConfig.firstAward);
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.CommonAwardCheckWindow, ELoadType.Default,itemList, CommonAwardCheckWindow.CheckType.KnightGlory, "", false);
        }

        public void InitData(OfficialConfig config,long mCurID)
        {
            curConfig = config;
            transform.localScale = Vector3.one*(config.id==mCurID?1.05f:1);
            mPosTittle.text = config.name;
            mPosTittle.color = config.id == mCurID ? orange : gray;
            mAttributeTittle.color = config.id == mCurID ? orange : gray;
            mAwardTittle.color = config.id == mCurID ? orange : gray;
            // The tip shows on the current rank and on the id right after it. Example: with mCurID
            // 3, rows 3 and 4 show it; row 3 is in colour and reads "Common_Current", and row 4 is
            // grayed and reads "Common_NextLV".
            if (config.id == mCurID||config.id - 1 == mCurID)
            {
                mHit.gameObject.SetActive(true);
            }
            else
            {
                mHit.gameObject.SetActive(false);
            }

            // The award button appears only when firstAward has entries.
            mAward.gameObject.SetActive(config.firstAward.Length != 0);

            mHit.SetGray(config.id != mCurID);
            mHitText.text = config.id==mCurID? Lang.get("Common_Current"):Lang.get("Common_NextLV");

            InitAttribute(config,mCurID);
            List<ItemData> resultItemDataS = BagManager.Inst.GetItemListForConfig(config.award);
            InitItem(resultItemDataS, mAwardRoot);
        }

        private void InitItem(List<ItemData> resultItemDataS,Transform root)
        {
            
            UIUtils.ClearChildren(root);
            // Each call takes a new version, and every load callback compares it with the latest.
            // Example: two InitData calls in a row give versions 1 and 2, so callbacks from the
            // first call that arrive late see 1 != 2 and destroy their object instead of adding a
            // stale item.
            int loadVersion = ++mAwardLoadVersion;
            
            for (int i = 0; i < resultItemDataS.Count; i++)
            {
                // A copy per iteration, so each load callback reads its own item rather than the
                // loop variable's final value.
                int tempIndex = i;
                ItemPref.LoadPref((GameObject go) =>
                {
                    if (loadVersion != mAwardLoadVersion) { GameObject.Destroy(go); return; }
                    ItemPref itemScript = go.GetComponent<ItemPref>();
                    go.transform.localScale = Vector3.one * 0.9f;
                    itemScript.SetData(resultItemDataS[tempIndex]);
                    itemScript.ShowName(false);
                }, root, ItemPref.ItemPrefType.prop);
            }

        }

        private void InitAttribute(OfficialConfig mCurConfig,long mCurID)
        {
            UIUtils.ClearChildren(mAttRoot);
            for (int i = 0; i < mCurConfig.attr.Length; i++)
            {
                // Each attribute entry uses element 0 as the icon name after "icon_" and element 1
                // as the value formatted by GameUtils.GetValueDes.
                string[] attr = mCurConfig.attr[i];
                GameObject go = UIUtils.AddChild(mAttItem.gameObject, mAttRoot);
                AorImage icon = go.transform.Find("Icon").GetComponent<AorImage>();
                AorText text = go.transform.Find("Text").GetComponent<AorText>();
                text.text = GameUtils.GetValueDes(attr[1]);
                text.color = mCurConfig.id == mCurID ? purple : gray;

                // The image is resized to its native size only after the sprite has loaded.
                icon.LoadImage("Atlas/Common/RGB/Common_RGB", "icon_" + attr[0], loadedIcon => { loadedIcon.SetNativeSize(); });
            }
        }
    }
}
