/*
 * Drives one floating label over a map tile, showing name, level badge, flag, tag, slider, state
 * text or monster mark depending on what the tile holds. OnAwake caches the child widgets once.
 * The owner then calls RefreshData for each tile. RefreshData first tries the compact icon used at
 * the UIShow zoom level; otherwise it sets each widget's visibility from the tile type and hands
 * off to at most one of SetPlayerCity, SetRes, SetMon, SetMapCity or SetMapBuildingData. Those
 * setters reposition widgets from a MapFloatingUIConfig loaded lazily into a dictionary. Two
 * one-second timer callbacks keep the building state text and the protection countdown current
 * until they stop themselves or the next RefreshData removes them.
 */
using HonorCore.Config;
using HonorCore.Time;
using HonorFore.App;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GameLib
{
    public class MapFloatingItem : MonoSwitch
    {
        /// <summary>
        /// Zoom level from the latest RefreshData. RefreshUIIcon and SetPlayerCity branch on it, so
        /// RefreshData stores it before either of them runs.
        /// </summary>
        private TileMapZoomType mZoomType;

        private AorImage mShowUiIcon;
        private Transform mUIIconTran;

        private Transform cacheTrans;

        #region 城市/野外资源
        private Transform name;
        private Text nameText;
        #endregion

        #region 野外怪物
        private Transform monsterName;
        private Text monsterNameText;
        private Text monterLvText;
        private Text monsterBoosNameText;
        private Text monsterBossLvText;
        #endregion

        private AorImage tag;

        private AorImage flag;
        private Transform flagNum;
        private Text flagNumText;

        private Transform armyGroup;

        private Transform mark;

        private Slider slider;
        private AorText mSliderText;

        private Transform stateLabel;
        private Text stateText1;
        private Text stateText2;

        private Transform socArmament;
        /// <summary>
        /// Holds only the children of SocArmament named 0 to 9 that actually exist. Missing indices
        /// are skipped, so a list position need not match the child's name.
        /// </summary>
        private List<Transform> cubes;

        private AorButton cancelBtn;

        /// <summary>
        /// Tile from the latest RefreshData. The timer callbacks read this field rather than a
        /// parameter, so each tick acts on whatever tile is current when it fires.
        /// </summary>
        private MapTileData data;
        /// <summary>
        /// Predicate over a monster config id that SetMon uses to decide whether to show a mark.
        /// When it is null, no mark is shown.
        /// </summary>
        private Func<long, bool> needShowMonsterMark;
        private Transform cityOwnerName;
        private AorText text_cityOwnerName;
        private AorText mUILvText;
        private Transform mLvTran;
        private AorImage mLvIconIma;
        private AorText mLvText;
        private AorImage mMonsterLvImg;

        /// <summary>
        /// Position configs keyed by config id cast to int. The dictionary is built once per
        /// instance on first use.
        /// </summary>
        private Dictionary<int, MapFloatingUIConfig> uiPosConfigDic;

        /// <summary>
        /// Category flags recomputed on each full refresh. They decide widget visibility and which
        /// setter runs.
        /// </summary>
        private bool isRoleData;
        private bool isResData;
        private bool isMonsterData;
        private bool isTownData;
        private bool isMapBuilding;

        /// <summary>
        /// Looks up every child by fixed path once. The chained Find and GetComponent calls
        /// dereference each result immediately, so the prefab must contain all of these paths.
        /// </summary>
        public override void OnAwake()
        {
            base.OnAwake();
            cacheTrans = transform;
            monsterName = cacheTrans.Find("MonsterName");
            monsterNameText = UIUtils.GetChild<AorText>(monsterName, "Writing");
            // The normal monster level text sits under the monster name text's own object. The
            // boss level text and the boss background image sit under the boss name text.
            monterLvText = UIUtils.GetChild<AorText>(monsterNameText.gameObject, "bg/Lv");
            monsterBoosNameText = UIUtils.GetChild<AorText>(monsterName, "boosWriting");
            mMonsterLvImg = UIUtils.GetChild<AorImage>(monsterBoosNameText.gameObject, "bg");
            monsterBossLvText = UIUtils.GetChild<AorText>(monsterBoosNameText.transform, "bg/Lv");

            name = cacheTrans.Find("Name");
            nameText = name.Find("Writing").GetComponent<Text>();
            tag = cacheTrans.Find("Tag").GetComponent<AorImage>();
            flag = cacheTrans.Find("Flag").GetComponent<AorImage>();

            flagNum = flag.transform.Find("Num");
            flagNumText = flagNum.Find("Writing").GetComponent<Text>();
            armyGroup = cacheTrans.Find("ArmyGroup");

            mark = cacheTrans.Find("Mark");

            slider = cacheTrans.Find("Slider").GetComponent<Slider>();
            mSliderText = UIUtils.GetChild<AorText>(slider.transform, "SliderText");
            cityOwnerName = cacheTrans.Find("CityOwnerName");
            text_cityOwnerName = cityOwnerName.Find("text_Name").GetComponent<AorText>();
            stateLabel = cacheTrans.Find("StateLabel");
            stateText1 = stateLabel.Find("Text1").GetComponent<Text>();
            stateText2 = stateLabel.Find("Text2").GetComponent<Text>();
            // The level badge is a child of the name text, so hiding the Name container also hides
            // the badge.
            mLvTran = nameText.transform.Find("Lv");
            mLvIconIma = mLvTran.Find("Icon").GetComponent<AorImage>();
            mLvText = UIUtils.GetChild<AorText>(mLvTran, "Text");

            socArmament = cacheTrans.Find("SocArmament");
            cubes = new List<Transform>();
            // Probes children named 0 through 9 and skips any that are absent.
            for (int i = 0; i < 10; i++)
            {
                Transform cube = socArmament.Find(i.ToString());
                if (cube != null)
                {
                    cubes.Add(cube);
                }
            }

            // The cancel button starts hidden.
            cancelBtn = UIUtils.GetChild<AorButton>(stateLabel, "Btn", false);
            cancelBtn.gameObject.SetActive(false);

            // The uiIcon subtree is the compact icon that RefreshUIIcon shows at the UIShow zoom
            // level, together with its level text.
            mUIIconTran = cacheTrans.Find("uiIcon");
            mShowUiIcon = UIUtils.GetChild<AorImage>(cacheTrans, "uiIcon/icon");
            mUILvText = UIUtils.GetChild<AorText>(cacheTrans, "uiIcon/uiLv");
        }

        /// <summary>
        /// Reads every sid for MapFloatingUIConfig from ConfigManager and keys each config by its
        /// id cast to int. Dictionary.Add throws on a duplicate key, so ids must stay distinct
        /// after the cast. Later calls return at once because the dictionary already exists.
        /// </summary>
        private void InitUiPosConfigDic()
        {
            if (uiPosConfigDic != null)
            {
                return;
            }
            uiPosConfigDic = new Dictionary<int, MapFloatingUIConfig>();
            long[] uiConfigSidDic = ConfigManager.Instance.GetConfigSidDic<MapFloatingUIConfig>();
            for (int i = 0; i < uiConfigSidDic.Length; i++)
            {
                MapFloatingUIConfig tmpUIConfig = ConfigManager.Instance.GetConfigFromDic<MapFloatingUIConfig>(uiConfigSidDic[i]);
                uiPosConfigDic.Add((int)tmpUIConfig.id, tmpUIConfig);
            }
        }

        /// <summary>
        /// Uses the enum value directly as the config id, except that TownBuilding is redirected to
        /// id 9. The dictionary indexer throws KeyNotFoundException when no config has the
        /// resulting id, so every type passed here needs a matching config row.
        /// </summary>
        public MapFloatingUIConfig GetFloatingUiPosConfig(MapInfoType _type)
        {
            int mapType = (int)_type;
            if (_type == MapInfoType.TownBuilding)
            {
                mapType = 9;
            }
            InitUiPosConfigDic();
            return uiPosConfigDic[mapType];
        }

        /// <summary>
        /// Converts each config field with StringUtils.Int2Vector2 and writes the result as a local
        /// position. The uiIcon subtree is not moved here, so compact icon placement comes only
        /// from the anchored positions set in RefreshUIIcon.
        /// </summary>
        private void ResetPosition(MapFloatingUIConfig _posConfig)
        {
            // The chained assignment gives the monster name and the ordinary name the same
            // position.
            monsterName.localPosition = name.localPosition = StringUtils.Int2Vector2(_posConfig.name);
            flag.transform.localPosition = StringUtils.Int2Vector2(_posConfig.flag);
            tag.transform.localPosition = StringUtils.Int2Vector2(_posConfig.tag);
            armyGroup.localPosition = StringUtils.Int2Vector2(_posConfig.armyGroup);
            cityOwnerName.localPosition = StringUtils.Int2Vector2(_posConfig.cityOwnerName);
            mark.transform.localPosition = StringUtils.Int2Vector2(_posConfig.mark);
            slider.transform.localPosition = StringUtils.Int2Vector2(_posConfig.silder);
            stateLabel.localPosition = StringUtils.Int2Vector2(_posConfig.state);
            socArmament.localPosition = StringUtils.Int2Vector2(_posConfig.cubes);
        }

        /// <summary>
        /// Returns true only when a compact icon was shown, which tells RefreshData to skip the
        /// detailed setters. Unless the image reference is missing, the icon is hidden first.
        /// Normal zoom, an unmatched type, or a missing data object therefore leaves the icon
        /// hidden and returns false.
        /// </summary>
        private bool RefreshUIIcon(int _type)
        {
            bool isShowUIIcon = false;
            if (mShowUiIcon == null)
            {
                return isShowUIIcon;
            }
            mUIIconTran.gameObject.SetActive(false);
            switch (mZoomType)
            {
                case TileMapZoomType.Normal:
                    break;
                case TileMapZoomType.UIShow:
                    // The three checks run in this order, so a type that matches several
                    // predicates takes the first branch that matches.
                    bool isConfigPos = TileMapData.IsConfigResPoint(_type);
                    bool isMon = TileMapData.IsMonstor(_type);
                    bool isRoleCity = TileMapData.IsRoleCity(_type);
                    // The resource point branch takes its sprite and level from static config
                    // keyed by type and does not read the data field.
                    if (isConfigPos)
                    {
                        // Hides every child and then re-enables only the uiIcon, so no detailed
                        // widget remains visible in this mode.
                        UIUtils.SetAllChildActive(cacheTrans, false);
                        //显示静态资源点小Icon
                        TileMapDataConfig configData = MapModel.Instance.TileMapDataConfigDic[_type];
                        mShowUiIcon.rectTransform.anchoredPosition = new Vector2(0, 24);
                        mUIIconTran.gameObject.SetActive(true);
                        // The image stays disabled until the LoadImage callback resizes it to
                        // native size and enables it, so the previous sprite is not shown while
                        // the new one loads.
                        mShowUiIcon.enabled = false;
                        mShowUiIcon.LoadImage("Atlas/TileMapUIIcon/RGBA/TileMapUIIcon_Alpha",
                            configData.uiShowSpriteName,
                            (image =>
                            {
                                image.SetNativeSize();
                                mShowUiIcon.enabled = true;
                            }), "Atlas/TileMapUIIcon/RGBA/TileMapUIIconMat");
                        // The level shown is the last decimal digit of the type. For example, type
                        // 10203 shows 3.
                        mUILvText.text = (_type % 10).ToString();
                        isShowUIIcon = true;
                    }
                    else if (isMon)
                    {
                        if (data != null)
                        {
                            UIUtils.SetAllChildActive(cacheTrans, false);
                            MapTileMonsterData monData = data as MapTileMonsterData;
                            // Each branch uses its own vertical anchor offset for the icon: 24 for
                            // resource points, 11 for monsters and 26 for role cities.
                            mShowUiIcon.rectTransform.anchoredPosition = new Vector2(0, 11);
                            mUIIconTran.gameObject.SetActive(true);
                            mShowUiIcon.enabled = false;
                            mShowUiIcon.LoadImage("Atlas/TileMapUIIcon/RGBA/TileMapUIIcon_Alpha",
                                monData.Config.uiName,
                                (image =>
                                {
                                    image.SetNativeSize();
                                    mShowUiIcon.enabled = true;
                                }), "Atlas/TileMapUIIcon/RGBA/TileMapUIIconMat");
                            mUILvText.text = monData.Lv.ToString();
                            isShowUIIcon = true;
                        }
                    }
                    else if (isRoleCity)
                    {
                        if (data != null)
                        {
                            UIUtils.SetAllChildActive(cacheTrans, false);
                            // Role cities use one fixed sprite name, and their level comes from
                            // the role data.
                            MapTileRoleData roleData = data as MapTileRoleData;
                            //显示静态城市小Icon
                            mShowUiIcon.rectTransform.anchoredPosition = new Vector2(0, 26);
                            mUIIconTran.gameObject.SetActive(true);
                            mShowUiIcon.enabled = false;
                            mShowUiIcon.LoadImage("Atlas/TileMapUIIcon/RGBA/TileMapUIIcon_Alpha",
                                "prosperity_my city",
                                (image =>
                                {
                                    image.SetNativeSize();
                                    mShowUiIcon.enabled = true;
                                }), "Atlas/TileMapUIIcon/RGBA/TileMapUIIconMat");
                            mUILvText.text = roleData.Lv.ToString();
                            isShowUIIcon = true;
                        }
                    }
                    break;
            }
            return isShowUIIcon;
        }
        /// <summary>
        /// Stores zoom and data first because RefreshUIIcon reads both. It then activates the label
        /// when there is data or a compact icon was shown, and cancels both timers left from the
        /// previous tile before any setter can register them again.
        /// </summary>
        public void RefreshData(MapTileData _data, int _type, Func<long, bool> _needShowMonsterMark, TileMapZoomType _zoomType)
        {
            mZoomType = _zoomType;
            this.data = _data;
            bool isShowUIIcon = RefreshUIIcon(_type);
            base.gameObject.SetActive(_data != null || isShowUIIcon); //主要是为了关闭城市预览
            RemoveOnTimer();
            if (_data == null)
            {
                UIUtils.SetAllChildActive(cacheTrans, false);
                return;
            }
            // In compact icon mode the detailed widgets stay hidden. The category flags and
            // needShowMonsterMark are not updated and keep the values from the last full refresh.
            if (isShowUIIcon)
            {
                return;
            }

            needShowMonsterMark = _needShowMonsterMark;
            isRoleData = TileMapData.IsPlayerCity(_type);
            isResData = TileMapData.IsConfigResPoint(_type);
            isMonsterData = TileMapData.IsMonstor(_type);
            isTownData = TileMapData.IsMapTown(_type);
            isMapBuilding = TileMapData.IsMapBuilding(_type);
            bool IsMapTown5x5 = TileMapData.IsMapTown5x5(_type);
            // Resource points get the Name container, and with it the level badge, but their name
            // text component stays disabled.
            name.gameObject.SetActive(isRoleData || isTownData || isMapBuilding || isResData);
            nameText.enabled = isRoleData || isTownData || isMapBuilding; //如果不enable，会有问题，例如改变了父对象的active属性，才能刷新mesh真正生效
            monsterName.gameObject.SetActive(isMonsterData);
            tag.gameObject.SetActive(isResData);
            flag.gameObject.SetActive(isRoleData || isTownData || isMapBuilding || isResData);
            // Towns show the flag but not its number.
            flagNum.gameObject.SetActive(isRoleData || isMapBuilding || isResData);
            flagNumText.gameObject.SetActive(isRoleData || isMapBuilding || isResData);
            armyGroup.gameObject.SetActive(false);
            // The owner name is shown only for towns that are not the 5x5 kind; SetMapCity may
            // hide it again.
            cityOwnerName.gameObject.SetActive(isTownData && !IsMapTown5x5);
            mark.gameObject.SetActive(isMonsterData);
            slider.gameObject.SetActive(isMonsterData);
            stateLabel.gameObject.SetActive(false);
            // The badge container is reset to visible and its icon hidden. The icon reappears only
            // when a SetLvIconImg load finishes, and some setters hide the container again.
            mLvTran.gameObject.SetActive(true);
            mLvIconIma.gameObject.SetActive(false);
            // SocArmament visibility depends only on the sociaty building check; the cube children
            // are not changed here.
            socArmament.gameObject.SetActive(TileMapData.IsSociatyBuilding(_type));


            // The else-if chain runs at most one setter, checking role data first. Each setter
            // receives the tile through an "as" cast.
            if (isRoleData)
            {
                SetPlayerCity(data as MapTileRoleData);
            }
            else if (isResData)
            {
                SetRes(data as MapTileResourceData);
            }
            else if (isMonsterData)
            {
                SetMon(data as MapTileMonsterData);
            }
            else if (isTownData)
            {
                SetMapCity(data as MapTileTownData);
            }
            else if (isMapBuilding)
            {
                SetMapBuildingData(data as MapTileBuildingData);
            }
        }

        /// <summary>
        /// Maps each of the four colours to a sprite name in the MapTownView atlas. Any other value
        /// leaves the name empty and returns without loading, so the icon stays hidden as
        /// RefreshData left it. The icon object is activated only in the load callback.
        /// </summary>
        private void SetLvIconImg(MapFloatIconType _type)
        {
            string iconName = string.Empty;
            switch (_type)
            {
                case MapFloatIconType.Blue:
                    iconName = "bar blue_city-level";
                    break;
                case MapFloatIconType.Red:
                    iconName = "bar red_city level";
                    break;
                case MapFloatIconType.Green:
                    iconName = "bar green_city level";
                    break;
                case MapFloatIconType.Yellow:
                    iconName = "bar yellow_city-level";
                    break;
            }
            if (string.IsNullOrEmpty(iconName))
            {
                return;
            }
            mLvIconIma.LoadImage("Atlas/MapTownView/RGB/MapTownViewAtlas_RGB", iconName,
                (img =>
                {
                    mLvIconIma.gameObject.SetActive(true);
                }));
        }


        /// <summary>
        /// Called on every RefreshData so that a reused label stops ticking for the previous tile.
        /// </summary>
        private void RemoveOnTimer()
        {
            TimerManager.RemoveTimer(OnMapbuildingStateTimer);
            TimerManager.RemoveTimer(OnAvalongStateTimer);
        }

        /// <summary>
        /// The army group counts as present when its uid is neither empty nor "0"; the name is then
        /// built through Common_Replace_1 from the group's short name and the player name. The flag
        /// appears only when GetArmyData returns a help-defense list for this position, and the
        /// flag number shows that list's count.
        /// </summary>
        private void SetPlayerCity(MapTileRoleData _data)
        {
            MapFloatingUIConfig posConfig = GetFloatingUiPosConfig(MapInfoType.role_show);
            ResetPosition(posConfig);
            bool isArmyGroupEnable = !string.IsNullOrEmpty(_data.OtherplayerInfo.armyGroupUid) && _data.OtherplayerInfo.armyGroupUid != "0";
            List<MapArmyData> armyData = MapFuncMenuManage.Inst.GetArmyData(_data.GetPosInt.ToString(), FormationState.HelpDefense);
            flag.gameObject.SetActive(armyData != null);
            if (armyData != null)
            {
                flag.LoadImage("Atlas/MapView/RGB/MapView_RGB",
                    "ArmyFlag_4", null, "Atlas/MapView/RGB/MapViewMat");
                flagNumText.text = armyData.Count.ToString();
            }

            if (isArmyGroupEnable)
            {
                nameText.text = Lang.get("Common_Replace_1", _data.OtherplayerInfo.armyGroupLogogramName, _data.Name);
            }
            else
            {
                nameText.text = _data.Name;
            }
            // The name gets a fixed hex colour when the city's uid equals the local player's uid,
            // and white otherwise.
            nameText.color = _data.OtherplayerInfo.uid.Equals(PlayerModel.Inst.Uid) ? (Color)UIUtils.SexadecimalToColorAlpha("35FFF8100") : Color.white;
            mLvText.text = _data.Lv.ToString();
            // The level badge is green for the local player, blue for a friend and red for anyone
            // else.
            if (_data.OtherplayerInfo.IsMe)
            {
                SetLvIconImg(MapFloatIconType.Green);
            }
            else if (_data.OtherplayerInfo.IsFriend)
            {
                SetLvIconImg(MapFloatIconType.Blue);
            }
            else
            {
                SetLvIconImg(MapFloatIconType.Red);
            }

            // UIShow zoom hides the name even after it has been filled, while Normal zoom shows
            // it.
            switch (mZoomType)
            {
                case TileMapZoomType.Normal:
                    name.gameObject.SetActive(true);
                    break;
                case TileMapZoomType.UIShow:
                    name.gameObject.SetActive(false);
                    break;
            }
        }

        private void LisenFlagChange(params object[] args)
        {
        }

        /// <summary>
        /// A null or non-resource tile deactivates the whole label. With a stationed army, the flag
        /// and tag sprite names come from MapEffectManage and the badge colour follows army
        /// ownership. Without one, tag and flag are hidden and the badge is yellow.
        /// </summary>
        private void SetRes(MapTileResourceData _data)
        {
            if (_data == null)
            {
                gameObject.SetActive(false);
                return;
            }
            MapFloatingUIConfig posConfig = GetFloatingUiPosConfig(MapInfoType.resource);
            ResetPosition(posConfig);
            mLvText.text = _data.Lv.ToString();
            if (_data.armyData != null)
            {
                string flagName = MapEffectManage.Inst.GetResCollectFlagName(_data);
                flag.gameObject.SetActive(true);
                flag.LoadImage("Atlas/MapView/RGB/MapView_RGB",
                                  flagName, null, "Atlas/MapView/RGB/MapViewMat");
                // The flag number here is a constant 1 and is not derived from armyData.
                flagNumText.text = "1";

                string tagName = MapEffectManage.Inst.GetResTileBgName(_data);
                tag.LoadImage("Atlas/MapView/RGB/MapView_RGB",
                                               tagName, null, "Atlas/MapView/RGB/MapViewMat");
                if (_data.armyData.IsMineArmy)
                {
                    SetLvIconImg(MapFloatIconType.Green);
                }
                else if (_data.armyData.IsFriendArmy)
                {
                    SetLvIconImg(MapFloatIconType.Blue);
                }
                else
                {
                    SetLvIconImg(MapFloatIconType.Red);
                }
            }
            else
            {
                tag.gameObject.SetActive(false);
                flag.gameObject.SetActive(false);
                SetLvIconImg(MapFloatIconType.Yellow);
            }
        }

        /// <summary>
        /// A null or non-monster tile deactivates the whole label. The two boss types show a
        /// progress slider and a boss name line. Other monsters show a plain name with their level
        /// and hide the slider. In both cases the level badge container is hidden.
        /// </summary>
        private void SetMon(MapTileMonsterData _data)
        {
            if (_data == null)
            {
                gameObject.SetActive(false);
                return;
            }
            MapFloatingUIConfig posConfig = GetFloatingUiPosConfig(MapInfoType.monster);
            ResetPosition(posConfig);
            mLvTran.gameObject.SetActive(false);
            if (_data.MonsterType == MapMonsterType.DarkSoulArmyBoss ||
                _data.MonsterType == MapMonsterType.GongHuiShengJie)
            {
                slider.gameObject.SetActive(true);
                // These two types are read as MapTileMonsterBossData. The slider range is maxNum
                // and its value curNum, so 300 of 1200 fills a quarter of the bar. The text comes
                // from Common_Num_1 with both numbers formatted.
                MapTileMonsterBossData bossData = _data as MapTileMonsterBossData;
                slider.maxValue = bossData.maxNum;
                slider.value = bossData.curNum;
                monsterBossLvText.text = _data.Lv.ToString();
                mSliderText.text = Lang.get("Common_Num_1",
                                        GameUtils.NumToFormatString(bossData.curNum),
                                        GameUtils.NumToFormatString(bossData.maxNum));
                monsterNameText.gameObject.SetActive(false);
                // For GongHuiShengJie the level background is blue when the monster belongs to the
                // player's own sociaty and red otherwise. The other boss type uses one fixed
                // background.
                if (_data.MonsterType == MapMonsterType.GongHuiShengJie)
                {
                    if (_data.IsMySociatyData)
                    {
                        mMonsterLvImg.LoadImage("Atlas/MapTownView/RGB/MapTownViewAtlas_RGB", "Ordinary monster_blue bg");
                    }
                    else
                    {
                        mMonsterLvImg.LoadImage("Atlas/MapTownView/RGB/MapTownViewAtlas_RGB", "Ordinary monster_red bg");
                    }
                }
                else
                {
                    mMonsterLvImg.LoadImage("Atlas/MapTownView/RGB/MapTownViewAtlas_RGB", "Ordinary monster_bg11");
                }
                monsterBoosNameText.gameObject.SetActive(true);
                // The boss line combines the sociaty short name and the boss name through
                // Common_Replace_1, wrapped in white colour markup.
                monsterBoosNameText.text = ColorTools.HandlerTextAddColor(Color.white, Lang.get("Common_Replace_1", bossData.SociatyNameSimple, bossData.Name));
            }
            else
            {
                monterLvText.text = _data.Lv.ToString();
                monsterNameText.gameObject.SetActive(true);
                monsterBoosNameText.gameObject.SetActive(false);

                monsterNameText.text = Lang.get("Common_Name", _data.Name);

                slider.gameObject.SetActive(false);
            }

            // When the mark is shown, MapEffectManage creates it under the Mark child. Otherwise
            // the mark is cleared by tile position, which removes one left from an earlier refresh
            // of this position.
            bool isShowMark = needShowMonsterMark != null ? needShowMonsterMark.Invoke(_data.Config.id) : false;
            mark.gameObject.SetActive(isShowMark);
            if (isShowMark)
            {
                MapEffectManage.Inst.CreateMonsterMark(_data, cacheTrans.Find("Mark"));
            }
            else
            {
                MapEffectManage.Inst.ClearMonsterMark(_data.GetPosInt);
            }
        }

        /// <summary>
        /// A protected town runs the countdown once immediately, and that call registers the
        /// per-second tick before the slider is shown. The 5x5 kind returns early with a fixed
        /// owner text, a hidden level badge and a white name, so the occupation, colour and badge
        /// logic below does not apply to it.
        /// </summary>
        private void SetMapCity(MapTileTownData _data)
        {
            MapFloatingUIConfig posConfig = GetFloatingUiPosConfig(MapInfoType.mapcity);
            ResetPosition(posConfig);
            flag.LoadImage(null, null);
            bool IsMapTown5x5 = TileMapData.IsMapTown5x5(_data.Config.mapShowType);
            if (_data.IsProtect())
            {
                OnAvalongStateTimer();
                slider.gameObject.SetActive(true);
            }

            if (IsMapTown5x5)
            {
                text_cityOwnerName.text = Lang.get("Avalong_Sociaty_Desc2");
                this.mLvTran.gameObject.SetActive(false);
                this.nameText.text = Lang.get("Common_Name", _data.Config.name);
                this.nameText.color = Color.white;
                return;
            }

            Color32 nameColor = Color.white;

            // An occupied town prefixes its name with the occupying group's short name.
            if (_data.interiorDefenceData.IsOccupy)
            {
                //站着NPC
                nameText.text = Lang.get("Common_Replace_1", _data.interiorDefenceData.armGroupSimpleName, _data.Config.name);
            }
            else
            {
                nameText.text = Lang.get("Common_Name", _data.Config.name);
            }
            // The level is read from the town's minimap data rather than from the tile itself.
            mLvText.text = _data.GetMiniMapData().Lv.ToString();
            if (!_data.IsNpcCity())
            {
                // A town held by the player's own sociaty gets ColorTools.Color_NewGreenBlue and a
                // blue badge; any other holder gets white and a red badge. The owner line appears
                // only when CityOwnerName is non-empty.
                nameColor = _data.IsMySociatyData ? ColorTools.Color_NewGreenBlue : new Color32(255, 255, 255, 255);
                if (_data.IsMySociatyData)
                {
                    SetLvIconImg(MapFloatIconType.Blue);
                }
                else
                {
                    SetLvIconImg(MapFloatIconType.Red);
                }
                if (!string.IsNullOrEmpty(_data.CityOwnerName))
                {
                    cityOwnerName.gameObject.SetActive(true);
                    text_cityOwnerName.text = _data.CityOwnerName;
                }
                else
                {
                    cityOwnerName.gameObject.SetActive(false);
                }
            }
            else
            {
                // NPC towns load the army group flag from IconInfo(0), hide the owner line and use
                // a yellow badge.
                SociatyData.LoadAndSetFlagWithImage(this.armyGroup.transform, new IconInfo(0));
                cityOwnerName.gameObject.SetActive(false);
                SetLvIconImg(MapFloatIconType.Yellow);
            }
            nameText.color = nameColor;
        }

        /// <summary>
        /// The flag appears only when at least one defending army exists. Other sociaties always
        /// get ArmyFlag_1. Because isMyCity is false, only IsMySociatyData selects the own-side
        /// sprites.
        /// </summary>
        private void SetMapBuildingData(MapTileBuildingData _data)
        {
            MapFloatingUIConfig posConfig = GetFloatingUiPosConfig(MapInfoType.SociatyBuilding);
            ResetPosition(posConfig);

            bool isMyCity = false; //第一版本屏蔽盟内情报
            flag.gameObject.SetActive(_data.defArmyNum > 0);
            if (_data.defArmyNum > 0)
            {
                string flagName = "ArmyFlag_1";
                if (_data.IsMySociatyData || isMyCity)
                {
                    // For the player's own sociaty, the flag reflects how much of the defence the
                    // locally known armies cover. With defArmyNum 3, a list of 3 gives ArmyFlag_4,
                    // a list of 2 gives ArmyFlag_3, and no list gives ArmyFlag_2.
                    List<MapArmyData> armyData = MapFuncMenuManage.Inst.GetArmyData(_data.GetPosInt.ToString(), FormationState.MapBuidingDefense);
                    if (armyData != null)
                    {
                        if (armyData.Count == _data.defArmyNum)
                        {
                            flagName = "ArmyFlag_4";
                        }
                        else
                        {
                            flagName = "ArmyFlag_3";
                        }
                    }
                    else
                    {
                        flagName = "ArmyFlag_2";
                    }
                }
                flag.LoadImage("Atlas/MapView/RGB/MapView_RGB",
                       flagName, null, "Atlas/MapView/RGB/MapViewMat");
                flagNumText.text = _data.defArmyNum.ToString();
            }

            Color32 nameColor = Color.white;
            // The building counts as part of a 5x5 town only when a parent town exists and its
            // spriteId passes IsMapTown5x5. Only then is the HP slider skipped.
            bool isMapTown5x5 = _data.ParenTileTownData != null && TileMapData.IsMapTown5x5(_data.ParenTileTownData.spriteId);
            //只有四象城没事血条
            if (!isMapTown5x5)
            {
                int maxHp = _data.GetCurMaxHP();
                int curhp = _data.GetCurrentHP();
                slider.gameObject.SetActive(true);
                slider.maxValue = maxHp;
                slider.value = curhp;
                // The slider text is looked up again here by path rather than through mSliderText,
                // and shows current over maximum HP with both numbers formatted.
                slider.transform.Find("SliderText").GetComponent<Text>().text = string.Format("{0}/{1}",
                    GameUtils.NumToFormatString(curhp), GameUtils.NumToFormatString(maxHp));
            }
            mLvText.text = _data.Lv.ToString();
            // The name gets the occupier's short name as a prefix only when the parent town exists
            // and is occupied; otherwise the building's own name is used.
            if (_data.ParenTileTownData != null && _data.ParenTileTownData.interiorDefenceData.IsOccupy)
            {
                nameText.text = Lang.get("Common_Replace_1",
                    _data.ParenTileTownData.interiorDefenceData.armGroupSimpleName, _data.Config.name);
            }
            else
            {
                nameText.text = _data.Name;
            }

            nameText.color = nameColor;
            // The tag background is red by default and green for the player's own sociaty. Own
            // buildings also start the state timer straight away.
            string bgName = "MapView_TileBg_Red";
            if (_data.IsMySociatyData)
            {
                bgName = "MapView_TileBg_Green";
                //盟旗包括箭塔的信息，如果读条，则显示读条
                OnMapbuildingStateTimer();
            }
            // A building under an NPC parent town gets a yellow badge even if it belongs to the
            // player's own sociaty. Otherwise the badge is green for own and red for others.
            if (_data.ParenTileTownData != null && _data.ParenTileTownData.IsNpcCity())
            {
                SetLvIconImg(MapFloatIconType.Yellow);
            }
            else
            {
                if (_data.IsMySociatyData)
                {
                    SetLvIconImg(MapFloatIconType.Green);
                }
                else
                {
                    SetLvIconImg(MapFloatIconType.Red);
                }
            }
            tag.LoadImage("Atlas/MapView/RGB/MapView_RGB",
                                              bgName, null, "Atlas/MapView/RGB/MapViewMat");
        }

        /// <summary>
        /// Does nothing unless the current tile is an own-sociaty building. For any state other
        /// than Idle or Destroyed, it shows the state name and the remaining time and registers
        /// itself again through AddTimer(1, ..., true). Idle or Destroyed falls through, which
        /// hides the label and removes the timer.
        /// </summary>
        private void OnMapbuildingStateTimer()
        {
            if (!(data is MapTileBuildingData) || !data.IsMySociatyData)
            {
                return;
            }
            MapTileBuildingData buildingData = data as MapTileBuildingData;
            MapBuildingState buildingState = buildingData.GetCurBuildingState();

            int time = 0;

            switch (buildingState)
            {
                case MapBuildingState.Idle:
                    break;
                case MapBuildingState.Destroyed:
                    break;
                default:
                    //只有盟内数据才有读条
                    if (buildingData.IsMySociatyData)
                    {
                        stateLabel.gameObject.SetActive(true);
                        // The localisation key is the prefix plus the numeric state value, for
                        // example MapBuildingState_2 for a state whose value is 2.
                        stateText1.text = Lang.get("MapBuildingState_" + (int)buildingState);
                        time = buildingData.GetCurStateLeftTime();
                        // Remaining seconds are shown in hours, minutes and seconds. A value of
                        // zero or less leaves the text blank.
                        stateText2.text = time > 0 ? TimeUtils.ConvertSecondSTo_h_m_s(time) : "";
                        TimerManager.AddTimer(1, OnMapbuildingStateTimer, true);
                        return;
                    }
                    break;
            }

            stateLabel.gameObject.SetActive(false);
            TimerManager.RemoveTimer(OnMapbuildingStateTimer);
        }

        private void OnAvalongStateTimer()
        {
            // The "this != null" check uses Unity's overloaded comparison, so a tick arriving
            // after the component was destroyed does nothing.
            if (this != null && data != null)
            {
                MapTileTownData townData = data as MapTileTownData;
                long startTime = townData.stateTimeStart;
                long curTime = TimeKit.GetNowUnixTime();
                long endTime = townData.stateTimeEnd;
                // perTime is the whole duration, pastTime the seconds still left and difTime the
                // seconds elapsed. With start 1000, end 1600 and now 1150, perTime is 600, difTime
                // is 150, pastTime is 450 and the slider shows 0.75 of its range of 1.
                long perTime = endTime - startTime;
                long pastTime = endTime - curTime;
                long difTime = curTime - startTime;
                if (curTime < endTime)
                {
                    mSliderText.text = TimeUtils.GetTimeChineseDescWithDay(pastTime, false, true, 2, true);
                    slider.maxValue = 1;
                    slider.value = (perTime - difTime) / (float)perTime;
                    TimerManager.AddTimer(1, OnAvalongStateTimer, true);
                }
                else
                {
                    mSliderText.text = TimeUtils.GetTimeChineseDescWithDay(pastTime, false, true, 2, true);
                    slider.value = 0;
                    slider.gameObject.SetActive(false);
                    TimerManager.RemoveTimer(OnAvalongStateTimer);
                }
            }
        }

        /// <summary>
        /// Unregisters the building state callback so the timer manager does not call into a
        /// destroyed label.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            TimerManager.RemoveTimer(OnMapbuildingStateTimer);
        }
    }
}
