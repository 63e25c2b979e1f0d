/*
 * Drives the floating label of one detail-map node. OnAwake caches the Name, level and Icon
 * children, and then one of the Init overloads fills the node as a town name plate, a tag icon or
 * a resource-level badge. Town plates read the shared MapTownModel entry for the town id, while
 * tag and resource badges reuse the same Icon image. SetTownLv and SetFightEffect adjust an item
 * that is already set up. OnAwake must run before any Init or setter call, because they all use
 * the cached children.
 */
namespace GameLib
{
    using HonorFore.GUI.AorUI.layout;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;
    using HonorFore.GUI.AorUI;
    using HonorFore.App;

    /// <summary>
    /// 详细图地图地块名字节点.
    /// </summary>
    class DetailMapFloatItem : MonoSwitch
    {
        Text mNameText;
        CanvasGroup mNameCanvasGroup;

        AorImage mLvIconImg;
        public AorImage mIcon;
        public AorRawImage _di;
        public AorRawImage _bianwen;
        public AorRawImage _shouwen;
        public AorRawImage _frame;

        GameObject mEffectItem;

        public Text mLVtext;
        Text resText;

        public CanvasGroup NameCanvasGroup
        {
            get
            {
                return mNameCanvasGroup;
            }
        }

        private Transform mTran;
        public override void OnAwake()
        {
            base.OnAwake();

            mTran = this.transform;
            mNameCanvasGroup = UIUtils.GetChild<CanvasGroup>(mTran, "Name");
            mNameText = UIUtils.GetChild<Text>(mTran, "Name/Writing");
            // The level icon and level text are looked up under the name text's transform, so the
            // Name/Writing child has to be found first.
            mLvIconImg = UIUtils.GetChild<AorImage>(mNameText.transform, "Lv/Icon");
            mLVtext = UIUtils.GetChild<Text>(mNameText.transform, "Lv/Text");
            mIcon = UIUtils.GetChild<AorImage>(mTran, "Icon");
            resText = UIUtils.GetChild<AorText>(mIcon.transform, "ResDesc");
            mEffectItem = mTran.Find("Effect").gameObject;
        }

        public void Init(MapAreaTownConfig config)
        {

            MiniMapTownData mapdata = null;
            // The town state used below (occupied, ours, society name) comes from the shared town
            // model, keyed by the config id.
            MapTownModel.Instance.TownDataS.TryGetValue(config.id, out mapdata);

            mNameCanvasGroup.gameObject.SetActive(true);
            Color32 sprColor = Color.white;

            // Occupied towns get a blue level bar when they are ours and a red one otherwise, and
            // their name goes through the Common_Replace_1 text with the society name. Free towns
            // get a yellow bar and the bare config name.
            if (mapdata.IsOccupy)
            {
                if (mapdata.IsOurTown)
                {
                    mLvIconImg.LoadImage("Atlas/MapTownView/RGB/MapTownViewAtlas_RGB", "bar blue_city-level");
                }
                else
                {
                    mLvIconImg.LoadImage("Atlas/MapTownView/RGB/MapTownViewAtlas_RGB", "bar red_city level");
                }
                mNameText.text = Lang.get("Common_Replace_1", mapdata.SociatyName, config.name);
            }
            else
            {
                mLvIconImg.LoadImage("Atlas/MapTownView/RGB/MapTownViewAtlas_RGB", "bar yellow_city-level");
                mNameText.text = config.name;
            }

            mNameText.color = sprColor;
            UIUtils.SetCanvasRaycastParentGroups(mTran, false);
        }

        public void SetTownLv(int lv)
        {
            mLVtext.text = lv + "";
            UIUtils.SetCanvasRaycastParentGroups(mTran, false);
        }

        public void Init(MapTagIconConfig config)
        {
            // Native size and raycastTarget are set in the load callback, once the sprite is in
            // place. The resource caption is hidden so that a tag does not show a leftover level
            // text.
            mIcon.LoadImage(config.atlasName, config.spriteName, (AorImage image) =>
            {
                mIcon.SetNativeSize();
                mIcon.raycastTarget = false;
            }, config.materialName);
            resText.gameObject.SetActive(false);
            mIcon.gameObject.SetActive(true);
            UIUtils.SetCanvasRaycastParentGroups(mTran, false);
        }

        public void InitResIcon(int resLv)
        {
            mIcon.LoadImage("Atlas/DetailMiniMapWindow/RGB/DetailMiniMapPng_RGB", "bar_resources bg", (AorImage texture) =>
            {
                texture.SetNativeSize();
            }, "Atlas/DetailMiniMapWindow/RGB/DetailMiniMapMat");
            // The resource level fills the DetailMapWindow_Desc4 text that sits under the icon.
            resText.text = Lang.get("DetailMapWindow_Desc4", resLv);
            resText.gameObject.SetActive(true);
            mIcon.gameObject.SetActive(true);
        }

        public void SetFightEffect(bool _state)
        {
            mEffectItem.gameObject.SetActive(_state);
        }
    }
}
