/*
 * Shows the player's saved map positions as a scrolling list, split into tabs. OnStart wires the
 * close button, takes an optional MapTileView from the window's start arguments and builds the tab
 * bar. Picking a tab in _OnTypeClick fills _dataList from FavoriteWindowModel's shared list and
 * calls RefreshView. The scroll list then calls RefreshItem for each row, which binds the row's
 * text, icon and buttons for locating, sharing, deleting and renaming the entry. Delete and rename
 * go to the server through MapNet, and the local lists change only in the reply callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using HonorFore.GUI.AorUI.layout;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;
using HonorCore.Net;
using HonorCore.Misc;
using HonorFore.App;


namespace GameLib
{
    public class FavoriteWindow : AorWindowBase
    {
        AorButton _btnClose;
        MapTileView _mapView;
        PageTagManager _pageTag;
        MyScrollList _myScrollList;

        /// <summary>
        /// Rows for the current tab: the model's own list on tab 0, otherwise a filtered copy.
        /// </summary>
        List<FavoriteMapPosData> _dataList;

        UnityEngine.UI.Text _Title;
        int _nowTagType = 0;

        protected override void OnStart()
        {
            base.OnStart();
            _btnClose = transform.Find("closeBtn/close").GetComponent<AorButton>();
            _btnClose.onClick.AddListener(_Close);

            _myScrollList = transform.Find("ListPanel/ScrollList").GetComponent<MyScrollList>();

            // FavoriteWindowModel.OpenFavoritePanel passes the map view as the only argument; if
            // the first argument is anything else, _mapView stays null.
            object[] objs = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.FavoriteWindow);
            if (objs != null && objs.Length > 0)
            {
                if (objs[0] is MapTileView)
                {
                    _mapView = objs[0] as MapTileView;
                }
            }

            _Title = transform.Find("Background/Txt_Title").GetComponent<UnityEngine.UI.Text>();
            _Title.text = Lang.get("Map_Favorites_Title_0");

            _pageTag = transform.Find("LeftPageTagPref").GetComponent<PageTagManager>();
            // GetTypeNameList builds a new list on each read, so inserting the "all" label here
            // changes no other caller's list; it shifts every type tab up to index 1 and beyond.
            List<string> listname = GetTypeNameList;
            listname.Insert(0, Lang.get("BagScreenName_0"));
            _pageTag.needInitCallBack = true;
            // Both icon lists follow the label order: all, resource, friend, enemy.
            List<string> iconlist = new List<string>() { GameUtils.GetTagIconName(NewTagIconType.All, TagState.UnSelect), GameUtils.GetTagIconName(NewTagIconType.Resource, TagState.UnSelect), GameUtils.GetTagIconName(NewTagIconType.Friend_Favorite, TagState.UnSelect), GameUtils.GetTagIconName(NewTagIconType.Enemy, TagState.UnSelect) };
            List<string> SelectIconList = new List<string>() { GameUtils.GetTagIconName(NewTagIconType.All, TagState.Select), GameUtils.GetTagIconName(NewTagIconType.Resource, TagState.Select), GameUtils.GetTagIconName(NewTagIconType.Friend_Favorite, TagState.Select), GameUtils.GetTagIconName(NewTagIconType.Enemy, TagState.Select) };
            _pageTag.InitData(listname, iconlist, SelectIconList, _OnTypeClick, null, new Vector2(4, -108), 0, false, "Atlas/NewTagIcon/NewTagIconAtlas_RGB");
        }

        void _Close()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.FavoriteWindow);
        }

        void _OnTypeClick(int index, GameObject nowTag, GameObject oldTag)
        {
            _nowTagType = index;
            // The tab index is compared straight to the FavoriteType value, so tab k shows entries
            // whose type casts to k.
            if (index == 0)
            {
                // On this tab _dataList is the model's list itself, not a copy.
                _dataList = FavoriteWindowModel.Inst.FavoriteDataList;
            }
            else
            {
                // FindAll returns a new list and skips null entries.
                _dataList = FavoriteWindowModel.Inst.FavoriteDataList.FindAll(x =>
                {
                    return x != null && (int)x.fType == index;
                });
            }

            // For example, tab 2 reads the key "Map_Favorites_Title_2".
            string titleByte = "Map_Favorites_Title_" + index;
            _Title = transform.Find("Background/Txt_Title").GetComponent<UnityEngine.UI.Text>();
            _Title.text = Lang.get(titleByte);

            RefreshView();
        }


        /// <summary>
        /// index is the first row to show. The default 0 goes back to the top, while delete passes
        /// the current index to keep the scroll position. _dataList is only set in _OnTypeClick, so
        /// a tab callback must run before this.
        /// </summary>
        public void RefreshView(int index = 0)
        {
            _myScrollList.StartUpdataDragInfo(_dataList.Count, RefreshItem, "TSUprefabs/MapCollectWindow/FavoriteItem", index);
        }

        /// <summary>
        /// Row objects are reused, so every button's listeners are cleared before binding to this
        /// entry; otherwise a click would also act on entries the row showed before.
        /// </summary>
        public void RefreshItem(Transform trans, int index)
        {
            FavoriteMapPosData _data = _dataList[index];

            AorInputField nameInput = trans.Find("InputField").GetComponent<AorInputField>();
            nameInput.text = _data.name;

            Text posTxt = trans.Find("PosBtn/Text").GetComponent<Text>();
            posTxt.text = Lang.get("Common_PositionShow", _data.u, _data.v);

            AorText levelTxt = nameInput.transform.Find("Txt_Name/Btn3/Txt_Desc").GetComponent<AorText>();
            // The level label is blank when posLv is zero or less.
            levelTxt.text = _data.posLv > 0 ? Lang.get("HeroView_Level_2", _data.posLv) : "";

            AorRawImage iconImg = trans.Find("rowIcon").GetComponent<AorRawImage>();
            iconImg.LoadImage(_data.TileData.UIIconPath);

            AorButton tempBtn = trans.Find("PosBtn").GetComponent<AorButton>();
            tempBtn.onClick.RemoveAllListeners();
            tempBtn.onClick.AddListener(() =>
            {
                FunctionGuide.Instance.GuideMapView_Pos(_data.u, _data.v, null, MapJumpType.JustShowSelect);
            });
            tempBtn = trans.Find("CollectBtn").GetComponent<AorButton>();
            tempBtn.onClick.RemoveAllListeners();
            tempBtn.onClick.AddListener(() =>
            {
                CommonModel.Inst.ShareMsgToChat(ShareType.Localization, _data.u, _data.v);
            });
            tempBtn = trans.Find("root/Btn2").GetComponent<AorButton>();
            tempBtn.onClick.RemoveAllListeners();
            tempBtn.onClick.AddListener(() =>
            {
                HonorCore.Log.Error("播音效");
                GameAudioManager.Inst.PlayAudioByID(113);
                // The local lists change only after the server confirms. On the all tab both
                // Remove calls work on the same list, so the second one finds nothing.
                GameNetBase.getNet<MapNet>().DelFavoriteInfo(_data.GetPosInt.ToString(), (msg) =>
                {
                    _dataList.Remove(_data);
                    FavoriteWindowModel.Inst.FavoriteDataList.Remove(_data);
                    RefreshView(_myScrollList.NowIndex);
                });
            });

            tempBtn = nameInput.transform.Find("Txt_Name/Btn3").GetComponent<AorButton>();
            tempBtn.onClick.RemoveAllListeners();
            tempBtn.onClick.AddListener(() =>
            {
                // The name field stays locked until this button unlocks and focuses it.
                nameInput.interactable = true;
                nameInput.Select();
            });

            nameInput.onEndEdit.RemoveAllListeners();
            nameInput.onEndEdit.AddListener((string str) =>
            {
                // An unchanged name only locks the field again and sends no request.
                if (str.Equals(_data.name))
                {
                    nameInput.interactable = false;
                    return;
                }
                // An empty name is not sent; the saved name comes back instead.
                if (string.IsNullOrEmpty(str))
                {
                    nameInput.text = _data.name;
                    nameInput.interactable = false;
                    return;
                }

                // A blocked word puts the masked text in the field and shows the matched word. The
                // field stays editable and nothing is sent.
                if (DenyWordModel.Instance.HasDenyWordIgnoreSpecialCharacter(str))
                {
                    KeyValuePair<string, string> dirtyWord = DenyWordModel.Instance.ReplaceWordIgnoreSpecialCharacterAndGetMaskWord(nameInput.text);
                    nameInput.text = dirtyWord.Key;
                    PopViewManager.Instance.ShowPopView(Lang.get("Tips_HasDenyWord_SpecWord", dirtyWord.Value));
                    return;
                }
                // The field and the entry's name update only in the reply.
                GameNetBase.getNet<MapNet>().ReSetFavoriteName(_data.GetPosInt.ToString(), str, (obj) =>
                {
                    nameInput.text = str;
                    _dataList[index].name = str;
                    nameInput.interactable = false;
                });
            });
        }

        /// <summary>
        /// Gives one label per FavoriteType in enum order, leaving out Other and Null.
        /// </summary>
        public List<string> GetTypeNameList
        {
            get
            {
                List<string> list = new List<string>();
                Array value = Enum.GetValues(typeof(FavoriteType));
                for (int i = 0; i < value.Length; i++)
                {
                    FavoriteType favoriteType = (FavoriteType)value.GetValue(i);
                    if (favoriteType != FavoriteType.Other && favoriteType != FavoriteType.Null)
                    {
                        list.Add(GetTypeName(favoriteType));
                    }
                }
                return list;
            }
        }
        /// <summary>
        /// Types without a case, such as Null, give an empty string.
        /// </summary>
        public static string GetTypeName(FavoriteType type)
        {
            string _str = "";
            switch (type)
            {
                case FavoriteType.Resourse:
                    _str = Lang.get("BagScreenName_1");
                    break;
                case FavoriteType.Friend:
                    _str = Lang.get("FavoriteWindowController_1");
                    break;
                case FavoriteType.Hostility:
                    _str = Lang.get("FavoriteWindowController_2");
                    break;
                case FavoriteType.Other:
                    _str = Lang.get("BagScreenName_4");
                    break;
                default:
                    break;
            }
            return _str;
        }
    }
}
