/*
 * Fills an equipment detail panel with two sections of rows cloned from template items. Init first
 * removes the rows from any earlier call while keeping each section's title child. It then adds an
 * enhance-level row, the upgradeable attributes with their bonus, and the other base attributes.
 * Next it rebuilds the first section's layout so the second section can be placed below that
 * section's height. The second section lists the suit attributes from the equipment config.
 * OnAwake must run before Init, because it caches the templates and sections.
 */
using System.Collections.Generic;
using HonorFore.App;
using UnityEngine;
using UnityEngine.UI;

namespace GameLib
{
    class BagEquipInfoPanel : MonoSwitch
    {
        GameObject mAttrItem;
        GameObject mFixedItem;

        RectTransform mDesc1;
        AorText mDesc1Title;
        RectTransform mDesc2;
        AorText mDesc2Title;
        AorText mDesc_Tips;

        List<AttrItem> mDesc1AttrItemList = new List<AttrItem>();
        List<AttrItem> mDesc2AttrItemList = new List<AttrItem>();
        EquipData mData;

        Transform mTran;

        public override void OnAwake()
        {
            base.OnAwake();
            mTran = transform;
            mAttrItem = mTran.Find("scroll/Content/PropertyItem").gameObject;
            mFixedItem = mTran.Find("scroll/Content/FixedPropertyItem").gameObject;
            mDesc1 = mTran.Find("scroll/Content/Desc1").GetComponent<RectTransform>();
            mDesc1Title = UIUtils.GetChild<AorText>(mDesc1, "Title");
            mDesc2 = mTran.Find("scroll/Content/Desc2").GetComponent<RectTransform>();
            mDesc2Title = UIUtils.GetChild<AorText>(mDesc2, "Title");
            mDesc_Tips = mTran.Find("scroll/Content/Desc_Tips").GetComponent<AorText>();
        }

        /// <summary>
        /// Children from the given index onward are destroyed, so index 1 keeps the first child as
        /// the section title. Destroy is deferred, so the children are also hidden at once to keep
        /// them out of the layout.
        /// </summary>
        void ClearChildByIndex(Transform root, int index)
        {
            int count = root.childCount;
            for (int i = index; i < count; i++)
            {
                Transform child = root.GetChild(i);
                child.gameObject.SetActive(false);
                GameObject.Destroy(child.gameObject);
            }
        }

        /// <summary>
        /// Applies vertical grid layout only if the section has a GridLayoutGroup.
        /// </summary>
        void SetGridVeritcal(Transform grid)
        {
            GridLayoutGroup grid1 = grid.GetComponent<GridLayoutGroup>();
            if (grid1 == null)
            {
                return;
            }
            grid1.SetLayoutVertical();
        }

        public void Init(EquipData data)
        {
            mData = data;

            mDesc1Title.text = Lang.get("BagItemInfoPanel_6");
            ClearChildByIndex(mDesc1, 1);
            ClearChildByIndex(mDesc2, 1);
            mDesc_Tips.text = data.baseData.desc;

            // The first row shows the current enhance level against the configured maximum.
            InitItem(mDesc1, mAttrItem)
                .Init(Lang.get("Bag_Window_Equip_Info_1")
                    , Lang.get("Common_Num_1", data.intersify, data.baseConfig.StrengthenMax));

            //强化属性
            List<KeyValuePair<string, string>> gIntensifyAttrs = EquipmentModel.Instance.GetIntensifyInitializeAttr(data);
            for (int i = 0; i < gIntensifyAttrs.Count; i++)
            {
                KeyValuePair<string, string> pair = gIntensifyAttrs[i];
                // A bonus of 0 shows the plain value; any other bonus uses the green "value plus
                // bonus" format.
                int addValue = EquipmentModel.Instance.GetIntensifyGrpValueByName(data, data.intersify, pair.Key);
                InitItem(mDesc1, mAttrItem).Init(Lang.get("Common_Desc_one", Lang.get(pair.Key))
                    , addValue == 0 ? pair.Value : Lang.get("Common_Num_Green_Add", pair.Value, addValue));
            }

            //初始化属性
            List<KeyValuePair<string, string>> gNotIntensifyAttrs = EquipmentModel.Instance.GetNotIntensifyInitializeAttr(data);
            for (int i = 0; i < gNotIntensifyAttrs.Count; i++)
            {
                KeyValuePair<string, string> pair = gNotIntensifyAttrs[i];
                // Like the upgrade attributes above, this key goes through Lang.get before it is
                // passed to the format.
                InitItem(mDesc1, mAttrItem).Init(Lang.get("Common_Desc_one", Lang.get(pair.Key)), pair.Value);
            }

            SetGridVeritcal(mDesc1);
            // Forces the layout to update now, so sizeDelta includes the new rows before the
            // second section is positioned.
            LayoutRebuilder.ForceRebuildLayoutImmediate(mDesc1);

            mDesc2Title.text = Lang.get("BagItemInfoPanel_8");
            // Places the second section 5 units below the first; a first-section height of 300
            // gives y = -305.
            mDesc2.anchoredPosition = new Vector2(0, -5 - mDesc1.sizeDelta.y);


            
            EquipConfig _Config = HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<EquipConfig>(data.baseData.id);
            for (int i = 0; i < _Config.suitAttribute.Length; i++)
            {
                string[] _Attr = _Config.suitAttribute[i];
                string _Txt1 = Lang.get("Common_Desc_one", Lang.get(_Attr[0]));
                // Suit attribute values are shown with a leading "+".
                string _Txt2 = "+"+ GameUtils.GetValueDes(_Attr[1]);
                InitItem(mDesc2, mFixedItem).Init(_Txt1, _Txt2);
            }
        }

        /// <summary>
        /// Clones the template, activates the clone, gives it an AttrItem, and parents it under the
        /// section. Scale is reset after reparenting, and the clone moves to the end so rows keep
        /// their insertion order after the title.
        /// </summary>
        public AttrItem InitItem(Transform root, GameObject _item)
        {
            GameObject go = UIUtils.AddChild(_item);
            go.SetActive(true);
            AttrItem attrItem = GameUtils.AddComponent<AttrItem>(go);
            go.transform.SetParent(root);
            go.transform.localScale = Vector3.one;
            go.transform.SetAsLastSibling();
            return attrItem;
        }
    }
}
