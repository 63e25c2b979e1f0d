/*
 * Fills one row of the nearby-map list with a single map tile. It caches child widgets once on
 * awake, and SetData either hides the row for null or fills icon, name, level, distance and a
 * relation-colored owner line. The row's four buttons are rebound on every SetData, so a pooled
 * row never keeps a handler from earlier data.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using HonorCore.Enent;
using HonorCore.Misc;
using HonorFore.App;
using HonorFore.GUI.AorUI.layout;
using UnityEngine.Events;

namespace GameLib
{
    public class NearMapItem : MonoSwitch
    {
        AorRawImage icon;

        MapTileData data;
        Transform mTran;
        AorButton gotobtn;
        Transform info;
        AorText lvText;
        AorButton checkBtn;
        AorButton posBtn;
        AorButton collectBtn;

        /// <summary>
        /// Child paths are fixed. A prefab without Icon, Info, Lv/text or the named buttons fails
        /// here when GetComponent runs on a missing transform.
        /// </summary>
        public override void OnAwake()
        {
            base.OnAwake();
            mTran = transform;
            icon = mTran.Find("Icon").GetComponent<AorRawImage>();
            info = mTran.Find("Info");
            gotobtn = info.Find("Btn_Goto").GetComponent<AorButton>();
            lvText = mTran.Find("Lv/text").GetComponent<AorText>();
            checkBtn = info.Find("CheckBtn").GetComponent<AorButton>();
            posBtn = info.Find("PosBtn").GetComponent<AorButton>();
            collectBtn = info.Find("CollectBtn").GetComponent<AorButton>();
        }

        public void SetData(MapTileData _data)
        {
            data = _data;
            // A null tile hides the row and leaves the widgets untouched.
            gameObject.SetActive(data != null);

            if (data == null)
            {
                return;
            }

            MapModel.Instance.SetMapDataUIIcon(_data, icon);
             
            UnityEngine.UI.Text _nameText = info.Find("Name").GetComponent<UnityEngine.UI.Text>();

            UnityEngine.UI.Text _nickName = info.Find("NickName").GetComponent<UnityEngine.UI.Text>();
            // Cleared first so a reused row shows no leftover owner text when the type sets none.
            _nickName.text = "";

            Color32 _color = new Color32();
            // Tile types are grouped first, so the variants of a group share one branch.
            MapInfoType _newType = MapModel.Instance.GetSameMapInfoType(data.Type);
            switch (_newType)
            {
                case MapInfoType.role_show:
                    
                    MapTileRoleData _role = data as MapTileRoleData;
                    _nameText.text = data.Name;

                    // Player guild names are colored green for the player, blue for friends and
                    // red for everyone else. The level box is hidden for players.
                    if (_role.OtherplayerInfo.IsMe)
                        _color = ColorTools.Color_NewGreen_1;
                    else if (_role.OtherplayerInfo.IsFriend)
                        _color = ColorTools.Color_NewBlue;
                    else
                    {
                        _color = ColorTools.Color_NewRed;
                    }
                    _nickName.text = ColorTools.HandlerTextAddColor(_color, _role.OtherplayerInfo.armyGroupName);
                    lvText.transform.parent.gameObject.SetActive(false);
                    break;
                case MapInfoType.resource:
                    MapTileResourceData _resource = data as MapTileResourceData;
                    lvText.transform.parent.gameObject.SetActive(true);
                    // The occupant line appears only when the resource has an owner, colored by
                    // whether the occupying army is the player's, a friend's or neither.
                    if (_resource.OwnerInfo != null)
                    {
                        if (_resource.armyData.IsMineArmy)
                        {
                            _color = ColorTools.Color_NewGreen_1;
                        }
                        else if (_resource.armyData.IsFriendArmy)
                        {
                            _color = ColorTools.Color_NewBlue;
                        }
                        else
                        {
                            _color = ColorTools.Color_NewRed;
                        }
                        _nickName.text = Lang.get("Map_Info_occupant", ColorTools.HandlerTextAddColor(_color, _resource.OwnerInfo.Nickname));
                    }
                    break;
                case MapInfoType.monster:
                    lvText.transform.parent.gameObject.SetActive(true);
                    break;
            }
            // Runs for every type after the switch, so the name and level are always set, even
            // where the level box is hidden.
            _nameText.text = data.Name;
            lvText.text = data.Lv.ToString();

            // Distance is measured from the player's own city to this tile on the current map
            // view.
            info.Find("text_distance").GetComponent<AorText>().text = Lang.get("Special_Kilometer", MapModel.Instance.GetDistance_MyCityAndCur(MapModel.Instance.GetMapViewCotroller().mapView, data));

            //跳转到目标地图
            gotobtn.onClick.RemoveAllListeners();
            // The handlers read the data field when clicked, not when bound, so they act on
            // whatever tile the row holds at that time.
            gotobtn.onClick.AddListener(() => {
                FunctionGuide.Instance.GuideMapView_Pos(data.u, data.v, null, MapJumpType.OpenMenu);
                ShowWindowManager.Instance.CloseUI(Def.eWindowType.NearMapWindow);
            });

            //显示坐标
            var posText = posBtn.transform.Find("Text").GetComponent<UnityEngine.UI.Text>();
            posText.text = Lang.get("Common_PositionShow", data.u, data.v);
            // Replacing the whole event, like RemoveAllListeners above, keeps a reused row from
            // stacking one handler per SetData call.
            posBtn.onClick = new Button.ButtonClickedEvent();
            posBtn.onClick.AddListener(() =>
            {
                ShowWindowManager.Instance.CloseUI(Def.eWindowType.NearMapWindow);
                MapViewController.JumpMapPoint(data.u,data.v, MapJumpType.JustShowSelect);
            });

            checkBtn.onClick = new Button.ButtonClickedEvent();
            checkBtn.onClick.AddListener(() =>
            {
                // Opens the map function menu's view action for this tile.
                MapFuncMenuManage.Inst.OnFuncClick(PlayerMapFunc.ChaKan,data);
            });

            collectBtn.onClick = new Button.ButtonClickedEvent();
            collectBtn.onClick.AddListener(() =>
            {
                // Shares this tile's coordinates to chat as a location message.
                CommonModel.Inst.ShareMsgToChat(ShareType.Localization, data.u,data.v);
            });
        }
    }
}
