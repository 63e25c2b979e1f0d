/*
 * Wraps a talent popup. The constructor finds the close mask, title, grid and item template under
 * the given object. SetTalent rebuilds the effect list for a dragon config and star count and
 * stores a close callback; closing calls that callback and then hides the object.
 */
using HonorCore.Config;
using HonorCore.Misc;
using HonorFore.Asset;
using HonorFore.GUI;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using HonorFore.App;

namespace GameLib
{
   public class MagicDragonTalent
    {
        public GameObject mObj;
        Transform mGrid;
        Transform mItem;
        AorButton mClose;
        AorText mTittle;
        MagicDragonConfig mBaseConfig;
        RectTransform mRoot;
        CallBack mCloseClick;
        public MagicDragonTalent(GameObject go, MagicDragonConfig config)
        {
            mObj = go;
            mBaseConfig = config;
            mClose = mObj.transform.Find("mask").GetComponent<AorButton>();
            mTittle = mObj.transform.Find("Root/Background/Txt_Title").GetComponent<AorText>();
            mRoot = mObj.transform.Find("Root") as RectTransform;
            mGrid = mObj.transform.Find("Root/ScrollView/grid");
            mItem = mObj.transform.Find("Prefab/Item");      
            mClose.onClick.AddListener(CloseClick);
        }

        /// <summary>
        /// The list is rebuilt before the callback is stored; the callback is used only on close.
        /// </summary>
        public void SetTalent(MagicDragonConfig config, int star, CallBack mClosecall)
        {
            mBaseConfig = config;
            IniTalen( star);
            mCloseClick = mClosecall;
        }

        public void SetPos(Vector3 pos)
        {
         }

        /// <summary>
        /// Clears the previous rows, looks up the talent base config by the dragon config's
        /// talentID and uses its name as the title. It then clones the item template into the grid
        /// once per effect ID.
        /// </summary>
        public void IniTalen(int star)
        {
            UIUtils.ClearChildren(mGrid);
            var baseConfig = ConfigManager.Instance.GetConfigFromDic<MagicDragonTalentBaseConfig>(mBaseConfig.talentID);
            mTittle.text = baseConfig.name;
            for (int i = 0; i < baseConfig.talenEffectIDs.Length; i++)
            {
                var eff= ConfigManager.Instance.GetConfigFromDic<MagicDragonTalentEffectConfig>(baseConfig.talenEffectIDs[i]);
                var go =UIUtils.AddChild(mItem.gameObject, mGrid);
                InitEffectItem(go.transform,eff, star);
            }
        }

        void InitEffectItem(Transform eff, MagicDragonTalentEffectConfig effectConfig,int star)
        {
           AorRawImage img = eff.Find("Icon").GetComponent<AorRawImage>();
            img.LoadImage(effectConfig.icon);
            AorText tex = eff.Find("Icon/Text").GetComponent<AorText>();
            tex.text = effectConfig.effectDes;
            var lockIcon = eff.Find("Icon/lock");
            // The lock shows while star < openStar: with openStar 3, a star count of 2 shows the
            // lock and 3 hides it.
            lockIcon.gameObject.SetActive(star< effectConfig.openStar);
            var starRoot = eff.Find("Icon/Star");
            // The first openStar star children are lit and the rest hidden, so openStar 3 lights
            // three; an openStar above the child count lights them all.
            for (int j = 0; j < starRoot.childCount; j++)
            {
                starRoot.GetChild(j).gameObject.SetActive(j < effectConfig.openStar);
            }
        }
        void CloseClick()
        {
            if(mCloseClick != null)
            {
                mCloseClick();
            }
            mObj.SetActive(false);
        }
    }
}
