/*
 * A dropdown row that assigns one tech entry to one of the guild's teams or to none, with team ID
 * 0 standing for none. InitItemInfo fills two parallel lists, team IDs and display names, picks
 * the current index, and writes the item icon and description. Clicking the dropdown first
 * broadcasts this entry's config id on DropDownItemClick, so every other row whose id differs
 * closes its open list in CheckClick, then toggles and rebuilds this row's own option list.
 * Choosing a different option sends SociatyAddTotem, and on success updates the model, refreshes
 * the owning widget and raises the attribute-recalculation and position-change events. The global
 * listener is added in OnAwake and removed in OnDestroy.
 */
using GameLib;
using DG.Tweening;
using HonorCore;
using HonorCore.Time;
using HonorCore.Net;
using HonorCore.Config;
using HonorCore.Misc;
using HonorFore.App;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using HonorFore.GUI.AorUI.layout;

namespace GameLib
{
    public class SociatyTotemItem : MonoSwitch
    {
        public override void OnAwake()
        {
            base.OnAwake();
            _ItemPref = UIUtils.GetChild<ItemPref>(transform, "Root/ItemPref");
            m_Des = UIUtils.GetChild<AorText>(transform, "des");
            mTotemListRoot = UIUtils.GetChild(transform, "Dropdown/Template");
            mTotemItem = UIUtils.GetChild(transform, "Dropdown/Pref/Item");
            m_Name = UIUtils.GetChild<AorText>(transform, "Dropdown/Label");
            mTotemList = UIUtils.GetChild(transform, "Dropdown/Template/Viewport/Content");
            mTotemListTra = UIUtils.GetChild(transform, "Dropdown/Template/Viewport/Content") as RectTransform;
            mDropdown = UIUtils.GetChild<AorButton>(transform, "Dropdown");
            mDropdown.onClick.AddListener(DropDownClick);
            Main.Inst.GlobalEvent.AddEvent(GameLib.eName.DropDownItemClick,CheckClick);
        }

        void CheckClick(params object[] args)
        {
            // The payload must be a boxed long, which is what DropDownClick sends; a row whose id
            // matches the sender keeps its list open, so its own broadcast never closes it.
            long dataID = (long)args[0];
            if (null == tecData)
                return;
            if(tecData.config.id != dataID)
            {
                mTotemListRoot.gameObject.SetActive(false);
            }
        }
        protected override void OnDestroy()
        {
            base.OnDestroy(); 
            Main.Inst.GlobalEvent.RemoveEvent(GameLib.eName.DropDownItemClick, CheckClick);
        }

        void DropDownClick()
        {
            Main.Inst.GlobalEvent.DispatchEvent(GameLib.eName.DropDownItemClick, tecData.config.id);
            if (mTotemListRoot.gameObject.activeSelf)
            {
                mTotemListRoot.gameObject.SetActive(false);
            }
            else
            {
                // Options are rebuilt from scratch on every open, so they always reflect the
                // current lists; each DropDownItem gets its index, which DropDownValueChange later
                // uses to index mTeamIdList and teamNameList.
                UIUtils.ClearChildren(mTotemList);
                mTotemListRoot.gameObject.SetActive(true);
                for (int i = 0; i < mTeamIdList.Count; i++)
                {
                    GameObject itemObj = UIUtils.AddChild(mTotemItem.gameObject, mTotemList);
                    DropDownItem item = itemObj.GetComponent<DropDownItem>();
                    item.SetData(i, teamNameList[i], DropDownValueChange);
                }
                // The content height is one 28-unit row more than the option count, e.g. 3 options
                // give 28 * 4 = 112.
                mTotemListTra.sizeDelta = new Vector2(mTotemListTra.sizeDelta.x, 28 * (mTeamIdList.Count + 1));

            }
        }
        List<long> mTeamIdList = new List<long>();
        List<string> teamNameList = new List<string>();
        List<DropDownItem> teamItemList = new List<DropDownItem>();
        ItemPref _ItemPref;
        AorText m_Des;

        AorButton mDropdown;
        AorText m_Name;
        Transform mTotemListRoot;
        Transform mTotemList;
        Transform mTotemItem;
        RectTransform mTotemListTra;

        protected override void OnStart()
        {
            base.OnStart();
        }

        int curSelect;
        SociatyTecData tecData;
        SociatyTeamTotemWidget mTotemWidget;

        /// <summary>
        /// Both lists are cleared first, so calling this again replaces the previous state.
        /// Example: teamIdList [5, 8] with data.teamID 7 gives IDs [7, 5, 8, 0] and curSelect 0;
        /// with teamID 0 it gives [5, 8, 0] and curSelect 2, the "none" entry.
        /// </summary>
        public void InitItemInfo(SociatyTecData data, List<long> teamIdList, SociatyTeamTotemWidget totemWidget)
        {
            mTeamIdList.Clear();
            teamNameList.Clear();
            mTotemWidget = totemWidget;
            tecData = data;
            mTeamIdList.AddRange(teamIdList);
            if (!mTeamIdList.Contains(0))
            {
                mTeamIdList.Add(0);
            }

            if (data.teamID != 0)
            {
                mTeamIdList.Insert(0, data.teamID);
                curSelect = 0;
            }
            else
            {
                curSelect = mTeamIdList.Count - 1;
            }

            for (int i = 0; i < mTeamIdList.Count; i++)
            {
                if (mTeamIdList[i] != 0)
                {
                    // Every nonzero ID must be a key of m_SociatyTeamDataDic, otherwise the
                    // dictionary lookup throws.
                    string _teamName = SociatySystemModel.Inst.MySociatyData.m_SociatyTeamDataDic[mTeamIdList[i]].TeamName;
                    teamNameList.Add(_teamName);
                }
                else
                {
                    teamNameList.Add(Lang.get("Common_Null"));
                }
            }
            m_Name.text = teamNameList[curSelect];

            _ItemPref.SetData(data, false, false);

            int tempLv = data.Lv;
            string temps = string.Empty;
            string tempsse = string.Empty;

            // At max level the text is cut just before the last '0' in desc, dropping two
            // characters, and the coloured value is appended; otherwise desc is used as a format
            // string with the coloured value as its argument. Both take the value from PercentGet
            // at the current level.
            if (data.IsMaxLevel)
            {
                temps = data.config.PercentGet[data.Lv];
                m_Des.text = data.config.desc.Substring(0, data.config.desc.LastIndexOf('0') - 1) + ColorTools.HandlerTextAddColor(ColorTools.Color_NewGreen, temps);
            }
            else
            {
                temps = data.config.PercentGet[tempLv];
                m_Des.text = string.Format(data.config.desc, ColorTools.HandlerTextAddColor(ColorTools.Color_NewGreen, temps));
            }
        }

        void DropDownValueChange(int index)
        {
            mTotemListRoot.gameObject.SetActive(false);
            // Reselecting the current index only closes the list and sends no request.
            if (curSelect == index)
                return;
            curSelect = index;
            Log.Error("当前选择" + curSelect + "军团ID" + mTeamIdList[curSelect] + "军团名字" + teamNameList[curSelect]);
            GameNetBase.getNet<SociatySystemNet>().SociatyAddTotem(mTeamIdList[curSelect].ToString(), tecData.config.id.ToString()
                , delegate ()
                {
                    // The model stores the selected team ID as an int, with 0 recording that the
                    // entry now has no team.
                    SociatySystemModel.Inst.MySociatyData.UpdateTecData(tecData.config.id, tecData.Lv, (int)mTeamIdList[curSelect]);
                    mTotemWidget.InitItem();
                    Main.Inst.GlobalEvent.DispatchEvent(GameLib.eName.AddAttrRecalculate, AddAttrSource.SocialTech, true);
                    Main.Inst.GlobalEvent.DispatchEvent(GameLib.eName.OnSociatyPositionChange);
                });
        }
    }
}
