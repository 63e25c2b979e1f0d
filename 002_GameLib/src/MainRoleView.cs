/*
 * Drives the main-screen player panel: a VIP button, a level label, an experience fill bar, a head
 * icon button and an animated fighting-power number. OnAwake looks up every child by path and
 * wires the two buttons, so it must run before OnStart. OnStart loads the icon, fills the labels
 * once and subscribes handlers to the global event hub. Several events feed the same handlers, and
 * OnDestroy removes each subscription that OnStart added.
 */
using HonorFore.App;
using HonorFore.GUI.AorUI;
using HonorFore;
using UnityEngine;
using UnityEngine.UI;
using HonorCore;
using HonorCore.Mathlib;
using HonorCore.Enent;
using System;
using HonorFore.Asset;

namespace GameLib
{
	public class MainRoleView:MonoSwitch
	{
		AorButton vipBtn;
		Text vipTxt;

		Image expBar;
		AorButton iconBtn;
		AorRawImage iconImage;
		Text lvTxt;

        Text m_fightingText;
        UITextAnimation m_fightingUITextAnimation;

		public override void OnAwake()
		{
			base.OnAwake ();

            m_fightingText = transform.Find("Text").GetComponent<Text>();
            // The animation component is added at runtime rather than found on the prefab, and the
            // Init call at the end of this method binds it to this same Text.
            m_fightingUITextAnimation = m_fightingText.gameObject.AddComponent<UITextAnimation>();

			vipBtn= transform.Find("vipBtn").GetComponent<AorButton>();
			vipTxt=vipBtn.transform.Find("Text").GetComponent<Text>();

			expBar= transform.Find("exp").GetComponent<Image>();
			iconBtn= transform.Find("head/btn").GetComponent<AorButton>();
			iconImage= transform.Find("head/icon").GetComponent<AorRawImage>();
			lvTxt = transform.Find("head/lv").GetComponent<Text>();

			vipBtn.onClick.AddListener (OnClickVipBtn);
			iconBtn.onClick.AddListener (OnClickHeadBtn);

            m_fightingUITextAnimation.Init(m_fightingText,-1);
        }
        protected override void OnStart()
        {
            base.OnStart();
            // The panel is filled here once so that it shows current values before any of the
            // events subscribed below fires.
            iconImage.LoadImage(UserIconModel.Inst.GetIcon(PlayerModel.Inst.IconId));
            OnUserUpdate();
            RefreshPowerTxt();
            Main.Inst.GlobalEvent.AddEvent(eName.OnResUpdate, OnUserUpdate);
            Main.Inst.GlobalEvent.AddEvent(eName.OnPlayerInfoInitOver, OnUserUpdate);
            // RoleFightingUpdate is subscribed twice, here and at the end of this method, so one
            // fighting change refreshes both the labels and the power number.
            Main.Inst.GlobalEvent.AddEvent(eName.RoleFightingUpdate, OnUserUpdate);
            Main.Inst.GlobalEvent.AddEvent(eName.OnFormationUpdate, RefreshPowerTxt);

            Main.Inst.GlobalEvent.AddEvent(eName.OnIconUpdate, OnUserIconUpdate);

            Main.Inst.GlobalEvent.AddEvent(eNameUI.RefreshSoliderNum, RefreshPowerTxt);
            Main.Inst.GlobalEvent.AddEvent(eName.RoleFightingUpdate, RefreshPowerTxt);
        }

        /// <summary>不会挂到主窗口上</summary>
        void OnUserUpdate(params object[] args)
		{
            //此方法不会挂到主窗口上,所以窗口关闭后,还会走,要Parent是null再返回
            if (transform.parent == null)
			{
				return;
			}

			vipTxt.text = "VIP" + PlayerModel.Inst.VipLv;
			lvTxt.text =Lang.get("Common_Level_4",PlayerModel.Inst.Lv);

			// The model value is passed straight to Image.fillAmount, whose setter clamps it to
			// the 0 to 1 range.
			expBar.fillAmount=PlayerModel.Inst.GetCurrenBeyondExp;
		}
        void OnUserIconUpdate(params object[] args)
        {
            iconImage.LoadImage(UserIconModel.Inst.GetIcon(PlayerModel.Inst.IconId));
        }
        //获取头像锚定屏幕坐标
        public Vector2 GetRoleHeadScreenAnchorPosition()
        {
            // Projects the head button's world position through the UI camera, giving pixel
            // coordinates from the screen's bottom-left; the depth component is dropped by the
            // conversion to Vector2.
            return AppMain.Instance.GetManager<AorUIManager>().UICamera.WorldToScreenPoint(iconBtn.transform.position);
        }
		void OnClickVipBtn()
		{
            FunctionGuide.Instance.GuideVIP();
		}
		void OnClickHeadBtn()
		{
			ShowWindowManager.Instance.OpenUI(Def.eWindowType.PlayerInfoWindow, ELoadType.Default);
		}
        void RefreshPowerTxt(params object[] arg)
        {
            m_fightingUITextAnimation.SetValue(FormationManager.Instance.GetAllFightingInFormation());
        }
        protected override void OnDestroy()
        {
            if (Main.Inst != null)
            {
                // Fresh EventCallBack wrappers are used for removal; they match the handlers added
                // in OnStart because C# delegates compare equal when their target and method
                // match.
                Main.Inst.GlobalEvent.RemoveEvent(eName.OnResUpdate, new EventCallBack(OnUserUpdate));
                Main.Inst.GlobalEvent.RemoveEvent(eName.OnPlayerInfoInitOver, new EventCallBack(OnUserUpdate));
                Main.Inst.GlobalEvent.RemoveEvent(eName.RoleFightingUpdate, new EventCallBack(OnUserUpdate));

                Main.Inst.GlobalEvent.RemoveEvent(eName.OnIconUpdate, new EventCallBack(OnUserIconUpdate));

                Main.Inst.GlobalEvent.RemoveEvent(eNameUI.RefreshSoliderNum, new EventCallBack(RefreshPowerTxt));
                Main.Inst.GlobalEvent.RemoveEvent(eName.OnFormationUpdate, new EventCallBack(RefreshPowerTxt));
                Main.Inst.GlobalEvent.RemoveEvent(eName.RoleFightingUpdate, new EventCallBack(RefreshPowerTxt));
            }
            base.OnDestroy();
            
        }
	}
}
