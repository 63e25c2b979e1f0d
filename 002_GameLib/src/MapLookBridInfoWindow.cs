/*
 * Confirmation dialog for an action aimed at another player's map tile. OnStart wires the Confirm
 * panel's buttons and calls InitView, which reads StartArgs: slot 0 must be the MapTileRoleData
 * and slot 1 the CallBack to run on confirm. The cost shown on the confirm button comes from the
 * eagle tower config at the player's current eagle tower level. Confirming runs the callback once
 * and closes the window, while the close button only closes it.
 */
using HonorCore;
using HonorCore.Config;
using HonorCore.Misc;
using HonorFore.GUI.AorUI;
using HonorFore.GUI.AorUI.layout;
using UnityEngine;
using UnityEngine.UI;
using HonorFore.App;

namespace GameLib
{
    public class MapLookBridInfoWindow : AorWindowBase
    {
        GameObject m_objConfirm;

        Text m_txtTip;
        //确定按钮
        AorButton m_btnSure;
        AorText m_txtSure;
        //关闭按钮
        AorButton m_btnClose;
        GameObject m_objSureCost;
        AorRawImage m_imgSureCost;
        Text m_txtSureCost;
        Text m_txtSureFree;

        CallBack sureBack;

        protected override void OnStart()
        {
            base.OnStart();
            m_objConfirm = UIUtils.GetChild(gameObject, "Confirm");
            m_txtTip = UIUtils.GetChild<Text>(m_objConfirm, "Lbl_Tip");
            m_btnSure = UIUtils.GetChild<AorButton>(m_objConfirm, "Btn_Sure");
            m_btnSure.onClick.AddListener(OnBtnSureClick);
            m_txtSure = UIUtils.GetChild<AorText>(m_objConfirm, "Btn_Sure/Text");

            m_btnClose = UIUtils.GetChild<AorButton>(m_objConfirm, "btn_close");
            m_btnClose.onClick.AddListener(OnBtnCancelClick);
            m_objSureCost = UIUtils.GetChild(m_objConfirm, "Btn_Sure/Cost");
            m_imgSureCost = UIUtils.GetChild<AorRawImage>(m_objSureCost, "Icon");
            m_txtSureCost = UIUtils.GetChild<Text>(m_objSureCost, "Text");
            m_txtSureFree = UIUtils.GetChild<Text>(m_btnSure.gameObject, "Free");
            InitView();
        }

        public void InitView()
        {
            MapTileRoleData MapTileRoleData = StartArgs[0] as MapTileRoleData;
            sureBack = StartArgs[1] as CallBack;

            string content = Lang.get("Map_Func_Tip2", new object[] { ColorTools.HandlerTextAddColor(ColorTools.Qulity_red, MapTileRoleData.OtherplayerInfo.Nickname)});

            BuildingItemData dataByOrderType = BuildingManager.Inst.GetMatchBuildingModel(BuildingSID.EagleTower);
            // The tower level picks the EagleTowerConfig entry, whose cost[0] is read as the
            // resource type and cost[1] as the amount.
            EagleTowerConfig tConfig = ConfigManager.Instance.GetConfigFromDic<EagleTowerConfig>((long) dataByOrderType.LV);
            ResType type = (ResType)tConfig.cost[0];
            int value = tConfig.cost[1];

            m_txtSure.text = Lang.get("Common_Sure");
            m_txtSure.Spacing = GetSpacingByContent(m_txtSure.text);
            m_txtSureFree.gameObject.SetActive(false);
            m_objSureCost.SetActive(true);

            ItemData data = ItemData.GetNewItemData((long)type);
            m_imgSureCost.LoadImage(data.baseData.icon + "_NoBack");
            m_txtSureCost.text = value.ToString();

            // The amount turns red when the player holds less than it; otherwise the text keeps
            // its existing colour.
            if (((PlayerModel.Inst.GetCoinCount(type) < value)))
            {
                m_txtSureCost.color = Color.red;
            }
            // Places the cost icon to the left of the amount text. With a preferred width of 40, x
            // is 10 - 20 - 22 = -32, so a wider number pushes the icon further left.
            m_imgSureCost.transform.localPosition = new Vector3(10 - (m_txtSureCost.preferredWidth * 0.5f) - 22, m_imgSureCost.transform.localPosition.y, 0f);

            m_txtTip.text = Lang.get("Map_Func_Tip7", new object[] { MapTileRoleData.OtherplayerInfo.Nickname,
                 MapTileRoleData.u,MapTileRoleData.v});

            m_objConfirm.SetActive(true);
        }
        void OnBtnSureClick()
        {
            if (sureBack != null)
            {
                sureBack();
                // The callback is cleared after the call so it cannot run a second time from this
                // window.
                sureBack = null;
            }
            CloseView();
        }

        void OnBtnCancelClick()
        {
            Log.Info("OnBtnCancelClick");
            CloseView();
        }

        int GetSpacingByContent(string content)
        {
            // Labels of at most two characters get a spacing of 40, and longer labels get none.
            if (content.Length <= 2)
            {
                return 40;
            }
            return 0;
        }

        void CloseView()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.MapLookBridInfoWindow);
        }
    }
}
