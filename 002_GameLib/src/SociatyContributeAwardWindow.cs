/*
 * Shows the player's club contribution level, the progress toward the next level and the rewards
 * for the current level, and lets the player claim them. OnStart reads the level's award list from
 * config and adds a 0.1 bonus for each of two member roles. InitView then draws the bar, the award
 * icons and the bonus amounts, and sets the claim button's state. Claiming calls the server,
 * raises the local claim counter and redraws, and the redraw disables further claims. A help panel
 * is opened and closed by its own buttons.
 */
using System.Collections.Generic;
using HonorCore.Config;
using HonorCore.Misc;
using HonorCore.Net;
using HonorCore.Net.Erl;
using HonorFore.App;
using HonorFore.GUI.AorUI.layout;
using UnityEngine;
using UnityEngine.UI;

namespace GameLib
{
    public class SociatyContributeAwardWindow : AorWindowBase
    {
        private AorButton m_close;
        private AorButton m_btnGetAward;
        private AorButton m_contributionInfoBtn;
        private Text m_contributionLvText;
        private Transform window;
        private Slider m_slider;
        private Text m_limitText;
        private Transform m_getText;
        private AorRawImage mBG;
        private Transform mAwardItem;
        private Transform mAwardRoot;
        GameObject mDesPanel;  
        private AorText tittleText;
        private AorText mText;
        private AorButton closeBtn;

        /// <summary>
        /// Filled in OnStart from the config rows and reused by every InitView redraw, including
        /// the one after a claim.
        /// </summary>
        private List<ItemData> m_itemDataList = new List<ItemData>();

        /// <summary>
        /// Fraction of each award count that is shown as a bonus. OnStart sums it from the member's
        /// roles, so it ranges from 0 to 0.2.
        /// </summary>
        private float addition = 0f;

        /// <summary>
        /// Children are resolved by fixed paths under Window, so the prefab layout must match these
        /// paths. The help panel's root doubles as its close button, so a click anywhere on it
        /// hides it.
        /// </summary>
        public override void OnAwake()
        {
            base.OnAwake();

            window = transform.Find("Window");
            m_close = window.Find("closeBtn").GetComponent<AorButton>();
            mBG = window.Find("Background").GetComponent<AorRawImage>();
            m_btnGetAward = window.Find("BtnGetAward").GetComponent<AorButton>();
            mAwardItem = window.Find("Prefab/AwardItem");
            mAwardRoot = window.Find("Grid");
            m_contributionLvText = window.Find("UpRoot/Title/contributionLv").GetComponent<Text>();
             m_slider = window.Find("UpRoot/Sld_Exp").GetComponent<Slider>();
            m_limitText =window.Find("UpRoot/Sld_Exp/LimitText").GetComponent<Text>();
            m_contributionInfoBtn = window.Find("contributionInfoBtn").GetComponent<AorButton>();

            tittleText = UIUtils.GetChild<AorText>(window,"ExpDesc/Panel/BG/Title/Text");
            mText = UIUtils.GetChild<AorText>(window,"ExpDesc/Panel/Text");
            closeBtn = UIUtils.GetChild<AorButton>(window,"ExpDesc");
            mDesPanel = UIUtils.GetChild(window, "ExpDesc").gameObject;
            UIUtils.JustAddOneButtonEvent(closeBtn, CloseDesPanel);
            UIUtils.JustAddOneButtonEvent(m_contributionInfoBtn, SociatyContributionPanelInfo);
        }

        protected override void OnStart()
        {
            base.OnStart();

            UIUtils.JustAddOneButtonEvent(m_close, Close);
            UIUtils.JustAddOneButtonEvent(m_btnGetAward, BtnGetAward);

            // The config is looked up by the player's current contribution level, so the award
            // list matches that level.
            var config = ConfigManager.Instance.GetConfigFromDic<SociatySystemContributionLvConfig>(
                SociatySystemModel.Inst.MySelf.ContributionLv);
            // Each role adds 0.1, so a member holding both roles gets 0.2.
            if (SociatySystemModel.Inst.MySociatyData.IsLegatus(SociatySystemModel.Inst.MySelf.Uid))
            {
                addition += 0.1f;
            }
            if (SociatySystemModel.Inst.MySociatyData.IsCityer(SociatySystemModel.Inst.MySelf.Uid))
            {
                addition += 0.1f;
            }
            m_itemDataList.Clear();
            // Each AwardArray row holds an item key in slot 0 and a count in slot 1, and the count
            // is cast to int.
            for (int i = 0; i < config.AwardArray.Length; i++)
            {
               
                m_itemDataList.Add(ItemData.GetNewItemData(config.AwardArray[i][0],"",(int)config.AwardArray[i][1]));
            }

            InitView();

        }

        void Close()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.SociatyContributeAwardWindow);
        }

        void BtnGetAward()
        {
            // The callback runs only when the server answers. It increments the claim counter
            // before InitView, so the redraw disables the button. It then shows the parsed rewards
            // and raises the event for other listeners.
            GameNetBase.getNet<SociatySystemNet>().GetContributeAward((array)  =>
            {
                SociatySystemModel.Inst.MySociatyData.GetContributionLvAwardCount ++;
                var awards = PlayerModel.Inst.ParseAward(array,2);
                GetAwardManager.Instance.ShowGetAwardWindow(awards);
                InitView();
                
                AppMain.Instance.GlobalEvent.DispatchEvent(eName.SociatyGetContributeAward);

            });
        }

        private void InitView()
        {
            m_contributionLvText.text =SociatySystemModel.Inst.MySelf.GetContrubutionLvName() ;
            m_limitText.text = SociatySystemModel.Inst.MySelf.CoutributionText();
            // At the maximum level the bar is pinned full by setting both maxValue and value to 1.
            if (!SociatySystemModel.Inst.MySelf.isMaxContirbution)
            {
                m_slider.maxValue = SociatySystemModel.Inst.MySelf.CurContributionLvMaxExp;
                m_slider.value = SociatySystemModel.Inst.MySelf.CurContributionLvExp;
            }
            else
            {
                m_slider.value = m_slider.maxValue = 1;
            }

            //奖励初始化
            UIUtils.ClearChildren(mAwardRoot);
            // Rows are cleared and rebuilt from m_itemDataList on each call. Each icon loads the
            // item's icon name with _NoBack appended.
            for (var i = 0; i < m_itemDataList.Count; i++)
            {
                var itemData = m_itemDataList[i];

                var itemGo = UIUtils.AddChild(mAwardItem.gameObject, mAwardRoot);
                AorRawImage icon = itemGo.transform.Find("Icon").GetComponent<AorRawImage>();
                icon.LoadImage(itemData.baseData.icon + "_NoBack");

                var mCountObj = UIUtils.GetChild<AorText>(itemGo, "Text");
                mCountObj.text = itemData.count.ToString();

                var addValueObj = UIUtils.GetChild<AorText>(itemGo, "Text/addValue");
                // The bonus is count times addition. For example, 50 with one role gives 50 × 0.1
                // = 5 and shows "+5"; with no role it is 0 and the label is blanked.
                var value =itemData.count * addition;
                if (value > 0)
                {
                    addValueObj.text = "+"+value;
                }
                else
                {
                    addValueObj.text = "";
                }
            }

            // While the counter is zero the button is left active. Otherwise it is grayed and all
            // its listeners are removed, so the handler added in OnStart stays gone for the rest
            // of this window's life.
            if (SociatySystemModel.Inst.MySociatyData.GetContributionLvAwardCount == 0)
            {
                UIUtils.SetButtonGray(m_btnGetAward, false, true, true);
            }
            else
            {
                UIUtils.SetButtonGray(m_btnGetAward, true, false, true);
                m_btnGetAward.onClick.RemoveAllListeners();
            }
        }

        /// <summary>
        /// Plays sound 113 and shows the help panel.
        /// </summary>
        void SociatyContributionPanelInfo()  
        {
            GameAudioManager.Inst.PlayAudioByID(113);

            var title = Lang.get("SociatyContributeWindowHelp_tittle");
            var des = Lang.get("SociatyContributeWindowHelp_describe");
            mDesPanel.SetActive(true);
        }

        /// <summary>
        /// Hides the help panel; OnAwake wires this to the panel root itself.
        /// </summary>
        void CloseDesPanel()
        {
            GameAudioManager.Inst.PlayAudioByID(102);

            mDesPanel.SetActive(false);
        }
    }
}
