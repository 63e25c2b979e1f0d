/*
 * Unity components and account UI classes for the game library. One camera component scales its
 * field of view from the screen shape. Two particle components rescale each child particle's start
 * size from the cached original size, and one component keeps an object at a fixed distance from
 * its parent toward the main camera. Another fades particle tint to transparent with DOTween. The
 * account part uses a platform window, whose static View points at the live window, to drive the
 * items it fills: each item reads the window's mode when refreshed. It also has a lazily created
 * model that holds the join-sociaty award state and raises red-point events.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using HonorCore.Enent;
using DG.Tweening;
using HonorFore.App;

#region NormalDef
namespace GameLib
{
	/// <summary>
	/// 舞台和摄像头根据分辨率自适应
	/// </summary>
	public class CameraResolutionAdjust : MonoBehaviour
	{
		/// <summary>
		/// The field of view is widened when the screen is taller than the design ratio. For
		/// example, with a 1280x720 design on a 1024x768 screen, 0.75 &gt; 0.5625, so height =
		/// 1280/1024*768 = 960, ratio = 960/720 = 1.333, and the field of view grows by a third. On
		/// a 1920x1080 screen the ratios are equal, so the ratio is 1 and nothing changes.
		/// </summary>
		void Start ()
		{
			var manager = Main.Inst.GetManager<HonorFore.GUI.AorUI.AorUIManager>();
			float designWidth = manager.StageSize.x;
			float designHeight = manager.StageSize.y;
			
			float deviceHeight = Screen.height/(float)Screen.width;
			
			float designRatio = designHeight/designWidth;
			float height;
			//是否以宽为准
			if( deviceHeight > designRatio ){
				height = designWidth/Screen.width*Screen.height;
			} else {
				height = designHeight;
			}
			
			Camera camera = GetComponent<Camera>();
			float ratio = height/designHeight;
			// This multiplies the current value, so it must run only once per camera. A second run
			// would compound the change.
			camera.fieldOfView *= ratio;
		}
	}
}
#endregion

#region EffectExtends
namespace GameLib
{
	public class EffectFadeOut:HonorFore.App.MonoSwitch
	{
		public bool IsFadeOut;
		/// <summary>
		/// Each child particle's _TintColor is tweened over one second from its current color to
		/// the particle's start color with alpha 0. When each tween completes, the original tint is
		/// put back and a shared counter goes up. onFinish fires when the counter reaches the
		/// particle count, so with no child particle systems it never fires.
		/// </summary>
		public void PlayFadeOut(Action onFinish)
		{
			var ps = gameObject.GetComponentsInChildren<ParticleSystem>();
			
			int count = 0;
			for(int i = 0; i < ps.Length; i++)
			{
				var mat = ps[i].GetComponent<Renderer>().material;
				var color = mat.GetColor("_TintColor");
				var targetColor = new Color(ps[i].startColor.r, ps[i].startColor.g, ps[i].startColor.b, 0);
				DOTween.To(()=> color, Targetcolor => mat.SetColor("_TintColor", Targetcolor)
				           , targetColor, 1f).OnComplete(()=>{
					++count;
					mat.SetColor("_TintColor", color);
					if(count == ps.Length && onFinish != null)
						onFinish.Invoke ();
				});
			}
		}
		/// <summary>
		/// Setting IsFadeOut, for example from the inspector, triggers one fade with no callback on
		/// the next update. The flag is cleared first so the fade starts only once.
		/// </summary>
		protected override void OnUpdate ()
		{
			base.OnUpdate ();
			if(IsFadeOut)
			{
				IsFadeOut = false;
				PlayFadeOut (null);
			}
		}
	}
}
#endregion

#region ScaleAdjust
namespace GameLib
{
	public class OffsetTowardMainCamera : HonorFore.App.MonoSwitch
	{
		public float Distance;
		Camera cam;
		/// <summary>
		/// Places the object Distance units from its parent along the line toward the main camera.
		/// A negative Distance moves it away from the camera. Every manager and camera reference is
		/// checked first, so cam stays null until all of them exist.
		/// </summary>
		public override void OnAwake ()
		{
			if(HonorFore.App.AppMain.Instance != null
			   && HonorFore.App.AppMain.Instance.GetManager<HonorFore.Graphics.GraphicsManager>() != null
			   && HonorFore.App.AppMain.Instance.GetManager<HonorFore.Graphics.GraphicsManager>().mainCamera != null)
			{
				cam = HonorFore.App.AppMain.Instance.GetManager<HonorFore.Graphics.GraphicsManager>().mainCamera.GetComponent<Camera>();
				if(transform.parent != null)
				{
					// The direction is normalized first so that the result is exactly Distance
					// from the parent, whatever the camera distance is.
					var dir = (cam.transform.position - transform.parent.position).normalized * Distance;
					transform.position = transform.parent.position + dir;
				}
			}
		}
		protected override void OnUpdate ()
		{
			// cam is looked up again until the graphics manager and main camera exist; the offset
			// is skipped while it is null.
			if(cam == null)
				OnAwake ();
			if(transform.parent != null && cam != null)
			{
				var dir = (cam.transform.position - transform.parent.position).normalized * Distance;
				transform.position = transform.parent.position + dir;
			}
		}
	}
}
#endregion

#region ParticleScale
namespace GameLib
{
	/// <summary>
	/// 特效缩放适配
	/// </summary>
	public class UIParticleScale : MonoBehaviour
	{
		List<ParticleSystem> particleDatas;
		List<float> sizeDatas;
		float designWidth;
		float designHeight;
		/// <summary>
		/// The originals are cached once, including inactive children, so that rescaling always
		/// starts from the first sizes and never compounds. These design values come from
		/// StageScale, not StageSize.
		/// </summary>
		void Awake ()
		{
			var manager = Main.Inst.GetManager<HonorFore.GUI.AorUI.AorUIManager>();
			designWidth = manager.StageScale.x;
			designHeight = manager.StageScale.y;
			
			particleDatas = new List<ParticleSystem>();
			sizeDatas = new List<float>();
			foreach( ParticleSystem particle in transform.GetComponentsInChildren<ParticleSystem>(true) )
			{
				particleDatas.Add(particle);
				sizeDatas.Add(particle.startSize);
			}
		}
		
		void Start ()
		{
			// Example: with values 1280 and 720 (ratio 1.778) and a 2560x1080 screen (ratio
			// 2.370), each start size is multiplied by about 1.333.
			float ratio = designWidth/designHeight;
			float deviceRatio = Screen.width/(float)Screen.height;
			for( int i = 0; i < particleDatas.Count; i++ )
			{
				particleDatas[i].startSize = sizeDatas[i]*deviceRatio/ratio;
			}
		}
		
		/// <summary>
		/// The scale is recomputed every frame so that it follows screen size changes.
		/// </summary>
		void Update ()
		{
			Start();
		}
	}
}
#endregion

#region MapParticleScale
namespace GameLib
{
	/// <summary>
	/// 特效缩放适配
	/// </summary>
	public class UIParticleScale_Map : MonoBehaviour
	{
		List<ParticleSystem> particleDatas;
		List<float> sizeDatas;
		const float designWidth = 1280f;
		const float designHeight = 720f;
		void Awake ()
		{
			particleDatas = new List<ParticleSystem>();
			sizeDatas = new List<float>();
			// The children are captured once at Awake, including inactive ones. Particles added
			// later are not scaled.
			particleDatas = new List<ParticleSystem>( transform.GetComponentsInChildren<ParticleSystem>(true) );
			for( int i = 0; i < particleDatas.Count; i++ )
			{
				sizeDatas.Add(particleDatas[i].startSize);
			}
		}
		
		/// <summary>
		/// Uses a fixed 1280x720 design ratio. A 1920x1080 screen gives a factor of 1, leaving the
		/// original sizes.
		/// </summary>
		public void SetDefScale()
		{
			float ratio = designWidth/designHeight;
			float deviceRatio = Screen.width/(float)Screen.height;
			for( int i = 0; i < particleDatas.Count; i++ )
			{
				particleDatas[i].startSize = sizeDatas[i]*(deviceRatio/ratio);
			}
		}
		
		/// <summary>
		/// Scales from the cached originals, so SetScale(1) restores the sizes taken at Awake.
		/// </summary>
		public void SetScale(float _value)
		{
			for( int i = 0; i < particleDatas.Count; i++ )
			{
				particleDatas[i].startSize = sizeDatas[i]*_value;
			}
		}
	}
}
#endregion

#region Account
namespace GameLib
{
	public class PlatfromInfoConfig : HonorCore.Config.Config
	{
		public readonly string IconPath;
		[HonorCore.Config.LangAsset]
		public readonly string PlatfromName;
		public readonly string PlatfromType;
	}
	/// <summary>
	/// Joins a platform type with its bind flag and its config row.
	/// </summary>
	public class PlatfromInfo
	{
		private string m_PlatfromType;
		private bool m_IsBind;
		private PlatfromInfoConfig m_Config;

		public PlatfromInfo(string platfromType,int bindType)
		{
			m_PlatfromType = platfromType;
			// Only a bindType of 1 counts as bound.
			m_IsBind = bindType == 1;
		}
		public PlatfromInfo(PlatfromInfoConfig config)
		{
			m_Config = config;
			m_PlatfromType = m_Config.PlatfromType;
			m_IsBind = false;
		}

		public PlatfromInfoConfig Config
		{
			get
			{
				// The config is found lazily by matching PlatfromType against every loaded row. If
				// no row matches, it stays null and the search repeats on the next read.
				if(m_Config == null)
				{	
					var list = new List<PlatfromInfoConfig>();
					HonorCore.Config.ConfigManager.Instance.GetConfigDic<PlatfromInfoConfig>(list);
					m_Config = list.Find(p => p.PlatfromType == m_PlatfromType);
				}
				return m_Config;
			}
		}
		public bool IsBind
		{
			get
			{
				return m_IsBind;
			}
			set
			{
				m_IsBind = value;
			}
		}
		public string PlatfromType
		{
			get
			{
				return m_PlatfromType;
			}
		}
	}
	public class AccountManagementWindow : HonorFore.GUI.AorUI.layout.AorWindowBase
	{
		AorText m_CurrentAccount;
		AorText m_AwardLabel;
		AorButton m_BindingBtn;
		AorButton m_SwitchBtn;
		AorButton m_StartNewGameBtn;
		AorButton m_UserAgreementBtn;
		public override void OnAwake ()
		{
			base.OnAwake ();

			m_CurrentAccount = transform.Find("root/InfoPanel/currentAccount").GetComponent<AorText>();
			m_AwardLabel = transform.Find("root/InfoPanel/bindingTips").GetComponent<AorText>();

			m_BindingBtn = transform.Find("root/BtnPanel/BindingBtn").GetComponent<AorButton>();
			m_SwitchBtn = transform.Find("root/BtnPanel/SwitchBtn").GetComponent<AorButton>();
			m_StartNewGameBtn = transform.Find("root/BtnPanel/StartNewGame").GetComponent<AorButton>();

			m_UserAgreementBtn = transform.Find("root/UserAgreement").GetComponent<AorButton>();

			m_BindingBtn.onClick.AddListener(BindingEvent);
			m_SwitchBtn.onClick.AddListener(SwitchEvent);
			m_StartNewGameBtn.onClick.AddListener(StartNewGameEvent);
			m_UserAgreementBtn.onClick.AddListener(UserAgreementEvent);
			transform.Find("root/closeBtn").GetComponent<AorButton>().onClick.AddListener(CloseWindow);

			HonorFore.App.AppMain.Instance.GlobalEvent.AddEvent(AccountBindingEnum.Info_Change, OnBindSuccessEvent);
			// Success releases the game. On failure, the message is shown translated as a language
			// package key, then as a language key, or else as raw text.
			HonorFore.App.AppMain.Instance.GlobalEvent.AddEvent(eName.StartNewGameSuccess, (arg) =>  HonorFore.App.AppMain.Instance.ReleaseGame());
			HonorFore.App.AppMain.Instance.GlobalEvent.AddEvent(eName.StartNewGameFaild, (arg) =>  {
				if(arg.Length > 0 && arg[0] is string)
				{
					string msg = (string)arg[0];
					if(Lang.IsExistLanguagePackageKey(msg))
						PopViewManager.Instance.ShowFloatView(Lang.get(msg),0.5f, 0f, false);
					else if(Lang.IsExistLanguageKey(msg))
						PopViewManager.Instance.ShowFloatView(Lang.getLang(msg),0.5f, 0f, false);
					else
						PopViewManager.Instance.ShowFloatView(msg,0.5f, 0f, false);
				}
			});
		}

		protected override void OnStart ()
		{
			base.OnStart ();
			RefreshUI();
		}

		protected override void OnDestroy ()
		{
			base.OnDestroy();
			HonorFore.App.AppMain.Instance.GlobalEvent.RemoveEvent (AccountBindingEnum.Info_Change, OnBindSuccessEvent);
			// The two lambda handlers cannot be named again, so these removals pass only the event
			// name.
			HonorFore.App.AppMain.Instance.GlobalEvent.RemoveEvent (eName.StartNewGameSuccess);
			HonorFore.App.AppMain.Instance.GlobalEvent.RemoveEvent (eName.StartNewGameFaild);
		}
		void RefreshUI()
		{
			// A bound account shows the bare nickname. An unbound one wraps it in account_tips_02,
			// and the bind-award label is cleared once bound.
			string account = AccountBindingManagement.Instance.IsBind
				? AccountBindingManagement.Instance.NickName
					:Lang.get("account_tips_02",AccountBindingManagement.Instance.NickName);

			m_CurrentAccount.text = Lang.get("account_tips_01",account);

			account = GameUtils.GetGlobalDef (GlobalDef.BindAward);

			m_AwardLabel.text = AccountBindingManagement.Instance.IsBind
				? "" 
					: Lang.get("account_tips_03",account);
		}

		void OnBindSuccessEvent(params object[] obj)
		{
			RefreshUI();
		}

		void BindingEvent()
		{
			AccountBindingManagement.Instance.GetBindState(PlatfromInfoWindowType.Binding,true);
		}
		void SwitchEvent()
		{
			AccountBindingManagement.Instance.GetBindState(PlatfromInfoWindowType.Switch, true);
		}

		void StartNewGameEvent()
		{
			// Two confirmation dialogs are nested, so the new game starts only after both are
			// accepted.
			PopViewManager.Instance.ShowConfirmView(Lang.get("LoginGameTips_1"),"","",(arg)=>{
				PopViewManager.Instance.ShowConfirmView(Lang.get("LoginGameTips_2"),"","",(arg1)=>
				{
					SDKHandler.inst.StartNewGame();
				});
			});
		}
		void UserAgreementEvent()
		{
			PopViewManager.Instance.ShowFloatView("有事找策划",0.5f, 0f, false);
		}
		void CloseWindow()
		{
			ShowWindowManager.Instance.CloseUI(Def.eWindowType.AccountManagementWindow);
		}
	}
	public class PlatfromInfoItem : HonorFore.App.MonoSwitch
	{
		AorImage m_Bg;
		AorImage m_Icon;
		AorText m_Name;
		AorButton m_OkBtn;

		PlatfromInfo m_Data;
		public PlatfromInfo Data
		{
			get
			{
				return m_Data;
			}
			set
			{
				m_Data = value;
				RefreshUI();
			}
		}
		[HideInInspector]
		public bool IsFromLogin;

		public override void OnAwake ()
		{
			base.OnAwake ();
			m_Bg = transform.Find("root/bg").GetComponent<AorImage>();
			m_Icon = transform.Find("root/icon").GetComponent<AorImage>();
			m_Name = transform.Find("root/name").GetComponent<AorText>();
			m_OkBtn = m_Bg.transform.GetComponent<AorButton>();
		}
		
		void RefreshUI()
		{
			// This reads the static window instance, so the item must be refreshed while a
			// PlatfromInfoWindow exists. Listeners are cleared before being added so that setting
			// Data again does not stack click handlers.
			if(PlatfromInfoWindow.View.Type == PlatfromInfoWindowType.Binding)
			{
				m_Bg.LoadImage("Atlas/Common/RGBA/Common_RGBA", Data.IsBind?"btn_green_long_01":"btn_blue_long_01");
				m_Name.text = Data.Config.PlatfromName + (Data.IsBind?Lang.get("account_tips_04"):"");
				// The button animation runs only for platforms that are not yet bound.
				m_OkBtn.transform.GetComponent<Animation>().enabled = !Data.IsBind;
				m_OkBtn.onClick.RemoveAllListeners();
				m_OkBtn.onClick.AddListener(BindingEvent);
			}
			else
			{
				m_Bg.LoadImage("Atlas/Common/RGBA/Common_RGBA", "btn_blue_long_01");
				m_Name.text = Data.Config.PlatfromName;
				m_OkBtn.onClick.RemoveAllListeners();
				m_OkBtn.onClick.AddListener(SwitchEvent);
			}
			m_Icon.LoadImage("Atlas/Platfrom/RGB/Platfrom_RBG_RGB", Data.Config.IconPath);
		}

		void BindingEvent()
		{
			if(Data.IsBind)
			{
				Debug.LogError("BindingEvent Bindings");
				return;
			}
			AccountBindingManagement.Instance.StartBind(Data.PlatfromType);

			ShowWindowManager.Instance.CloseUI(Def.eWindowType.PlatfromInfoWindow);
		}
		void SwitchEvent()
		{
			// "guest" starts a new game. Otherwise a window opened from login sends the switch to
			// the SDK, and any other case goes through the binding manager. The window then closes
			// in every case.
			if(Data.PlatfromType == "guest")
				SDKHandler.inst.StartNewGame();
			else if(IsFromLogin)
				SDKHandler.inst.SendSwitchAccount(Data.PlatfromType);
			else
				AccountBindingManagement.Instance.SwicthAccount(Data.PlatfromType);
			ShowWindowManager.Instance.CloseUI(Def.eWindowType.PlatfromInfoWindow);
		}
	}
	public class PlatfromInfoWindow : HonorFore.GUI.AorUI.layout.AorWindowBase
	{
		AorText m_Title;
		MyScrollList m_ScrollList;

		PlatfromInfoWindowType m_Type;
		List<PlatfromInfo> m_DataList;

		/// <summary>
		/// Static handle set on Awake and cleared on destroy, which PlatfromInfoItem reads for the
		/// window mode.
		/// </summary>
		static PlatfromInfoWindow m_View;
		public static PlatfromInfoWindow View{get{return m_View;}}
		public PlatfromInfoWindowType Type{get{return m_Type;}}

		public override void OnAwake ()
		{
			base.OnAwake ();
			m_View = this;

			m_Title = transform.Find("root/title/Text").GetComponent<AorText>();
			m_ScrollList = transform.Find("root/content/ScrollList").GetComponent<MyScrollList>();
			transform.Find("root/closeBtn").GetComponent<AorButton>().onClick.AddListener(CloseWindow);

		}
		bool isFromLogin = false;
		
		protected override void OnStart ()
		{
			base.OnStart ();
			var args = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.PlatfromInfoWindow);
			// The start arguments hold the window type first and an optional from-login flag
			// second.
			m_Type = (PlatfromInfoWindowType)args[0];
			if(args.Length> 1)
				isFromLogin = (bool)args[1];

			RefreshUI();

			// The new-game success handler is added only outside login, and OnDestroy removes it
			// under the same condition, so adding and removing stay paired.
			if(!isFromLogin)
				HonorFore.App.AppMain.Instance.GlobalEvent.AddEvent(eName.StartNewGameSuccess, OnStartNewGameSuccess);
			HonorFore.App.AppMain.Instance.GlobalEvent.AddEvent(eName.StartNewGameFaild, OnStartNewGameFaild);

			HonorFore.App.AppMain.Instance.GlobalEvent.AddEvent (AccountBindingEnum.swicth_account_success, LoginController.OnSwicthSuccess);
			HonorFore.App.AppMain.Instance.GlobalEvent.AddEvent (AccountBindingEnum.swicth_account_failed, LoginController.OnSwitchFailed);
		}
		protected override void OnDestroy ()
		{
			base.OnDestroy ();
			m_View = null;
			if(!isFromLogin)
				HonorFore.App.AppMain.Instance.GlobalEvent.RemoveEvent (eName.StartNewGameSuccess, OnStartNewGameSuccess);
			HonorFore.App.AppMain.Instance.GlobalEvent.RemoveEvent (eName.StartNewGameFaild, OnStartNewGameFaild);
			
			HonorFore.App.AppMain.Instance.GlobalEvent.RemoveEvent (AccountBindingEnum.swicth_account_success, LoginController.OnSwicthSuccess);
			HonorFore.App.AppMain.Instance.GlobalEvent.RemoveEvent (AccountBindingEnum.swicth_account_failed, LoginController.OnSwitchFailed);
		}

		void OnStartNewGameSuccess(params object[] arg)
		{
			HonorFore.App.AppMain.Instance.ReleaseGame();
		}

		void OnStartNewGameFaild(params object[] arg)
		{
			if(arg.Length > 0 && arg[0] is string)
			{
				string msg = (string)arg[0];
				if(Lang.IsExistLanguagePackageKey(msg))
					PopViewManager.Instance.ShowFloatView(Lang.get(msg),0.5f, 0f, false);
				else if(Lang.IsExistLanguageKey(msg))
					PopViewManager.Instance.ShowFloatView(Lang.getLang(msg),0.5f, 0f, false);
				else
					PopViewManager.Instance.ShowFloatView(msg,0.5f, 0f, false);
			}
		}

		void RefreshUI()
		{
			m_DataList = AccountBindingManagement.Instance.PlatfromList;
			m_Title.text = Lang.get(Type==PlatfromInfoWindowType.Binding?"account_tips_05":"account_tips_06");
			m_ScrollList.StartUpdataDragInfo(m_DataList.Count,RefreshItem);
		}
		PlatfromInfoItem m_TempItem;
		void RefreshItem(Transform tran,int index)
		{
			m_TempItem = tran.GetComponent<PlatfromInfoItem>();
			// IsFromLogin is set before Data because the Data setter refreshes the item, and the
			// flag is read when the item is clicked.
			m_TempItem.IsFromLogin = this.isFromLogin;
			m_TempItem.Data = m_DataList[index];
		}

		void CloseWindow()
		{
			ShowWindowManager.Instance.CloseUI(Def.eWindowType.PlatfromInfoWindow);
		}
	}		
}
#endregion

#region 加入家族有礼
namespace GameLib
{
		public class JoinSociatyAwardModel : ModelBase
	{
		#region 数据
		public TaskState state;
		#endregion

		#region 单例
		private static JoinSociatyAwardModel instance;
		/// <summary>
		/// Created on first access. Dispose clears it, so the next access builds a fresh model with
		/// the default state.
		/// </summary>
		public static JoinSociatyAwardModel Inst 
		{
			get{ 
				if (instance == null) {
					instance = new JoinSociatyAwardModel ();
				}
				return instance;
			}
		}
		#endregion

		#region API

		/// <summary>
		/// 初始化状态数据
		/// </summary>
		/// <param name="_state">State.</param>
		public void InitState(TaskState _state)
		{
			// Sets the state without the order check or any events.
			state = _state;
		}

		public TaskState State 
		{
			get { return this.state; }
		}
		/// <summary>
		/// 刷新数据
		/// </summary>
		/// <param name="_state">State.</param>
		public void UpdateState(TaskState _state)
		{
			// A state with a lower enum value than the current one is ignored. An equal value
			// still passes and dispatches both events again.
			if(state > _state)
				return;
			state = _state;

			Main.Inst.GlobalEvent.DispatchEvent (eNameUI.RedPoint_Update,RedPointType.FirstJoinSociaty);
			Main.Inst.GlobalEvent.DispatchEvent (eNameUI.JoinSociatyAwardStateChange);
		}
		#endregion

		#region Override
		public bool IsShowRedPoint()
		{
			// The red point shows only while the task is finished but its award has not been
			// taken.
			return state == TaskState.FinishButNotAward;
		}
		public override void Dispose ()
		{
			instance = null;
		}

		#endregion
	}
}
#endregion
