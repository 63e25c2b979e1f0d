/*
 * Fills one VIP level card. OnAwake caches the child widgets, then InitData styles and fills them
 * from a VipConfig, comparing it with the player's current VIP level. Levels at or below the
 * player's level render in white and orange with the line_01 and bar_title_011 images. Higher
 * levels render gray with the _02 and _012 images. Description rows are resolved through Lang;
 * rows whose ID the player's current level lacks are tinted green and moved to the front of the
 * text.
 */
using HonorCore.Config;
using System;
using System.Collections.Generic;
using HonorFore.Asset;
using HonorFore.GUI.AorUI;
using UnityEngine;
using UnityEngine.UI;
using HonorFore.App;

namespace GameLib
{
    /// <summary>
    /// VIP每一项的控制
    /// </summary>
    public class VIPItem : HonorFore.App.MonoSwitch
    {
        AorText mVIP;
        AorText mTips;
        AorImage mLine;
        AorText mContent;
        AorImage mTittleBG;
        Transform mDesRoot;

        /// <summary>
        /// Gray marks any text for levels above the player's VIP level, while Orange colors the tip
        /// text of levels already reached.
        /// </summary>
        UnityEngine.Color gray = new UnityEngine.Color(185f / 255f, 189f / 255f, 226f / 255f);
        UnityEngine.Color Orange = new UnityEngine.Color(240f / 255f, 123f / 255f, 52f / 255f);
        public override void OnAwake()
        {
            base.OnAwake();
            // Child paths are fixed to the VIPItem prefab layout, and OnAwake must run before
            // InitData, which uses all six references.
            mTittleBG = UIUtils.GetChild<AorImage>(transform, "tittle", true);
            mVIP = UIUtils.GetChild<AorText>(transform, "tittle/Text", true);
            mTips = UIUtils.GetChild<AorText>(transform, "Tips", true);
            mLine = UIUtils.GetChild<AorImage>(transform, "line", true);
            mContent = UIUtils.GetChild<AorText>(transform, "ScrollList/Viewport/Content/Des", true);
            // mDesRoot is the scroll content that InitData moves back to the origin for each level
            // shown.
            mDesRoot = UIUtils.GetChild(transform, "ScrollList/Viewport/Content", true).transform;
        }

        protected override void OnStart()
        {
            base.OnStart();
        }
        /// <summary>
        /// 初始化VIP信息
        /// </summary>
        public void InitData(VipConfig config)
        {
            // Collects the description IDs the player's current level already has, so rows that
            // are new relative to it can be highlighted below.
            List<int> ShowFrontDescSID = new List<int>();

            VipConfig cacheConfig = VIPModel.Inst.GetBaseConfigBy(PlayerModel.Inst.VipLv);
            string[][] CacheVIPDes = cacheConfig.VIPDes;
            string[][] VIPDes = config.VIPDes;
            for (int i = 0; i < CacheVIPDes.Length; i++)
            {
                string[] desStr = CacheVIPDes[i];
                // Column 0 of each description row is parsed as its numeric ID and column 1 holds
                // the displayed value.
                int desSID = StringUtils.ToInt(desStr[0]);
                ShowFrontDescSID.Add(desSID);
            }
            if (config == null)
            {
                this.gameObject.SetActive(false);
            }
            else
            {
                this.gameObject.SetActive(true);
            }
            // Resetting the content position scrolls the description list back to its start
            // whenever another level is loaded.
            mDesRoot.localPosition = Vector3.zero;

            mVIP.text = Lang.get("Vip_Lv", config.id);

            mVIP.color = config.id <= PlayerModel.Inst.VipLv ? Color.white : gray;

            // Example with the player at VIP 3: config 3 gets Vip_Tip17, config 5 gets Vip_Tip18,
            // and config 2 gets an empty tip.
            if (config.id == PlayerModel.Inst.VipLv)
            {
                mTips.text = Lang.get("Vip_Tip17");
            }
            else if (config.id > PlayerModel.Inst.VipLv)
            {
                mTips.text = Lang.get("Vip_Tip18");
            }
            else
            {
                mTips.text = "";
            }
            mTips.color = config.id <= PlayerModel.Inst.VipLv ? Orange : gray;

            string LineIconName = config.id <= PlayerModel.Inst.VipLv ? "line_01" : "line_02";

            string TittleIconName = config.id <= PlayerModel.Inst.VipLv ? "bar_title_011" : "bar_title_012";

            mLine.LoadImage("Atlas/VIPAtlas/RGB/VipAtlas_RGB", LineIconName);//图标显示

            mTittleBG.LoadImage("Atlas/VIPAtlas/RGB/VipAtlas_RGB", TittleIconName);//图标显示

            string vipDes = "";

            for (int i = 0; i < VIPDes.Length; i++)
            {
                string[] desStr = VIPDes[i];
                int desSID = StringUtils.ToInt(desStr[0]);
                // The row value is first wrapped in the green color template, then inserted into
                // the per-ID text VIP_Desc_Tips followed by the ID.
                var color = Lang.get("SociatyColor_Green", desStr[1]);
                string desString = Lang.get("VIP_Desc_Tips" + desSID, color);
                // IDs missing from the player's level are wrapped green and prepended, each
                // landing before the previous one; with new IDs A then B the text reads B, A, then
                // the shared rows in config order.
                if (!ShowFrontDescSID.Contains(desSID))
                {
                    desString = Lang.get("SociatyColor_Green", desString);
                    vipDes = desString + vipDes;
                }
                else
                {
                    vipDes = vipDes + desString;
                }
            }
            // The VIP_Desc_Tips0 header is added last so it stays ahead of every prepended row.
            vipDes = Lang.get("VIP_Desc_Tips0") + vipDes;
            mContent.text = vipDes;

            mContent.color = config.id <= PlayerModel.Inst.VipLv ? Color.white : gray;
        }
    }
}
