/*
 * Keeps a floating marker over the map town currently shown. SetPanelInfo stores the view and town
 * data, then either hides every marker or rebuilds the one for that town. Markers live in flagDic,
 * keyed by tile UV string, with one marker shared by every tile key the town covers; hidden
 * markers wait in flagPoolList for reuse by CreateFloating. UpdataFloating fills the external and
 * interior defence flags with army counts and sets up the fight sub-panel. Queue-change events and
 * a map net listener registered in OnStart trigger refreshes, and OnDestroy unregisters both and
 * destroys all markers.
 */
using HonorCore;
using HonorCore.Config;
using HonorCore.Enent;
using HonorCore.Misc;
using HonorCore.Net;
using HonorCore.Net.Erl;
using HonorCore.Time;
using HonorFore.App;
using HonorFore.Asset;
using HonorFore.GUI.AorUI;
using HonorFore.GUI.AorUI.Components;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
namespace GameLib
{
	public class MapCityFightPanel : MonoSwitch
	{
		/// <summary>
		/// Tile UV key to marker; a town of Config.type by Config.type tiles puts the same marker
		/// under each of its keys.
		/// </summary>
		private Dictionary<string, FloatingItemHandler> flagDic;

		/// <summary>
		/// Inactive markers renamed Hide, waiting to be reused.
		/// </summary>
		private List<FloatingItemHandler> flagPoolList;

		private MapTileTownData data;

		private MSGQueueItemData magquedata;

		private MapTileView mapView;

		public override void OnAwake()
		{
			base.OnAwake();
			this.flagDic = new Dictionary<string, FloatingItemHandler>();
			this.flagPoolList = new List<FloatingItemHandler>();
		}

		protected override void OnStart()
		{
			base.OnStart();
			Main.Inst.GlobalEvent.AddEvent(MSGQueueState.QueueChange, new EventCallBack(this.OnQueueChange));
			GameNetBase.getNet<MapNet>().AddMapCityPointArmyNumChangeListen(new CallBack<ErlType>(this.UpdateMapCityPointArmyNumChange));
		}

		private void OnQueueChange(params object[] args)
		{
			// Events that arrive before SetPanelInfo has supplied a view and town are ignored.
			if (this.mapView == null || this.data == null)
			{
				return;
			}
			MSGQueueType mSGQueueType = (MSGQueueType)args[0];
			if (mSGQueueType == MSGQueueType.MapCityState)
			{
				// A city-state change rebuilds the marker through SetPanelInfo, which also
				// re-reads magquedata.
				this.SetPanelInfo(this.mapView, this.data);
			}
			else if (mSGQueueType == MSGQueueType.Formation)
			{
				// For a formation event args[2] carries the army. Defending or patrolling armies
				// are matched by their end tile and returning ones by their start tile; other
				// states leave the key null, so nothing refreshes.
				MapArmyData army = args[2] as MapArmyData;
				string key = null;
				if (army.State == FormationState.Mapcity_Defense || army.State == FormationState.Patrol)
				{
					key = army.endPosInt.ToString();
				}
				else if (army.State == FormationState.March_GoBack)
				{
					key = army.startPosInt.ToString();
				}
				if (!string.IsNullOrEmpty(key) && this.flagDic.ContainsKey(key))
				{
					this.UpdataFloating(key);
				}
			}
		}

		public void SetPanelInfo(MapTileView _mapView, MapTileTownData _data)
		{
			this.data = _data;
			this.mapView = _mapView;
			if (this.data == null)
			{
				this.Hide();
			}
			else
			{
				this.magquedata = MSGQuequeManager.Inst.GetMSGQueue((long)this.data.GetPosInt, MSGQueueType.MapCityState);
				this.Show();
			}
		}

		private void Show()
		{
			// Every tracked key is hidden first, which empties flagDic, so the check below always
			// leads to a fresh marker at the town's UV anchor.
			this.HideAllFloating();
			int u = this.data.Config.UVCoord[0];
			int v = this.data.Config.UVCoord[1];
			string key = MapUtils.UVToStr(u, v);
			if (!this.flagDic.ContainsKey(key))
			{
				this.CreateFloating(key);
			}
			// If CreateFloating found no live tile, no key was added and this call returns without
			// effect.
			this.UpdataFloating(key);
		}

		private void UpdateMapCityPointArmyNumChange(ErlType message)
		{
			if (this.data == null)
			{
				return;
			}
			// Element 0 of the message holds the external defence count and element 1 the interior
			// one, both parsed from strings.
			ErlArray erlArray = message as ErlArray;
			this.data.externalDefenceData.CityPiontArmyNum = StringUtils.Str2Int(erlArray.Value[0].GetValueString());
			this.data.interiorDefenceData.CityPiontArmyNum = StringUtils.Str2Int(erlArray.Value[1].GetValueString());
			this.UpdataFloating(this.data.GetCityPosStr());
		}

		private void CreateFloating(string key)
		{
			Vector2 cityUV = MapUtils.StrToUV(key);
			TileShowInfo liveTile = this.mapView.GetLiveTile((int)cityUV.x, (int)cityUV.y, true);
			if (liveTile == null)
			{
				return;
			}
			// The marker follows the tile's child named tile#.
			Transform t = liveTile.transform.Find("tile#");
			FloatingItemHandler item = null;
			// With an empty pool the prefab loads with ELoadType.Sync, so item is meant to
			// be assigned by the callback before the code below reads it.
			if (this.flagPoolList.Count == 0)
			{
				ResourceTool.CreatObj("TSUprefabs/MapView/MapShowItem", delegate(GameObject cloneShowItem)
				{
					cloneShowItem.SetActive(true);
					RectTransform itemRect = cloneShowItem.GetComponent<RectTransform>();
					item = AppMain.Instance.GetManager<AorUIManager>().AddFloatingUiItemToUIBackLayer(t, itemRect, this.mapView.viewCamera, Vector2.zero, Vector2.zero, ScaleType.UniformScale, 100f, ScaleModeType.OnlyScale);
				}, ELoadType.Sync, true, Main.Inst.GetManager<AorUIManager>().UIBackLayer);
			}
			else
			{
				// A pooled marker is retargeted to the new tile and, if already initialised,
				// repositioned on screen straight away.
				item = this.flagPoolList[0];
				item.gameObject.SetActive(true);
				item.FloatingTarget = t;
				if (item.IsInit)
				{
					item.setPostionOnScreen();
				}
				this.flagPoolList.RemoveAt(0);
			}
			item.ItemScaleDef = 3.74f;
			// Example: a type-2 town anchored at (10,20) registers (10,20), (11,20), (10,19) and
			// (11,19), all pointing to this marker. Add throws on a key already present, which
			// Show avoids by hiding everything first.
			for (int i = 0; i < this.data.Config.type; i++)
			{
				for (int j = 0; j < this.data.Config.type; j++)
				{
					Vector2 tileUV = new Vector2(cityUV.x + (float)i, cityUV.y - (float)j);
					string tileKey = MapUtils.UVToStr((int)tileUV.x, (int)tileUV.y);
					this.flagDic.Add(tileKey, item);
				}
			}
		}

		private void UpdataFloating(string key)
		{
			if (this.data == null)
			{
				return;
			}
			if (!this.flagDic.ContainsKey(key))
			{
				return;
			}
			FloatingItemHandler floatingItemHandler = this.flagDic[key];
			if (floatingItemHandler == null)
			{
				return;
			}
			// The key is written into the marker's name so the load callback in SetFloatFightPanel
			// can tell whether the marker still belongs to this key.
			floatingItemHandler.name = key;
			Transform cityPoint = floatingItemHandler.transform.Find("MapCityPoint");
			AorImage externalFlag = cityPoint.Find("Flag").GetComponent<AorImage>();
			AorImage interiorFlag = cityPoint.Find("Flag2").GetComponent<AorImage>();
			Text externalNum = cityPoint.Find("Flag/Num/Writing").GetComponent<Text>();
			Text interiorNum = cityPoint.Find("Flag2/Num/Writing").GetComponent<Text>();
			cityPoint.gameObject.SetActive(true);
			string pointExternalFlagName = this.data.GetPointExternalFlagName();
			// An empty flag name hides that flag and leaves its count text unchanged.
			bool hasExternal = !string.IsNullOrEmpty(pointExternalFlagName);
			externalFlag.gameObject.SetActive(hasExternal);
			if (hasExternal)
			{
				externalFlag.LoadImage("Atlas/MapView/RGB/MapView_RGB", pointExternalFlagName, null, "Atlas/MapView/RGB/MapViewMat");
				externalNum.text = this.data.externalDefenceData.CityPiontArmyNum.ToString();
			}
			string pointInteriorFlagName = this.data.GetPointInteriorFlagName();
			bool hasInterior = !string.IsNullOrEmpty(pointInteriorFlagName);
			interiorFlag.gameObject.SetActive(hasInterior);
			if (hasInterior)
			{
				interiorFlag.LoadImage("Atlas/MapView/RGB/MapView_RGB", pointInteriorFlagName, null, "Atlas/MapView/RGB/MapViewMat");
				interiorNum.text = this.data.interiorDefenceData.CityPiontArmyNum.ToString();
			}
			this.SetFloatFightPanel(this.data, key.ToString());
			// Moving the marker last among its siblings draws it above the others.
			floatingItemHandler.transform.SetAsLastSibling();
		}

		private void SetFloatFightPanel(MapTileTownData data, string _key)
		{
			if (!this.flagDic.ContainsKey(_key.ToString()))
			{
				return;
			}
			Transform pare = this.flagDic[_key].transform;
			// The city-state queue is looked up by position, but the giving-up queue by the town's
			// config id.
			MSGQueueItemData cityStateQueue = MSGQuequeManager.Inst.GetMSGQueue((long)data.GetPosInt, MSGQueueType.MapCityState);
			MSGQueueItemData givingUpQueue = MSGQuequeManager.Inst.GetMSGQueue(data.Config.id, MSGQueueType.GivingUpCity);
			Transform tempPare = pare.Find("MapCityPoint/CityFightPoint");
			if (cityStateQueue == null && givingUpQueue == null)
			{
				// With neither queue running, the fight sub-panel is emptied.
				UIUtils.ClearChildren(tempPare);
			}
			else
			{
				MapCityFightFloatPanel.LoadAndSetPref(tempPare, data, delegate(GameObject obj)
				{
					// The loaded prefab is discarded if the marker was hidden or reassigned
					// meanwhile, so its name no longer equals the key, or if the anchor already
					// holds more than one child.
					if (pare.name != _key || tempPare.childCount > 1)
					{
						UnityEngine.Object.Destroy(obj);
					}
				});
			}
		}

		private void ClearAllFloating()
		{
			List<string> list = new List<string>(this.flagDic.Keys);
			for (int i = 0; i < list.Count; i++)
			{
				if (this.flagDic[list[i]] != null)
				{
					UnityEngine.Object.Destroy(this.flagDic[list[i]].gameObject);
				}
			}
			for (int j = 0; j < this.flagPoolList.Count; j++)
			{
				if (this.flagPoolList[j] != null)
				{
					UnityEngine.Object.Destroy(this.flagPoolList[j].gameObject);
				}
			}
			// Both collections are emptied after destruction so no entry refers to a destroyed
			// marker.
			this.flagPoolList.Clear();
			this.flagDic.Clear();
		}

		private void HideAllFloating()
		{
			// The key list is copied because HideFloating removes entries from flagDic while this
			// loop runs.
			List<string> list = new List<string>(this.flagDic.Keys);
			for (int i = 0; i < list.Count; i++)
			{
				this.HideFloating(list[i]);
			}
		}

		public void HideFloating(string key)
		{
			if (!this.flagDic.ContainsKey(key))
			{
				return;
			}
			FloatingItemHandler floatingItemHandler = this.flagDic[key];
			if (floatingItemHandler != null)
			{
				floatingItemHandler.gameObject.SetActive(false);
				floatingItemHandler.name = "Hide";
				this.flagPoolList.Add(floatingItemHandler);
			}
			this.flagDic.Remove(key);
		}

		public void Hide()
		{
			this.HideAllFloating();
		}

		protected override void OnDestroy()
		{
			// Fresh delegates equal to the registered ones are enough for removal.
			Main.Inst.GlobalEvent.RemoveEvent(MSGQueueState.QueueChange, new EventCallBack(this.OnQueueChange));
			GameNetBase.getNet<MapNet>().RemoveMapCityPointArmyNumChangeListen();
			this.ClearAllFloating();
			base.OnDestroy();
		}
	}
}
