/*
 * Shows the level-up cost of one hero palace, or its max-level summary, and performs the upgrade.
 * OnStart takes the palace data from StartArgs[0], and InitView fills either the cost grid or the
 * max panel. While filling the grid it caches the cost config that UpLevelClick checks against the
 * bag. When every cost entry is covered, the upgrade request is sent, and its callback raises the
 * level locally, updates the model, redraws, plays the effect and raises HeroPalaceUpLevel, which
 * the palace info window handles by redrawing.
 */
using HonorFore.GUI.AorUI.layout;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DG.Tweening.Core;
using HonorFore.Asset;
using HonorCore.Enent;
using HonorCore.Net;
using HonorCore.Misc;
using HonorFore.App;
namespace GameLib
{
    public class HeroPalaceUpLevelWindow : AorWindowBase
    {
        Transform mContent;
        AorButton mClose;
        HeroPalaceData mPalaceData;
        Transform mItemRoot;
        Transform mItem;

        Transform mInfoRoot;
        Transform mMaxRoot;

        AorText mInfo1_Text2;
        AorText mInfo2_Text1;
        AorText mInfo2_Text2;

        AorText mMax_Text1;
        AorText mMax_Text1_Value;
        AorText mMax_Text2;
        AorText mMax_Text2_Value;

        AorButton mUpBtn;
        Transform mPalaceRoot;
        private HeroPalaceUpLevelCostConfig mCurCostConfig;
        AorRawImage mIcon;
        Transform mEffect;
        GameObject mEffectObj;
        public override void OnAwake()
        {
            base.OnAwake();
            mContent = transform.Find("Content");
            mClose = mContent.GetChild<AorButton>("closeBtn");
            mPalaceRoot = mContent.GetChild("palaceRoot");
            mIcon = mContent.GetChild<AorRawImage>("palaceRoot/Icon");
            mEffect = mContent.GetChild("palaceRoot/Effect");

            mInfoRoot = mContent.GetChild("Root/Info");
            mMaxRoot = mContent.GetChild("Root/Max");

            mItemRoot = mContent.GetChild ("Root/Info/ItemGrid");
            mItem = mContent.GetChild("prefab/CommonItem");
            
      
            mInfo1_Text2 = mContent.GetChild <AorText>( "Root/Info/info1/text2");
            mInfo2_Text1 = mContent.GetChild <AorText>( "Root/Info/info2/text1");
            mInfo2_Text2 = mContent.GetChild <AorText>( "Root/Info/info2/text2");

            mMax_Text1 = mContent.GetChild<AorText>("Root/Max/info/text1");
            mMax_Text2 = mContent.GetChild<AorText>("Root/Max/info/text2");

            mUpBtn = mContent.GetChild<AorButton>("Root/Info/Btn");
           
        }
        protected override void OnStart()
        {
            base.OnStart();

            mPalaceData = (HeroPalaceData)StartArgs[0];
            mClose.onClick.AddListener(CloseClick);
            mUpBtn.onClick.AddListener(UpLevelClick);
            InitView();
        }

        /// <summary>
        /// Below max level it shows the current coloured level, the current bonus and the next
        /// level's bonus with a "%" suffix. The cost grid is cleared and rebuilt on every call, so
        /// a redraw after an upgrade shows only the new level's costs.
        /// </summary>
        private void InitView()
        {
             

            mIcon.LoadImage(mPalaceData.mBaseConfig.ModelPath, (AorRawImage img) => {
                img.SetNativeSize();
            });
            var type = mPalaceData.mBaseConfig.type;
            if (!mPalaceData.isMaxLevel)
            {
                mMaxRoot.gameObject.SetActive(false);
                mInfoRoot.gameObject.SetActive(true);

                mInfo1_Text2.text = StringToColor(type, mPalaceData.Level);
                mInfo2_Text1.text = Lang.get("HeroPalaceTips13", mPalaceData.AddSorce(mPalaceData.Level));
                mInfo2_Text2.text = "+" + mPalaceData.AddSorce(mPalaceData.Level + 1) + "%";

                UIUtils.ClearChildren(mItemRoot);
                mCurCostConfig =  mPalaceData.GetCostConfig(mPalaceData.Level);

                // Each cost entry is [item sid, required count]; the grid shows the count held
                // over the count required, such as "3/5".
                foreach (var costIems in mCurCostConfig.cost)
                {
                    var obj = UIUtils.AddChild(mItem.gameObject, mItemRoot, true);
                    ItemPref pref = obj.GetComponent<ItemPref>();
                    ItemData item = BagManager.Inst.GetItemDataBySid(costIems[0]);
                    pref.SetData(item, true, false);

                    string countStr = item.count + "/" + costIems[1];
                    pref.SetCount(countStr,TextAnchor.MiddleCenter);
                    pref.ShowName(false);
                }
               
            }
            else
            {
                // The max panel leaves mCurCostConfig unchanged; UpLevelClick returns before
                // reading it when the palace is at max level.
                mMaxRoot.gameObject.SetActive(true);
                mInfoRoot.gameObject.SetActive(false);
                mMax_Text1.text = StringToColor(type, mPalaceData.Level);
                mMax_Text2.text = Lang.get("HeroPalaceTips13", mPalaceData.AddSorce(mPalaceData.Level));
               
            }
        }

        /// <summary>
        /// Appends "+n" to the palace type when the level maps to a positive suffix and colours the
        /// text with the level's quality colour, the same label format the info window builds.
        /// </summary>
        private string StringToColor(string palace, int lv)
        {
            var type = palace;
            var levelnum = GameUtils.GetColorByQualityToNum(lv);
            if (levelnum > 0) {
                type = type + "+" + levelnum;
            }
            return ColorTools.HandlerTextAddColor(GameUtils.GetColorByQuality2(lv), type);
        }

        private void CloseClick()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.HeroPalaceUpLevelWindow);
        }

        #region 升级
        /// <summary>
        /// The first call loads the effect asynchronously and parents it under mEffect; later calls
        /// switch it off and on again to replay it.
        /// </summary>
        private void PlayEffect() {
            if (mEffectObj == null) {
                ResourceTool.CreatObj("Effect/uiEffect/UI_yingxiongdiantang_effect/ui_diantangshengji_effect", (GameObject obj) => {
                    mEffectObj = obj;
                    obj.transform.SetParent(mEffect, false);
                });
            } else {
                mEffectObj.SetActive(false);
                mEffectObj.SetActive(true);
            }
        }
        /// <summary>
        /// isEnough ends true only if every entry's held count reaches its requirement. The loop
        /// stops at the first shortfall, and an empty cost list leaves isEnough false, so the
        /// shortage tip is shown.
        /// </summary>
        void UpLevelClick() {
            if (mPalaceData.isMaxLevel) {
                return;
            }
            //材料检查
            var cost = mCurCostConfig.cost;
            var isEnough = false;
            for (int i = 0; i < cost.Length; i++) {
                var costItem = cost[i];
                var item = BagManager.Inst.GetItemDataBySid(costItem[0]);
                if (item.count >= costItem[1]) {
                    isEnough = true;
                } else {
                    isEnough = false;
                    break;
                }
            }
            if (!isEnough) {
                PopViewManager.Instance.ShowFloatView(Lang.get("HeroPalaceTips16"), 0.5f);
                return;
            }

            // The level is raised locally only inside the request callback; InitView then reads
            // the cost config for the new level.
            GameNetBase.getNet<HeroPalaceNet>().HeroPalaceUpLv((int)mPalaceData.mBaseConfig.id, new CallBack(() => {
                PlayEffect();
                mPalaceData.Level++;
                HeroPalaceModel.Instance.UpdataPalaceLevel(mPalaceData.mBaseConfig.id, mPalaceData.Level);
                InitView();
                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.HeroPalaceUpLevel);
                GameAudioManager.Inst.PlayAudioByID(100039, false, null);
            }));
           
        }
        #endregion
    }
}
