/*
 * A window showing the guild's stage icon, its level, and owned-city counts for four city types,
 * with stage cards laid out below. InitInfo runs once in OnStart and again whenever
 * SociatyStageChange fires. It rebuilds everything from SociatySystemModel. It then picks one of
 * two layouts: panel, which holds one card or two joined by an arrow, or panel1, which holds three
 * cards. Each card is a SociatyUpStageItem prefab. It is loaded asynchronously and initialised in
 * the load callback with the stage config and the up/down flags.
 */
using GameLib;
using DG.Tweening;
using HonorCore;
using HonorCore.Time;
using HonorCore.Net;
using HonorCore.Config;
using HonorCore.Misc;
using HonorFore.Asset;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using HonorFore.GUI.AorUI.layout;
using HonorFore.App;

namespace GameLib
{
    public class SociatyUpStageWindow : AorWindowBase
    {
        Transform mContent;
        AorButton mClose;
        AorImage mMySociatyIcon;
        AorText mMySoicatyLv;
        Transform mOuccpyCityRoot;
        Transform mOuccpyCityItem;
        Transform mStageItem;
        Transform panel;
        Transform panel1;
        Transform mItemRoot1;
        Transform mPanel1Arrow;
        Transform mItemRoot2;
        AorRawImage mBG;
        Transform mP1ItemRoot0;
        Transform mP1ItemRoot1;
        Transform mP1ItemRoot2;
        /// <summary>
        /// City type IDs, shown in this order, one grid item per entry.
        /// </summary>
        int[] cityType = new int[] { 252, 253, 251, 254 };

        public override void OnAwake()
        {
            base.OnAwake();
            mContent = transform.Find("Window");
            mBG = UIUtils.GetChild<AorRawImage>(mContent, "Background");
            mClose = UIUtils.GetChild<AorButton>(mContent, "Background/closeBtn/close");
            mMySociatyIcon = UIUtils.GetChild<AorImage>(mContent, "citys/mySociatyIcon");
            mMySoicatyLv = UIUtils.GetChild<AorText>(mContent, "citys/mySociatyIcon/info");
            mOuccpyCityRoot = UIUtils.GetChild(mContent, "citys/grid");
            mOuccpyCityItem = UIUtils.GetChild(mContent, "Pre/CityItem");
            mStageItem = UIUtils.GetChild(mContent, "PreItem");
            panel = UIUtils.GetChild(mContent, "panel");
            panel1 = UIUtils.GetChild(mContent, "panel1");
            mItemRoot1 = UIUtils.GetChild(mContent, "panel/item1");
            mPanel1Arrow = UIUtils.GetChild(mContent, "panel/arrow");
            mItemRoot2 = UIUtils.GetChild(mContent, "panel/item2");
            mP1ItemRoot0 = UIUtils.GetChild(mContent, "panel1/item0");
            mP1ItemRoot1 = UIUtils.GetChild(mContent, "panel1/item1");
            mP1ItemRoot2 = UIUtils.GetChild(mContent, "panel1/item2");
            mClose.onClick.AddListener(CloseClick);
        }

        protected override void OnStart()
        {
            base.OnStart();
            mBG.LoadImage("Texture/Common/bg_common_01");
            InitInfo();
            Main.Inst.GlobalEvent.AddEvent(GameLib.eName.SociatyStageChange, SociatyStageChange);
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
            Main.Inst.GlobalEvent.RemoveEvent(GameLib.eName.SociatyStageChange);
        }

        void SociatyStageChange(params object[] args)
        {
            InitInfo();
        }
        void CloseClick()
        {
            Close(null);
        }
        void InitInfo()
        {
            mMySociatyIcon.LoadImage("Atlas/SociatySystemAtlas/RGB/SociatySystemAtlas_RGB", "icon_Stage" + SociatySystemModel.Inst.MySociatyData.CurSociatyStage);
            mMySoicatyLv.text = Lang.get("Common_Level_4", SociatySystemModel.Inst.MySociatyData.Level);
            // The grid is cleared first so repeated calls from the stage-change event do not stack
            // duplicate city items.
            UIUtils.ClearChildren(mOuccpyCityRoot);
            for (int i = 0; i < cityType.Length; i++)
            {
                GameObject mCItyItemObj = UIUtils.AddChild(mOuccpyCityItem.gameObject, mOuccpyCityRoot);
                AorImage mCityIcon = UIUtils.GetChild<AorImage>(mCItyItemObj.transform, "CityIcon");
                AorText mCItyInfo = UIUtils.GetChild<AorText>(mCItyItemObj.transform, "CityIcon/Text");
                mCityIcon.LoadImage("Atlas/SociatySystemAtlas/RGB/SociatySystemAtlas_RGB", "icon_city_" + cityType[i]);
                mCItyInfo.text = SociatySystemModel.Inst.MySociatyData.GetCityListByType(cityType[i]).Count.ToString();
            }

            // Layout cases: at max stage with a down-stage countdown, the previous stage is shown
            // as a down card next to the current stage. At max with no countdown, only the current
            // card is shown. Below max with a countdown and a stage other than 1, panel1 shows
            // previous (down), current and next (up). Otherwise the current stage and next (up)
            // are shown. Example: stage 3 of 5 with downStageTime 100 gives panel1 with stages 2,
            // 3 and 4.
            if (SociatySystemModel.Inst.MySociatyData.CurSociatyStage >= SociatySystemModel.Inst.MySociatyData.Sociaty_MaxStage)
            {
                panel.gameObject.SetActive(true);
                panel1.gameObject.SetActive(false);
                if (SociatySystemModel.Inst.MySociatyData.downStageTime > 0)
                {
                    mPanel1Arrow.gameObject.SetActive(true);
                    mItemRoot2.gameObject.SetActive(true);
                    InitSociatyUpStageItem(mItemRoot1, SociatySystemModel.Inst.MySociatyData.CurSociatyStage - 1 , false, true);
                    InitSociatyUpStageItem(mItemRoot2, SociatySystemModel.Inst.MySociatyData.CurSociatyStage,false,false);
                }else
                {
                    mPanel1Arrow.gameObject.SetActive(false);
                    mItemRoot2.gameObject.SetActive(false);
                    InitSociatyUpStageItem(mItemRoot1, SociatySystemModel.Inst.MySociatyData.CurSociatyStage,false,false);
                }
            }
            else
            {
                // The stage-1 exclusion keeps a countdown at stage 1 from requesting stage 0, so
                // that case falls through to the two-card layout.
                if(SociatySystemModel.Inst.MySociatyData.downStageTime > 0 && SociatySystemModel.Inst.MySociatyData.CurSociatyStage != 1)
                {
                    panel.gameObject.SetActive(false);
                    panel1.gameObject.SetActive(true);
                    InitSociatyUpStageItem(mP1ItemRoot0, SociatySystemModel.Inst.MySociatyData.CurSociatyStage - 1, false, true);
                    InitSociatyUpStageItem(mP1ItemRoot1, SociatySystemModel.Inst.MySociatyData.CurSociatyStage, false, false);
                    InitSociatyUpStageItem(mP1ItemRoot2, SociatySystemModel.Inst.MySociatyData.CurSociatyStage + 1, true, false);
                }
                else
                {
                    panel.gameObject.SetActive(true);
                    panel1.gameObject.SetActive(false);
                    mPanel1Arrow.gameObject.SetActive(true);
                    mItemRoot2.gameObject.SetActive(true);
                    InitSociatyUpStageItem(mItemRoot1, SociatySystemModel.Inst.MySociatyData.CurSociatyStage, false, false);
                    InitSociatyUpStageItem(mItemRoot2, SociatySystemModel.Inst.MySociatyData.CurSociatyStage + 1, true, false);

                }
            }
        }

        void InitSociatyUpStageItem(Transform root,int SociatyStage,bool isUpStage = false,bool isDownStage = false)
        {
            // The old card is removed before the new one loads, so the slot stays empty until the
            // asynchronous callback runs. The stage config is looked up inside that callback, when
            // the load finishes.
            UIUtils.ClearChildren(root);
            ResourceTool.CreatObj("TSUprefabs/SociatySystemView/Item/SociatyUpStageItem", delegate (GameObject view)
            {
                view.transform.SetParent(root, false);
                SociatyUpStageItem mUpStageItem = view.GetComponent<SociatyUpStageItem>();
                SociatySystemStageConfig config = SociatySystemModel.Inst.MySociatyData.GetSociatySystemStageConfig(SociatyStage);
                mUpStageItem.InitData(config, isUpStage,isDownStage);
            });
        }
    }
}
