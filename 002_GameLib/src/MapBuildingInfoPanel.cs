/*
 * Drives the guild building info panel on the map: a header with name and description, and two
 * tabs. One tab lists built instances with their positions and states; the other handles donating
 * resources and starting a build. ShowPanel or RefreshPanel loads configList from the guild's open
 * buildings and requests the selected building's data from the server; when the reply arrives,
 * RefreshInfoPanel fills the header and rebuilds the tabs. OnTagChange then shows Part2 or Part3.
 * currSelectIndex and currSelectTag persist between refreshes, and each server callback checks
 * that its selection is still current before redrawing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using HonorFore.App;
using HonorFore.GUI.AorUI;
using HonorFore.GUI.AorUI.layout;
using BattleSystem;
using Erl = HonorCore.Net.Erl;
using HonorCore.Net;
using HonorCore.Misc;
using HonorFore.Asset;


namespace GameLib
{
	public class MapBuildingInfoPanel : MonoSwitch
	{
		/// <summary>
		/// Only SociatyBuilding makes InitConfigList load anything. ShowPanel resets it to that
		/// value, while RefreshPanel keeps whatever is set.
		/// </summary>
		public MapInfoType ShowType = MapInfoType.SociatyBuilding;

		PageTagManager ptg;
		AorText nameText;
		AorImage icon;
		AorText desc1;

		AorText tip1;
		AorText tip2;

		Transform part2;
		MyScrollList buildingList2;

		Transform part3;
		Slider needNumSilder;
		AorText needNumText;
		/// <summary>
		/// Parallel lists filled in OnAwake: entry i of each belongs to the row resSlider(i+1), and
		/// in RefreshInfoPanelPart3 to donateResType[i].
		/// </summary>
		List<Transform> silderNode;
		List<Slider> silders;
		List<Text> showTexts;
		List<AorImage> icons;
		AorText part3Tip1;
		AorText part3Tip2;
		
		AorButton btn1;
		AorButton btn2;
		Transform resGrid;


		/// <summary>
		/// Requires configList to be loaded and currSelectIndex to lie inside it, since List
		/// indexing throws otherwise; an empty building list breaks every method that reads this.
		/// </summary>
		private MapBuildingConfig CurrSelectConfig { get {return configList[currSelectIndex];} }
		public int nowSelectIndex;
		private List<MapBuildingConfig> configList; 
		private List<MapTileBuildingData> dataList;
		private	int currSelectIndex  = 0;
		/// <summary>
		/// 0 selects the donate/build tab (Part3) and 1 the built-instances tab (Part2). It is
		/// passed to InitData so a redraw reopens the same tab.
		/// </summary>
		private int currSelectTag = 0;
		private TileMapData45R _dataTile;
		/// <summary>
		/// Set by RefreshPanel and called by the build button with the chosen building's config.
		/// </summary>
		private CallBack<MapBuildingConfig> buildingClick;
		/// <summary>
		/// Rebuilt from CurrSelectConfig.canDonateRes on each RefreshInfoPanel; its order decides
		/// which slider row carries which resource.
		/// </summary>
		private List<ResType> donateResType;
		private MapBuildingData currBuildingData;
		private AorButton mMask;
		private AorRawImage mBG;



		public override void OnAwake ()
		{
			base.OnAwake();
			Transform trans = this.transform;
			mBG = UIUtils.GetChild<AorRawImage>(trans, "Background", true);
			ptg = trans.Find("PageTag").GetComponent<PageTagManager>();
			mMask = UIUtils.GetChild<AorButton>(transform, "Background/closeBtn/close", true); 

			nameText = trans.Find("InfoPanel/Part1/Title/Text").GetComponent<AorText>();
			icon = trans.Find("InfoPanel/Part1/Icon").GetComponent<AorImage>();
			desc1 = trans.Find("InfoPanel/Part1/Desc/Text").GetComponent<AorText>();

			part2 = trans.Find("InfoPanel/Part2");
			buildingList2 = part2.Find("InfoList").GetComponent<MyScrollList>();

			tip1 = trans.Find("InfoPanel/Tip1").GetComponent<AorText>();
			tip2 = trans.Find("InfoPanel/Tip2").GetComponent<AorText>();

			part3 = trans.Find("InfoPanel/Part3");
			needNumSilder = part3.Find("slider").GetComponent<Slider>();
			needNumText = needNumSilder.transform.Find("Text").GetComponent<AorText>();
			silderNode= new List<Transform>();
			silders= new List<Slider>();
			showTexts = new List<Text>();
			icons = new List<AorImage>();
			resGrid = part3.Find("Grid");
			for(int i = 1; i <= 3; i++)
			{
				Transform tran_silder = resGrid.Find("resSlider" + i);
				silderNode.Add(tran_silder);
				silders.Add(tran_silder.Find("Slider").GetComponent<Slider>());
				showTexts.Add(tran_silder.Find("bg/ShowText").GetComponent<Text>());
				icons.Add(tran_silder.Find("Icon").GetComponent<AorImage>());
			}

			donateResType = new List<ResType>();
			part3Tip1 = part3.Find("tip1").GetComponent<AorText>();
			part3Tip2 = part3.Find("tip2").GetComponent<AorText>();

			btn1 = part3.Find("btnGrid/Btn1").GetComponent<AorButton>();
			btn2 = part3.Find("btnGrid/Btn2").GetComponent<AorButton>();
			dataList = new List<MapTileBuildingData>();

			mMask.onClick.AddListener(HidePanel);
		}

		protected override void OnStart ()
		{
			base.OnStart ();
			mBG.LoadImage ("Texture/Common/bg_common_01");
		}


		public void ShowPanel(CallBack _buildingClick = null)
		{
			gameObject.SetActive(true);
			ShowType = MapInfoType.SociatyBuilding;
			InitConfigList();

			// Captured before the request so that a reply arriving after the user picked another
			// building does not redraw with the wrong selection.
			int _index = currSelectIndex;
			MapBuildingModel.Instance.GetSociaBuildingDataFromServce(configList[_index], 0, ()=>{
				// Unity's overloaded == reports a destroyed component as null, so a reply arriving
				// after the panel is gone does nothing.
				if(this == null)
				{
					return;
				}
				if(currSelectIndex == _index)
					RefreshInfoPanel();
			});
		}


		/// <summary>
		/// Unlike ShowPanel, this neither activates the object nor resets ShowType. It keeps the
		/// tile and callback that the build button later passes on.
		/// </summary>
		public void RefreshPanel(TileMapData45R dataTile ,CallBack<MapBuildingConfig> _buildingClick = null)
		{
			_dataTile = dataTile;
			InitConfigList();
			buildingClick = _buildingClick;
			int _index = currSelectIndex;
			MapBuildingModel.Instance.GetSociaBuildingDataFromServce(configList[_index], 0, ()=>{
				if(this == null)
				{
					return;
				}
				if(currSelectIndex == _index)
					RefreshInfoPanel();
			});
		}

		/// <summary>
		/// Any ShowType other than SociatyBuilding yields an empty list, and both callers index it
		/// straight away.
		/// </summary>
		public void InitConfigList()
		{
			if(ShowType == MapInfoType.SociatyBuilding)
			{
				configList = SociatySystemModel.Inst.MySociatyData.GetOpenBuildingList();
			}else
			{
				configList = new List<MapBuildingConfig>();
			}
		}

		/// <summary>
		/// Row callback for a building list: shows a status label, marks the selected row, and on
		/// click selects the building and fetches its data.
		/// </summary>
		void RefreshConfigItem(Transform _trans, int _index)
		{
			MapBuildingConfig _data = configList[_index];
			ItemPref pref = _trans.GetComponent<ItemPref>();
            pref.SetData(_data);

			string showCount = "";
			int unlockLv = -1;
			int needLv = -1;
			SociatyData data = SociatySystemModel.Inst.MySociatyData;
			unlockLv = data.GetUnlockLvCanBuildBySid(_data.id);
			needLv = data.Level;

			// An unlockLv of -1 means the guild cannot build this at any level; a guild level
			// below unlockLv gives the locked tip; otherwise the label is blank.
			if(unlockLv == -1)
			{
				showCount = Lang.get("MapBuilding_Tip_5");
			}else if(needLv < unlockLv)
			{
				showCount = Lang.get("MapBuilding_Tip_23");
			}else
			{
				showCount = "";
			}
			pref.SetCount(showCount, TextAnchor.MiddleRight);
			pref.SetSelect(currSelectIndex == _index);
			// unlockLv is captured when the row is bound, so a later level change only affects
			// clicks once the row is rebound. Rows that can never be built ignore clicks.
			pref.SetClick((GameObject _btn)=>{
				if(unlockLv == -1)
				{
					return;
				}
				currSelectIndex = _index;
				RefreshInfoListItemSelect();
				MapBuildingModel.Instance.GetSociaBuildingDataFromServce(_data, 0, ()=>{
					if(this == null || currSelectIndex != _index)
					{
						return;
					}
					RefreshInfoPanel();
				});
            }, true);
		}



		/// <summary>
		/// Reads the data cached by the preceding server request, rebuilds donateResType, fills the
		/// header and re-creates both tabs.
		/// </summary>
		private void RefreshInfoPanel()
		{
			currBuildingData = MapBuildingModel.Instance.GetSociatyBuildData((int)CurrSelectConfig.id);
			donateResType.Clear();

			for(int i = 0; i < CurrSelectConfig.canDonateRes.Length; i++)
			{
				donateResType.Add((ResType)CurrSelectConfig.canDonateRes[i]);
			}

			RefreshInfoPanelPart1();
			List<string> tabName = new List<string>();                       
			tabName.Add(Lang.get("MapBuilding_InfoPanel_Tip1"));
			tabName.Add(Lang.get("MapBuilding_InfoPanel_Tip2"));
			// Both are set before InitData builds the tabs, so that OnTagInit can add a red point
			// to the second tab.
			ptg.needInitCallBack = true;
			ptg.OnInitTagCallback = OnTagInit;
			ptg.InitData(tabName, OnTagChange, null, new Vector2(124f, 0), currSelectTag, false, "Atlas/NewTagIcon/NewTagIconAtlas_RGB");
		}

		void OnTagInit(int _index, GameObject obj)
		{
			// Only the second tab gets a red point; a tab without a RedPointPref child is skipped.
			if(_index == 1)
			{
				RedPointPref pref = UIUtils.GetChild<RedPointPref>(obj, "RedPointPref", false);
				if(pref != null)
				{
					pref.Init(RedPointType.Union_MapBuilding);
				}
			}
		}


		void OnTagChange(int _index, GameObject nobj, GameObject oobg)
		{
			currSelectTag = _index;
			// Exactly one of Part2 and Part3 is active, chosen by the new tab index, before that
			// part is filled.
			part2.gameObject.SetActive(currSelectTag == 1);
			part3.gameObject.SetActive(currSelectTag == 0);
			if(currSelectTag == 1)
            {
				RefreshInfoPanelPart2();
            }else if(currSelectTag == 0)
            {
                RefreshInfoPanelPart3();
            }
		}

		private void RefreshInfoPanelPart1()
		{
			MapBuildingConfig config = CurrSelectConfig;
			nameText.text = config.name;
			SeasonConfig season = SeasonModel.Instance.GetCurSeasonConfig();
			desc1.text = config.desc;
		}

		private void RefreshInfoPanelPart2()
		{
            RefrehRightPanelTip();
			// Takes the building's own list, so the row count follows the server data fetched for
			// the current selection.
			dataList = currBuildingData.MapBuildList;
			buildingList2.StartUpdataDragInfo(dataList.Count, RefreshDataItem);
		}

		private void RefrehRightPanelTip()
		{
			// tip1 explains a build that is unavailable or level-locked; tip2 announces the next
			// change reported by GetNextCanBuildNumChangeOnLv.
			SociatyData sociatyData = SociatySystemModel.Inst.MySociatyData;
			int unlockLv = sociatyData.GetUnlockLvCanBuildBySid(CurrSelectConfig.id);
			if(unlockLv == -1)
			{
				tip1.text = Lang.get("MapBuilding_Tip_5");
				tip2.text = "";
			}else
			{
				if(sociatyData.Level < unlockLv)
				{
					tip1.text = Lang.get("MapBuilding_InfoPanel_Tip5", Lang.get("RankType_ArmyGroup"), unlockLv);
					KeyValuePair<int, int> curGetKvp = sociatyData.GetNextCanBuildNumChangeOnLv(CurrSelectConfig.id);
					// Only a positive Key produces the Tip6 line, filled with Key and a green
					// Value; otherwise tip2 is cleared.
					if(curGetKvp.Key > 0)
					{
						tip2.text = Lang.get("MapBuilding_InfoPanel_Tip6", Lang.get("RankType_ArmyGroup"), curGetKvp.Key, ColorTools.HandlerTextAddColor(ColorTools.Color_NewGreen, curGetKvp.Value.ToString()));
					}else
					{
						tip2.text = "";
					}
				}else
				{
					KeyValuePair<int, int> curGetKvp = sociatyData.GetNextCanBuildNumChangeOnLv(CurrSelectConfig.id);
					if(curGetKvp.Key > 0)
					{
						tip2.text = Lang.get("MapBuilding_InfoPanel_Tip6", Lang.get("RankType_ArmyGroup"), curGetKvp.Key, ColorTools.HandlerTextAddColor(ColorTools.Color_NewGreen, curGetKvp.Value.ToString()));
					}else
					{
						tip2.text = "";
					}
				}
			}
		}


		/// <summary>
		/// Fills one built-instance row: level, name from the selected config, coordinates, a
		/// jump-to-position button, and a state label and colour.
		/// </summary>
		void RefreshDataItem(Transform _trans, int _index)
		{
			MapTileBuildingData _data = dataList[_index];
			Text nameText = _trans.Find("name").GetComponent<Text>();
			AorText lvText = _trans.Find("name/lv").GetComponent<AorText>();
			AorButton posBtn = _trans.Find("posBtn").GetComponent<AorButton>();
			AorText posText = posBtn.transform.Find("Text").GetComponent<AorText>();
			Text stateText = _trans.Find("state").GetComponent<Text>();
			lvText.text = Lang.get("Common_Level_4", _data.Lv);
			// A fresh event replaces any listener left over from what the reused row showed
			// before, so the button jumps only to this row's u, v.
			posBtn.onClick = new Button.ButtonClickedEvent();
            posBtn.onClick.AddListener(()=>{
				FunctionGuide.Instance.GuideMapView_Pos(_data.u, _data.v, null, MapJumpType.JustShowSelect);
			});
			nameText.text = CurrSelectConfig.name;

			posText.text = Lang.get("Common_PositionShow", _data.u, _data.v);
			MapBuildingState state = _data.GetCurBuildingState();
			stateText.text = Lang.get("MapBuildingState_" + ((int)state));
			stateText.color = _data.GetStateColor(state);
		}

        private void RefreshInfoListItemSelect()
        {
        }




		void RefreshInfoPanelPart3()
		{
            RefrehRightPanelTip();
			int maxNum = currBuildingData.GetCurrMaxValue();
			int curNum = currBuildingData.GetCurrValue();

			needNumSilder.maxValue = (float)(maxNum);
			needNumSilder.value = (float)curNum;
			needNumText.text = string.Format(@"{0}/{1}", curNum, maxNum); 

			part3Tip1.text = Lang.get("MapBuilding_InfoPanel_Tip3" , currBuildingData.currBuildNum , currBuildingData.GetCanBuildNum());
			part3Tip2.text = Lang.get("MapBuilding_InfoPanel_Tip4" , currBuildingData.currBuildNum , currBuildingData.GetBuildMaxNum());

			// Remaining capacity, floored at 0. With max 1000 and current 700, the sliders can
			// share 300 in total.
			int maxCanDonate = (maxNum - curNum);
			maxCanDonate = maxCanDonate < 0 ? 0 : maxCanDonate;
			// Only the first three donatable types get rows; rows without a type are hidden.
			for(int i = 0; i < 3 ; i++)
			{
				silderNode[i].gameObject.SetActive(i < donateResType.Count);
				if(i < donateResType.Count)
				{
					ResType curResType = donateResType[i];
					Slider _tempSlider = silders[i];
					Text _showText = showTexts[i];
					icons[i].LoadImage ("Atlas/Common/RGB/Common_RGB", GameUtils.GetResSpriteNameByType_2(curResType));
					long value = PlayerModel.Inst.GetCoinCount(curResType);
					// Each slider caps at the lesser of the player's stock and the remaining
					// capacity; for example, 80 wood against 300 gives a cap of 80.
					_tempSlider.maxValue = Mathf.Min(value, maxCanDonate);
					_tempSlider.minValue = 0;
					_tempSlider.value = 0;
					_showText.text = GameUtils.NumToFormatString ((int)_tempSlider.value);
					// Part3 is redrawn after every donation and tab switch, so old listeners
					// holding a stale maxCanDonate are removed first.
					_tempSlider.onValueChanged.RemoveAllListeners ();
					_tempSlider.onValueChanged.AddListener ((float _value) => 
					{
						// Keeps the sum of all sliders within maxCanDonate. With 300 left and wood
						// at 200, dragging mineral to 250 gives 300 - 200 = 100, so mineral is set
						// to 100.
						int otherValue = 0;
						for(int t = 0; t < donateResType.Count; t++)
						{
							if(!silders[t].Equals(_tempSlider))
							{
								otherValue += (int)silders[t].value;
							}
						}
						int nowCanDonate = maxCanDonate - otherValue;

						int targetValue = Mathf.Min((int)_value, nowCanDonate, (int)_tempSlider.maxValue);
						_tempSlider.value = targetValue;
						_showText.text = GameUtils.NumToFormatString ((int)_tempSlider.value);
					});
				}
			}

			int unlockLv = -1;
			int needLv = -1;
			SociatyData data = SociatySystemModel.Inst.MySociatyData;
			unlockLv = data.GetUnlockLvCanBuildBySid(CurrSelectConfig.id);
			needLv = data.Level;

			// Grey when the building cannot be built, the guild level is too low, capacity is
			// zero, or the two build counts are equal. The click repeats these checks except the
			// capacity one and shows the matching tip.
			btn1.SetGray(unlockLv == -1 || needLv < unlockLv || (maxNum == 0 ) || currBuildingData.GetCanBuildNum() == currBuildingData.GetBuildMaxNum());
			btn1.onClick.RemoveAllListeners();
			btn1.onClick.AddListener(()=>{
				if(unlockLv == -1)
				{
					PopViewManager.Instance.ShowFloatView(Lang.get("MapBuilding_Tip_5"), 0.5f, 0);
					return;
				}
				if(needLv < unlockLv)
				{
					PopViewManager.Instance.ShowFloatView(Lang.get("MapBuilding_Tip_23"), 0.5f, 0);
					return;
				}

                if (currBuildingData.GetCanBuildNum() == currBuildingData.GetBuildMaxNum())
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("MapBuilding_Tip_22"), 0.5f, 0);
                    return;
                }
				// Types the building does not accept read as 0, so the request always carries
				// three amounts.
				int wnum = GetUseValueForType(ResType.Res_Wood);
				int mnum = GetUseValueForType(ResType.Res_Mineral);
				int inum = GetUseValueForType(ResType.Res_Iron);
				if(wnum + mnum + inum <= 0)
				{
					PopViewManager.Instance.ShowFloatView(Lang.get("MapBuilding_Tip_17"), 0.5f, 0);
					return;
				}
				// On reply, the spent amounts are deducted locally and the new donation total is
				// parsed from the reply's string value. Part3 is then redrawn, which resets every
				// slider to 0.
				GameNetBase.getNet<MapBuildingNet>().CreateDonateMapBuilding((int)CurrSelectConfig.id, 0, wnum, mnum, inum, (object arr)=>
				{
					if(wnum > 0)
					{
						PlayerModel.Inst.UseCoinResource(ResType.Res_Wood, wnum);
					}
					if(mnum > 0)
					{
						PlayerModel.Inst.UseCoinResource(ResType.Res_Mineral, mnum);
					}
					if(inum > 0)
					{
						PlayerModel.Inst.UseCoinResource(ResType.Res_Iron, inum);
					}
					
					Erl.ErlType erl = arr as Erl.ErlType;
					currBuildingData.currDonateValue = StringUtils.Str2Int(erl.GetValueString());

					RefreshInfoPanelPart3();
					PopViewManager.Instance.ShowFloatView(Lang.get("MapBuilding_Donate_Tip"), 0.5f, 0);
				});
			});


			// Greyed for anyone but the President, or when the current count reaches either limit.
			// Visibility depends on Position comparing at or below Vice_President7 instead.
			btn2.SetGray(unlockLv == -1 || needLv < unlockLv || SociatySystemModel.Inst.MySelf.Position!= SociatyPositionType.President ||(currBuildingData.currBuildNum >= currBuildingData.GetBuildMaxNum()) ||
				(currBuildingData.currBuildNum >= currBuildingData.GetCanBuildNum()));

			btn2.gameObject.SetActive( SociatySystemModel.Inst.MySelf.Position <= SociatyPositionType.Vice_President7);
			btn2.onClick.RemoveAllListeners();
			btn2.onClick.AddListener(()=>{
				//建造
				if(unlockLv == -1)
				{
					PopViewManager.Instance.ShowFloatView(Lang.get("MapBuilding_Tip_5"), 0.5f, 0);
					return;
				}
				if(needLv < unlockLv)
				{
					PopViewManager.Instance.ShowFloatView(Lang.get("MapBuilding_Tip_23"), 0.5f, 0);
					return;
				}
				if(SociatySystemModel.Inst.MySelf.Position != SociatyPositionType.President)
				{
					PopViewManager.Instance.ShowFloatView(Lang.get("MapBuilding_Tip_16"), 0.5f, 0);
					return;
				}
				if(currBuildingData.currBuildNum >= currBuildingData.GetBuildMaxNum())
				{
					PopViewManager.Instance.ShowFloatView(Lang.get("MapBuilding_Tip_15", currBuildingData.Config.name), 0.5f, 0);
					return;
				}
				if(currBuildingData.currBuildNum >= currBuildingData.GetCanBuildNum())
				{
					PopViewManager.Instance.ShowFloatView(Lang.get("MapBuilding_Tip_10"), 0.5f, 0);
					return;
				}

				// From the map guide's callback, opens the build view with the map view, the
				// stored tile, and MapBuildingModel.BuildMapBuilding as its callback.
				FunctionGuide.Instance.GuideMapView(()=>{
					ShowWindowManager.Instance.OpenUI(Def.eWindowType.MapBuildAndMoveView,ELoadType.Async, MapModel.Instance.GetMapViewCotroller().mapView, Lang.get("BuildingUpgrade_Build"), _dataTile
						, new CallBack<object[]>(MapBuildingModel.Instance.BuildMapBuilding), currBuildingData.Config, null);
				});
				if(buildingClick != null)
				{
					buildingClick(currBuildingData.Config);
				}
			});
		}

		/// <summary>
		/// Finds a resource type's slider through its position in donateResType; -1 means there is
		/// no slider, so the result is 0.
		/// </summary>
		private int GetUseValueForType(ResType type)
		{
			Slider _slider = null;
			int index = donateResType.IndexOf(type);
			if(index == -1){return 0;}
			_slider = silders[index];
			return (int)_slider.value;
		}

		public void HidePanel()
		{
			gameObject.SetActive(false);
			ShowWindowManager.Instance.CloseUI(Def.eWindowType.MapSociatyBuildingSelectBuildWindow, null);
		}


		protected override void OnDestroy ()
		{
            base.OnDestroy ();
		}
	
	}
}
