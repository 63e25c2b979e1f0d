/*
 * Shows one donation option of a town: the resource and amount asked for, the award list, and a
 * donate button that sends the donation and reports the result. SetData binds everything for one
 * index of the town's current level config and replaces the click handler each time. Between
 * OnAwake and OnDestroy, the button's gray state also follows the UpdateMapTownDonate event.
 */
using System;
using System.Collections.Generic;
using HonorFore.App;
using HonorFore.Asset;
using HonorCore.Misc;
using HonorCore.Net;
using HonorCore.Net.Erl;
using UnityEngine.UI;

namespace GameLib
{
    public class MapTownDonateItem : MonoSwitch
    {
        private Text nameText;
        private AorRawImage resIcon;
        private Text desc;
        private MyScrollList awardScrollList;
        private AorButton _btnDonate;
        private Text _textName;

        private MapTownLvConfig townLvConfig;
        private MapTownTaskWindow parent;
        private MapTileTownData tileData;


        public override void OnAwake()
        {
            base.OnAwake();
            nameText = transform.Find("Title/Writing").GetComponent<Text>();
            desc = transform.Find("Description").GetComponent<Text>();
            awardScrollList = transform.Find("AwardScrollList").GetComponent<MyScrollList>();
            _btnDonate = transform.Find("BtnDonate/BtnDonate").GetComponent<AorButton>();
            _textName = _btnDonate.transform.Find("Writing").GetComponent<Text>();

            Main.Inst.GlobalEvent.AddEvent(eNameUI.UpdateMapTownDonate, SetBtnGray);
        }

        protected override void OnStart()
        {
            base.OnStart();

        }

        public void SetBtnGray(params object[] _Args)
        {
            // Expects a bool as the first argument: true when donations remain, which un-grays the
            // button.
            bool havetimes = (bool)_Args[0];
            UIUtils.SetButtonGray(_btnDonate, !havetimes);
        }

        /// <summary>
        /// index selects the same position in the level config's DonateResType, DonateResNum and
        /// DonateSids arrays and in its award list.
        /// </summary>
        public void SetData(MapTileTownData _tileData, int index, MapTownTaskWindow _parent)
        {
            parent = _parent;
            tileData = _tileData;

            MiniMapTownData showData = tileData.GetMiniMapData();
            townLvConfig = showData.GetCurrTownLvConfig();

            ResType restype = (ResType)townLvConfig.DonateResType[index];
            string resName = Lang.get(restype.ToString());
            nameText.text = Lang.get("Map_TownDonate_Tip1", resName);
            desc.text = BriefTextPicHandler.GetPicString(restype) + "x" + townLvConfig.DonateResNum[index];
            BriefTextPicHandler.ShowLabel(desc, 1, null, null);

            List<AwardData> awardItemData = townLvConfig.GetAwardList(index);
            // At the town's max level, the award with sid 90801 is dropped from the displayed
            // list.
            if (showData.Lv == showData.config.maxlevel)
            {
                AwardData data = awardItemData.Find(_da => _da.sid == 90801);
                awardItemData.Remove(data);
            }
            awardScrollList.StartUpdataDragInfo(awardItemData.Count, (t, _index) => 
            {
                AwardData data = awardItemData[_index];
                t.GetComponent<ItemPref>().SetData(data, true);
            }, null, 0, null, null, true);

            bool _canDonate = true;
            bool haveDonateTimes = true;
            string _cantDonateTipStr = string.Empty;

            int maxDonate = PlayerModel.Inst.GetTownMaxDonateCount();
            int curDonate = PlayerModel.Inst.TownDonateCount;

            // A max of zero or less means no limit. Example: a max of 5 with 5 already donated
            // leaves no times and sets the Tip3 message.
            if (maxDonate > 0)
            {
                haveDonateTimes = curDonate < maxDonate;
                if(!haveDonateTimes)
                    _cantDonateTipStr = Lang.get("Map_TownDonate_Tip3");
            }
            _canDonate = haveDonateTimes && _canDonate;
            UIUtils.SetButtonGray(_btnDonate, !_canDonate);


            // A new event replaces the old one, so repeated SetData calls don't stack handlers
            // from earlier indexes.
            _btnDonate.onClick = new Button.ButtonClickedEvent();
            _btnDonate.onClick.AddListener(() =>
            {
                // The resource check comes first. _canDonate and the tip are fixed when SetData
                // runs, while SetBtnGray only changes the button's look.
                if (!PlayerModel.Inst.CheckCoinEnough(restype, townLvConfig.DonateResNum[index]))
                    return;

                if (!_canDonate)
                {
                    PopViewManager.Instance.ShowFloatView(_cantDonateTipStr, 0.5f, 0);
                    return;
                }

                GameNetBase.getNet<MapTownNet>().MaprTownDonate(showData.SID, townLvConfig.DonateSids[index], _info =>
                {
                    bool haveLvUp = false;
                    string tipStr = Lang.get("Map_TownDonate_Tip4") + "\n";
                    // The reply's first element holds the award list, which builds the popup one
                    // line per award.
                    List<AwardData> rewardsort = PlayerModel.Inst.ParseAward((_info as ErlArray).Value[0] as ErlArray, 2);

                    for (int i=0;i<rewardsort.Count;i++)
                    {
                        // Entries with sid 90801 are skipped unless their amount is positive. For
                        // one that is kept, the level computed from Exp minus that amount is
                        // compared with Lv to detect a level-up.
                        if (rewardsort[i].sid != 90801 || rewardsort[i].num > 0)
                        {
                            tipStr += GameUtils.ItemListToNameAndNumStr(rewardsort[i].sid, rewardsort[i].num);
                            if (i != rewardsort.Count - 1)
                                tipStr += "\n";

                            if (rewardsort[i].sid == 90801)
                            {
                                int newlv = showData.GetLvByExp(showData.Exp - rewardsort[i].num);
                                haveLvUp = newlv != showData.Lv;
                            }
                        }

                    }
                    if (haveLvUp)
                        tipStr += Lang.get("Map_TownDonate_Tip5", showData.config.name, showData.Lv);

                    PopViewManager.Instance.ShowFloatView(tipStr, 0.5f, 0);

                    // After a successful reply, the count and the resource are updated locally,
                    // then the parent window refreshes the town data.
                    PlayerModel.Inst.TownDonateCount++;
                    PlayerModel.Inst.UseCoinResource(restype, townLvConfig.DonateResNum[index]);

                    parent.UpdateTownData();
                });
            });
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.UpdateMapTownDonate, SetBtnGray);
        }
    }
}
