/*
 * Fills a floating panel with one map city's details: name, level, power, owner, specialty items
 * and the outer and inner wall HP sliders. It also shows a give-up or cancel button to officers of
 * the owning guild. SetPanel fills every field and hides the panel when given null. Global events
 * for queue changes, wall HP changes and fights call SetPanel again, but only when the event's
 * city id matches the one shown. The button handler checks its conditions in order, asks for
 * confirmation, then sends the abandon or cancel request and redraws the button when the reply
 * arrives. Handlers are added in OnAwake and removed in OnDestroy.
 */
using HonorCore;
using HonorCore.Config;
using HonorFore.App;
using HonorFore.GUI.AorUI;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using HonorCore.Misc;
using HonorCore.Time;
using HonorCore.Net;
using HonorFore.GUI.AorUI.layout;

namespace GameLib
{
    public class MapCityFloatingInfoPanel : MonoSwitch
    {
        private Text cityName;
        private Text cityLv;
        private Transform cityInfo1;
        private Slider wallExternalSilder;
        private Text wallExternalText;
        private Slider wallInteriorSlider;
        private Text wallInteriorText;
        private AorText mPowerText;
        private AorText mAttributionText;
        private MyScrollList mSpecialtyScroll;
        /// <summary>
        /// Rebuilt on each SetPanel; RefreshSpeciatyItem indexes into it, so the scroll count must
        /// match its length.
        /// </summary>
        private List<ItemData> mSpecialDataList = new List<ItemData>();
        private Transform mTran;
        /// <summary>
        /// Null while the panel is hidden; the event handlers return early in that case.
        /// </summary>
        private MapTileTownData showcitydata;
        private AorButton townOperationBtn;
        private AorText townOperationText;
        public override void OnAwake()
        {
            base.OnAwake();
            mTran = transform;

            cityName = mTran.Find("Name").GetComponent<Text>();
            cityLv = mTran.Find("lv/Text").GetComponent<Text>();
            cityInfo1 = mTran.Find("Info1");

            mPowerText = UIUtils.GetChild<AorText>(cityInfo1, "Power/num");
            mAttributionText = UIUtils.GetChild<AorText>(cityInfo1, "Attribution/num");
            mSpecialtyScroll = UIUtils.GetChild<MyScrollList>(cityInfo1, "Specialty/scroll");

            wallExternalSilder = cityInfo1.Find("wallExternalSilder").GetComponent<Slider>();
            wallExternalText = wallExternalSilder.transform.Find("Num").GetComponent<Text>();

            wallInteriorSlider = cityInfo1.Find("wallInteriorSlider").GetComponent<Slider>();
            wallInteriorText = wallInteriorSlider.transform.Find("Num").GetComponent<Text>();

            townOperationBtn = mTran.Find("GiveUp").GetComponent<AorButton>();
            townOperationText = mTran.Find("GiveUp/Text").GetComponent<AorText>();

            // Added in OnAwake, so events also arrive while the panel is hidden; UpdateCityState
            // checks activeSelf, OnCityHpChange checks only for data.
            Main.Inst.GlobalEvent.AddEvent(MSGQueueState.QueueChange, UpdateCityState);
            Main.Inst.GlobalEvent.AddEvent(eNameUI.OnMapCityWallHpChange, OnCityHpChange);
            Main.Inst.GlobalEvent.AddEvent(eNameUI.OnMapCityFight, OnCityHpChange);
        }

        private void OnCityHpChange(params object[] args)
        {
            if(showcitydata == null)
            {
                return;
            }
           // The first argument is expected to be the changed city; only a matching Config.id
           // redraws.
           MapTileTownData data = args[0] as MapTileTownData;
            if(data.Config.id == showcitydata.Config.id)
            {
                SetPanel(data);
            }
        }

        private void UpdateCityState(params object[] args)
        {
            if (!gameObject.activeSelf)
            {
                return;
            }

            // args[0] is the queue type; for city-state changes the city data is in args[2].
            if( showcitydata != null && args[0].Equals(MSGQueueType.MapCityState))
            {
                MapTileTownData data = args[2] as MapTileTownData;
                if (data.Config.id == showcitydata.Config.id)
                {
                    SetPanel(data);
                }
                return;
            }
            else if (showcitydata != null && args[0].Equals(MSGQueueType.GivingUpCity))
            {
                // A give-up change only redraws the button, with no city id check.
                RefreshTownOperationBtn();
                return;
            }
        }

        public void SetPanel(MapTileTownData data)
        {
            showcitydata = data;
            // Null hides the panel and leaves the old field values in place.
            gameObject.SetActive(showcitydata != null);
            if (showcitydata == null)
            {
                return;
            }
            cityName.text = showcitydata.Config.name;
            cityLv.text = showcitydata.GetMiniMapData().Lv.ToString();

            mPowerText.text = showcitydata.Config.Power.ToString();

            // Owner text is tried in order: Avalong, then NPC city, else the guild's short name
            // and full name.
            if (showcitydata.IsAvalong)
            {
                mAttributionText.text = Lang.get("Avalong_Title");
            }
            else if(showcitydata.IsNpcCity())
            {
                mAttributionText.text = Lang.get("Common_Null");
            }
            else
            {
                mAttributionText.text = Lang.get("Common_Replace_1", showcitydata.armGroupSimpleName, showcitydata.armGroupName);
            }

            long[] specialtyIds = showcitydata.Config.townSpecialtyItem;

            mSpecialDataList.Clear();
            for (int i = 0; i < specialtyIds.Length; ++i)
            {
                ItemData itemData = ItemData.GetNewItemData(specialtyIds[i], "", 1);
                // Ids that yield no item are skipped, so the list can be shorter than the config
                // array.
                if (itemData != null)
                {
                    mSpecialDataList.Add(itemData);
                }
            }
            mSpecialtyScroll.StartUpdataDragInfo(mSpecialDataList.Count, RefreshSpeciatyItem);

            wallExternalSilder.gameObject.SetActive(true);
            wallExternalText.text = Lang.get("Map_WallHp_Desc", GameUtils.NumToFormatString(showcitydata.externalDefenceData.NowWallHp), GameUtils.NumToFormatString(showcitydata.externalDefenceData.MaxWallHp));
            // The sliders take floats, while the text uses GameUtils' number format.
            wallExternalSilder.maxValue = (float)showcitydata.externalDefenceData.MaxWallHp;
            wallExternalSilder.value = (float)showcitydata.externalDefenceData.NowWallHp;

            wallInteriorSlider.gameObject.SetActive(true);
            wallInteriorText.text = Lang.get("Map_WallHp_Desc", GameUtils.NumToFormatString(showcitydata.interiorDefenceData.NowWallHp), GameUtils.NumToFormatString(showcitydata.interiorDefenceData.MaxWallHp));
            wallInteriorSlider.maxValue = (float)showcitydata.interiorDefenceData.MaxWallHp;
            wallInteriorSlider.value = (float)showcitydata.interiorDefenceData.NowWallHp;

            RefreshTownOperationBtn();
        }

        /// <summary>
        /// Called by the scroll for each visible cell with that cell's index into mSpecialDataList.
        /// </summary>
        private void RefreshSpeciatyItem(Transform _tran, int _index)
        {
            ItemPref pref = _tran.GetComponent<ItemPref>();
            pref.SetData(mSpecialDataList[_index]);
            pref.ShowName(false);
        }

        //刷新城市操作按钮
        private void RefreshTownOperationBtn()
        {
            // Cleared on every refresh so only one click handler is attached at a time.
            townOperationBtn.onClick = new Button.ButtonClickedEvent();

            // Hidden unless the city belongs to the player's guild and the player's position is
            // not Normal.
            if (!showcitydata.IsMySociatyData || SociatySystemModel.Inst.MySelf.Position == SociatyPositionType.Normal)
            {
                townOperationBtn.gameObject.SetActive(false);
                return;
            }

            townOperationBtn.gameObject.SetActive(true);
            bool isGiveUpTimer = showcitydata.GetMiniMapData().InGiveUpTimer;
            // Green with cancel text while the give-up timer runs, red with give-up text
            // otherwise; the text is set once the image loads.
            string imgName = isGiveUpTimer ? "btn_green_01" : "btn_red_01";
            townOperationBtn.GetComponent<AorImage>().LoadImage("Atlas/Common/RGBA/Common_RGBA", imgName, (image) =>
            {
                image.SetNativeSize();
                townOperationText.text = Lang.get(isGiveUpTimer ? "Common_Cancel" : "Common_GiveUpTown");
            }, "Atlas/Common/RGBA/CommonRGBAMat");

            townOperationBtn.onClick.AddListener(delegate
            {
                // Reads the give-up state again at click time instead of using isGiveUpTimer from
                // when the button was drawn.
                if (!showcitydata.GetMiniMapData().InGiveUpTimer)
                {
                    // Give-up checks run in order: remaining give-up count, an unexpired
                    // protection period (stateTimeEnd against TimeKit.GetSecondTime), an ongoing
                    // fight, then the existing queue.
                    if (SociatySystemModel.Inst.MySociatyData.RemainGiveUpCityCount <= 0)
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("SociatyCityItem_2"));
                        return;
                    }
                    else if (showcitydata.State == MapCityState.Protect && showcitydata.stateTimeEnd > TimeKit.GetSecondTime())
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("SociatyCityItem_4"));
                        return;
                    }
                    else if (showcitydata.State == MapCityState.Fighting)
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("SociatyCityItem_10"));
                        return;
                    }
                    MSGQueueItemData data = showcitydata.GetMiniMapData().GiveUpQueue;
                    if (data != null)
                    {
                        // The queue's Arg holds the position of whoever started it; a player whose
                        // position value is greater is blocked, e.g. stored 2 and own 3 shows that
                        // position's name.
                        int position = (int)data.Arg;
                        if ((int)SociatySystemModel.Inst.MySelf.Position > position)
                        {
                            string positionStr = SociatySystemModel.Inst.GetPositionName(position);
                            PopViewManager.Instance.ShowFloatView(Lang.get("SociatyCityItem_8", positionStr));
                            return;
                        }
                    }
                    else if(SociatySystemModel.Inst.GetSelfSociatyAbandoningCityNum() > 0)
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("SociatyCityItem_9"));
                        return;
                    }

                    PopViewManager.Instance.ShowConfirmView(Lang.get("SociatyCityItem_3"), Lang.get("Common_Title"), "", (args) =>
                    {
                        // The button is redrawn in the reply callback, after the server answers.
                        GameNetBase.getNet<SociatySystemNet>().AbandonCity((int)showcitydata.Config.id, () => { RefreshTownOperationBtn(); });
                    });
                }else
                {
                    // Cancelling is blocked during a fight and allowed only when the player's
                    // position value is at most the stored one.
                    if (showcitydata.State == MapCityState.Fighting)
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("SociatyCityItem_11"));
                        return;
                    }

                    MSGQueueItemData data = showcitydata.GetMiniMapData().GiveUpQueue;
                    int position = (int)data.Arg;
                    if((int)SociatySystemModel.Inst.MySelf.Position <= position)
                    {
                        PopViewManager.Instance.ShowConfirmView(Lang.get("SociatyCityItem_6"), Lang.get("Common_Title"), "", (args) =>
                        {
                            GameNetBase.getNet<SociatySystemNet>().CancelAbandonCity((int)showcitydata.GetMiniMapData().config.id, () => { RefreshTownOperationBtn(); });
                        });
                    }else
                    {
                        string positionStr = SociatySystemModel.Inst.GetPositionName(position);
                        PopViewManager.Instance.ShowFloatView(Lang.get("SociatyCityItem_8", positionStr));
                    }
                    return;
                }
            });
        }

        /// <summary>
        /// Removes the three handlers added in OnAwake.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            Main.Inst.GlobalEvent.RemoveEvent(MSGQueueState.QueueChange, UpdateCityState);
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.OnMapCityWallHpChange, OnCityHpChange);
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.OnMapCityFight, OnCityHpChange);
        }
    }
}
