/*
 * Shows a popup that describes a crest's attributes. On start it reads its open arguments from
 * ShowWindowManager: a content string, a MagicDragonCrestData and an optional flag for the tips
 * node. It then loads the item prefab asynchronously and fills the name, type, description and
 * item only after that prefab has arrived and been parented under the item root. Clicking the mask
 * closes the window through the same manager.
 */
using HonorFore.App;
using HonorFore.Asset;
using HonorFore.GUI.AorUI.layout;
using UnityEngine;
using UnityEngine.UI;

namespace GameLib
{
    /// <summary>
    /// 属性提示界面
    /// </summary>
    public class AttributePreview : AorWindowBase
    {
        public const string CONST_WENZHANG_ITEM_PATH = "TSUprefabs/MagicDragonInfoShowWindow/wenzhangItem";
        private AorButton mClose;
        private AorText mText;
        private AorText mTypeText;
        private Transform mTips;
        private Transform mItemRoot;
        private AorText mName;
        private WenzhangItem mWenzhangItem;

        public override void OnAwake()
        {
            base.OnAwake();
            mClose = UIUtils.GetChild<AorButton>(transform, "mask", true);
            mText = UIUtils.GetChild<AorText>(transform, "Background/Des", true);
            mTips = transform.Find("Background/Tips");
            mItemRoot = UIUtils.GetChild(transform, "Item", true);
            mName = UIUtils.GetChild<AorText>(transform, "name", true);
            mTypeText = UIUtils.GetChild<AorText>(transform, "Tips", true);
            mClose.onClick.AddListener(CloseClick);
        }

        protected override void OnStart()
        {
            base.OnStart();
            var passData = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.AttributePreview);
            string content = passData[0].ToString();
            MagicDragonCrestData config = (MagicDragonCrestData)passData[1];
            bool isShowTips = false;
            // The third argument is optional, so the tips node stays hidden when only two
            // arguments are passed.
            if (passData.Length > 2)
            {
                isShowTips =(bool)passData[2];
            }
            mTips.gameObject.SetActive(isShowTips);
            ResourceTool.CreatObj(CONST_WENZHANG_ITEM_PATH, (obj) =>
            {
                if(obj == null)
                {
                    return;
                }
                // Unity's overloaded equality treats a destroyed window as null. If the window
                // closed while the prefab was loading, the new object is destroyed here instead of
                // being left without a parent.
                if (this == null || gameObject ==null)
                {
                    GameObject.Destroy(obj);
                    return;
                }
                obj.transform.SetParent(mItemRoot, false);
                mWenzhangItem = obj.GetComponent<WenzhangItem>();
                // InitTips runs only here because it needs mWenzhangItem, which is assigned just
                // above once the prefab exists.
                InitTips(content, config);
            });
        }

        void InitTips(string content ,MagicDragonCrestData config)
        {
            mName.text = ColorTools.HandlerTextAddColor(config.GetQualityBgName() ,config.mConfig.name);
            mTypeText.text = config.mConfig.typeDes;
            mWenzhangItem.Data = config;
            mText.text = content;
        }

        void CloseClick()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.AttributePreview);
        }
    }
}
