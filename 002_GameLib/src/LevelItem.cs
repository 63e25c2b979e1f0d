/*
 * Builds and drives one stage tile in a level window. OnInitData finds the child widgets by fixed
 * paths, loads the icon, wires the button according to whether the stage is Closed, and fills a
 * row of stars for passed stages. OnShowReward fills the prize preview once from the award config,
 * keeping only items of one type, and lifts the preview above sibling UI with its own sorting
 * canvas; OnHideReward turns the preview off. Global window open and close events, subscribed in
 * OnAwake and removed in OnDestroy, move a counter that hides the preview while other windows are
 * up. OnInitData must run before OnShowReward, because the reward root and grid are looked up
 * there.
 */
using HonorCore.Config;
using System;
using UnityEngine;
using UnityEngine.UI;
using HonorFore.App;

namespace GameLib
{
    /// <summary>
    /// One campaign stage tile. It keeps a count of open windows so the prize preview stays hidden
    /// until every window opened has closed again.
    /// </summary>
    public class LevelItem : HonorFore.App.MonoSwitch
    {
        /// <summary>
        /// Public, but OnInitData replaces it with the AorButton found on the icon object.
        /// </summary>
        public AorButton m_Btn;

        private AorRawImage m_icon;

        private UnityEngine.UI.Text m_levelOrder;

        private UnityEngine.UI.Text m_levelName;

        private GameObject m_starRoot;

        private GridLayoutGroup m_starGrid;

        private GameObject m_rewardRoot;

        private GridLayoutGroup rewardGrid;

        private LevelItemData m_currentData;

        private Transform m_Transform;

        private ItemPref _ItemPref;

        /// <summary>
        /// Starts true, so the open and close handlers can hide and reshow the preview even before
        /// OnShowReward is called.
        /// </summary>
        private bool m_ShowReward = true;

        /// <summary>
        /// Windows opened minus windows closed, not counting the float tip window; the preview
        /// comes back only when this returns to exactly zero.
        /// </summary>
        private int m_uiCount;

        public override void OnAwake()
        {
            base.OnAwake();
            // Both handlers run for every window opened or closed anywhere in the app, not only
            // for windows this tile opens.
            HonorFore.App.AppMain.Instance.GlobalEvent.AddEvent(HonorFore.Game.GameEvent.SG_OnUIClosed, new HonorCore.Enent.EventCallBack(this.OnUIClosed));
            HonorFore.App.AppMain.Instance.GlobalEvent.AddEvent(HonorFore.Game.GameEvent.SG_OnUIOpened, new HonorCore.Enent.EventCallBack(this.OnUIOpened));
        }

        protected override void OnStart()
        {
            base.OnStart();
            // OnInitData sets this field again itself, so it does not depend on Start having run
            // first.
            this.m_Transform = base.transform;
        }

        public LevelItemData CurrentData
        {
            get
            {
                return this.m_currentData;
            }
            set
            {
                this.m_currentData = value;
            }
        }

        public void OnInitData(LevelItemData data, LevelWindow levelPage, int index = 0, LevelDifficultyType CurChooseType = LevelDifficultyType.end)
        {
            this.CurrentData = data;
            LevelConfig config = this.CurrentData.config;
            // The GameObject is renamed to the stage id, so stage 1005 gets the name "1005".
            base.name = this.CurrentData.config.id.ToString();
            this.m_Transform = base.transform;
            // The child paths are fixed; if the prefab lacks one of them, Find returns null and
            // the GetComponent call that follows throws.
            this.m_icon = this.m_Transform.Find("icon").GetComponent<AorRawImage>();
            this.m_levelOrder = this.m_Transform.Find("back/circle/Text").GetComponent<UnityEngine.UI.Text>();
            this.m_levelName = this.m_Transform.Find("back/Text").GetComponent<UnityEngine.UI.Text>();
            this.m_starRoot = this.m_Transform.Find("starRoot").gameObject;
            this.m_starGrid = this.m_starRoot.transform.Find("StarGrid").GetComponent<GridLayoutGroup>();
            this.m_rewardRoot = this.m_Transform.Find("rewardRoot").gameObject;
            // Once the image has loaded, the callback resizes it to the texture's native size.
            this.m_icon.LoadImage(config.icon, delegate (AorRawImage img)
            {
                img.SetNativeSize();
            });
            this.m_Btn = this.m_icon.transform.GetComponent<AorButton>();
            // Any state other than Closed makes the tile clickable: the button is un-grayed and a
            // click goes to ClickFight, which still checks the player level.
            if (this.CurrentData.state != LevelState.Closed)
            {
                // This is a static flag on AorButton, so clearing it affects every AorButton, not
                // just this tile's button.
                AorButton.IsDisableAllBtn = false;
                UIUtils.JustAddOneButtonEvent(this.m_Btn, new UnityEngine.Events.UnityAction(this.ClickFight));
                UIUtils.SetButtonGray(this.m_Btn, false, true, true);
            }
            else
            {
                // A locked tile still reacts to clicks, but it only shows the level hint when the
                // previous stage (config.lastId) is passed and this stage is still not open; in
                // every other case the click does nothing.
                UIUtils.JustAddOneButtonEvent(this.m_Btn, delegate
                {
                    if (LevelModel.Instance.OnHasPassed(config.lastId) && !LevelModel.Instance.OnIsOpen(this.CurrentData.config.id))
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("LevelView_6", new object[]
                        {
                        this.CurrentData.config.openLevel
                        }), 0.5f, 0f, false);
                    }
                });
                UIUtils.SetButtonGray(this.m_Btn, true, false, true);
            }
            this.m_levelOrder.text = config.order.ToString();
            this.m_levelName.text = config.name;
            // Stars appear only for passed stages and are read from the passed-stage record; a
            // passed stage with no record shows the star root but leaves the grid untouched.
            if (LevelModel.Instance.OnHasPassed(config.id))
            {
                this.m_starRoot.SetActive(true);
                LevelItemData levelItemData = LevelModel.Instance.OnGetLevelItemDataInPassedDic(config.id);
                if (levelItemData != null)
                {
                    this.m_starGrid.gameObject.SetActive(true);
                    // Clearing first stops a reused tile from stacking stars when it is
                    // initialised again.
                    UIUtils.ClearChildren(this.m_starGrid.transform);
                    GameObject starGo = this.m_starRoot.transform.Find("starPrefab").gameObject;
                    if (levelItemData.GotStarCount > 3)
                    {
                        PopViewManager.Instance.ShowFloatView("你居然得到超过了三颗星,好强!!!", 0.5f, 0f, false);
                    }
                    // Adds one clone of the hidden starPrefab per star earned, so 2 stars give two
                    // clones; rotation and scale are reset after each clone is moved into the
                    // grid.
                    for (int i = 0; i < levelItemData.GotStarCount; i++)
                    {
                        GameObject go = UIUtils.AddChild(starGo, null, true);
                        go.SetActive(true);
                        go.transform.SetParent(this.m_starGrid.transform);
                        go.transform.localRotation = Quaternion.Euler(Vector3.zero);
                        go.transform.localScale = Vector3.one;
                    }
                }
            }
            else
            {
                this.m_starRoot.SetActive(false);
            }
            // The grid is only emptied here, because OnShowReward fills it only while it has no
            // children.
            this.rewardGrid = this.m_rewardRoot.transform.Find("grid").GetComponent<GridLayoutGroup>();
            UIUtils.ClearChildren(this.rewardGrid.transform);
        }

        private void ClickFight()
        {
            // With player level 10 and openLevel 12, the hint shows 12; at level 12 or higher the
            // stage detail window opens instead.
            if (PlayerModel.Inst.Lv >= this.CurrentData.config.openLevel)
            {
                LevelModel.Instance.OnShowLevelDetailWindow(this.CurrentData.config.id, true);
                return;
            }
            PopViewManager.Instance.ShowFloatView(Lang.get("LevelView_6", new object[]
            {
                this.CurrentData.config.openLevel
            }), 0.5f, 0f, false);
        }

        private void OnUIOpened(params object[] args)
        {
            // args[0] holds the window name; the float tip window is skipped so short-lived tips
            // neither hide the preview nor change the count.
            string text = args[0] as string;
            if (text == "FloatTipWindow")
            {
                return;
            }
            // Unity's overloaded equality makes a destroyed tile compare equal to null, so an
            // event that arrives after destruction returns here before touching any UI objects.
            if (null == this)
            {
                return;
            }
            // Windows opened while rewards are turned off are counted as well, so the count stays
            // balanced when the rewards are turned on or off between an open and its close.
            this.m_uiCount++;
            if (this.m_ShowReward)
            {
                if (this.m_uiCount > 0)
                {
                    this.m_rewardRoot.SetActive(false);
                }
            }
        }

        private void OnUIClosed(params object[] args)
        {
            string text = args[0] as string;
            if (text == "FloatTipWindow")
            {
                return;
            }
            if (null == this)
            {
                return;
            }
            this.m_uiCount--;
            if (this.m_ShowReward)
            {
                // With two windows open the count is 2; closing one leaves 1 and the preview stays
                // hidden; closing the second brings it to 0 and shows the preview.
                if (this.m_uiCount.Equals(0))
                {
                    this.m_rewardRoot.SetActive(true);
                }
            }
        }

        public void OnShowReward()
        {
            this.m_ShowReward = true;
            this.m_rewardRoot.SetActive(true);
            // The grid is filled only the first time, while it has no children; later calls just
            // reactivate the preview and reapply the canvas settings.
            if (this.rewardGrid.transform.childCount == 0)
            {
                AwardConfig _LevelAwardConfig = ConfigManager.Instance.GetConfigFromDic<AwardConfig>(this.CurrentData.config.AwardSid, null);
                if (null != _LevelAwardConfig)
                {
                    // Normal difficulty previews only goods, and every other difficulty previews
                    // only equipment; awards of the other type are skipped.
                    ItemBagType type = this.CurrentData.DifficultyType == LevelDifficultyType.Normal ? ItemBagType.goods : ItemBagType.equipment;
                    for (int i = 0; i < _LevelAwardConfig.awards.Length; i++)
                    {
                        // The first entry of each award row is parsed as an item sid.
                        if (BagManager.Inst.IsSameTypeForSid(_LevelAwardConfig.awards[i][0].Str2Long(),type))
                        {
                            // A C# for loop keeps one shared variable i, so the callback needs its
                            // own copy or every callback would read the value i has after the loop
                            // ends.
                            int _indexI = i;
                            ItemPref.LoadPref(delegate (GameObject _award)
                            {
                                // The prefab can arrive after this tile has been destroyed; in
                                // that case the new object is destroyed instead of being filled.
                                if (this != null)
                                {
                                    ItemPref itemPref = _award.GetComponent<ItemPref>();
                                    // Preview items are always built with a count of 1.
                                    ItemData itemData = ItemData.GetNewItemData(_LevelAwardConfig.awards[_indexI][0].Str2Long(), null, 1);
                                    itemPref.SetData(itemData,true);
                                    itemPref.ShowName(false);
                                    _award.SetActive(true);
                                    _award.transform.localScale = Vector3.one* 0.75f;
                                }
                                else
                                {
                                    if (null != _award)
                                    {
                                        GameObject.Destroy(_award);
                                    }
                                }
                            },this.rewardGrid.transform, ItemPref.ItemPrefType.prop);
                        }
                    }
                }
            }

            // A nested canvas with override sorting at order 1 draws the preview above sibling UI,
            // and the CanvasGroup stops it from taking pointer input away from what lies beneath
            // it.
            Canvas canvas = this.m_rewardRoot.GetComponent<Canvas>();
            if (null == canvas)
            {
                canvas = this.m_rewardRoot.AddComponent<Canvas>();
            }
            canvas.overrideSorting = true;
            canvas.sortingOrder = 1;
            CanvasGroup canvasGroup = this.m_rewardRoot.GetComponent<CanvasGroup>();
            if (null == canvasGroup)
            {
                canvasGroup = this.m_rewardRoot.AddComponent<CanvasGroup>();
            }
            canvasGroup.blocksRaycasts = false;
        }

        public void OnHideReward()
        {
            // The window counter runs on, but later open and close events no longer show the preview.
            this.m_ShowReward = false;
            this.m_rewardRoot.SetActive(this.m_ShowReward);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Removes both subscriptions so the global event system keeps no handler that points
            // at a destroyed tile.
            HonorFore.App.AppMain.Instance.GlobalEvent.RemoveEvent(HonorFore.Game.GameEvent.SG_OnUIClosed, new HonorCore.Enent.EventCallBack(this.OnUIClosed));
            HonorFore.App.AppMain.Instance.GlobalEvent.RemoveEvent(HonorFore.Game.GameEvent.SG_OnUIOpened, new HonorCore.Enent.EventCallBack(this.OnUIOpened));
        }
    }
}
