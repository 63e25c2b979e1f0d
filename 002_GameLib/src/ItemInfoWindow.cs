/*
 * Shows a popup describing whatever object ItemInfoModel.Inst.showData currently holds, and places
 * it next to the point ItemInfoModel.Inst.itemPos. OnAwake caches the child widgets and subscribes
 * Close to the global CloseItemInfoView event. OnStart then calls RefreshView, which branches on
 * the runtime type of the model data, copies name, count, description and quality into an
 * ItemInfoViewData, and writes that into the texts. RefreshView finishes by sizing the panel,
 * choosing its pivot from the item's viewport quadrant and starting a once-a-second countdown when
 * a timer tip is set. OnDestroy removes the event subscription that OnAwake added.
 */
using HonorCore.Config;
using HonorCore.Enent;
using HonorCore.Net;
using HonorCore.Time;
using HonorFore.App;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using HonorFore.GUI.AorUI;
using HonorFore.GUI.AorUI.layout;
using HonorFore.Asset;

namespace GameLib
{
    /// <summary>
    /// View model that RefreshView fills itself or takes ready-made from the model; any field left
    /// unset stays null or zero and is written to the widgets as it is.
    /// </summary>
    public class ItemInfoViewData
    {
        public string name;
        public string count;
        public string desc;
        public Color nameColor = Color.white;
        /// <summary>
        /// queueType and queueSid together identify the message queue entry whose remaining time
        /// OnTimer appends after timerTip.
        /// </summary>
        public MSGQueueType queueType;
        public long queueSid;
        public string timerTip;
        /// <summary>
        /// A non-null iconPath makes RefreshView draw the icon through ItemPrefBase and skip the
        /// description-based panel resize.
        /// </summary>
        public string iconPath;
        public int iconQulity;
    }

    public class ItemInfoWindow : AorWindowBase
    {
        AorButton m_close;
        RectTransform panel;
        Text nameText;
        Text countText;
        Text desc;
        Text timerTip;
        AorButton btnInfo;
        /// <summary>
        /// Rebuilt on every RefreshView call; when the model already holds an ItemInfoViewData,
        /// this field references that same object.
        /// </summary>
        ItemInfoViewData showData;

        ItemPref mItemPref;
        ItemPrefBase mItemPrefBase;

        RectTransform nameBG;

        public override void OnAwake()
        {
            base.OnAwake();
            Transform mRoot = transform.Find("root");
            m_close = mRoot.Find("closeBtn").GetComponent<AorButton>();
            m_close.onClick.AddListener(() =>
            {
                Close();
            });

            panel = mRoot.Find("Panel").GetComponent<RectTransform>();
            nameBG = panel.Find("NameBG").GetComponent<RectTransform>();
            nameText = nameBG.Find("Name").GetComponent<Text>();
            countText = panel.Find("Count").GetComponent<Text>();

            desc = panel.Find("Desc").GetComponent<Text>();
            timerTip = panel.Find("timerTip").GetComponent<Text>();
            mItemPref = UIUtils.GetChild<ItemPref>(panel, "ItemPref");
            // ItemPrefBase is looked up under the ItemPref child, so ItemPref has to be found
            // first.
            mItemPrefBase = UIUtils.GetChild<ItemPrefBase>(mItemPref.transform, "ItemPrefBase");
            btnInfo = UIUtils.GetChild<AorButton>(panel, "Btn_Info");
            // Btn_Info starts hidden, and RefreshView shows it only for hero-piece items.
            btnInfo.gameObject.SetActive(false);
            // Close takes params object[] so it can serve directly as the event handler; OnDestroy
            // removes this same delegate.
            Main.Inst.GlobalEvent.AddEvent(eNameUI.CloseItemInfoView, Close);
        }

        protected override void OnStart()
        {
            base.OnStart();
            RefreshView();
        }

        private void Close(params object[] arms)
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.ItemInfoWindow);
        }

        public void RefreshView()
        {
            // Branches are tested in order and the first matching runtime type wins; if data
            // matches none of them, or is null, showData keeps its defaults and the window shows
            // null texts with the quality-0 name color.
            var data = ItemInfoModel.Inst.showData;
            showData = new ItemInfoViewData();
            if (data is RoleData)
            {
                RoleData roleData = data as RoleData;
                mItemPref.SetData(roleData);
                mItemPref.SetClick(null);
                showData.name = roleData.name;
                // The owned count is the bag amount for the role's config id, inserted into the
                // Bag_HasCount text.
                showData.count = Lang.get("Bag_HasCount", BagManager.Inst.GetItemDataCountBySid(roleData.baseConfig.id));
                showData.iconQulity = roleData.Quality;
                showData.desc = "";
            }
            else if (data is RoleConfig)
            {
                RoleConfig roleData = data as RoleConfig;
                mItemPref.SetData(roleData);
                mItemPref.SetClick(null);
                showData.name = roleData.name;
                showData.count = Lang.get("Bag_HasCount", BagManager.Inst.GetItemDataCountBySid(roleData.id));
                showData.desc = "";
                showData.iconQulity = roleData.quality;
            }
            else if (data is SkillConfig)
            {
                SkillConfig skillData = data as SkillConfig;
                mItemPref.SetData(skillData);
                mItemPref.SetClick(null);
                showData.name = skillData.name;
                showData.count = "";
                // The skill description is a format string whose {0} is the first skill parameter,
                // so ParameterArray needs at least one entry; quality is not set here and stays 0.
                showData.desc = string.Format(skillData.desc, skillData.ParameterArray[0]);
            }
            else if (data is ItemData) {
                var item = data as ItemData;
                mItemPref.SetData(item);
                mItemPref.SetClick(null);
                showData.name = item.name;
                showData.iconQulity = item.baseData.quality;

                // Hero pieces describe the hero they combine into. Example: owning 12 pieces when
                // the compound config's first cost entry holds 30 as its second value gives
                // Common_HeroPieceDesc with the colored hero name, 12 and 30.
                if (item.baseData.childType == (int)ItemChildType.card_part)
                {
                    int count = BagManager.Inst.GetItemDataCountBySid(item.baseData.id);
                    var compoundConfig =
                        HonorCore.Config.ConfigManager.Instance
                            .GetConfigFromDic<CompoundConfig>(item.baseData.roleId, null);
                    // needNum is the second value of the first cost entry in the compound config
                    // found by the item's roleId; the hero config is then looked up by that
                    // compound config's id.
                    long needNum = compoundConfig.CostPropArray[0][1];

                    var _roleConfig = ConfigManager.Instance.GetConfigFromDic<RoleConfig>(
                        compoundConfig.id
                        );

                    string rolename = ColorTools.HandlerTextAddColorForquality(_roleConfig.quality, _roleConfig.name);
                    showData.desc = Lang.get("Common_HeroPieceDesc",rolename, count, needNum);
                    showData.count = Lang.get("Bag_HasCount", BagManager.Inst.GetItemDataCountBySid(item.sid));
                    btnInfo.gameObject.SetActive(true);
                    // The info button opens the preview of the hero that the pieces compound into.
                    btnInfo.onClick.AddListener(() => ShowHeroInfo(_roleConfig));
                }
                else
                {
                    showData.desc = item.baseData.desc;
                    // Items whose id is a member of ResType show an empty count line.
                    if (GameUtils.IdInEnum<ResType>((int)item.baseData.id))
                    {
                        showData.count = "";
                    }
                    else
                    {
                        showData.count = Lang.get("Bag_HasCount", BagManager.Inst.GetItemDataCountBySid(item.baseData.id));
                    }
                }
            }
            else if (data is ItemConfig)
            {
                var item = data as ItemConfig;
                mItemPref.SetData(item);
                mItemPref.SetClick(null);
                showData.name = item.name;
                showData.iconQulity = item.quality;

                if (item.childType == (int)ItemChildType.card_part)
                {
                    int count = BagManager.Inst.GetItemDataCountBySid(item.id);
                    var compoundConfig =
                        HonorCore.Config.ConfigManager.Instance
                            .GetConfigFromDic<CompoundConfig>(item.roleId, null);
                    long needNum = compoundConfig.CostPropArray[0][1];
                    var _roleConfig = ConfigManager.Instance.GetConfigFromDic<RoleConfig>(
                            compoundConfig.id
                        );
                    string rolename = ColorTools.HandlerTextAddColorForquality(_roleConfig.quality, _roleConfig.name);
                    showData.desc = Lang.get("Common_HeroPieceDesc", rolename, count, needNum);
                    showData.count = Lang.get("Bag_HasCount", BagManager.Inst.GetItemDataCountBySid(item.id));
                    btnInfo.gameObject.SetActive(true);
                    btnInfo.onClick.AddListener(() => ShowHeroInfo(_roleConfig));
                }
                else
                {
                    showData.desc = item.desc;
                    if (GameUtils.IdInEnum<ResType>((int)item.id))
                    {
                        showData.count = "";
                    }
                    else
                    {
                        showData.count = Lang.get("Bag_HasCount", BagManager.Inst.GetItemDataCountBySid(item.id));
                    }
                }
            }
            else if (data is BuffConfig)
            {
                var item = data as BuffConfig;
                // Buff data gives ItemPref only a quality; its icon path is drawn later through
                // ItemPrefBase, so this branch also skips the panel resize.
                mItemPref.SetData(item.quality);
                mItemPref.SetClick(null);
                showData.name = item.name;
                showData.count = Lang.get("Bag_HasCount", BagManager.Inst.GetItemDataCountBySid(item.id));
                showData.desc = item.desc;
                showData.iconPath = item.icon;
                showData.iconQulity = item.quality;
            }
            else if (data is Json_Goods)
            {
                var item = data as Json_Goods;
                showData.name = item.Name;
                showData.count = "";
                showData.desc = "";
            }
            else if (data is ItemInfoViewData)
            {
                // A ready-made view model is used as it is, replacing the fresh object created
                // above.
                showData = data as ItemInfoViewData;
            }

            nameText.text = showData.name;
            // The name color is derived from the quality value alone.
            nameText.color = GameUtils.GetColorByQuality(showData.iconQulity);
            countText.text = showData.count;
            desc.text = showData.desc;
            timerTip.text = showData.timerTip;
            // With an icon path the icon is drawn and the panel keeps its current size; without
            // one, the panel height follows the description.
            if (showData.iconPath != null)
            {
                mItemPrefBase.SetData(showData.iconQulity, showData.iconPath, null);
            }

            else
            {
                SetPanelSizeForDesc();
            }


            SetShowPosition();
            OnTimer();
            // The count line is shown or hidden by the model's showCount flag, whatever the data
            // type.
            countText.gameObject.SetActive(ItemInfoModel.Inst.showCount);
        }

        void SetPanelSizeForDesc()
        {
            // Width is fixed and height is the description's preferred height plus 75, never below
            // 279.8. Example: a preferred height of 150 gives 225, so 279.8 is used; 300 gives
            // 375.
            panel.sizeDelta = new Vector2(542.7f, Mathf.Max(279.8f, desc.preferredHeight + 75));
        }

        void ShowHeroInfo(RoleConfig config)
        {
            // Builds a RoleData from the config id, 0 and the original star count for the preview
            // window, then closes this popup.
            RoleData roleData = new RoleData(config.id, 0, config.originalStar);
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.CommonHeroPreView,ELoadType.Async, roleData);
            Close();
        }

        private void OnTimer()
        {
            // Called once from RefreshView, then reschedules itself every second while the queue
            // entry exists; the later early returns leave the tip empty and end the cycle.
            if (timerTip == null)
            {
                return;
            }
            timerTip.text = "";
            if (showData.timerTip == null)
            {
                return;
            }
            MSGQueueItemData msgQueueItemData = MSGQuequeManager.Inst.GetMSGQueue(showData.queueSid, showData.queueType);
            if (msgQueueItemData == null)
            {
                return;
            }
            // The tip is the prefix followed by the entry's LeftTime converted to hours, minutes
            // and seconds.
            timerTip.text = showData.timerTip + TimeUtils.ConvertSecondSTo_h_m_s(msgQueueItemData.LeftTime);
            TimerManager.AddTimer(1, OnTimer);
        }

        void SetShowPosition()
        {
            // The pivot is picked from the item's viewport position; in the four quadrant cases
            // the panel corner nearest the item is pinned to it, so the panel opens toward the
            // screen center.
            Vector3 uiPosition;
            AorUIManager uiManager = Main.Inst.GetManager<AorUIManager>();
            uiPosition = uiManager.UICamera.WorldToViewportPoint(ItemInfoModel.Inst.itemPos);

            // Exact 0.5 comparisons catch only points lying precisely on a center line; a point at
            // exactly (0.5, 0.5) puts the bottom middle of the panel on the item.
            if (uiPosition.x == 0.5f && uiPosition.y == 0.5f)
            {
                panel.pivot = new Vector2(0.5f, 0);
            }
            else if (uiPosition.x == 0.5f)
            {
                if (uiPosition.y > 0.5f)
                {
                    panel.pivot = new Vector2(1.0f, 0.5f);
                }
                else if (uiPosition.y < 0.5f)
                {
                    panel.pivot = new Vector2(0.0f, 0.5f);
                }
            }
            else if (uiPosition.y == 0.5f)
            {
                if (uiPosition.x > 0.5f)
                {
                    panel.pivot = new Vector2(0.5f, 1.0f);
                }
                else if (uiPosition.x < 0.5f)
                {
                    panel.pivot = new Vector2(0.5f, 0.0f);
                }
            }
            else
            {
                // Example: an item at viewport (0.8, 0.7) is top right, so pivot (1, 1) pins the
                // panel's top-right corner to it and the panel extends down and left.
                if (uiPosition.x > 0.5f && uiPosition.y > 0.5f)
                {
                    panel.pivot = new Vector2(1.0f, 1.0f);
                }
                else if (uiPosition.x < 0.5f && uiPosition.y > 0.5f)
                {
                    panel.pivot = new Vector2(0.0f, 1.0f);
                }
                else if (uiPosition.x < 0.5f && uiPosition.y < 0.5f)
                {
                    panel.pivot = new Vector2(0.0f, 0.0f);
                }
                else if (uiPosition.x > 0.5f && uiPosition.y < 0.5f)
                {
                    panel.pivot = new Vector2(1.0f, 0.0f);
                }
            }
            // itemPos is used both as the world point projected through the UI camera above and as
            // the panel's world position here.
            panel.position = ItemInfoModel.Inst.itemPos;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Matches the AddEvent in OnAwake so the global event no longer calls Close on a
            // destroyed window.
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.CloseItemInfoView, Close);
        }
    }
}
