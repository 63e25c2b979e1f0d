/*
 * Shows a map building's current and next-level attributes and lets the player donate resources
 * toward its upgrade. OnAwake caches the fixed child nodes. OnStart reads the building data passed
 * as the window's start arguments, rebuilds one donation row per cost resource from a template
 * row, draws everything and subscribes to map point updates. The confirm button sends the row
 * amounts to the server, deducts them locally on reply, and then refreshes or closes. OnDestroy
 * removes the subscription.
 */
using GameLib;
using HonorCore;
using HonorCore.Misc;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UObject = UnityEngine.Object;
using HonorFore.App;
using HonorFore.Asset;

public class MapBuildingUpgradeView : HonorFore.GUI.AorUI.layout.AorWindowBase
{
    AorButton closeBtn;
    Text title;
    AorRawImage item;
    Transform attrInfo;
    Transform maxLvTag;
    //消耗内容
    Slider slider;
    /// <summary>
    /// Shows the donation progress as "current/max" over the progress slider.
    /// </summary>
    AorText sliderText;
    Transform timeCost;
    Text timeCostText;

    //捐献滑动数
    Transform mSliderItem;
    /// <summary>
    /// These five lists are parallel: index i in each belongs to the same donation row, and that
    /// row donates donateResType[i].
    /// </summary>
    List<Transform> silderNode;
    List<Slider> silders;
    List<AorInputField> numInputs;
    List<Text> showTexts;
    List<AorImage> icons;


    AorButton sureBtn;//升级

    ScrollRect mScroll;

    /// <summary>
    /// Keeps the order of the cost array, so a resource type's index here is also its row index in
    /// the lists above.
    /// </summary>
    List<ResType> donateResType;

    Transform resGrid;


    public override void OnAwake()
    {
        base.OnAwake();
        var tranShow = transform;

        closeBtn = tranShow.Find("Bg/closeBg/btn_close").GetComponent<AorButton>();
        closeBtn.onClick.AddListener(Close);

        title = tranShow.Find("Bg/Txt_Title").GetComponent<AorText>();

        mScroll = tranShow.GetChild<ScrollRect>("Part1/AttrInfo/Panel");

        //左
        var left = tranShow.Find("Part1");
        item = left.Find("icon").GetComponent<AorRawImage>();
        attrInfo = left.Find("AttrInfo");
        maxLvTag = left.Find("MaxLv");

        //右
        var right = tranShow.Find("Part2");
        slider = right.Find("Slider").GetComponent<Slider>();
        sliderText = slider.transform.Find("Text").GetComponent<AorText>();
        timeCost = right.Find("TimeCost");
        timeCostText = timeCost.Find("Value").GetComponent<Text>();

        silderNode = new List<Transform>();
        silders = new List<Slider>();
        numInputs = new List<AorInputField>();
        showTexts = new List<Text>();
        icons = new List<AorImage>();
        resGrid = right.Find("Grid");
        // Template row copied once per cost resource into resGrid.
        mSliderItem = right.Find("resSliderItem");

        donateResType = new List<ResType>();

        sureBtn = right.Find("SureBtn").GetComponent<AorButton>();
    }

    /// <summary>
    /// Set from the start arguments in OnStart, and replaced in the upgrade reply by the model's
    /// current tile at the same position.
    /// </summary>
    MapTileBuildingData mapBuildingData;

    protected override void OnStart()
    {
        base.OnStart();
        var _args = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.MapBuildingUpgradeView);

        // The first start argument must be a MapTileBuildingData; otherwise the cast gives null
        // and the title line throws.
        mapBuildingData = _args[0] as MapTileBuildingData;

        title.text = mapBuildingData.Name + " " + Lang.get("Common_Upgrade");


        // Each cost entry is cast to a ResType and gets one donation row, in array order.
        long[] cost = mapBuildingData.Config.GetRepairCostDicId(mapBuildingData.TownTileDataType);
        donateResType.Clear();
        // Old rows are hidden first because Destroy only takes effect at the end of the frame, so
        // they would otherwise still be drawn and laid out in the grid.
        foreach (var oldNode in silderNode)
        {
            oldNode.gameObject.SetActive(false);
            UObject.Destroy(oldNode.gameObject);
        }
        silderNode.Clear();
        silders.Clear();
        numInputs.Clear();
        showTexts.Clear();
        icons.Clear();
        for (int i = 0; i < cost.Length; i ++)
        {
            donateResType.Add((ResType)cost[i]);

            // The new row is activated and its local position and scale are reset so it sits
            // cleanly under the grid.
            var resNode = ResourceTool.AddChild(mSliderItem.gameObject, resGrid).transform;
            resNode.gameObject.SetActive(true);
            resNode.localPosition = Vector3.zero;
            resNode.localScale = Vector3.one;

            silderNode.Add(resNode);
            var slider = resNode.Find("Slider").GetComponent<Slider>();
            silders.Add(slider);
            var input = resNode.Find("InputField").GetComponent<AorInputField>();
            numInputs.Add(input);
            var showText = resNode.Find("ShowText").GetComponent<Text>();
            showTexts.Add(showText);
            var icon = resNode.Find("Icon").GetComponent<AorImage>();
            icons.Add(icon);
        }

        // The building image is loaded only while the RawImage has no texture; the path comes from
        // the terrain config for the building's terrain type and sprite id.
        if (item.texture == null)
        {
            TerrainConfig terrainConfig = MapModel.Instance.TerrainConfigDic[mapBuildingData.TreeainType];
            item.LoadImage(terrainConfig.GetQuadImagePathByShowSpriteId(mapBuildingData.spriteId).ToString(), (texture) => {
                texture.SetNativeSize();
            });
  
        }

        RefreshView();

        // Paired with RemoveEvent in OnDestroy.
        GameLib.Main.Inst.GlobalEvent.AddEvent(eNameUI.OnMapPointUpdate, OnMapTileUpdata);
    }

        void RefreshView( params object[] args )
        {
            // Unity's overloaded equality reports a destroyed component as null, so a refresh that
            // arrives after the window is gone, such as from a late server reply, does nothing.
            if (this == null)
            {
                return;
            }
            RefreshAttriInfo();
            RefreshPart2();
        }

        void RefreshAttriInfo()
        {
            // Gets (attribute, value) pairs for the current level; at max level the next-level
            // list stays empty and only current values are filled in.
            var curAttrs = mapBuildingData.GetAttrList(mapBuildingData.Lv, mapBuildingData.TownTileDataType);
            
            var nextAttrs = new List<KeyValuePair<MapBuildingAttributeType, int>>();
            if (mapBuildingData.IsLvMax == false)
            {
                nextAttrs = mapBuildingData.GetAttrList(mapBuildingData.Lv + 1, mapBuildingData.TownTileDataType);
            }

            //当前等级
            attrInfo.Find("BName/Text").GetComponent<Text>().text = $"{mapBuildingData.Name} {ColorTools.HandlerTextAddColor(new Color32(241, 241, 241, 255), Lang.get("Common_Level_2", mapBuildingData.Lv))}";

            attrInfo.Find("AName").gameObject.SetActive(mapBuildingData.IsLvMax==false);
            attrInfo.Find("AName/Text").GetComponent<Text>().text = $"{mapBuildingData.Name} {ColorTools.HandlerTextAddColor(new Color32(179, 241, 112, 255), Lang.get("Common_Level_2", mapBuildingData.Lv + 1))}";

            int attrCount = 0;
            int dpsCD = 0;
            // For towers the CD entry gets no row of its own, because its value is shown through
            // dpsCD in the attack text. attrCount counts only rows actually shown, so grid nodes
            // stay contiguous: for a tower with [Atk, CD, Range], Atk goes to Attr0 and Range to
            // Attr1.
            for (int i = 0; i < curAttrs.Count; i ++)
            {
            if (mapBuildingData.BuildingEffectType == MapBuildingEffectType.Tower)
            {
                if (curAttrs[i].Key == MapBuildingAttributeType.CD)
                {
                    continue;
                }
            }
                // The grid must have an AttrN node for every displayed attribute, otherwise Find
                // returns null and the next lines throw.
                var curNode = attrInfo.Find($"Panel/AttriGrid/Attr{attrCount}") ;
                attrCount++;
                // A row stays visible only when the next level has an entry at the same index or
                // the building is at max level.
                curNode.gameObject.SetActive(i < curAttrs.Count && (i < nextAttrs.Count || mapBuildingData.IsLvMax));

                if (i < curAttrs.Count)
                {
                    var curText = curNode.Find("bValue").GetComponent<Text>();
                    string attrName = Lang.get("MapBuildingAttribute_" + (int)curAttrs[i].Key);
                    float attrValue = curAttrs[i].Value;
                    // Attack is stored scaled by 100, so a stored 1250 is shown as 12.5; the
                    // level's CD is fetched to fill the second slot of the value template.
                    if (curAttrs[i].Key == MapBuildingAttributeType.Atk)
                    {
                        attrValue /= 100;
                        dpsCD = mapBuildingData.GetAttrValue(mapBuildingData.Lv, MapBuildingAttributeType.CD);
                    }
                    curText.text = attrName + " " + ColorTools.HandlerTextAddColor(new Color32(241, 241, 241, 255), Lang.get("MapBuildingAttribute_value_" + (int)curAttrs[i].Key, attrValue.ToString(), dpsCD));
                }

                if (i < nextAttrs.Count)
                {
                    var nextText = curNode.Find("aValue").GetComponent<Text>();
                    string attrName = Lang.get("MapBuildingAttribute_" + (int)nextAttrs[i].Key);
                    float attrValue = nextAttrs[i].Value;
                    if (curAttrs[i].Key == MapBuildingAttributeType.Atk)
                    {
                        attrValue /= 100;
                        dpsCD = mapBuildingData.GetAttrValue(mapBuildingData.Lv+1, MapBuildingAttributeType.CD);
                    }
                    nextText.text = attrName + " " + ColorTools.HandlerTextAddColor(new Color32(179, 241, 112, 255), Lang.get("MapBuildingAttribute_value_" + (int)curAttrs[i].Key, attrValue.ToString(), dpsCD));
                }
                curNode.Find("Arrow").gameObject.SetActive(mapBuildingData.IsLvMax == false);
            }

            // Scrolls the attribute list back to the top after the rows are rewritten.
            mScroll.verticalNormalizedPosition = 1f;

            maxLvTag.gameObject.SetActive(mapBuildingData.IsLvMax);
        }

        void RefreshPart2()
        {
            // maxExp is the total donation the current level needs and curExp is what the server
            // reports as already donated, shown for example as 300/1000.
            long maxExp = mapBuildingData.GetMaxUpgeadeCost(mapBuildingData.Lv);
            int curExp = mapBuildingData.servceDonateValue;
            slider.maxValue = maxExp;
            slider.value = curExp;
            sliderText.text = string.Format("{0}/{1}", curExp.ToString(), maxExp.ToString());

            int costTime = mapBuildingData.GetUpgradeCostTime(mapBuildingData.Lv);
            // The time row is shown only when the upgrade takes a positive number of seconds.
            timeCost.gameObject.SetActive(costTime > 0);
            timeCostText.text = TimeUtils.ConvertSecondSTo_h_m_s(costTime);


            // Remaining room for donations, for example 1000 - 300 = 700; the row listeners below
            // capture this value and are rebound on every refresh.
            long maxCanDonate = maxExp - curExp;
            for (int i = 0; i < donateResType.Count; i ++)
            {
                silderNode[i].gameObject.SetActive(i < donateResType.Count);
                if (i < donateResType.Count)
                {
                    var _tempType = donateResType[i];
                    icons[i].LoadImage($"Atlas/Common/RGB/Common_RGB", GameUtils.GetResSpriteNameByType_2(_tempType), null, "Atlas/Common/RGB/CommonRGBMat");
                    var _tempSlider = silders[i];
                    var _input = numInputs[i];
                    var _showText = showTexts[i];
                    long coinNum = PlayerModel.Inst.GetCoinCount(_tempType);
                    // A row can never exceed what the player owns or the remaining room: owning
                    // 500 with 700 remaining gives a max of 500.
                    _tempSlider.maxValue = Mathf.Min(coinNum, maxCanDonate);
                    _tempSlider.minValue = 0;

                    _tempSlider.value = 0;
                    _input.text = _tempSlider.value.ToString();
                    _showText.text = GameUtils.NumToFormatString((int)_tempSlider.value);

                    // Limits typing to the digit count of the row's max, for example 3 characters
                    // for 500.
                    _input.characterLimit = ((int)_tempSlider.maxValue).ToString().Length;
                    // Existing listeners are removed first so that repeated refreshes do not stack
                    // handlers on the same slider.
                    _tempSlider.onValueChanged.RemoveAllListeners();
                    // Adds up the other rows' input texts and caps this row so that all rows
                    // together stay within maxCanDonate. With 700 remaining, 400 already in other
                    // rows and 500 owned, dragging to 450 gives min(450, 300, 500) = 300.
                    _tempSlider.onValueChanged.AddListener((_value) =>
                    {
                        int totalVal = 0;
                        for (int k = 0; k < donateResType.Count; k++)
                        {
                            if (numInputs[k].Equals(_input) == false)
                            {
                                totalVal = totalVal + StringUtils.ToInt(numInputs[k].text);
                            }
                        }

                        long leftVal = maxCanDonate - totalVal;
                        long value = (long)Mathf.Min(_value, leftVal, _tempSlider.maxValue);
                        _tempSlider.value = value;
                        _input.text = value.ToString();
                        _showText.text = GameUtils.NumToFormatString((int)value);
                    });

                    _input.onEndEdit.RemoveAllListeners();
                    // Typed values are parsed, clamped to between 0 and the room left by the other
                    // rows, and then limited to the amount owned; the slider, text and input are
                    // then rewritten with the result.
                    _input.onEndEdit.AddListener((_value) =>
                    {
                        int totalVal = 0;
                        for (int k = 0; k < donateResType.Count; k++)
                        {
                            if (numInputs[k].Equals(_input) == false)
                            {
                                totalVal = totalVal + StringUtils.ToInt(numInputs[k].text);
                            }
                        }

                        long leftVal = maxCanDonate - totalVal;
                        long value = (long)Mathf.Clamp(StringUtils.ToLong(_value), 0, leftVal);
                        value = Math.Min(value, PlayerModel.Inst.GetCoinCount(_tempType));
                        _tempSlider.value = value;
                        _showText.text = GameUtils.NumToFormatString(value);
                        _input.text = value.ToString();
                    });
                    
                }
            }

            // Grays the button at max level; the click handler still checks max level on its own.
            sureBtn.SetGray(mapBuildingData.IsLvMax);

            sureBtn.onClick.RemoveAllListeners();
            // Checks run in order: already upgrading shows a tip and closes, destroying or any
            // other non-idle state shows a tip, max level shows a tip, and an all-zero donation
            // shows a tip; only then is the request sent.
            sureBtn.onClick.AddListener(() =>
            {
            if (this.mapBuildingData.GetCurBuildingState() == MapBuildingState.Upgrading)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("MapBuilding_Tip_9"), 0.5f, 0f);
                Close();
                return;
            }
            if (this.mapBuildingData.GetCurBuildingState() == MapBuildingState.Destorying)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("MapBuilding_Tip_12"), 0.5f, 0f);
                return;
            }
            if (this.mapBuildingData.GetCurBuildingState() != MapBuildingState.Idle)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("MapBuilding_Tip_13"), 0.5f, 0f);
                return;
            }
            if (this.mapBuildingData.IsLvMax)
            {
                    PopViewManager.Instance.ShowFloatView(Lang.get("MapBuilding_Tip_11"), 0.5f, 0f);
                    return;
                }
                // Amounts are read from the sliders by resource type, and a type that has no row
                // counts as 0.
                int _wnum = GetUseValueForType(ResType.Res_Wood);
                int _mnum = GetUseValueForType(ResType.Res_Mineral);
                int _inum = GetUseValueForType(ResType.Res_Iron);

                if ((_wnum + _mnum + _inum) <= 0)
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("MapBuilding_Tip_17"), 0.5f, 0f);
                    return;
                }

                MapBuildingNet net = GameNetBase.getNet<MapBuildingNet>();
                // Sends the tile position and the three amounts; the reply handler deducts only
                // the positive amounts from the local player resources.
                net.UpgradeSociaMapBuilding(mapBuildingData.GetPosInt, _wnum,  _mnum, _inum, (arr)=>
                {
                    if (_wnum > 0)
                    {
                        PlayerModel.Inst.UseCoinResource(ResType.Res_Wood, _wnum);
                    }
                    if (_mnum > 0)
                    {
                        PlayerModel.Inst.UseCoinResource(ResType.Res_Mineral, _mnum);
                    }
                    if (_inum > 0)
                    {
                        PlayerModel.Inst.UseCoinResource(ResType.Res_Iron, _inum);
                    }
                    
                    //处理新投入值
                    var _array = arr as HonorCore.Net.Erl.ErlArray;
                    // Fetches the tile again from the map model so that the window follows the
                    // model's current object at this position.
                    mapBuildingData = MapModel.Instance.GetMapTileData(mapBuildingData.GetPosInt) as MapTileBuildingData;

                    mapBuildingData.servceDonateValue = StringUtils.ToInt(_array.Value[0].GetValueString());


                    HonorCore.Net.Erl.ErlArray _arrayStates = _array.Value[1] as HonorCore.Net.Erl.ErlArray;
                    MapBuildingState _resultState = (MapBuildingState)StringUtils.ToInt(_arrayStates.Value[0].GetValueString());
                    // If the donation started the upgrade the window closes; otherwise a tip is
                    // shown and RefreshView redraws with the new total, resetting every row to 0.
                    if (_resultState == MapBuildingState.Upgrading)
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("MapBuilding_Tip_14"), 0.5f, 0f);
                        Close();
                        return;
                    }

                    PopViewManager.Instance.ShowFloatView(Lang.get("MapBuilding_Donate_Tip"), 0.5f, 0f);

                    RefreshView();

                });
            });
    }

    /// <summary>
    /// Maps a resource type to its row through donateResType; the slider's float value is cast to
    /// int, which drops any fraction.
    /// </summary>
    private int GetUseValueForType(ResType type)
    {
        Slider _tempSlider = null;
        var index = donateResType.IndexOf(type);
        if (index == -1)
        {
            return 0;
        }
        _tempSlider = silders[index];
        
        return (int)_tempSlider.value;
    }


        /// <summary>
        /// Expects the updated tile in args[1], ignores other positions, and closes this window
        /// once the shown building starts upgrading.
        /// </summary>
        void OnMapTileUpdata(params object[] args)
        {
            if (args[1] == null)
            {
                return;
            }
            MapTileBuildingData _sociaMapBuilding = args[1] as MapTileBuildingData;
            if (_sociaMapBuilding == null)
            {
                return;
            }
            if (_sociaMapBuilding.GetPosInt != mapBuildingData.GetPosInt)
            {
                return;
            }
            if (_sociaMapBuilding.GetCurBuildingState() == MapBuildingState.Upgrading)
            {
                Close();
            }
        }

        void Close()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.MapBuildingUpgradeView);
        }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Uses the same method group that OnStart subscribed, so that this removal matches the
        // earlier AddEvent.
        GameLib.Main.Inst.GlobalEvent.RemoveEvent(eNameUI.OnMapPointUpdate, OnMapTileUpdata);
    }
}
