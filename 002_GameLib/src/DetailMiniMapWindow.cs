/*
 * Runs the detail mini map window around a DetailMapMiniView. OnAwake finds the widgets, moves the
 * map background out under the UI stage's parent, sets up the zoom slider and a pool for floating
 * labels. OnStart reads the start tile from the window's start arguments, builds the view, wires
 * buttons, loads fighting cities now and on a timer, and listens for guild colour changes. Labels
 * for tiles and for tag items come from the pool and are kept in two dictionaries so they can be
 * despawned one by one or destroyed with the window.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using HonorFore.GUI.AorUI.layout;
using HonorFore.GUI.AorUI;
using HonorFore.GUI.AorUI.Components;
using HonorFore.Pool;
using HonorFore.App;
using HonorCore.Net.Erl;
using HonorCore.Misc;
using HonorCore.Config;
using HonorCore.Net;
using HonorCore.Time;
using HonorCore.Enent;
using HonorFore.Asset;

namespace GameLib
{
	public class DetailMiniMapWindow : AorWindowBase
	{
		private Transform mTran;

		private AorButton closeBtn;
		//详细地图预制体
		private Transform mDetailViewBack;
		private AorImage mCircleProgress;
		private Transform mMainLandTran;
		private Text mMainLandNameText;
		private Text mKingNameText;
		private Text mProtectTimeText;

		private AorButton mScaleAddBtn;
		private AorButton mScaleSubBtn;
		private Slider mScaleSlider;
		private const float scaleNum = 5f;
		private const float scaleSpeed = 4f;
		private Transform mScaleSliderBack;
		private int mPressAreaId;

		private DetailMapMiniView detailView;
		private MapMiniWindowBtn mBtnWindow;
		private MapMiniTagIconPanel mTagPanel;

		private TownTechPanel mTownTechPanel;

		private SpawnPool mFloatPool;
		Transform mFloatPoolTran;
		private GameObject floatItemObj;

		//记录城池ui坐标信息，做复用
		private Dictionary<Vector2, FloatingItemHandler> mFloatingItemDic;
		private Dictionary<DetailMapTagItem, FloatingItemHandler> mTagFloatingItemDic;
		private ChangeNum mChange;
		private List<long> mAllFightCityIDs = new List<long>();
		/// <summary>
		/// 正在战斗中的城Id列表
		/// </summary>
		public List<long> AllFightCityIDs {
			get { return mAllFightCityIDs; }
		}

		private Transform mModifColor;
		private Image mSociatyColor;
		private RawImage mSociatyColorRaw;
		private AorButton mModifSociatyColorBtn;

		private RectTransform mOnpressRect;
		private  Transform mEffectNode;


		public override void OnAwake ()
		{
			base.OnAwake ();
			mTran = transform;
			
			closeBtn = mTran.GetChild<AorButton> ("CloseBtn",true);
		
			//这里节点需要挂到主ui节点的父级否则影响层级关系
			mDetailViewBack = mTran.Find("Background");
			mDetailViewBack.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
            
			floatItemObj = mTran.Find("floatItem").gameObject;

			CanvasGroup _canvas = mDetailViewBack.GetComponent<CanvasGroup>();
			
			if(_canvas!=null)
				Destroy(_canvas);

			// With worldPositionStays false the local layout is kept, and as first sibling of the
			// stage's parent the map draws behind the rest of the UI; since it no longer sits
			// under this window, OnDestroy must destroy it by hand.
			mDetailViewBack.SetParent(AppMain.Instance.GetManager<AorUIManager>().Stage.parent,false);

			mDetailViewBack.SetAsFirstSibling();

			if (mFloatingItemDic == null)
			{
				mFloatingItemDic = new Dictionary<Vector2, FloatingItemHandler>();
			}

			mBtnWindow = mTran.GetChild<MapMiniWindowBtn> ("BtnInfo",true);
            mTagPanel = mTran.GetChild<MapMiniTagIconPanel>("HintPanel",true);
            CanvasGroup hintPanelCanvasGroup = mTagPanel.GetComponent<CanvasGroup> ();
	        if (hintPanelCanvasGroup != null) hintPanelCanvasGroup.blocksRaycasts = true;
	           
			mOnpressRect = mTran.GetChild<RectTransform>("onPress",true);
	        mCircleProgress = mTran.GetChild<AorImage>("onPress/CircleProgress",true);
            mTownTechPanel = mTran.GetChild<TownTechPanel>("onPress/TownTechPanel",true);

			mModifColor = mTran.Find("modifColor");
			mSociatyColor = mModifColor.GetChild<Image>("Btn",true);
			mSociatyColorRaw = mModifColor.GetChild<RawImage>("mask",true);
			mModifSociatyColorBtn = mModifColor.GetChild<AorButton>("Btn",true);

			mMainLandTran = mTran.Find("MainLandPanel");
            CanvasGroup mainLandePanelCanvasGroup = mMainLandTran.GetComponent<CanvasGroup> ();
			if (mainLandePanelCanvasGroup != null)	mainLandePanelCanvasGroup.blocksRaycasts = true;
			
			mMainLandNameText = mMainLandTran.GetChild<Text> ("Text/MainLandDesc",true);
            mKingNameText = mMainLandTran.GetChild<Text> ("Text/KingDesc/Name",true);
            mProtectTimeText = mMainLandTran.GetChild<Text> ("Text/ProtectDesc/Time",true);

			mScaleSlider = mTran.GetChild<Slider>("zoomPanel/Slider",true);
			// The slider runs over negative values from -50 to -15 and starts at -35; the +/-
			// buttons move it by scaleNum (5), and SetScaleBtnGray greys a button at its end.
			mScaleSlider.minValue = -50f;
			mScaleSlider.maxValue = -15f;
			mScaleSlider.value = -35f;
			mScaleSlider.onValueChanged.AddListener(ScaleChange);
            
            mScaleAddBtn = mTran.GetChild<AorButton>("zoomPanel/Add",true);
            mScaleSubBtn = mTran.GetChild<AorButton>("zoomPanel/Sub",true);
          	
			SetScaleBtnGray();

			mScaleSliderBack = mScaleSlider.transform.Find("Background");
			// A CanvasGroup is added if missing, so the slider background ends up with one that
			// blocks raycasts.
			CanvasGroup _sliderCanvasGroup = mScaleSliderBack.GetComponent<CanvasGroup>();
			if (_sliderCanvasGroup == null)
                _sliderCanvasGroup = mScaleSliderBack.gameObject.AddComponent<CanvasGroup>();
            _sliderCanvasGroup.blocksRaycasts = true;

			mEffectNode = mTran.Find("EffectPanel");
			InitFloatItemPool();
			InitMainLandInfo();
		}

		private void InitMainLandInfo ()
		{
			// The colour button shows only for a member with a real guild uid (not "0") who leads
			// the guild (President).
			if (SociatySystemModel.Inst.HasSociaty() && !SociatySystemModel.Inst.MySociatyData.Uid.Equals("0") && SociatySystemModel.Inst.MySelf.Position == SociatyPositionType.President) {
				mModifColor.gameObject.SetActive (true);
			}else{
				mModifColor.gameObject.SetActive (false);
			}
		}

		/// <summary>
		/// 滑动条值改变
		/// </summary>
		/// <param name="_value">Value.</param>
		private void ScaleChange(float _value)
		{
            // The map rescales around the screen centre; integer division rounds down, so a
            // 1335-pixel width gives x = 667.
            detailView.SetMapScale(_value, new Vector2(Screen.width / 2, Screen.height / 2),true);
			SetScaleBtnGray();
		}

		/// <summary>
		/// 初始化飘字复用对象池
		/// </summary>
		private void InitFloatItemPool ()
		{
			mFloatPool = PoolManager.Pools.Create ("FloatPool");
			mFloatPoolTran = mFloatPool.transform;
			mFloatPoolTran.SetParent (mTran, false);
			mFloatPoolTran.SetAsLastSibling ();
		}


		protected override void OnStart ()
		{
            base.OnStart();

			object[] _args = null;
			Vector2 _pos = new Vector2();
			
			_args = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.DetailMiniMapWindow);
			// The first start argument must be a boxed Vector2 holding the start tile; anything
			// else makes the unboxing cast throw.
			_pos = (Vector2)_args[0];
            
			mChange = mTran.GetComponent<ChangeNum>();
			if (null == mChange)
			{
				mChange = mTran.gameObject.AddComponent<ChangeNum>();
			}

			// The coordinates are truncated to ints, so (12.7, 3.2) opens at tile (12, 3).
			detailView = DetailMapMiniView.CreateDetailMapMiniView<DetailMapMiniView>((int)_pos.x, (int)_pos.y, this);
			mEffectNode.gameObject.AddComponent<ParticleHideController> ().UseActiveHandle ();

			detailView.Initialization(mDetailViewBack.GetComponent<UnityEngine.EventSystems.EventTrigger>());

			mTagPanel.Init ();

			InitBtnHandle();

			// Fighting cities load once at open and again through the timer; OnDestroy removes the
			// same delegate.
			RefreshFightEffect ();

			TimerManager.AddTimer (60, RefreshFightEffect, false, false);

			InitEvent ();

			// An influence colour id of -1 hides the colour button even when InitMainLandInfo
			// showed it; otherwise both swatches take the guild colour.
			if (SociatySystemModel.Inst.MySociatyData.m_InfluenceColorId != -1) {
				mSociatyColor.color = SociatySystemModel.Inst.MySociatyData.m_InfluenceColor;
				mSociatyColorRaw.color = SociatySystemModel.Inst.MySociatyData.m_InfluenceColor;
			} else {
				mModifColor.gameObject.SetActive (false);
			}
		}

		private void InitEvent ()
		{
			Main.Inst.GlobalEvent.AddEvent(eNameUI.RefreshDetailMapWindowSociatyColor,RefreshSociatyColor);
		}

		private void RemoveEvent ()
		{
			Main.Inst.GlobalEvent.RemoveEvent(eNameUI.RefreshDetailMapWindowSociatyColor,RefreshSociatyColor);
		}

		
		private void RefreshSociatyColor (params object[] args)
		{
			// Senders of this event must pass a Color first; the swatch and its mask are kept in
			// the same colour.
			Color _color = (Color)args [0];
			mSociatyColor.color = _color;
			mSociatyColorRaw.color = _color;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			// The background was reparented out of this window, so it and the view object are
			// destroyed here explicitly.
			if (mDetailViewBack != null) 
                Destroy(mDetailViewBack.gameObject);
			if(detailView!=null)	Destroy(detailView.gameObject);
			
			Destroy (mFloatPool);
			if (mFloatingItemDic != null) {
				// Handlers are copied into an array sized by the key count, each is passed to
				// Destroy, and the map is emptied; the tag map gets the same treatment below.
				FloatingItemHandler[] _handlers = new FloatingItemHandler[mFloatingItemDic.Keys.Count];
				mFloatingItemDic.Values.CopyTo(_handlers,0);
				for(int i = 0;i < _handlers.Length ;i++){
					Destroy(_handlers[i]);
				}
				mFloatingItemDic.Clear();
			}

			if (mTagFloatingItemDic != null) {
				FloatingItemHandler[] _handlers = new FloatingItemHandler[mTagFloatingItemDic.Keys.Count];
				mTagFloatingItemDic.Values.CopyTo(_handlers,0);
				for(int i = 0;i < _handlers.Length ;i++){
					Destroy(_handlers[i]);
				}
				mTagFloatingItemDic.Clear();
			}

			// Removing the timer and the event keeps RefreshFightEffect and RefreshSociatyColor
			// from running against a destroyed window.
			TimerManager.RemoveTimer (RefreshFightEffect);
			RemoveEvent ();
		}
		
		private void InitBtnHandle ()
		{
			closeBtn.JustAddOneButtonEvent (CloseBtnOnClick);
            mScaleAddBtn.JustAddOneButtonEvent (ScaleAddBtnOnClick);
            mScaleSubBtn.JustAddOneButtonEvent (ScaleSubBtnOnClick);
            mModifSociatyColorBtn.JustAddOneButtonEvent (ModifSociatyColorBtnOnClick);
		}

		public void CloseWindow ()
		{
			CloseBtnOnClick();
		}

		//关闭界面
		private void CloseBtnOnClick()
		{
			ShowWindowManager.Instance.CloseUI(Def.eWindowType.DetailMiniMapWindow);
		}

		private void ModifSociatyColorBtnOnClick ()
		{
			// The colour data is requested first; the colour window opens only from the reply
			// callback, with the current guild data.
			GameNetBase.getNet<SociatySystemNet> ().GetSociatyInfluenceColor (()=>{
				ShowWindowManager.Instance.OpenUI (Def.eWindowType.ModifSociatyColorWindow,ELoadType.Default,SociatySystemModel.Inst.MySociatyData);				
			});
		}
       
		private void ScaleAddBtnOnClick ()
		{
			// Tweens from the current value to five more, e.g. -35 to -30, moving the map and
			// slider at each step; writing the slider fires ScaleChange, which regreys the
			// buttons, and the slider clamps anything past -15.
			mChange.Init (mScaleSlider.value, mScaleSlider.value, mScaleSlider.value + scaleNum, scaleSpeed, (_value) => {
                detailView.SetMapScale(_value, new Vector2(Screen.width / 2, Screen.height / 2), true);
				mScaleSlider.value = _value;
			});
		}

		private void ScaleSubBtnOnClick ()
		{
			// Same tween downward by five, e.g. -35 to -40; the slider keeps values at or above
			// -50.
			mChange.Init (mScaleSlider.value, mScaleSlider.value, mScaleSlider.value - scaleNum, scaleSpeed, delegate(float _value) {
                detailView.SetMapScale(_value, new Vector2(Screen.width / 2, Screen.height / 2),true);
				mScaleSlider.value = _value;
			});

		}

		private void SetScaleBtnGray ()
		{
			// Exact equality works because the slider clamps to its bounds: at -50 Sub is greyed
			// and disabled, at -15 Add is, and in between both are live.
			if (mScaleSlider.value == mScaleSlider.minValue)
			{
				mScaleSubBtn.SetGray(true);
				mScaleSubBtn.enabled=false;
			}
			else
			{
				mScaleSubBtn.SetGray(false);
				mScaleSubBtn.enabled=true;
			}

			if (mScaleSlider.value == mScaleSlider.maxValue)
			{
				mScaleAddBtn.SetGray(true);
				mScaleAddBtn.enabled=false;
			}
			else
			{
				mScaleAddBtn.SetGray(false);
				mScaleAddBtn.enabled=true;
			}

		}

		/// <summary>
		/// Sets the slider value.
		/// </summary>
		/// <param name="_value">Value.</param>
		public void SetSliderValue (float _value)
		{
			// Writing the value fires onValueChanged, so ScaleChange rescales the map and updates
			// the buttons.
			mScaleSlider.value = _value;
		}

		/// <summary>
		/// Creates the float item.
		/// </summary>
		/// <returns>The float item.</returns>
		/// <param name="u">The u coordinate.</param>
		/// <param name="v">The v coordinate.</param>
		/// <param name="type">Type.</param>
		/// <param name="id">Id.</param>
		public FloatingItemHandler CreateFloatItem (int u, int v, int type, int id = -1)
		{
            // One label per tile: a tile already labelled, or one without a map item, returns null
            // before any pool object is spawned.
            if(mFloatingItemDic.ContainsKey(new Vector2(u,v)))
                return null;

			DetailMapItem itemObj = detailView.GetMapDatailItem(u, v);

			if (itemObj == null)
                return null;

            GameObject _floatItem = CreateFloatObj();
            _floatItem.name = floatItemObj.name;
			_floatItem.SetActive(true);
            RectTransform _rect = _floatItem.GetComponent<RectTransform>();
            DetailMapFloatItem _comp = _floatItem.GetComponent<DetailMapFloatItem>();
            Vector3 _offset = Vector3.zero;
            // Only towns get content and an offset here: a town of type 3 is shifted by -1.5 on y;
            // other types keep the item's defaults and a zero offset.
            if (TileMapData.IsConfigResPoint(type))
				{
					MapResourseConfig _tempResConfig = null;
					if (id != -1) {
						_tempResConfig = ConfigManager.Instance.GetConfigFromDic<MapResourseConfig> (id);
					} else {
						_tempResConfig = ConfigManager.Instance.GetConfigFromDic<MapResourseConfig> (type);
					}
				}
				else if (TileMapData.IsMapTown(type))
				{
					MapAreaTownConfig _tempTown = ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig>(id);
                     _comp.Init(_tempTown);
                    _offset = new Vector3(0,-0.5f * _tempTown.type,0);
				}

			// The label follows the tile's transform through the view's world camera and is
			// recorded under (u, v) so ClearFloatItem can return it to the pool.
			FloatingItemHandler handler = AppMain.Instance.GetManager<AorUIManager>().AddFloatingUiItemToUIBackLayerB(itemObj.transform, _rect, detailView.WorldCamera, Vector2.zero, (Vector2)_offset,ScaleType.Constant,30f,ScaleModeType.OnlyScale);
			mFloatingItemDic.Add(new Vector2(u, v), handler);
            return handler;
		}

        /// <summary>
        /// Creates the float item.
        /// </summary>
        /// <returns>The float item.</returns>
        /// <param name="u">The u coordinate.</param>
        /// <param name="v">The v coordinate.</param>
        /// <param name="type">Type.</param>
        /// <param name="item">Item.</param>
        /// <param name="_config">Config.</param>
        public FloatingItemHandler CreateFloatItem(int u, int v, DetailMapFloatType type, DetailMapTagItem item, Config _config = null)
		{
			// The tag map is created lazily here, so ClearTagFloatItem needs an earlier call of
			// this overload; each tag item can be registered once, since Dictionary.Add throws on
			// a repeated key.
			if (mTagFloatingItemDic == null) {
				mTagFloatingItemDic = new Dictionary<DetailMapTagItem, HonorFore.GUI.AorUI.Components.FloatingItemHandler> ();
			}

			GameObject _floatItem = CreateFloatObj();
			_floatItem.name = floatItemObj.name;
			_floatItem.SetActive(true);
			RectTransform _rect = _floatItem.GetComponent<RectTransform>();
			DetailMapFloatItem _comp = _floatItem.GetComponent<DetailMapFloatItem>();
			Vector2 _offset = Vector2.zero;
			switch (type) {
			case DetailMapFloatType.FightEffect:
				_comp.SetFightEffect (true);
				// Fight effects are raised by 40 through the first offset argument.
				_offset.y = 40f;
				break;
			case DetailMapFloatType.ResPointEffect:
				// _config must be a MapAreaResConfig; the icon index counts down from 5, so id 2
				// gives icon 3.
				_comp.InitResIcon (5-(int)((MapAreaResConfig)_config).id);
				break;
			default:
				// Other types use their own numeric value as the MapTagIconConfig key.
				MapTagIconConfig _hintConfig = ConfigManager.Instance.GetConfigFromDic<MapTagIconConfig> ((int)type);
				_comp.Init (_hintConfig);
				break;
			} 

			FloatingItemHandler handler = AppMain.Instance.GetManager<AorUIManager>().AddFloatingUiItemToUIBackLayerB(item.transform, _rect, detailView.WorldCamera, _offset, Vector2.zero, ScaleType.None, 100, ScaleModeType.OnlyScale);
			// The default item scale follows the view's zoom ratio: a scaleRatio of 0.4 gives 20,
			// and Abs keeps it positive.
			handler.ItemScaleDef = Mathf.Abs(-50 * detailView.scaleRatio);
			mTagFloatingItemDic.Add (item, handler);
			return handler;
		}

		/// <summary>
		/// 清除飘字。
		/// </summary>
		/// <param name="u">U.</param>
		/// <param name="v">V.</param>
		public void ClearFloatItem (int u, int v)
		{
			FloatingItemHandler itemHandler = null;

			// A missing tile is ignored; a found label leaves the map and is despawned to the pool
			// for reuse, not destroyed.
			if (mFloatingItemDic.TryGetValue(new Vector2(u, v), out itemHandler))
			{
				mFloatingItemDic.Remove(new Vector2(u, v));
				mFloatPool.Despawn(itemHandler.transform);
			}
		}

       	/// <summary>
		/// 清除飘字。
		/// </summary>
		/// <param name="_item">Item.</param>
		public void ClearTagFloatItem (DetailMapTagItem _item)
		{
			FloatingItemHandler itemHandler = null;

			if (mTagFloatingItemDic.TryGetValue(_item, out itemHandler))
			{
				mTagFloatingItemDic.Remove(_item);
				mFloatPool.Despawn(itemHandler.transform);
			}
		}
        
        public void SetFloatItemState (bool _state)
        {
            // Keys are copied first, then each tile label is shown or hidden; tag labels are not
            // touched.
            Vector2[] _keys = new  Vector2[mFloatingItemDic.Keys.Count];
            mFloatingItemDic.Keys.CopyTo(_keys,0);
            for(int i = 0;i < _keys.Length ;i++){
                mFloatingItemDic[_keys[i]].gameObject.SetActive(_state);
            }
        }
        
		/// <summary>
		/// 初始化按压判定
		/// </summary>
		/// <param name="_pos">按压位置</param>
		/// <param name="_id">城镇区域编号</param>
		public void InitPressJudg (Vector2 _pos, int _id)
        {
			AorUIManager _manager = Main.Inst.GetManager<AorUIManager> ();
			// The screen point becomes a UI-camera world point at the canvas plane distance, then
			// a point in the onPress rect's local space, where the circle is placed with z
			// dropped.
			Vector3 _uPos = _manager.UICamera.ScreenToWorldPoint (new Vector3 (_pos.x, _pos.y, Mathf.Abs(_manager.CanvasPlaneDistance)));
			Vector3 _localPos = mOnpressRect.InverseTransformPoint (_uPos);

			mCircleProgress.transform.localPosition = (Vector2)_localPos;
			mCircleProgress.gameObject.SetActive(true);
			mPressAreaId = _id;
		}

		/// <summary>
		/// 触发长按
		/// </summary>
		/// <param name="_value">Value.</param>
		public void AddPress (float _value)
		{
			// Each call adds to the fill; at 0.25 per call the fourth call reaches 1, hides and
			// resets the circle, and opens the tech panel for the stored area at the circle's
			// position, which HideCircle leaves unchanged.
			mCircleProgress.fillAmount += _value;
			if (mCircleProgress.fillAmount >= 1)
			{
				HideCircle();

                mTownTechPanel.gameObject.SetActive(true);
				mTownTechPanel.Init(mPressAreaId,mCircleProgress.transform.localPosition);
			}
		}

		public void HideCircle()
		{
			// Turns off the view's press flag, hides the circle and resets its fill to 0 for the
			// next press.
			detailView.SetTriggerPress (false);
			mCircleProgress.gameObject.SetActive(false);
			mCircleProgress.fillAmount = 0;
		}
		/// <summary>
		/// 刷新正在进行战斗的城madian
		/// </summary>
		private void RefreshFightEffect ()
		{
			GameNetBase.getNet<MapNet>().GetAllFightingCity ((ret) => {
				// Unity's overloaded == makes a destroyed window compare equal to null, so a reply
				// arriving after closing is dropped.
				if (this == null) {
					return;
				}
				// A new list is built each time, so a list taken earlier from AllFightCityIDs
				// keeps the old ids; each reply value is parsed to a long before the view redraws
				// towns and fight effects.
				mAllFightCityIDs = new List<long>();
				UIUtils.ClearChildren(mEffectNode);
				for (int i = 0; i < ret.Value.Length; ++i) {
					long _cityId = StringUtils.Str2Long(ret.Value[i].GetValueString());
					mAllFightCityIDs.Add(_cityId);
				}
				detailView.InitMapTown(false);
				detailView.InitFightEffect(mAllFightCityIDs);
			});
		}

		private GameObject CreateFloatObj ()
		{
			// The prefab pool for the template is created on the first spawn only, keyed by the
			// template's name, and reused after that.
			if (!mFloatPool.prefabPools.ContainsKey(floatItemObj.name)) {
				PoolManagerUtils.GenerateByPrefabPool(mFloatPool, floatItemObj, false, 300, 0, 1, false, 60, 60, true, AppMain.Instance.GetManager<AorUIManager>().UIBackLayerB);
			}
			return mFloatPool.Spawn(floatItemObj.name).gameObject;
		}
	}
}
