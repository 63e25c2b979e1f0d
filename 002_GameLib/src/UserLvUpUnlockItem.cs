/*
 * Row that shows one FuncOpenConfig entry: its icon is loaded by showIcon from the new-tag atlas,
 * and its name is shown as text. OnAwake must run before Init, because it finds the Icon and Text
 * children that RefreshInfo fills.
 */
using DG.Tweening;
using HonorCore.Config;
using HonorFore.App;
using HonorFore.Asset;
using UnityEngine;
using GameLib;
using UnityEngine.UI;
using HonorCore.Misc;
using HonorFore.GUI.AorUI.layout;

namespace GameLib
{
    public class UserLvUpUnlockItem : MonoSwitch
    {
        private AorImage mIcon;
        private Text mName;
        private FuncOpenConfig mItemData;

        public override void OnAwake()
        {
            base.OnAwake();
            mIcon = transform.Find("Icon").GetComponent<AorImage>();
            mName = transform.Find("Text").GetComponent<Text>();
        }

        public void Init(FuncOpenConfig _ItemData)
        {
            mItemData = _ItemData;
            RefreshInfo();
        }

        private void RefreshInfo()
        {
            mIcon.LoadImage("Atlas/NewTagIcon/NewTagIconAtlas_RGB", mItemData.showIcon, (image) =>
            {
                // The sprite arrives asynchronously, so the image is resized to the sprite's
                // native size only once it has loaded.
                image.SetNativeSize();
            });
            mName.text = mItemData.name;
        }

        protected override void OnDestroy()
        {

        }
    }
}
