/*
 * A list tile that shows either an owned hero (InitHeroView) or a hero's pieces (InitPieceView),
 * with the same child objects switched on or off for each mode. Awake caches the children and
 * subscribes to the level-up, stage and star events, and OnDestroy removes the same three
 * handlers. The hero mode stores m_roleData, which the event handlers use to redraw the level,
 * icon and name. The piece mode compares the bag count with the compound cost. Enough pieces
 * offers a summon request that redraws the tile from its reply; too few offers a hero preview and
 * a drop-source button.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using HonorCore.Misc;
using HonorCore.Enent;
using HonorFore.GUI.AorUI;
using HonorFore.GUI.AorUI.layout;
using HonorCore.Net.Erl;
using HonorCore.Net;
using HonorCore.Config;
using HonorFore.Asset;
using HonorFore.GUI;
using HonorFore.App;

namespace GameLib
{
    public class HeroViewItem : MonoBehaviour
    {
        private Text m_name;
        private Text m_level;
        private AorButton m_btn;
        private AorButton m_btn2;
        private RoleItem m_ItemPref;
        private RedPointPref m_RedPointPref;
        private Transform m_Transform;
        private AorImage m_imgFormationTip;
        private AorText m_TextFormationTip;
        private bool m_showImgFormationTip;
        private Transform m_PieceTran;
        private Transform m_PieceImg;
        private Transform m_PieceActivity;
        private AorText m_PieceNumText;
        private Transform mStarRoot;
        private Transform mEffect;
        private CallBack<KeyValuePair<int, RoleData>> m_callBack;
        private List<KeyValuePair<int, RoleData>> mPassedSelectRoleData; 
        private int m_key;
        private int m_type;
        private RoleData m_roleData;
        private Transform mGrayMaks;

        void Awake()
        {
            m_Transform = transform;
            // Most children are looked up under the cached "Btn" transform, and m_btn is the
            // button on that same object.
            root = m_Transform.Find("Btn");
            m_btn = m_Transform.Find("Btn").GetComponent<AorButton>();
            m_btn2 = UIUtils.GetChild<AorButton>(root, "Btn2");
            m_name = root.Find("name").GetComponent<Text>();
            m_level = root.Find("level").GetComponent<Text>();
            mEffect = root.Find("effect");
            m_ItemPref = root.Find("RoleItemNew/RoleItemBase").GetComponent<RoleItem>();
            m_RedPointPref = root.Find("RedPointPref").GetComponent<RedPointPref>();
            m_imgFormationTip = root.Find("formationTip").GetComponent<AorImage>();
            m_TextFormationTip = root.Find("formationTip/text").GetComponent<AorText>();
            m_PieceTran = root.Find("NotPlay").transform;
            m_PieceActivity = root.Find("NotPlay/canActivity").transform;
            m_PieceImg = root.Find("NotPlay/pieceImg").transform;
            m_PieceNumText = m_PieceTran.Find("pieceImg/pieceNum").GetComponent<AorText>();
            mStarRoot = root.Find("RoleItemNew/star/Star");
            mGrayMaks = root.Find("RoleItemNew/GrayMask");
            // RiseStar and RiseStage share one handler. OnDestroy removes all three pairs with the
            // same delegates.
            AppMain.Instance.GlobalEvent.AddEvent(eName.RoleLevelUp, RoleLevelUp);
            AppMain.Instance.GlobalEvent.AddEvent(eName.RiseStage, RiseStage);
            AppMain.Instance.GlobalEvent.AddEvent(eName.RiseStar, RiseStage);
        }
        /// <summary>
        /// The event arguments are ignored; the level text is rebuilt from whatever role this tile
        /// currently holds.
        /// </summary>
        void RoleLevelUp(params object[] args)
        {
            if (m_roleData != null)
            {
                m_level.text = Lang.get("HeroViewItem_LV", m_roleData.Lv);
            }
        }

        void RiseStage(params object[] args)
        {

            // The first argument is compared by reference, so only the tile holding that exact
            // RoleData instance redraws its icon and name.
            var changedRole = args[0] as RoleData;

            if (changedRole != null && changedRole == m_roleData)
            {
               m_ItemPref.SetData(m_roleData.Stage, m_roleData.baseConfig.IconBig);
                m_name.text = GameUtils.CommonRoleNameFormat(m_roleData, false);
            }
        }

        private void OnDestroy()
        {

            AppMain.Instance.GlobalEvent.RemoveEvent(eName.RoleLevelUp, RoleLevelUp);
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.RiseStage, RiseStage);
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.RiseStar, RiseStage);
        }

        /// <summary>
        /// With star 3 and five child objects, the first three are shown and the last two hidden.
        /// </summary>
        void InitStar(int star)
        {
            mStarRoot.gameObject.SetActive(true);
            for (int i = 0; i < mStarRoot.childCount; i++)
            {
                mStarRoot.GetChild(i).gameObject.SetActive(i < star);
            }
        }
        /// <summary>
        /// 初始化人物界面
        /// </summary>
        public void InitHeroView(RoleData data, CallBack callBack)
        {
            m_roleData = data;
            // The tile may have been used before as a piece tile, so the gray state, icon click
            // (the piece's info panel; the icon now opens the hero, as the tile does), mask, second
            // button, piece block and star visibility are all reset here.
            m_ItemPref.SetItemGray(false);
            m_ItemPref.SetData(m_roleData.Stage, m_roleData.baseConfig.IconBig);
            // The icon click runs the same callback as the tile button wired below.
            m_ItemPref.SetClick(obj => { if (callBack != null) callBack(); });
            mGrayMaks.gameObject.SetActive(false);
            m_btn2.gameObject.SetActive(false);
            InitStar(data.Star);
            m_imgFormationTip.gameObject.SetActive(false);
            m_PieceTran.gameObject.SetActive(false);
            m_showImgFormationTip = false;
            m_RedPointPref.Show();


            m_name.text = GameUtils.CommonRoleNameFormat(m_roleData, false);
            m_level.gameObject.SetActive(true);
            m_level.text = Lang.get("HeroViewItem_LV", data.Lv);
            mEffect.gameObject.SetActive(false);

            // A formation index of 0 shows no tip. Any other value shows its sprite and the index
            // number.
            if (data.CurrentFormationIndex != 0)
            {
                m_showImgFormationTip = true;
                m_imgFormationTip.gameObject.SetActive(true);
                m_imgFormationTip.LoadImage("Atlas/Common/RGB/Common_RGB", GameUtils.GetFormationTipSpriteName(data.CurrentFormationIndex), null, "");
                m_TextFormationTip.text = data.CurrentFormationIndex.ToString();
            }

            UIUtils.JustAddOneButtonEvent(m_btn, () =>
            {
                if (callBack != null)
                {
                    callBack();
                }
            });
            m_RedPointPref.InitHeroTip(data);
        }

        /// <summary>
        /// 初始化碎片界面信息
        /// </summary>
        public void InitPieceView(ItemConfig config, HeroPieceData data, CallBack callBack)
        {
            // The role config comes from the item's roleId, and the compound config is then looked
            // up by that role's id.
            RoleConfig _RoleConfig = HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<RoleConfig>(config.roleId);
            m_ItemPref.SetData(_RoleConfig.quality, _RoleConfig.IconBig);
            m_ItemPref.SetClick(obj =>
            {
                ItemInfoModel.Inst.OpenPanel(config,m_ItemPref.transform.position);
            },true);
            m_PieceTran.gameObject.SetActive(true);
            m_imgFormationTip.gameObject.SetActive(false);
            m_showImgFormationTip = false;
            m_level.gameObject.SetActive(false);
            m_btn2.gameObject.SetActive(false);
            mStarRoot.gameObject.SetActive(false);

            m_RedPointPref.InitHeroPiece(data);

            // The hero-mode listener is removed before one of the branches below adds the
            // piece-mode action.
            m_btn.onClick.RemoveAllListeners();

            m_name.text = "";

            CompoundConfig _CompoundConfig = HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<CompoundConfig>(_RoleConfig.id);

            if (_CompoundConfig == null)
            {
                HonorCore.Log.Error("CompoundConfig 没有sid为 " + _RoleConfig.id + " 的合成配置");
            }

            if (_CompoundConfig.isShow == 0)
            {
                HonorCore.Log.Error(_RoleConfig.id + "这个英雄不该显示");
            }

            int _DataCount = BagManager.Inst.GetItemDataCountBySid(config.id);
            // The pieces needed come from entry [0][1] of the cost array. With 30 pieces in the
            // bag and a cost of 30, the tile takes the summon branch.
            int _CanCompose = (int)_CompoundConfig.CostPropArray[0][1];

            mEffect.gameObject.SetActive(_DataCount >= _CanCompose);
            // The glow effect is loaded only while mEffect has no child, so a redrawn tile reuses
            // the loaded object and just toggles mEffect.
            if (_DataCount >= _CanCompose && mEffect.childCount == 0)
            {
                ResourceTool.CreatObj("Effect/uiEffect/UI_huxiguang01_effect/UI_huxiguang01_effect", _LoadObject =>
                {
                    // If the tile was destroyed before the asynchronous load finished, the loaded
                    // object is destroyed instead of being parented.
                    if (this == null)
                    {
                        GameObject.Destroy(_LoadObject); return;
                    }
                    if (_LoadObject != null)
                    {
                        _LoadObject.transform.SetParent(mEffect, false);
                        _LoadObject.transform.localPosition = Vector3.zero;
                        hide = _LoadObject.AddComponent<ParticleHideController>();
                        hide.UseActiveHandle();
                    }
                });
            }
            // Piece tiles are grayed and masked in both branches.
            m_ItemPref.SetItemGray(true);
            mGrayMaks.gameObject.SetActive(true);
            m_PieceActivity.gameObject.SetActive(_DataCount >= _CanCompose);
            m_PieceImg.gameObject.SetActive(_DataCount < _CanCompose);
            if (_DataCount >= _CanCompose)
            {

                // A green count over the cost, for example "30/30".
                m_PieceNumText.text =
                   ColorTools.HandlerTextAddColor(new Color(115f / 255f, 251 / 255f, 62 / 255f), _DataCount.ToString())
                   + "/" +
                   _CanCompose;

                UIUtils.JustAddOneButtonEvent(m_btn, () =>
                {
                    // On the reply, the awards are shown and the cost is removed from the bag
                    // once. The tile then redraws itself with the same arguments, so it recounts
                    // the pieces and may switch to the not-enough branch. Task and red-point
                    // refresh events and the caller's callback follow.
                    GameNetBase.getNet<HeroNet>().HeroSummon(config.roleId.ToString(), erlArray =>
                    {
                        var awards = PlayerModel.Inst.ParseAward(erlArray as ErlArray, 2);
                        GetAwardManager.Instance.ShowGetAwardWindow(awards);
                        BagManager.Inst.RemoveItemDataForConfig(_CompoundConfig.CostPropArray,1);
                        InitPieceView(config,data,callBack);
                        AppMain.Instance.GlobalEvent.DispatchEvent(TaskChangeEvent.RefreshTaskModel);
                        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RedPoint_Update,RedPointType.HeroViewTag);
                        if (callBack != null) callBack();
                    });

                });
            }
            else
            {
                UIUtils.JustAddOneButtonEvent(m_btn, () =>
                {
                    // The preview role is built from the config's original stage and star.
                    RoleData roleData = new RoleData(_RoleConfig.id, _RoleConfig.originalStage, _RoleConfig.originalStar,null);
                    ShowWindowManager.Instance.OpenUI(Def.eWindowType.CommonHeroPreView, ELoadType.Default, roleData);
                });

                m_btn2.gameObject.SetActive(true);
                UIUtils.JustAddOneButtonEvent(m_btn2, () =>
                {
                    DropSourceModel.Instance.ShowDropSourceInfo(config);
                });
                // A red count over the cost, for example "12/30".
                m_PieceNumText.text = ColorTools.HandlerTextAddColor(new Color(255f / 255f, 0f, 0f), _DataCount.ToString()) +
                     "/" + _CanCompose;

            }

        }
        /// <summary>
        /// Holds the controller added to the most recently loaded effect.
        /// </summary>
        private ParticleHideController hide;

        private Transform root;
    }
}
