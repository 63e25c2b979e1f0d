/*
 * Drives one item cell in the UI. OnAwake looks up the optional child nodes once. SetData then
 * checks the runtime type of the bound object and routes it to one Set* method, which fills the
 * shared icon base, name text, bottom-right count label, debris tag, star row and stage row. When
 * the default click is wanted, SetItemShowInfo converts the data into what the info panel takes
 * and installs it through SetClick on the AorUIEventListener. Null data goes to SetNull, which
 * clears the cell according to PrefType. The static helpers GetItemPath and LoadPref pick a prefab
 * by PrefType, create it under a parent and make sure it carries this component.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using System.Collections.Generic;
using HonorFore.GUI.AorUI;
using HonorFore.GUI.AorUI.events;
using UnityEngine.EventSystems;
using HonorCore.Config;
using HonorFore.App;
using HonorFore.Asset;
using UnityEngine.UI;
using HonorCore;
using DG.Tweening;

namespace GameLib
{
    /// <summary>
    /// One component per item cell. The same instance can be rebound many times through SetData,
    /// and each Set* method only touches the nodes it knows about.
    /// </summary>
    public class ItemPref : MonoSwitch
    {
        /// <summary>
        /// PrefType values do three things: choose the prefab in GetItemPath, choose whether
        /// SetNull clears the cell, and add the "×" prefix to counts in SetPropItemData when the
        /// value is task.
        /// </summary>
        public enum ItemPrefType
        {
            prop,
            equip,
            role,
            skill,
            shop,
            cityDefence,
            building,
            task,
            roleExp,
            userIcon,
            office,
            recharge,
            treasure,
            magicDragonCrest,
        }
        /// <summary>
        /// 是否展示Item数量
        /// </summary>
        private bool m_showCount = true;
        /// <summary>
        /// Cached in OnAwake and used by every lookup after that, so OnAwake must run before
        /// OnStart or SetData.
        /// </summary>
        private Transform cacheTrans;
        /// <summary>
        /// 额外的 装备 buff 等 的大icon
        /// </summary>
        private AorRawImage m_extraIcon;

        /// <summary>
        /// 底部显示文字的背景
        /// </summary>
        Transform bottonRightTextBg;

        /// <summary>
        /// 底部显示的文字
        /// </summary>
        private Text bottonRightText;

        /// <summary>
        /// Found in OnAwake and may be null on prefabs without a name node. SetName searches for it
        /// again when it is missing.
        /// </summary>
        Transform nameBg;

        /// <summary>
        /// Resolved under nameBg in OnAwake. SetName fetches it again each time it is called.
        /// </summary>
        private Text nameText;

        private AorText text_name;

        /// <summary>
        /// 没有激活的遮罩
        /// </summary>
        private Transform m_objNotActive;

        /// <summary>
        /// 道具结构提
        /// </summary>
        private object data;

        /// <summary>
        /// Returns null unless the stored object is an ItemData. Award data stays stored as
        /// AwardData, so this returns null for awards. Shop goods configs are replaced by an
        /// ItemData through the nested SetData call.
        /// </summary>
        public ItemData CurrentItemData
        {
            get
            {
                return data as ItemData;
            }
        }

        /// <summary>
        /// Public so LoadPref can set it before the caller's callback runs. It must be set before
        /// SetData(null) for SetNull to pick the right branch.
        /// </summary>
        public ItemPrefType PrefType = ItemPrefType.prop;

        private Transform select;

        private AorUIEventListener eventListener;


        /// <summary>
        /// Shown only when GameUtils.IsDebris flags the item's child type. Other paths hide it.
        /// </summary>
        private AorImage debrisObj;  //碎片标识

        private Transform starObj;

        /// <summary>
        /// Filled in OnAwake from the children of the Star node named "0", "1" and so on, so list
        /// position i is child "i". ShowStar indexes it directly.
        /// </summary>
        List<GameObject> m_ShowStarList = new List<GameObject>();

        private GameObject showStarObj;

        /// <summary>
        /// Optional node holding one text per quality. Used only by ShowColorfulName.
        /// </summary>
        GameObject m_objColorfulName = null;
        /// <summary>
        /// Holds only the Text_1 to Text_5 nodes that were found. Position quality minus one
        /// matches Text_n only when all five exist.
        /// </summary>
        List<Text> m_txtColorfulNameList = new List<Text>();

        private GameObject m_objTip_New = null;

        /// <summary>
        /// Resolves every child reference once. The setters that run later test each reference for
        /// null, so a prefab without a node just skips that part of the display.
        /// </summary>
        public override void OnAwake()
        {
            base.OnAwake();
            cacheTrans = transform;
            // Takes the first ItemPrefBase on this object or its children. Most setters send
            // quality and icon path through it.
            itembase = transform.GetComponentInChildren<ItemPrefBase>();
            m_extraIcon = UIUtils.GetChild<AorRawImage>(cacheTrans, "icon");

            mStageTran = cacheTrans.Find("level/stage");
            bottonRightTextBg = cacheTrans.Find("bottonRightTextBG");
            // The label text is resolved only when its background exists. Later code tests the
            // background, not the text, before writing to the label.
            if (bottonRightTextBg != null)
            {
                bottonRightText = UIUtils.GetChild<Text>(bottonRightTextBg, "Text");
            }
            nameBg = cacheTrans.Find("nameBG");
            nameText = UIUtils.GetChild<Text>(nameBg, "Text");
            select = cacheTrans.Find("select");
            eventListener = gameObject.GetComponent<AorUIEventListener>();
            m_objNotActive = cacheTrans.Find("NoActiveMask");

            debrisObj = UIUtils.GetChild<AorImage>(cacheTrans, "debris");  //碎片tag

            m_objTip_New = UIUtils.GetChild(gameObject, "Tip_New");

            //英雄星的初始化
            starObj = this.transform.Find("star");
            // The star row is optional. When present, its frame is switched on and its
            // GridLayoutGroup enabled before the star children are collected.
            if (starObj != null)
            {
                //开启边框
                Transform frame = starObj.Find("StarFrame");
                if (null != frame)
                {
                    frame.gameObject.SetActive(true);
                }
                showStarObj = UIUtils.GetChild(starObj.gameObject, "Star");

                showStarObj.GetComponent<GridLayoutGroup>().enabled = true; 
                // Collects star children by their index names. With 6 children, ShowStar(true, 3)
                // lights "0", "1" and "2".
                for (int i = 0; i < showStarObj.transform.childCount; i++)
                {
                    m_ShowStarList.Add(UIUtils.GetChild(showStarObj, i.ToString(), true));
                }
            }
     
            // Collects stage medals the same way, by index-named children of level/stage.
            // ShowStage later turns on the first N of them.
            if(mStageTran != null)
            {
                mStageTran.GetComponent<GridLayoutGroup>().enabled = true;
                for (int i = 0; i < mStageTran.childCount; i++)
                {
                    mStageItemList.Add(UIUtils.GetChild(mStageTran, i.ToString(), true).gameObject);
                }
            }
  

            m_objColorfulName = UIUtils.GetChild(this.transform.gameObject, "ColorfulName");
            if (m_objColorfulName != null)
            {
                //初始化五种品质的颜色文本
                for (int i = 1; i <= 5; i++)
                {
                    // Looks up Text_1 to Text_5 and skips any that are missing, so the list may
                    // hold fewer than five entries.
                    Text txt = UIUtils.GetChild<Text>(m_objColorfulName, string.Format("Text_{0}", i), true);
                    if (txt != null)
                    {
                        m_txtColorfulNameList.Add(txt);
                    }
                }
            }

        }

        /// <summary>
        /// If the root has neither an Image nor an AorImage, adds a fully transparent Image. This
        /// gives the cell a raycast target, so clicks on the whole area reach the event listener.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
            Image img = cacheTrans.GetComponent<Image>();
            Image aorImage = cacheTrans.GetComponent<AorImage>();
            if (null == img && null == aorImage)
            {
                img = gameObject.AddComponent<Image>();
                img.color = new Color(0, 0, 0, 0);
            }
        }

        /// <summary>
        /// Kept in a field so the nested SetData call made by SetShopGoodsConfig reuses the
        /// caller's choice.
        /// </summary>
        private bool needDefaultClick = true;
        /// <summary>
        /// 设置数据
        /// </summary>
        /// <param name="_data"></param>
        /// <param name="_needDefaultClick">是否需要默认的点击弹出信息窗口操作</param>
        public void SetData(object _data, bool _needDefaultClick = true, bool _showRoleDefaultView = false)
        {
            // Stored before dispatch, because SetItemShowInfo and CurrentItemData read this field
            // and not the argument.
            data = _data;
            needDefaultClick = _needDefaultClick;
            // Null data clears the cell and returns before the click step. For types that SetNull
            // clears, the click listener is removed too.
            if (data == null)
            {
                SetNull();
                return;
            }
            // Type checks run top to bottom and only the first matching branch runs, so the order
            // decides the handler for any object that matches several types.
            if (data is EquipData)
            {
                SetEquipData(data as EquipData);
            }
            else if (data is EquipConfig)
            {
                SetEquipConfig(data as EquipConfig);
            }
            else if (data is RoleData)
            {
                SetRoleData(data as RoleData);
            }
            else if (data is RoleConfig)
            {
                var role = data as RoleConfig;
                SetRoleConfig(role, role.quality);
            }
            else if (data is ItemData)
            {
                SetPropItemData(data as ItemData);
            }
            else if (data is ItemConfig)
            {
                SetPropItemConfig(data as ItemConfig);
            }
            else if (data is ShopGoodsData)
            {
                SetShopGoodsData(data as ShopGoodsData);
            }
            else if (data is ShopGoodsConfig)
            {
                SetShopGoodsConfig(data as ShopGoodsConfig);
            }
            else if (data is CityDefenceData)
            {
                SetCityDefenceData(data as CityDefenceData);
            }
            else if (data is CityDefenceConfig)
            {
                SetCityDefenceConfig(data as CityDefenceConfig, 0);
            }
 
            else if (data is AwardData)
            {
                var awardData = data as AwardData;
                // Month-card and super-card awards are shown as recharge goods with their count.
                // Every other award becomes a fresh ItemData built from sid, uid and num.
                if (null != awardData.type && (awardData.type.Equals("month_card") || awardData.type.Equals("super_card")))
                {
                    SetRechargeConfig(RechargeModel.Instance.GetData(awardData.sid.ToString()), awardData.num);
                }
                else
                {
                    SetAwardPropItemData(ItemData.GetNewItemData(awardData.sid, awardData.uid, awardData.num));
                }
            }
            else if (data is BuildingItemData)
            {
                SetBuildingData(data as BuildingItemData);
            }
            else if (data is UserIconConfig)
            {
                SetUserIconConfig(data as UserIconConfig);
            }
            else if (data is OfficialConfig)
            {
                SetOfficeConfig(data as OfficialConfig);
            }
            else if (data is BuffConfig)
            {
                SetBuffConfig(data as BuffConfig);
            }
            else if (data is SociatyTecData)
            {
                SetSociatyTechData(data as SociatyTecData);
            }
            else if (data is NeedItem)
            {
                SetNeedItemData(data as NeedItem);
            }
            else if (data is Json_Goods)
            {
                //产品
                SetRechargeConfig(data as Json_Goods);
            }
            else if (data is MapTileData)
            {
                SetMapTileData(data as MapTileData);
            }
            else if (data is MagicDragonCrestData)
            {
                SetCrestConfig(data as MagicDragonCrestData);
            }
            else if (data is MagicDragonSkillConfig)
            {
                SetMagicDragonSkillItemConfig(data as MagicDragonSkillConfig);
            }
            else if (data is SkillData)
            {
                SetSkillData(data as SkillData);
            }
            else if(data is SkillConfig)
            {
                SetSkillConfig(data as SkillConfig);
            }
            else if (data is MagicDragonData)
            {
                SetMagicDragonData(data as MagicDragonData);
            }
            else
            {
                // An unknown type only logs a warning. The cell keeps its previous visuals, and
                // the default click is still installed below.
                Log.Warning("未知的item刷新数据");
            }

            // Runs after the Set* method, so it sees data as left by that method, including the
            // ItemData stored by the nested SetData in the shop-goods path.
            if (needDefaultClick)
            {
                SetItemShowInfo(_showRoleDefaultView);
            }
        }

        /// <summary>
        /// Converts the stored data into what the info panel expects. Awards become a recharge
        /// entry or a new ItemData with count 1, and shop goods become the ItemConfig looked up by
        /// goodsId. All other data is passed through unchanged.
        /// </summary>
        private void SetItemShowInfo(bool _showRoleDefaultView)
        {
            //弹出信息窗口的操作，通过判断data类型的来弹出对应信息
            object tempdata = data;
            if (data is AwardData)
            {
                var awardData = data as AwardData;
                if (null != awardData.type && (awardData.type.Equals("month_card") || awardData.type.Equals("super_card")))
                {
                    tempdata = RechargeModel.Instance.GetData(awardData.sid.ToString());
                }
                else
                {
                    tempdata = ItemData.GetNewItemData(awardData.sid, null, 1);
                }
            }
            else if (tempdata is ShopGoodsData)
            {
                tempdata = ConfigManager.Instance.GetConfigFromDic<ItemConfig>(((ShopGoodsData)tempdata).goodsId);
            }
            else if (tempdata is ShopGoodsConfig)
            {
                tempdata = ConfigManager.Instance.GetConfigFromDic<ItemConfig>(((ShopGoodsConfig)tempdata).goodsId);

            }
            // When the conversion yields nothing, for example a failed config lookup, no click is
            // installed.
            if (tempdata == null)
            {
                return;
            }
            // SetClick removes every earlier listener first, so rebinding a cell never stacks
            // several info-panel handlers.
            SetClick(obj =>
            {
                // tempdata is captured in the closure, while the cell position is read only at
                // click time, so a cell moved after SetData opens the panel at its current spot.
                ItemInfoModel.Inst.OpenPanel(tempdata, this.transform.position, _showRoleDefaultView, m_showCount);
            }, true);
        }

        /// <summary>
        /// 其他道具类型
        /// </summary>
        /// <param name="_data"></param>
        private void SetPropItemData(ItemData _data)
        {
            // Null item data is ignored, and the cell keeps its previous contents.
            if (_data == null)
            {
                return;
            }
            // The config is applied first and clears the label text. The count written next then
            // overrides it.
            SetPropItemConfig(_data.baseData);
            if (bottonRightTextBg != null)
            {
                bottonRightText.alignment = TextAnchor.MiddleRight;
                // Task cells prefix the count with "×", so count 5 shows "×5" and other types show
                // "5". A count of 1 or less shows nothing and hides the label.
                if (PrefType == ItemPrefType.task)
                {
                    bottonRightText.text = _data.count > 1 ? "×" + _data.count : "";
                    bottonRightTextBg.gameObject.SetActive(_data.count > 1);
                }
                else
                {
                    bottonRightText.text = _data.count > 1 ? _data.count.ToString() : "";
                    bottonRightTextBg.gameObject.SetActive(_data.count > 1);
                }
            }
        }

        /// <summary>
        /// Same as SetPropItemData, except the count goes through GameUtils.NumToFormatString and
        /// there is no task prefix.
        /// </summary>
        private void SetAwardPropItemData(ItemData _data)
        {
            if (_data == null)
            {
                return;
            }
            SetPropItemConfig(_data.baseData);
            if (bottonRightTextBg != null)
            {
                bottonRightText.alignment = TextAnchor.MiddleRight;
                bottonRightText.text = _data.count > 1 ? GameUtils.NumToFormatString(_data.count) : "";
                bottonRightTextBg.gameObject.SetActive(_data.count > 1);
            }
        }

        /// <summary>
        /// Public entry for a bare ItemConfig. _data is dereferenced without a null check, so
        /// callers must pass a config.
        /// </summary>
        public void SetPropItemConfig(ItemConfig _data)
        {
            if (itembase != null)
                itembase.SetData(_data.quality, _data.icon);

            if (nameText != null)
            {
                nameText.text = _data.name;
            	nameText.color = GameUtils.GetColorByQuality(_data.quality);
            }

            // Clears the label text but leaves its active state to the caller, which is why the
            // ItemData paths set visibility afterwards.
            if (bottonRightTextBg != null)
                bottonRightText.text = "";

            if(debrisObj != null)
            {
                string path = "";
                // IsDebris returns the flag and, through the out parameter, the sprite name. The
                // sprite is loaded only when the flag is true.
                bool flag = GameUtils.IsDebris(_data.childType,out path);
                debrisObj.gameObject.SetActive(flag);
                if (flag)
                    debrisObj.LoadImage("Atlas/Common/RGB/Common_RGB", path, null, "Atlas/Common/RGB/CommonRGBMat");
            }
        }
        /// <summary>
        /// 装备数据
        /// </summary>
        /// <param name="_data"></param>
        private void SetEquipData(EquipData _data)
        {
            // The base config sets icon and name first. The strengthen level then goes in the
            // bottom label, centred instead of right-aligned.
            SetEquipConfig(_data.GetBaseData<EquipConfig>());
            if (bottonRightTextBg != null)
            {
                if (null != bottonRightText)
                {
                    bottonRightText.alignment = TextAnchor.MiddleCenter;
                    // Strengthen level 0 leaves the text empty. The background is still switched
                    // on below.
                    bottonRightText.text = _data.intersify > 0 ? Lang.get("Common_Strength_Level", _data.intersify.ToString()) : "";
                }
                bottonRightTextBg.gameObject.SetActive(true);
            }
            if (null != m_objTip_New)
            {
                m_objTip_New.SetActive(false);
            }

        }

        /// <summary>
        /// Equipment never shows the debris tag or the new tag, so both are turned off here.
        /// </summary>
        private void SetEquipConfig(EquipConfig _conf)
        {
            if (itembase != null)
            {
                itembase.SetData(_conf.quality, _conf.icon);
            }

            if (nameText != null)
            {
                nameText.text = _conf.name;
                nameText.color = GameUtils.GetColorByQuality(_conf.quality);
            }
            if (bottonRightTextBg != null)
            {
                if(null != bottonRightText)
                    bottonRightText.text = "";
            }
            if (null != m_objTip_New)
            {
                m_objTip_New.SetActive(false);
            }
            if (debrisObj != null)
            {
                debrisObj.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// 英雄数据
        /// </summary>
        /// <param name="_data"></param>
        private void SetRoleData(RoleData _data)
        {
            // Stars are shown against a maximum of 6 nodes, and the stage medals use an icon
            // picked by the role's quality.
            SetRoleConfig(_data.GetBaseData<RoleConfig>(), _data.Stage);
            ShowStar(true, _data.Star, true, 6);

            // ShowStage clamps the stage to the number of medal nodes, so a stage larger than the
            // row just fills it.
            string stageIconPath = GameUtils.GetStageIconPathByQuality(_data.Quality);
            ShowStage(true, stageIconPath, _data.Stage);

            //处于战斗驻防中
            Transform defenceObj = this.transform.Find("troops");
            if (null != defenceObj)
            {
                Text defenceText = defenceObj.Find("Text").GetComponent<Text>();
                // When the role is in a formation, the label reads the localized formation word
                // followed by the Chinese numeral of CurrentFormationIndex. Otherwise the node is
                // hidden.
                defenceText.text = _data.IsInFormation ? Lang.get("MSGQueue_Formation") + StringUtils.GetChineseNumDesc((int)_data.CurrentFormationIndex) : "";
                defenceObj.gameObject.SetActive(_data.IsInFormation);
            }
            Transform roleStage = transform.Find("quality");
            if (null != roleStage)
            {
                AorImage img = roleStage.GetComponent<AorImage>();
                // Always loads the same level background sprite, with an empty completion
                // callback. Only the level number text changes per role.
                img.LoadImage("Atlas/BuildingLinkRoleAtlas/RGB/BuildingLinkRoleAtlas_RGB", "bg_Hero level_01", (AorImage _img) =>
                {
                }, "Atlas/BuildingLinkRoleAtlas/RGB/BuildingLinkRoleAtlasRGBMat");
                Text main = roleStage.Find("Text").GetComponent<Text>();
                if (main != null)
                    main.text = _data.Lv.ToString();
            }
            // Runs after SetRoleConfig has hidden the label, so the count reappears only when it
            // is above 1.
            if (bottonRightTextBg != null)
            {
                bottonRightText.alignment = TextAnchor.MiddleRight;
                bottonRightText.text = _data.count > 1 ? _data.count.ToString() : "";
                bottonRightTextBg.gameObject.SetActive(_data.count > 1);
            }
        }
        /// <summary>
        /// Quality comes from the hero debris item config found by heroDebrisID, not from the role
        /// config itself. With UseSmallIcon, "_Link" is appended to the icon name.
        /// </summary>
        private void SetRoleConfig(RoleConfig _conf, int _stage)
        {
            ItemConfig itemConfig = ConfigManager.Instance.GetConfigFromDic<ItemConfig>(_conf.heroDebrisID);
            if (itembase != null)
            {
                itembase.SetData(itemConfig.quality, UseSmallIcon ? _conf.icon + "_Link" : _conf.icon);
            }

            if (nameText != null)
            {
                nameText.text = _conf.name;
            }

            if (bottonRightTextBg != null)
                bottonRightText.text = "";

            // The optional soldier-type badge loads the sprite that GameUtils picks for the
            // commander type.
            Transform soldier = transform.Find("soldierType");
            if (null != soldier)
            {
                AorImage img = soldier.GetComponent<AorImage>();
                img.LoadImage("Atlas/Common/RGB/Common_RGB", GameUtils.GetSoldierSpriteNameByType(_conf.commanderType),null, "");
            }


            if (debrisObj != null)
            {
                debrisObj.gameObject.SetActive(false);
            }
            // Hides the count label. SetRoleData shows it again afterwards when its count is above
            // 1.
            if (bottonRightTextBg != null)
            {
                bottonRightTextBg.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// This and the toggles below look up their child by name on each call, and do nothing when
        /// the prefab lacks that node.
        /// </summary>
        public void ShowFavor(bool flag)
        {
            Transform obj = this.transform.Find("hgd");
            if (null != obj)
            {
                obj.gameObject.SetActive(flag);
            }
        }

        public void ShowDebris(bool show)
        {
            if (null != debrisObj)
            {
                debrisObj.gameObject.SetActive(show);
            }
        }

        public void ShowTroops(bool flag)
        {
            Transform obj = this.transform.Find("troops");
            if (null != obj)
            {
                obj.gameObject.SetActive(flag);
            }
        }

        public void ShowLevel(bool flag)
        {
            Transform obj = this.transform.Find("quality");
            if (null != obj)
            {
                obj.gameObject.SetActive(flag);
            }
        }

        public void ShowSoldierType(bool show)
        {
            Transform obj = this.transform.Find("soldierType");
            if (null != obj)
            {
                obj.gameObject.SetActive(show);
            }
        }

        /// <summary>
        /// The defence's star count is passed as the value that GameUtils.GetQualityBySumStage
        /// turns into a quality.
        /// </summary>
        private void SetCityDefenceData(CityDefenceData _data)
        {
            SetCityDefenceConfig(_data.BaseData, _data.Star);
        }

        private void SetCityDefenceConfig(CityDefenceConfig conf, int star)
        {
            // The large extra icon is used when present. The icon base is filled only when the
            // extra icon is missing, never both.
            if (m_extraIcon != null)
            {
                m_extraIcon.LoadImage(conf.icon);
            }
            else if (itembase != null)
                itembase.SetData(GameUtils.GetQualityBySumStage(star),conf.icon);

            if (nameText != null)
                nameText.text = conf.name;

            if (bottonRightTextBg != null)
                bottonRightText.text = "";

            ShowCount(false);

        }

        /// <summary>
        /// 商城商品
        /// </summary>
        /// <param name="_data"></param>
        private void SetShopGoodsConfig(ShopGoodsConfig _data)
        {
            // Builds an ItemData for the goods and runs SetData on it again. This overwrites data
            // and installs that item's click, and afterwards the name is replaced by the coloured
            // variant.
            ItemData itemData = ItemData.GetNewItemData(_data.goodsId, null, _data.count);
            SetData(itemData, needDefaultClick, false);

            ShowColorfulName((ItemQuality)itemData.baseData.quality, itemData.name);
            if (transform.Find("price") != null)
            {
                Text p = transform.Find("price").GetComponent<Text>();
                // priceType is an item id. That item's icon is embedded as an inline picture
                // before the first entry of price, and only that entry is shown.
                var priceType = ConfigManager.Instance.GetConfigFromDic<ItemConfig>(_data.priceType);
                string bPic = priceType.icon;
                p.text = BriefTextPicHandler.GetPicString(bPic) + _data.price[0];
                BriefTextPicHandler.ShowLabel(p, 1f);
            }
        }

        private void SetShopGoodsData(ShopGoodsData _data)
        {
            // Requires a child named "rebate", which is accessed without a null check.
            var conf = ConfigManager.Instance.GetConfigFromDic<ShopGoodsConfig>(_data.id);
            SetShopGoodsConfig(conf);

            //激活商城折扣显示
            GameObject tRebate = transform.Find("rebate").gameObject;
            // Only rebates strictly between 0 and 1 are shown. 0.5 gives (int)5.0 = 5 plus the
            // localized suffix, and 0.75 is truncated to 7.
            tRebate.gameObject.SetActive(_data.Rebate < 1 && _data.Rebate > 0);
            if (_data.Rebate < 1 && _data.Rebate > 0)
            {
                Text t = tRebate.transform.Find("Text").GetComponent<Text>();
                t.text = (int)(_data.Rebate * 10) + Lang.get("Shop_zhe");//5折 折扣
            }

            if (bottonRightTextBg != null)
            {
                // SetCount turns the label on unconditionally. The next line then keeps it visible
                // only when the configured count is above 0.
                SetCount(_data.Config.count.ToString(), TextAnchor.MiddleRight);
                bottonRightTextBg.gameObject.SetActive(_data.Config.count > 0);
            }
        }

        /// <summary>
        /// Building cells clear the extra icon with an empty path and show only the building's
        /// name.
        /// </summary>
        private void SetBuildingData(BuildingItemData _Data)
        {
            if (m_extraIcon != null)
            {
                m_extraIcon.LoadImage("");
            }

            if (nameText != null)
                nameText.text = _Data.GetName();

            if (bottonRightTextBg != null)
                bottonRightText.text = "";

            ShowCount(false);
        }

        /// <summary>
        /// 玩家头像
        /// </summary>
        public void SetUserIconConfig(UserIconConfig config)
        {
            // The icon path comes from UserIconModel by config id. The same path goes to the extra
            // icon and the icon base, with quality 0.
            string path = UserIconModel.Inst.GetIcon( config.id );
            if (m_extraIcon != null)
            {
                m_extraIcon.LoadImage(path);
            }
            if (itembase != null)
                itembase.SetData(0 , path);
            
            ShowName(false);

            if (bottonRightTextBg != null)
                bottonRightText.text = "";

            ShowCount(false);
        }

        public void SetOfficeConfig(OfficialConfig config)
        {
            if (m_extraIcon != null)
            {
                m_extraIcon.LoadImage(config.icon);
            }
            if (itembase != null)
                itembase.SetData(0 , config.icon);

            ShowName(false);

            if (bottonRightTextBg != null)
                bottonRightText.text = "";

            ShowCount(false);
        }

        public void SetBuffConfig(BuffConfig config)
        {
            if (itembase != null)
                itembase.SetData( config.quality , config.icon);
            
            ShowName(false);

            if (bottonRightTextBg != null)
                bottonRightText.text = "";

            ShowCount(false);
        }

        /// <summary>
        /// The goods' Desc2 is used as the icon path with quality 0. The default num of 0 leads
        /// ShowCount to hide the count.
        /// </summary>
        private void SetRechargeConfig(Json_Goods config , int num = 0)
        {
            if (itembase != null)
                itembase.SetData(0, config.Desc2);

            SetName(config.Name); 

            ShowCount(num > 1);
            SetCount(num.ToString(), TextAnchor.MiddleRight);

            if (debrisObj != null)   //碎片标识
            {
                debrisObj.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Map tiles show only an icon, from UIIconPath with quality 0, and hide the name.
        /// </summary>
        private void SetMapTileData(MapTileData data)
        {
            if (m_extraIcon != null)
            {
                m_extraIcon.LoadImage(data.UIIconPath);
            }
            if (itembase != null)
                itembase.SetData(0, data.UIIconPath);
            
            ShowName(false);
        }

        private void SetSociatyTechData(SociatyTecData _data)
        {
            SetSociatyTechConfig(_data.config);
        }

        /// <summary>
        /// Converts the requirement into an ItemData carrying the needed count. The name and count
        /// are then forced visible, even for a count of 1.
        /// </summary>
        private void SetNeedItemData(NeedItem _NeedItem)
        {
            ItemData itemData = ItemData.GetNewItemData(_NeedItem.sid, null, _NeedItem.NeedCount);
            SetPropItemData(itemData);
            ShowName(true);
            ShowCount(true);

        }
        /// <summary>
        /// Shows the technology's icon with quality 0 and its name, and clears the bottom label.
        /// </summary>
        private void SetSociatyTechConfig(SociatySystemTecConfig conf)
        {
            if (itembase != null)
            {
                itembase.SetData(0, conf.icon);
            }

            if (nameText != null)
                nameText.text = conf.name;

            if (bottonRightTextBg != null)
                bottonRightText.text = "";
        }

        /// <summary>
        /// Crests fill only the icon base, with the crest's own quality and its config icon.
        /// </summary>
        private void SetCrestConfig(MagicDragonCrestData conf)
        {
            if (itembase != null)
            {
                itembase.SetData(conf.quality, conf.mConfig.icon);
            }
        }

        /// <summary>
        /// 魔龙技能Item
        /// </summary>
        /// <param name="conf"></param>
        private void SetMagicDragonSkillItemConfig(MagicDragonSkillConfig conf)
        {
            if (itembase != null)
            {
                itembase.SetData(conf.SkillQuality, conf.SkillIconPath);
            }
        }

        /// <summary>
        /// Mirrors SetRoleData for a dragon: config visuals, stars against a maximum of 6,
        /// formation label and level number.
        /// </summary>
        private void SetMagicDragonData(MagicDragonData _data)
        {
            SetMagicDragonConfig(_data.mBaseConfig);
            ShowStar(true, _data.star, true, 6);

            //处于战斗驻防中
            Transform defenceObj = this.transform.Find("troops");
            if (null != defenceObj)
            {
                Text defenceText = defenceObj.Find("Text").GetComponent<Text>();
                // The text depends on the dragon's state, while visibility depends on
                // FormationManager reporting an index other than -1, so the two conditions are
                // checked separately.
                defenceText.text = (_data.state != (int)MagicDragonState.Leave) ? Lang.get("MSGQueue_Formation") + StringUtils.GetChineseNumDesc(FormationManager.Instance.GetMagicDragonInFormationInPvp(_data.mSid)) : "";
                defenceObj.gameObject.SetActive(!(FormationManager.Instance.GetMagicDragonInFormationInPvp(_data.mSid) == -1));
            }
            Transform roleStage = transform.Find("quality");
            if (null != roleStage)
            {
                Text main = roleStage.Find("Text").GetComponent<Text>();
                if (main != null)
                    main.text = _data.lv.ToString();
            }
        }

        /// <summary>
        /// 魔龙
        /// </summary>
        /// <param name="_conf"></param>
        private void SetMagicDragonConfig(MagicDragonConfig _conf)
        {
            // Dragons always use quality 0. With UseSmallIcon, "_Link" is appended to the icon
            // name, as for roles.
            if (itembase != null)
            {
                itembase.SetData(0, UseSmallIcon ? _conf.icon + "_Link" : _conf.icon);
            }

            if (nameText != null)
            {
                nameText.text = _conf.name;
            }
            if (debrisObj != null)
            {
                debrisObj.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Must be set before SetData to take effect, because it is read only while the role or
        /// dragon icon is chosen.
        /// </summary>
        public bool UseSmallIcon = false;

        /// <summary>
        /// 魔龙技能
        /// </summary>
        /// <param name="conf"></param>
        private void SetSkillData(SkillData conf)
        {
            if (itembase != null)
            {
                SetSkillConfig(conf.baseData);
            }
        }

        /// <summary>
        /// 魔龙技能
        /// </summary>
        /// <param name="conf"></param>
        private void SetSkillConfig(SkillConfig conf)
        {
            if (itembase != null)
            {
                itembase.SetData(0, conf.icon);
                // The skill background is applied after SetData, so it replaces whatever
                // background SetData set for quality 0.
                itembase.SetSkillBg();
            }
        }

        /// <summary>
        /// The skill and cityDefence types keep their visuals on null. prop, equip, role and every
        /// other type are cleared by SetPropNull. In all cases data ends up null.
        /// </summary>
        private void SetNull()
        {
            switch (PrefType)
            {
                case ItemPrefType.prop:
                    SetPropNull();
                    break;
                case ItemPrefType.equip:
                    SetPropNull();
                    break;
                case ItemPrefType.role:
                    SetPropNull();
                    break;
                case ItemPrefType.skill:
                    break;
                case ItemPrefType.cityDefence:
                    break;
                default:
                    SetPropNull();
                    break;
            }
            data = null;
        }
        /// <summary>
        /// Assigned in OnAwake from the children. SetItemGray and SetQuality use it without a null
        /// check.
        /// </summary>
        public ItemPrefBase itembase;

        /// <summary>
        /// Removes the click handler, blanks the extra icon, shows the empty-slot background
        /// texture, and hides debris, name, count and stars.
        /// </summary>
        private void SetPropNull()
        {
            if (eventListener != null)
            {
                eventListener.onEventClick = null;
            }

            if (m_extraIcon != null)
            {
                m_extraIcon.LoadImage(null);
            }
            if (itembase != null)
                itembase.SetData(0, "Texture/ItemIcon/NoItembg");

            if (debrisObj != null)
            {
                debrisObj.gameObject.SetActive(false);
            }
            // Passing an empty string also clears the name text, not just its visibility.
            ShowName(false, false, "");
            ShowCount(false);
            ShowStar(false);
        }

        public void SetScale(Vector3 scale)
        {
            transform.localScale = scale;
        }

        /// <summary>
        /// Always shows the label, whatever the content, so a caller that wants it hidden must call
        /// ShowCount(false) afterwards.
        /// </summary>
        public void SetCount(string content, TextAnchor anchor = TextAnchor.MiddleRight)
        {
            if (bottonRightTextBg != null)
            {
                bottonRightTextBg.gameObject.SetActive(true);
                bottonRightText.text = content;
                bottonRightText.alignment = anchor;
            }
        }

        /// <summary>
        /// Also forces the label visible, just like SetCount.
        /// </summary>
        public void SetCountColor(Color _color)
        {
            if (bottonRightTextBg != null)
            {
                bottonRightTextBg.gameObject.SetActive(true);
                bottonRightText.color = _color;
            }
        }

        /// <summary>
        /// 设置选中
        /// </summary>
        public void SetSelect(bool isSelect, bool showArrow = false)
        {
            // The arrow under select is touched only when showArrow is true. Otherwise it keeps
            // its last state.
            if (select != null)
            {
                select.gameObject.SetActive(isSelect);
                if (showArrow)
                {
                    Transform img = select.Find("img");
                    if (null != img)
                    {
                        img.gameObject.SetActive(isSelect);
                    }
                }
            }
        }

        /// <summary>
        /// 加入粒子特效
        /// </summary>
        /// <param name="path"></param>
        /// <param name="_type"></param>
        public void AddEffect(string path, Def.eWindowType _type)
        {
            // Earlier effects are cleared first. The new one loads asynchronously and is attached
            // in the callback.
            Transform _effectRoot = this.transform.Find("effectRoot");
            UIUtils.ClearChildren(_effectRoot);

            if (null != _effectRoot)
            {
                ResourceTool.CreatObj(path, (GameObject effect) =>
                {
                    // Unity's overloaded == treats a destroyed component as null. This catches an
                    // effect that finishes loading after the cell is gone.
                    if (null == this && null != effect)
                    {
                        GameObject.Destroy(effect);
                    }
                    if (null == effect)
                        return;
                    effect.transform.SetParent(_effectRoot);
                    // The effect sits at z -5 under effectRoot with unit scale.
                    effect.transform.localPosition = new UnityEngine.Vector3(0, 0, -5);
                    effect.transform.localScale = Vector3.one;
                    // Hands the effect root to GameUtils together with the window type, after the
                    // effect has been parented.
                    GameUtils.AddParticleHideController(_effectRoot, _type);
                });
            }
        }

        /// <summary>
        /// 清除粒子特效
        /// </summary>
        public void ClearEffect()
        {
            Transform _effectRoot = this.transform.Find("effectRoot");
            if (null != _effectRoot)
            {
                UIUtils.ClearChildren(_effectRoot);
            }
        }


        /// <summary>
        /// 播放或者隐藏特效
        /// </summary>
        /// <param name="show"></param>
        public void ShowEffect(bool show)
        {
            // Hides or shows the loaded effects without destroying them, unlike ClearEffect.
            Transform _effectRoot = this.transform.Find("effectRoot");
            if (null != _effectRoot)
            {
                _effectRoot.gameObject.SetActive(show);
            }
        }


        /// <summary>
        /// 显示比赛排行首次未击杀
        /// </summary>
        public void ShowFirstPass(bool show)
        {
            Transform obj = this.transform.Find("firstPass");
            if (null != obj)
            {
                obj.gameObject.SetActive(show);
            }
        }

        /// <summary>
        /// 显示比赛排行首次未击杀
        /// </summary>
        public void ShowFirstKill(bool show)
        {
            Transform obj = this.transform.Find("firstKill");
            if (null != obj)
            {
                obj.gameObject.SetActive(show);
            }
        }
        /// <summary>
        /// 显示名字
        /// </summary>
        public void ShowName(bool show, bool ShowBg = false, string str = null)
        {
            // ShowBg switches the background Image on or off. A null str keeps the current text,
            // while an empty string clears it.
            if (nameBg != null)
            {
                nameBg.gameObject.SetActive(show);
                Image bg =  nameBg.GetComponent<Image>();
                if (bg != null)
                    bg.GetComponent<Image>().enabled = ShowBg;
                if(str != null)
                {
                    nameText.text = str;
                }
                
            }

        }

        /// <summary>
        /// 设置名字颜色
        /// </summary>
        /// <param name="color"></param>
        public void SetNameOutLine(Color color)
        {
            if (null != nameText)
            {
                
                // Changes the outline colour only when the name text has an Outline component.
                Outline outline = nameText.transform.GetComponent<Outline>();
                if (null != outline)
                {
                    outline.effectColor = color;
                }
            }
        }
        /// <summary>
        /// 显示数量
        /// </summary>
        public void ShowCount(bool show)
        {
            if (bottonRightTextBg != null)
            {
                bottonRightTextBg.gameObject.SetActive(show);
            }
        }

        /// <summary>
        /// Applies gray to the whole hierarchy under this cell, not just the icon.
        /// </summary>
        public void ShowGaryMask(bool show)
        {
            GrayManager.SetGaryWithAllChildren(transform, show);
        }
        /// <summary>
        /// 显示英雄星级
        /// </summary>
        public void ShowStar(bool show, int star = 0, bool showStarBg = false, int maxStar = 6)
        {
            // Logs an error when there are fewer star nodes than maxStar, but still sets those
            // that exist. With 6 nodes, star 3 and max 6, nodes 0 to 2 are on and 3 to 5 are off.
            if (starObj != null)
            {
                starObj.gameObject.SetActive(show);
                if (m_ShowStarList.Count < maxStar)
                {
                    Log.Error("英雄最大星级过大:" + maxStar);
                }
                for (int i = 0; i < maxStar; ++i)
                {
                    if (m_ShowStarList.Count > i)
                    {
                        m_ShowStarList[i].SetActive(i < star);
                    }
                }
            }
        }

        /// <summary>
        /// Medal nodes gathered in OnAwake, in child-name order.
        /// </summary>
        private List<GameObject> mStageItemList = new List<GameObject>();

        private Transform mStageTran;
        /// <summary>
        /// 进阶显示
        /// </summary>
        /// <param name="show"></param>
        /// <param name="iconPath"></param>
        /// <param name="star"></param>
        public void ShowStage(bool show, string iconPath, int star = 0)
        {
            // Clamps the count to the number of medal nodes, so 7 with 5 children becomes 5. It
            // then activates the first entries and reloads their icon each call.
            if (mStageTran != null)
            {
                mStageTran.gameObject.SetActive(show);
                if(mStageTran.childCount < star)
                {
                    star = mStageTran.childCount;
                }
                for (int i = 0; i < mStageItemList.Count; i++)
                {
                    if (i < star)
                    {
                        mStageItemList[i].SetActive(true);
                        //进阶勋章图标
                        AorImage img = mStageItemList[i].GetComponent<AorImage>();
                        img.LoadImage("Atlas/Common/RGB/Common_RGB", iconPath, null, "");
                    }
                    else
                    {
                        mStageItemList[i].SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// Tweens the slider value with DOTween over tweenTime seconds and makes the slider
        /// non-interactive, so it acts only as a display. The returned tween is not kept.
        /// </summary>
        public void ShowSlider(float percent, bool show, float tweenTime = 0)
        {
            Transform slider = this.transform.Find("Slider");
            if (null != slider)
            {
                slider.gameObject.SetActive(show);
                Slider sl = slider.GetComponent<Slider>();
                Tweener tween = sl.DOValue(percent, tweenTime);
                sl.interactable = false;
            }
        }

        /// <summary>
        /// When nameBg is missing it is searched for again, and nameText is fetched again on every
        /// call, so this works even if OnAwake found no name node.
        /// </summary>
        public void SetName(string name, bool changeBestFit = false)
        {
            if (nameBg)
            {
                nameBg.gameObject.SetActive(true);
            }
            else
            {
                nameBg = transform.Find("nameBG");
            }

            nameText = nameBg.Find("Text").GetComponent<Text>();
            if (null != nameText)
            {
                nameText.text = name;
                // The non-short-circuit & needs both flags. Only a best-fit text with
                // changeBestFit set switches to top-centred, fixed-size, overflowing layout.
                if (nameText.resizeTextForBestFit & changeBestFit)
                {
                    nameText.alignment = TextAnchor.UpperCenter;
                    nameText.resizeTextForBestFit = false;
                    nameText.horizontalOverflow = HorizontalWrapMode.Overflow;
                    nameText.verticalOverflow = VerticalWrapMode.Overflow;
                }
            }
        }

        public void ShowNewTag(bool isShow)
        {
            if (null != m_objTip_New)
            {
                m_objTip_New.SetActive(false);
            }
        }

        /// <summary>
        /// Requires itembase. The extra icon is grayed only when it exists.
        /// </summary>
        public void SetItemGray(bool bGray)
        {
            itembase.SetItemGray(bGray);
            if (m_extraIcon != null)
            {
                m_extraIcon.SetGray(bGray);
            }
        }

        /// <summary>
        /// Exits when there are no coloured texts. Gray quality uses the plain name text in gray.
        /// Other qualities hide the plain name and show the list entry at quality minus one:
        /// quality 3 activates index 2.
        /// </summary>
        public void ShowColorfulName(ItemQuality quality, string name)
        {
            if (m_objColorfulName == null)
            {
                return;
            }
            if (m_txtColorfulNameList.Count == 0)
            {
                return;
            }
            if (quality == ItemQuality.gray)
            {
                if (nameBg != null)
                {
                    nameBg.gameObject.SetActive(true);
                }
                m_objColorfulName.SetActive(false);
                nameText.color = Color.gray;
                nameText.text = name;
            }
            else
            {
                if (nameBg != null)
                {
                    nameBg.gameObject.SetActive(false);
                }
                m_objColorfulName.SetActive(true);
                for (int i = 0; i < m_txtColorfulNameList.Count; i++)
                {
                    // Every other entry is hidden, so exactly one coloured text is visible when
                    // the quality matches a found index, and none otherwise.
                    bool flag = ((int)quality - 1 == i);
                    m_txtColorfulNameList[i].gameObject.SetActive(flag);
                    if (flag)
                    {
                        m_txtColorfulNameList[i].text = name;
                    }
                }
            }
        }

        /// <summary>
        /// Types other than prop, role and treasure fall back to the BagItem prefab.
        /// </summary>
        public static string GetItemPath(ItemPrefType type)
        {
            string path = "CommRes/Common/Items/BagItem";
            switch (type)
            {
                case ItemPrefType.prop:
                    path = "CommRes/Common/Items/CommonItem";
                    break;
                case ItemPrefType.role:
                    path = "CommRes/Common/Items/RoleItem";
                    break;
                case ItemPrefType.treasure:
                    path = "CommRes/Common/Items/TreasuryItem";
                    break;
            }
            return path;
        }


        /// <summary>
        /// Loads the prefab for the type asynchronously and sets it up in the callback, so the
        /// action runs later than this call returns.
        /// </summary>
        public static void LoadPref(Action<GameObject> action, Transform parent, ItemPrefType type = ItemPrefType.prop)
        {
            string path = GetItemPath(type);
            ResourceTool.CreatObj(path, go =>
            {
                // A parent that is null or already destroyed makes the new instance be destroyed
                // instead of being left unparented.
                if (parent == null)
                {
                    GameObject.Destroy(go.gameObject);
                    return;
                }
                // worldPositionStays is false, so the prefab's local layout is kept under the new
                // parent before position and scale are reset.
                go.transform.SetParent(parent, false);
                go.transform.localPosition = Vector3.zero;
                go.transform.localScale = Vector3.one;

                ItemPref script = go.GetComponent<ItemPref>();
                if (script == null)
                {
                    // Adds the component when the prefab lacks it, so every loaded cell can be
                    // driven through ItemPref.
                    script = go.AddComponent<ItemPref>();
                }
                // Set before the action runs, so a SetData call inside the action already sees the
                // right PrefType.
                script.PrefType = type;

                if (action != null)
                    action(go);

            });
        }

        /// <summary>
        /// Finds or adds the event listener, sets its Click flag and replaces every existing
        /// handler with this callback. The callback receives only the clicked object.
        /// </summary>
        public void SetClick(Action<GameObject> callback, bool isclick = true)
        {
            if (null == eventListener)
            {
                eventListener = gameObject.GetComponent<AorUIEventListener>();
            }
            if (null == eventListener)
            {
                eventListener = gameObject.AddComponent<AorUIEventListener>();
            }
            eventListener.Click = isclick;
            if (eventListener.onEventClick == null)
            {
                eventListener.onEventClick = new AorUIEventListener.AorUIEventListenerEvent();
            }
            else
            {
                // Reuses the existing event object but drops its handlers, so only the newest
                // callback fires.
                eventListener.onEventClick.RemoveAllListeners();
            }
            eventListener.onEventClick.AddListener((obj, p) =>
            {
                if (callback != null)
                    callback(obj);
            });

        }
        public void HideName()
        {
            if (nameBg != null)
            {
                nameBg.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Passes the quality straight to itembase, which must be set.
        /// </summary>
        public void SetQuality(int quality)
        {
            itembase.SetQuality(quality);
        }
    }
}
