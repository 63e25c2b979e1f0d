/*
 * Runs the hero rise-star panel. It shows ten cells built from a per-race prefab, each with the
 * attribute bonus it grants, along with cost readouts and buttons for lighting cells and raising
 * the star. OnShowRole is the entry point: it caches the role, its current RiseStarConfig and
 * derived values, rebuilds the cell prefab in a load callback that calls InitStar, then runs
 * InitCostInfo and InitOtherInfo. The click handlers check local conditions and send
 * ActionRiseStar or RiseStar through HeroNet. On reply they write to the shared RoleData and call
 * OnShowRole again, so the whole panel is redrawn from the role after every change.
 */
namespace GameLib
{
    using DG.Tweening;
    using HonorCore;
    using HonorCore.Config;
    using HonorCore.Misc;
    using HonorCore.Net;
    using HonorCore.Net.Erl;
    using HonorCore.Time;
    using HonorFore.App;
    using HonorFore.Asset;
    using HonorFore.GUI.AorUI.layout;
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI;

    /// <summary>
    /// Child panel owned by a HeroWindow and shown or hidden by toggling its widget root.
    /// m_RoleData and mStarConfig are only set by OnShowRole, so every click handler assumes that
    /// method has already run at least once.
    /// </summary>
    public class HeroWindowRiseStar : HeroChildPanel
    {
        private GameObject m_objWgt;
        private HeroWindow m_parent;
        private Transform mStarRoot;
        private AorRawImage mRaceIcon;
        private ItemPref mItemPref;
        private AorText mCostNumber;
        private AorButton mActionBtn;
        private AorButton mOneKeyActionBtn;
        private ItemPref mCostItemPref;
        private AorText mCostAllNumber;
        private AorButton mGetPathBtn;
        private Transform mUpStarRoot;
        private AorButton mUpStarBtn;
        private AorText mUpStarCost;
        private Transform mMaxStar;
        private AorRawImage mMaxBG;
        private RoleData m_RoleData;
        private RiseStarConfig mStarConfig;
        private Transform mOpenConditionRoot;
        private int m_oldFighting;
        private int m_oldStarActionNum;
        private AorRawImage mStarBG;
        /// <summary>
        /// The ten cell objects, named "0" to "9" in the loaded prefab, kept in index order. The
        /// list is cleared and refilled each time the prefab is rebuilt, and InitStar walks it by
        /// index.
        /// </summary>
        private List<GameObject> starList;
        private int starNumber;
        private GameObject mResounance;
        private AorButton mInfoButton;
        private HeroView_StarResponse mStarResponse;
        private Transform mActionEffectRoot;
        private Transform mAllActionEffectRoot;
        private Transform mUpStarEffectRoot;

        /// <summary>
        /// Looks up every widget by a fixed path under the panel root and wires the click handlers.
        /// The ItemPref for the cost item is assigned inside a load callback rather than directly.
        /// </summary>
        public HeroWindowRiseStar(GameObject obj, HeroWindow parent)
        {
            this.starList = new List<GameObject>();
            this.m_objWgt = obj;
            this.m_parent = parent;
            this.mStarRoot = UIUtils.GetChild(this.m_objWgt.transform, "StarParent/StarRoot", true);
            this.mRaceIcon = UIUtils.GetChild<AorRawImage>(this.m_objWgt.transform, "StarParent/StarRoot", true);
            this.mOpenConditionRoot = UIUtils.GetChild(this.m_objWgt.transform, "OpenCondition", true);
            Transform parentT = UIUtils.GetChild(this.m_objWgt, "OpenCondition/Item", true).transform;
            ItemPref.LoadPref(item => this.mItemPref = item.GetComponent<ItemPref>(), parentT, ItemPref.ItemPrefType.prop);
            this.mCostNumber = UIUtils.GetChild<AorText>(this.m_objWgt, "OpenCondition/number", true);
            this.mActionBtn = UIUtils.GetChild<AorButton>(this.m_objWgt, "OpenCondition/ActionBtn", true);
            this.mActionEffectRoot = UIUtils.GetChild(this.m_objWgt, "OpenCondition/ActionBtn/Effect", true).transform;
            this.mOneKeyActionBtn = UIUtils.GetChild<AorButton>(this.m_objWgt, "OpenCondition/OneKeyActionBtn", true);
            this.mAllActionEffectRoot = UIUtils.GetChild(this.m_objWgt, "OpenCondition/OneKeyActionBtn/Effect", true).transform;
            this.mGetPathBtn = UIUtils.GetChild<AorButton>(this.m_objWgt, "OpenCondition/GetPath", true);
            this.mUpStarRoot = UIUtils.GetChild(this.m_objWgt.transform, "UpStar", true);
            this.mUpStarBtn = UIUtils.GetChild<AorButton>(this.m_objWgt, "UpStar/UpStarBtn", true);
            this.mUpStarEffectRoot = UIUtils.GetChild(this.m_objWgt, "UpStar/UpStarBtn/Effect", true).transform;
            this.mUpStarCost = UIUtils.GetChild<AorText>(this.m_objWgt, "UpStar/Cost", true);
            this.mMaxStar = UIUtils.GetChild(this.m_objWgt.transform, "MaxBG/Max", true);
            this.mMaxBG = UIUtils.GetChild<AorRawImage>(this.m_objWgt.transform, "MaxBG", true);
            this.mResounance = UIUtils.GetChild(this.m_objWgt.transform, "Response", true).gameObject;
            this.mStarResponse = new HeroView_StarResponse(this.mResounance);
            this.mInfoButton = UIUtils.GetChild<AorButton>(this.m_objWgt, "InfoBtn", true);
            AorButton respose = UIUtils.GetChild<AorButton>(this.m_objWgt, "Response", true);
            respose.onClick.AddListener(new UnityAction(this.OnBtnResposeClick));
            this.mActionBtn.onClick.AddListener(new UnityAction(this.ActionBtnClick));
            this.mOneKeyActionBtn.onClick.AddListener(new UnityAction(this.OneKeyActionBtnClick));
            this.mUpStarBtn.onClick.AddListener(new UnityAction(this.UpStarBtnClick));
            this.mGetPathBtn.onClick.AddListener(new UnityAction(this.GetPathClick));
            this.mInfoButton.onClick.AddListener(new UnityAction(this.OnInfoBtnClick));
            // The max-star banner texture is the same for every role, so it is loaded once here.
            // The race icon is reloaded for each role in OnShowRole.
            this.mMaxBG.LoadImage("Texture/Hero/banner_green_01", null);
        }

        /// <summary>
        /// Sends a request to light cells: type 1 comes from the single-cell button and type 2 from
        /// the one-key button. The reply's first element is the role's new total of lit cells and
        /// its second is a resource update. The handler sums each newly lit cell's bonus per
        /// attribute name, shows one float line per attribute with a positive total, refreshes
        /// resources, then redraws.
        /// </summary>
        private void ActionRiseStar(int type)
        {
            GameNetBase.getNet<HeroNet>().ActionRiseStar(this.m_RoleData.uid, type, new CallBack<object>((object result) => {
                GameAudioManager.Inst.PlayAudioByID(0x2723L, false, null);
                ErlArray reply = result as ErlArray;
                int newActionNumber = StringUtils.ToInt(reply.Value[0].GetValueString());
                ErlArray resources = reply.Value[1] as ErlArray;
                // Attack, defence and hp are seeded at zero so they are always keys. Only positive
                // totals produce a float line, so a seeded attribute with no gain shows nothing.
                Dictionary<string, double> gains = new Dictionary<string, double>();
                gains.Add(PropType.attack.ToString(), 0.0);
                gains.Add(PropType.defence.ToString(), 0.0);
                gains.Add(PropType.hp.ToString(), 0.0);
                // newCellCount is the number of cells lit by this request. For example, 3 lit before and 7
                // in the reply gives 4 cells whose bonuses are summed.
                int newCellCount = newActionNumber - this.m_RoleData.StarActionNumber;
                for (int i = 1; i <= newCellCount; i++)
                {
                    // The config id is the text of commander type, aptitude, current star and the
                    // cell's 1-based index joined end to end, then parsed as a long. For example,
                    // parts printing as 2, 3 and 1 with cell 4 join to "2314". StarActionNumber
                    // still holds the old count here, so adding i addresses each new cell in turn.
                    string configIdText = this.m_RoleData.baseConfig.commanderType.ToString() + this.m_RoleData.baseConfig.aptitude + this.m_RoleData.Star + (this.m_RoleData.StarActionNumber + i);
                    long id = StringUtils.ToLong(configIdText);
                    RiseStarConfig fromDic = ConfigManager.Instance.GetConfigFromDic<RiseStarConfig>(id, null);
                    // showAttribute[0] is the attribute name used as the key, and showAttribute[1]
                    // is the value text read through GameUtils.GetValue.
                    string[] showAttribute = fromDic.showAttribute;
                    // Attributes other than the three seeded ones are added the first time they
                    // appear; later cells with the same name add to the running total.
                    if (!gains.ContainsKey(showAttribute[0]))
                    {
                        gains.Add(showAttribute[0], GameUtils.GetValue(showAttribute[1]));
                    }
                    else
                    {
                        gains[showAttribute[0]] += GameUtils.GetValue(showAttribute[1]);
                    }
                }
                List<FloatAttrInfo> floatInfos = new List<FloatAttrInfo>();
                foreach (string attrName in gains.Keys)
                {
                    double gain = 0.0;
                    string gainText = null;
                    if (gains[attrName] > 0.0)
                    {
                        gain = gains[attrName];
                        int wholeGain = (int) gain;
                        // Whole totals print without decimals and others with one decimal place,
                        // so 12.0 shows as "12" and 2.5 as "2.5". The same rule is used for the
                        // cell labels in InitStar.
                        gainText = (gain == wholeGain) ? wholeGain.ToString() : gain.ToString("f1");
                        FloatAttrInfo item = new FloatAttrInfo("", Lang.get(attrName, new object[0]), Lang.get("SociatyColor_Green", new object[] { "+" + gainText }));
                        floatInfos.Add(item);
                    }
                }
                PopViewManager.Instance.ShowFloatView_Alone(floatInfos, false, false);
                ResourceUtils.RefreshResource(resources);
                // StarActionNumber must be updated before OnShowRole, because OnShowRole reads it
                // to pick the lit cells. newCellCount is passed so that only the new cells play the appear
                // effect.
                this.m_RoleData.StarActionNumber = newActionNumber;
                this.OnShowRole(this.m_RoleData, newCellCount);
            }));
        }

        /// <summary>
        /// If CheckStarCellIsCanActive fails, shows the Receive_error_card_star_part_not_enough
        /// tip. If every cell is already lit, nothing happens. Otherwise it requests a single cell
        /// with type 1.
        /// </summary>
        private void ActionBtnClick()
        {
            if (!this.m_RoleData.CheckStarCellIsCanActive())
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("Receive_error_card_star_part_not_enough", new object[0]), 0.5f, 0f, false);
            }
            else if (!this.m_RoleData.IsAllStarCellActived())
            {
                this.ActionRiseStar(1);
            }
        }

        /// <summary>
        /// Manages the glow effect under a button's effect root. On first use (root has no
        /// children) it acts only when isShow is true: it loads the effect into root, tags it with
        /// rootName "HeroWindow", and activates root only if HeroWindow is the current window. Once
        /// the effect exists, later calls set both root and its first child to isShow, but only
        /// while HeroWindow is current; at other times the previous state is kept.
        /// </summary>
        private void CreatActionEffect(Transform root, bool isShow)
        {
            if (root.childCount <= 0)
            {
                if (isShow)
                {
                    if (ShowWindowManager.Instance.CurrentWindow.ToString() == "HeroWindow")
                    {
                        root.gameObject.SetActive(true);
                    }
                    ResourceTool.CreatObj("Effect/uiEffect/UI_qianghuachenggong01_effect/UI_qianghuachenggong01_effect", delegate (GameObject effect) {
                        effect.transform.SetParent(root, false);
                        effect.GetComponent<ParticleHideController>().rootName = "HeroWindow";
                    }, ELoadType.Default, true, null);
                }
            }
            else if (ShowWindowManager.Instance.CurrentWindow.ToString() == "HeroWindow")
            {
                root.gameObject.SetActive(isShow);
                root.GetChild(0).gameObject.SetActive(isShow);
            }
        }

        /// <summary>
        /// Loads an effect prefab under mEffect and renames the instance to name. InitStar later
        /// looks effects up with Find by that name ("chuxian", "huxi" or "jihuo") to replace or
        /// destroy them.
        /// </summary>
        private void CreatEffect(Transform mEffect, string path, string name)
        {
            ResourceTool.CreatObj(path, delegate (GameObject obj) {
                obj.name = name;
                obj.transform.SetParent(mEffect, false);
            }, ELoadType.Default, true, null);
        }

        private void GetPathClick()
        {
            // Opens the drop-source view for the item whose id is the hero's heroDebrisID, built
            // as item data with count 1.
            ItemConfig baseData = ItemData.GetNewItemData(this.m_RoleData.baseConfig.heroDebrisID, null, 1).baseData;
            DropSourceModel.Instance.ShowDropSourceInfo(baseData);
        }

        /// <summary>
        /// Fills both cost readouts from mStarConfig, so it must run after OnShowRole has set that
        /// field. The cell line shows owned over required, with the owned count in red when short;
        /// for example, 3 owned against a cost of 5 shows a red 3 followed by "/5". The star-up
        /// cost turns red when the bag holds less than mStarConfig.Money of item 0x15f95.
        /// </summary>
        private void InitCostInfo()
        {
            int num = this.m_RoleData.StarActionNumber;
            long itemId = this.m_RoleData.baseConfig.heroDebrisID;
            int cellCost = this.mStarConfig.CostPropArray;
            ItemData data = BagManager.Inst.GetItemDataBySid(itemId);
            this.mCostNumber.text = ((data.count >= cellCost) ? data.count.ToString() : ColorTools.HandlerTextAddColor(ColorTools.red, data.count.ToString())) + "/" + cellCost.ToString();
            this.mItemPref.SetData(data, false, false);
            this.mItemPref.ShowName(false, false, null);
            this.mItemPref.ShowCount(false);
            this.mUpStarCost.text = this.mStarConfig.Money.ToString();
            if (BagManager.Inst.CheckItemCountEnough(0x15f95L, this.mStarConfig.Money, false))
            {
                this.mUpStarCost.color = UnityEngine.Color.white;
            }
            else
            {
                this.mUpStarCost.color = UnityEngine.Color.red;
            }
        }

        /// <summary>
        /// Chooses which lower section is visible, starting from the cell-lighting section. When
        /// all cells are lit it swaps to the star-up section and sets that button's glow by whether
        /// the star-up cost is affordable. At max star the banner is shown and the cell section
        /// hidden, but the star-up section keeps whatever the previous check set.
        /// </summary>
        private void InitOtherInfo()
        {
            this.mMaxBG.gameObject.SetActive(false);
            this.mUpStarRoot.gameObject.SetActive(false);
            this.mOpenConditionRoot.gameObject.SetActive(true);
            if (this.m_RoleData.IsAllStarCellActived())
            {
                this.mUpStarRoot.gameObject.SetActive(true);
                this.mOpenConditionRoot.gameObject.SetActive(false);
                this.CreatActionEffect(this.mUpStarEffectRoot, BagManager.Inst.CheckItemCountEnough(0x15f95L, this.mStarConfig.Money, false));
            }
            if (this.m_RoleData.IsMaxStar())
            {
                this.mMaxBG.gameObject.SetActive(true);
                this.mOpenConditionRoot.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Redraws every cell from actionNumber. Indices below it are lit: yellow sprite, white
        /// name with a green bonus, and a jihuo effect. The index equal to it is the next cell:
        /// grey text with its bonus and a huxi effect. Later indices are blank with their effects
        /// cleared. Indices 4 and 9 use the larger sprites and effects.
        /// </summary>
        private void InitStar(int actionNumber, int actionCount = 0)
        {
            // At max star, OnShowRole passes 10 so every cell is lit, and the labels come from the
            // configs of star Star - 1.
            int configStar = this.m_RoleData.IsMaxStar() ? (this.m_RoleData.Star - 1) : this.m_RoleData.Star;
            int firstNewCell = -1;
            if (actionCount > 0)
            {
                // The newly lit cells are indices firstNewCell to actionNumber - 1; for example,
                // actionNumber 7 with actionCount 4 makes cells 3 to 6 play the appear effect.
                // With actionCount 0 this stays -1 and no cell plays it.
                firstNewCell = actionNumber - actionCount;
            }
            for (int i = 0; i < this.starList.Count; i++)
            {
                // A cell is shown as lit when its 0-based index is below actionNumber, so a count
                // of 3 lights indices 0, 1 and 2.
                string dataFileName = (i >= actionNumber) ? "Role_stone01" : "Role_yellowstone01";
                bool isBigCell = (i == 4) || (i == 9);
                if (isBigCell)
                {
                    dataFileName = (i >= actionNumber) ? "Role_stone02" : "Role_yellowstone02";
                }
                Transform effect = this.starList[i].transform.Find("effect");
                this.starList[i].transform.Find("0").GetComponent<AorImage>().LoadImage("Atlas/HeroWindowAtlas_New/RGB/HeroWindowAtlas_RGB", dataFileName, null, "");
                AorText onlyText = this.starList[i].transform.Find("0/Text").GetComponent<AorText>();
                RiseStarConfig config = this.m_RoleData.GetRiseStarConfig(configStar, i + 1);
                string[] showAttribute = config.showAttribute;
                double value = GameUtils.GetValue(showAttribute[1]);
                int wholeValue = (int) value;
                string valueText = (value == wholeValue) ? wholeValue.ToString() : value.ToString("f1");
                string path = "Effect/uiEffect/UI_yingxiongshengxing_effect/";
                string appearEffectPath = path + (isBigCell ? "UI_yingxiong_chuxian_big" : "UI_yingxiong_chuxian_small");
                string breathEffectPath = path + (isBigCell ? "UI_yingxiong_huxi_big" : "UI_yingxiong_huxi_small");
                string activeEffectPath = path + (isBigCell ? "UI_yingxiong_jihuo_big" : "UI_yingxiong_jihuo_small");
                if (((actionCount > 0) && (i >= firstNewCell)) && (i < actionNumber))
                {
                    this.CreatEffect(effect, appearEffectPath, "chuxian");
                    // The appear effect is destroyed after 2 seconds. The timer first checks the
                    // root and the named child for null, and Unity's null check also covers
                    // objects destroyed in the meantime.
                    TimerManager.AddTimer(2f, delegate {
                        if (effect != null)
                        {
                            Transform appearEffect = effect.Find("chuxian");
                            if (appearEffect != null)
                            {
                                UnityEngine.Object.Destroy(appearEffect.gameObject);
                            }
                        }
                    }, true, false);
                }
                if (i < actionNumber)
                {
                    onlyText.color = ColorTools.Color_White;
                    onlyText.text = Lang.get("Common_" + showAttribute[0], new object[0]) + Lang.get("SociatyColor_Green", new object[] { " +" + valueText });
                    // A lit cell ends up with one jihuo effect. A huxi effect left from when it
                    // was the next cell is destroyed, and jihuo is created only if it is not
                    // already there.
                    if (effect.childCount == 0)
                    {
                        this.CreatEffect(effect, activeEffectPath, "jihuo");
                    }
                    else
                    {
                        Transform activeEffect = effect.Find("jihuo");
                        Transform breathEffect = effect.Find("huxi");
                        if (breathEffect != null)
                        {
                            UnityEngine.Object.Destroy(breathEffect.gameObject);
                        }
                        if (activeEffect == null)
                        {
                            this.CreatEffect(effect, activeEffectPath, "jihuo");
                        }
                    }
                }
                else if (i == actionNumber)
                {
                    onlyText.text = Lang.get("Common_" + showAttribute[0], new object[0]) + " +" + valueText;
                    onlyText.color = ColorTools.gray;
                    // The huxi effect is added only when the root is empty, so redrawing the same
                    // next cell does not stack copies.
                    if (effect.childCount == 0)
                    {
                        this.CreatEffect(effect, breathEffectPath, "huxi");
                    }
                }
                else
                {
                    UIUtils.ClearChildren(effect);
                    onlyText.color = ColorTools.Color_White;
                    onlyText.text = "";
                }
            }
        }

        public override void ShowWgt()
        {
            this.m_objWgt.SetActive(true);
        }

        public override void HideWgt()
        {
            this.m_objWgt.SetActive(false);
        }

        public void OnBtnResposeClick()
        {
            this.mResounance.SetActive(false);
        }

        private void OnInfoBtnClick()
        {
            GameAudioManager.Inst.PlayAudioByID(0x71L, false, null);
            this.mStarResponse.Show(this.m_RoleData);
        }

        public void OnShowRole(RoleData roleData, int actionCount = 0)
        {
            this.m_RoleData = roleData;
            this.m_oldFighting = this.m_RoleData.Fighting;
            this.m_oldStarActionNum = this.m_RoleData.StarActionNumber;
            this.mStarConfig = this.m_RoleData.GetRiseStarConfig();
            this.mRaceIcon.LoadImage("Texture/Hero/Role_" + this.m_RoleData.baseConfig.heroRace, null);
            // At max star all ten cells are drawn lit, whatever StarActionNumber holds.
            int actionNumber = this.m_RoleData.IsMaxStar() ? 10 : roleData.StarActionNumber;
            // The cell prefab depends on hero race, so it is destroyed and reloaded on every call.
            // starList and the cell drawing update only in the load callback, while the cost and
            // section state below are set right away.
            UIUtils.ClearChildren(this.mStarRoot);
            ResourceTool.CreatObj("TSUprefabs/HeroWindow_RiseStar/Stars_" + this.m_RoleData.baseConfig.heroRace, obj => {
                obj.transform.SetParent(this.mStarRoot, false);
                this.starList.Clear();
                for (int i = 0; i < 10; i++)
                {
                    GameObject child = UIUtils.GetChild(obj, i.ToString(), true);
                    this.starList.Add(child);
                }
                this.InitStar(actionNumber, actionCount);
            }, ELoadType.Default, true, null);
            this.InitCostInfo();
            this.InitOtherInfo();
            // Both lighting buttons glow whenever CheckStarCellIsCanActive is true, which is the
            // same check their click handlers make.
            this.CreatActionEffect(this.mActionEffectRoot, this.m_RoleData.CheckStarCellIsCanActive());
            this.CreatActionEffect(this.mAllActionEffectRoot, this.m_RoleData.CheckStarCellIsCanActive());
        }

        /// <summary>
        /// Same checks as ActionBtnClick, but it requests with type 2.
        /// </summary>
        private void OneKeyActionBtnClick()
        {
            if (!this.m_RoleData.CheckStarCellIsCanActive())
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("Receive_error_card_star_part_not_enough", new object[0]), 0.5f, 0f, false);
            }
            else if (!this.m_RoleData.IsAllStarCellActived())
            {
                this.ActionRiseStar(2);
            }
        }

        public override void OnExit()
        {
        }

        private void RiseStar()
        {
            // The reply holds the new star and cell count at index 0 and resource changes at index
            // 1. The role data is only updated once the success window invokes onConfirm.
            GameNetBase.getNet<HeroNet>().RiseStar(this.m_RoleData.uid, delegate (object result) {
                GameAudioManager.Inst.PlayAudioByID(0x2724L, false, null);
                ErlArray reply = result as ErlArray;
                ErlArray starInfo = reply.Value[0] as ErlArray;
                int star = StringUtils.ToInt(starInfo.Value[0].GetValueString());
                int newActionNumber = StringUtils.ToInt(starInfo.Value[1].GetValueString());
                ErlArray dependAward = reply.Value[1] as ErlArray;
                ResourceUtils.RefreshResource(dependAward);
                // The redraw passes actionCount 0, so no cell plays the appear effect after a
                // star-up.
                CallBack onConfirm = new CallBack(delegate {
                    this.m_oldFighting = this.m_RoleData.Fighting;
                    this.m_RoleData.StarActionNumber = newActionNumber;
                    this.m_RoleData.Star = star;
                    this.m_RoleData.OnUpdateProp(RoleData.PropModelType.Star, true);
                    PopViewManager.Instance.ShowFloatView(Lang.get("MagicDragon_Tab_55", new object[0]), 0.5f, 0f, false);
                    this.OnShowRole(this.m_RoleData, 0);
                });
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.HeroUpStarSuccessWindow, ELoadType.Default, new object[] { this.m_RoleData, onConfirm });
                AppMain.Instance.GlobalEvent.DispatchEvent(TaskChangeEvent.RefreshTaskModel, new object[0]);
                // This runs before onConfirm, so it is passed the star from before the upgrade.
                this.m_parent.ShowRiseStarEffect(this.m_RoleData.Star);
            });
        }

        /// <summary>
        /// Checks the same cost that InitCostInfo colours before sending RiseStar; if short, it
        /// shows the Tips_CoinNotEnough tip. This button sits under mUpStarRoot, which
        /// InitOtherInfo shows only when all cells are lit.
        /// </summary>
        private void UpStarBtnClick()
        {
            if (BagManager.Inst.CheckItemCountEnough(0x15f95L, this.mStarConfig.Money, false))
            {
                this.RiseStar();
            }
            else
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("Tips_CoinNotEnough", new object[0]), 0.5f, 0f, false);
            }
        }
    }
}
