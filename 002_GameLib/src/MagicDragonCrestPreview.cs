/*
 * Shows a scrollable preview of every crest config. On start it loads the background, reads all
 * crest configs, orders them by stage descending and then id ascending, and lets MyScrollList call
 * InitItemData for each visible row. Each row gets a crest widget, loaded asynchronously the first
 * time and reused afterwards. The widget is bound to crest data built from the config with zero
 * attribute values and to a click that opens the attribute preview window. mPendingBinds is shared
 * between row binding and the load callbacks, so a row rebound during a load ends up with its
 * latest crest. CrestItem separately fills a slot with a crest or an empty marker, plus a
 * recommended tag matched against a dragon config.
 */
using HonorCore.Config;
using HonorCore.Misc;
using HonorFore.Asset;
using HonorFore.GUI.AorUI.layout;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using HonorFore.App;

namespace GameLib
{
    public class MagicDragonCrestPreview : AorWindowBase
    {
        public const string CONST_WENZHANG_ITEM_PATH = "TSUprefabs/MagicDragonInfoShowWindow/wenzhangItem";
        GridLayoutGroup mGrid;
        Transform   mItem;
         AorButton mClose;
        MyScrollList myScrollList;
        AorRawImage mBackground;
        List<MagicDragonCrestConfig> mPreviewConfigs = new List<MagicDragonCrestConfig>();
        private MagicDragonConfig magicDragonConfig;
        // Latest crest and click bound to each row whose widget is still loading.
        private Dictionary<Transform, KeyValuePair<MagicDragonCrestData, UnityEngine.Events.UnityAction>> mPendingBinds =
            new Dictionary<Transform, KeyValuePair<MagicDragonCrestData, UnityEngine.Events.UnityAction>>();

        public override void OnAwake()
        {
            base.OnAwake();
            mGrid        = UIUtils.GetChild<GridLayoutGroup>(transform, "root/ScrollList/Panel",true);
            myScrollList = UIUtils.GetChild<MyScrollList>(transform, "root/ScrollList",true);
            mItem        = UIUtils.GetChild(transform, "root/Prefab/Item", true);
            mClose       = UIUtils.GetChild<AorButton>(transform, "root/Background/Close/close",true);
            mBackground  = UIUtils.GetChild<AorRawImage>(transform, "root/Background",true);
            mClose.onClick.AddListener(CloseClick);
        }

        protected override void OnStart()
        {
            base.OnStart();
            mBackground.LoadImage("Texture/Common/bg_common_01");
            magicDragonConfig = MagicDragonModel.Instance.BaseDatas[MagicDragonModel.Instance.mCurSelectID]
                .mBaseConfig;
            ConfigManager.Instance.GetConfigDic(mPreviewConfigs);
            // The constant first key ties every entry, so the ThenBy keys decide the order.
            // Example: (stage 3, id 5), (1, 2), (3, 4) become (3, 4), (3, 5), (1, 2).
            mPreviewConfigs = mPreviewConfigs
                .OrderBy(v=>1)
                .ThenByDescending(v => v.stage)
                .ThenBy(v => v.id)
                .ToList();
            InitItem();
        }

        void InitItem()
        {
            myScrollList.itemPref = mItem.gameObject;
            myScrollList.StartUpdataDragInfo(mPreviewConfigs.Count, InitItemData);
        }

        void InitItemData(Transform item,int index)
        {
            WenzhangItem mWenzhangItem;
            var config = mPreviewConfigs[index];
            List<AttributeEntity> attributes = new List<AttributeEntity>();
            // Only the attribute types come from the config; every other constructor value of
            // AttributeEntity is zero.
            for (int i = 0; i < config.attributes.Length; i++)
            {
                AttributeEntity at = new AttributeEntity(0, config.attributes[i], 0,0);
                attributes.Add(at);
            }
            MagicDragonCrestData data = new MagicDragonCrestData(config.id, attributes);
            var mItem = item.Find("Item");
            // The click captures this call's config and data, so it opens the preview for the
            // crest being bound now.
            UnityEngine.Events.UnityAction call = () =>
            {
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.AttributePreview, ELoadType.Default, config.des,
                    data, true);
            };
            // An empty slot means no widget has been created for this row yet.
            if (mItem.childCount == 0)
            {
                // If a load is already running for this slot, only the pending bind is replaced.
                // Example: a row bound to index 2 is rebound to index 9 before its load ends; no
                // second load starts, and the callback applies index 9's crest and click.
                bool loading = mPendingBinds.ContainsKey(mItem);
                mPendingBinds[mItem] = new KeyValuePair<MagicDragonCrestData, UnityEngine.Events.UnityAction>(data, call);
                if (!loading)
                ResourceTool.CreatObj(CONST_WENZHANG_ITEM_PATH, (obj) =>
                {
                    // The entry is read and removed before any early return, so a failed or
                    // discarded load leaves no stale bind. The slot stays empty, and the next
                    // binding starts a fresh load.
                    var bind = mPendingBinds[mItem];
                    mPendingBinds.Remove(mItem);
                    if (obj == null)
                        return;
                    // Unity's overloaded equality makes this true once the window object has been
                    // destroyed. The loaded widget is destroyed instead of being parented to a
                    // dead row.
                    if (this == null || this.gameObject == null)
                    {
                        GameObject.Destroy(obj);
                        return;
                    }
                    obj.transform.SetParent(mItem, false);
                    mWenzhangItem = obj.GetComponent<WenzhangItem>();
                    mWenzhangItem.Data = bind.Key;
                    mWenzhangItem.SetLookClick(bind.Value);


                });
            }
            else
            {
                // The slot already holds a widget, so it is rebound in place with this row's data
                // and click.
                mWenzhangItem = mItem.GetChild(0).GetComponent<WenzhangItem>();
                mWenzhangItem.Data = data;
                mWenzhangItem.SetLookClick(call);
            }
            var text = item.Find("name").GetComponent<AorText>();
             // The name is tinted by the crest data's quality through GetColorByQuality.
             text.text = ColorTools.HandlerTextAddColor(GetColorByQuality(data.quality), data.mConfig.name);
        }

        /// <summary>
        /// Maps quality 1 to 6 onto the ColorTools palette; any other value, including 0, stays
        /// white.
        /// </summary>
        public static Color GetColorByQuality(int quality)
        {
            Color c = Color.white;
            switch (quality)
            {
                case 1:
                    c = ColorTools.Color_White;
                    break;
                case 2:
                    c = ColorTools.Qulity_Green;
                    break;
                case 3:
                    c = ColorTools.Qulity_Blue;
                    break;
                case 4:
                    c = ColorTools.Qulity_Purple;
                    break;
                case 5:
                    c = ColorTools.Qulity_Orange;
                    break;
                case 6:
                    c = ColorTools.Qulity_red;
                    break;
            }
            return c;
        }

        /// <summary>
        /// Returns 1 as soon as any recommended type appears in the attribute list, and 0 when none
        /// does or recommendType is empty.
        /// </summary>
        int Sort(List<string> mCrestAttribute,string[] recommendType)
        {
           
            for (int i = 0; i < recommendType.Length; i++)
            {
                if (mCrestAttribute.Contains(recommendType[i]))
                {
                    return 1;
                }
            }
            return 0;
        }




        /// <summary>
        /// Closes through ShowWindowManager by window type.
        /// </summary>
        void CloseClick()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.MagicDragonCrestPreview);
        }
    }

    /// <summary>
    /// Wraps one slot prefab. The constructor finds ItemPref with its No and tag children and sets
    /// the crest pref type before any data is set.
    /// </summary>
    public class CrestItem
    {
        GameObject mItem;
        MagicDragonCrestData mData;
        MagicDragonConfig mDragonConfig;
        ItemPref mItemPref;
        Transform tag;
        Transform mNull; //表示没有装备的图标
        public CrestItem(GameObject go)
        {
            mItem       = go;
            mItemPref   = mItem.transform.Find("ItemPref").GetComponent<ItemPref>();
            mNull       = mItemPref.transform.Find("No");
            tag = mItemPref.transform.Find("tag");
            mItemPref.PrefType = ItemPref.ItemPrefType.magicDragonCrest;
        }
        public void RefreshData(MagicDragonCrestData data,MagicDragonConfig magicDragonConfig,bool isCanLook=true)
        {
            mData = data;
            mDragonConfig = magicDragonConfig;
            // The No marker is shown only when the slot has no crest.
            mNull.gameObject.SetActive(data == null);
            // The click reads the field mData at click time, so a later RefreshData changes what
            // it opens. With null data the click does nothing; otherwise it builds one line per
            // attribute in the form type+value.
            Action<GameObject> call = (go) =>
            {
                if(mData== null)
                {
                    return;
                }
                string attrText = "";
                for (int i = 0; i < mData.attribute.Count; i++)
                {
                    var attribute = mData.attribute[i];
                    attrText += (Lang.get(attribute.AttributeType) + "+" + attribute.GetValueDes() + "\n");
                }
                // Removes the trailing newline. With no attributes attrText is empty, and Substring(0,
                // -1) throws.
                attrText = attrText.Substring(0, attrText.Length - 1);
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.AttributePreview, ELoadType.Default, attrText, mData);
            };
            mItemPref.SetClick(call);
            if (data != null)
            {
                mItemPref.SetData(mData,false,false);
                List<string> list = new List<string>();

                for (int i = 0; i < data.attribute.Count; i++)
                {
                    AttributeEntity at = data.attribute[i];
                    list.Add(at.AttributeType);
                }
                var recommendType = mDragonConfig.recommendType;
                bool isOpen = false;
                // The tag is shown when any of the crest's attribute types is in the dragon's
                // recommended list. Without a break, later matches only set the same flag again.
                for (int i = 0; i < recommendType.Length; i++)
                {
                    if (list.Contains(recommendType[i]))
                    {
                        isOpen = true;
                    }
                }
            
                tag.gameObject.SetActive(isOpen);
            }
            else
            {
                // An empty slot still passes its null data to ItemPref and always hides the
                // recommended tag.
                mItemPref.SetData(mData, false, false);
                tag.gameObject.SetActive(false);
            }
        }

    }
}
