/*
 * Singleton that replays a stored notice of a Role or Sociaty city being attacked, and leads the
 * player to a map position for revenge. OnCityExlie reads a '+'-joined record from player prefs,
 * clears it and opens the notice window. A busy flag blocks a second showing until the window's
 * callback runs. MapRevenge moves the map view to a position. For Role targets it also waits for
 * that tile's map info to arrive, then checks whether the target is still there before offering a
 * revenge item.
 */
using UnityEngine;
using System;
using HonorFore.App;
using HonorCore;
using GameLib;
using HonorCore.Misc;
using HonorCore.Time;
using HonorCore.Net;
using HonorCore.Net.Erl;
using HonorCore.Enent;
using HonorFore.Asset;

namespace GameLib
{
public class CityExlieModel : ModelBase {

    public enum CityExlieType
    {
        Sociaty = 2,    //军团城被攻打
        Role = 1        //玩家城被攻打
    }

    private static CityExlieModel instance;
    private const long StorySid = 920110;

    /// <summary>
    /// Set while a notice is on screen so OnCityExlie does not open another. It is cleared by the
    /// window's callback or through SetInShowCityExlie.
    /// </summary>
    private bool IsInShowCityExlie = false;

    #region Public

    public static CityExlieModel Inst
    {
        get
        {
			if (instance == null)
            {
				instance = new CityExlieModel();
            }
			return instance;
        }
    }

    public bool SetInShowCityExlie
    {
        set{IsInShowCityExlie = value;}
    }

    public void OnCityExlie(CallBack callback)
    {
        // With nothing stored, or a notice already showing, the caller's callback runs at once so
        // the caller's flow still continues.
        if (!PlayerPrefsManager.Instance.HasCityExlieInfo() || IsInShowCityExlie)
        {
            if (callback != null)
            {
                callback();
            }
            return;
        }
        string 
			log = PlayerPrefsManager.Instance.GetCityExlieInfo();
        // The record layout is attacker+_gmailName+city+type. For example, "A+B+C+1" gives
        // attacker A, _gmailName B, city C and type 1 (Role).
        string[] str = log.Split(new char[] { '+' });
        string _attackName = str[0];
        string _gmailName = str[1];
        string _cityName = str[2];
        int _exlieType = StringUtils.Str2Int(str[3]);
        IsInShowCityExlie = true;
        // When already on the map page, the page is reopened and centred on the player's own city
        // before the window opens.
        if (ShowWindowManager.Instance.CurrentStage == Def.eWindowType.MapViewPage)
        {
            ShowWindowManager.Instance.GotoUI(Def.eWindowType.MapViewPage);
            FunctionGuide.Instance.GuideMapView_Pos(MapModel.Instance.MyCityPosX, MapModel.Instance.MyCityPosY, null, MapJumpType.JustShowSelect);
        }
        CallBack cb = ()=>
            {
                IsInShowCityExlie = false;
                if (callback != null)
                {
                    callback();
                }
            };
        
		if (_exlieType == 1)
        {
            PlayerPrefsManager.Instance.ClearCityExlieInfo();
            // The record is cleared before opening so the notice shows once. The window receives
            // _gmailName before _attackName, the reverse of the record order.
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.CityExlieWindow , ELoadType.Default, new object[] { _gmailName, _attackName, _cityName, _exlieType ,cb});
        }
        else if (_exlieType == 2)
        {
            PlayerPrefsManager.Instance.ClearCityExlieInfo();
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.CityExlieWindow , ELoadType.Default, new object[] { _gmailName, _attackName, _cityName, _exlieType , cb});
        }
    }

    public void MapRevenge(Vector2 _pos , string _name , string _uid  , CityExlieType type , CallBack _callBack = null)
    {
        int _posInt = MapUtils.UVToInt(_pos);

        // Set to null first because C# requires the variable to be assigned before the lambda can
        // read it to unsubscribe itself.
        EventCallBack _CheckAtt = null;
        _CheckAtt = (object[] _infos) =>
        {
            var posIn = (Vector2)_infos[2];
            // Updates for other tiles are ignored, and the handler stays subscribed. It acts only
            // on the logic cell computed from _pos with 5.
            if(posIn != MapUtils.GetLogicPos((int)_pos.x,(int)_pos.y,5))
            {
                return;
            }
            Main.Inst.GlobalEvent.RemoveEvent( eNameUI.OnMapInfoUpdate , _CheckAtt);
            MapTileData data = MapModel.Instance.GetMapTileData(_posInt);
            // The prompt appears only when the tile no longer holds a role with this uid.
            // Otherwise the view just shows the tile.
            if(!(data is MapTileRoleData) || (data as MapTileRoleData).OtherplayerInfo.uid != _uid)
            {
                ItemConfig _itemConfig = BagManager.GetItemConfigByChildType(ItemChildType.revenge);
                string strInfo = Lang.get("Map_Revenge_Tip1" , _itemConfig.name , BagManager.Inst.GetItemDataCountBySid(_itemConfig.id));
                PopViewManager.Instance.ShowConfirmView(Lang.get("Map_Revenge_Tip2",_name , _itemConfig.name),"",strInfo,
                                                        (object[] _param)=>{
                                                            // Without one revenge item, a tip is shown and the
                                                            // mall panel opens instead of sending a request.
                                                            if (!BagManager.Inst.CheckItemCountEnough(_itemConfig.id, 1 , false))
                                                            {
                                                                PopViewManager.Instance.ShowFloatView(Lang.get("Map_Revenge_Tip3"));
                                                                ShopMallModel.Inst.OpenPanel(Def.ShopType.Mall,2);
                                                                return;
                                                            }
                                                            GameNetBase.getNet<MapNet>().MapRevenge(_uid,(object _callBackPos)=>
                                                                {
                                                                    var pos = (Vector2)_callBackPos;
                                                                    FunctionGuide.Instance.GuideMapView_Pos((int)pos.x,(int)pos.y, null, MapJumpType.JustShowSelect);
                                                                    // The item is removed locally only after the server
                                                                    // replies with the target's new position.
                                                                    BagManager.Inst.RemoveItemData(_itemConfig.id, 1 , true);
                                                                });
                                                        });
            }
        };
        // Only Role targets get the tile check; Sociaty targets are just shown.
        if(type == CityExlieType.Role)
            Main.Inst.GlobalEvent.AddEvent( eNameUI.OnMapInfoUpdate , _CheckAtt);

        FunctionGuide.Instance.GuideMapView_Pos((int)_pos.x,(int)_pos.y ,_callBack, MapJumpType.JustShowSelect);
    }
    #endregion

}
}
