/*
 * Shows one guild-held city in the occupied-city list and wires its three buttons. OnAwake finds
 * the child widgets and binds the star tag, map jump and cityer-setting buttons. InitData then
 * fills the row from a SociatyCityData and keeps the owning SociatySystemView as the parent for
 * any panel it opens. Starring and cityer assignment are limited to the guild president. Starring
 * goes through SociatySystemNet, and cityer assignment through a SoicatyCityerSetting panel
 * created on first use.
 */
using HonorCore.Misc;
using HonorCore.Net;
using HonorFore.App;
using HonorFore.Asset;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace GameLib
{
    class SociatyOccupyItem : MonoSwitch
    {
        private AorImage mCityIcon;
        private AorText mName;
        private AorText mLv;
        private AorText mCityer;
        AorButton tagBtn;
        private AorButton mSetCityerBtn;
        private AorTextIncSprites mPos;

        private AorButton m_btnLocalization;
        private AorText mPower;

        string atlas = "Atlas/SociatySystemAtlas/RGB/SociatySystemAtlas_RGB";

        private Transform mCanUp;

        private GameObject m_Tag;
        /// <summary>
        /// Set by InitData and read by every button handler, so InitData must run before any click.
        /// </summary>
        private SociatyCityData CurrentData;

        private SociatySystemView mInfoWindow;
        private SoicatyCityerSetting mSoicatyCityerSetting;
        public override void OnAwake()
        {
            base.OnAwake();
            mCityIcon = UIUtils.GetChild<AorImage>(transform, "CityIcon");
            mName = UIUtils.GetChild<AorText>(transform, "Name");
            mLv = UIUtils.GetChild<AorText>(transform, "Lv");
            mCanUp = UIUtils.GetChild(transform, "Lv/canUp");
            mCityer = UIUtils.GetChild<AorText>(transform, "cityer");
            mSetCityerBtn = UIUtils.GetChild<AorButton>(transform, "CityerInfo");
            mPos = UIUtils.GetChild<AorTextIncSprites>(transform, "Pos");
            m_btnLocalization = UIUtils.GetChild<AorButton>(transform, "Btn_Localization");
            mPower = UIUtils.GetChild<AorText>(transform, "power");
            m_Tag = transform.Find("tag/icon").gameObject;
            tagBtn = transform.Find("tag").GetComponent<AorButton>();
            UIUtils.JustAddOneButtonEvent(tagBtn, TagEvent);
            UIUtils.JustAddOneButtonEvent(m_btnLocalization, JumpClick);
            UIUtils.JustAddOneButtonEvent(mSetCityerBtn, SetCityerClick);
        }
        protected override void OnStart()
        {
            base.OnStart();
            
        }

        public void InitData(SociatyCityData data, SociatySystemView infoWindow)
        {
            mInfoWindow = infoWindow;
            CurrentData = data;
            // The sprite name is built from the config's map show type; for example, mapShowType 2
            // gives icon_city_2.
            string icon = "icon_city_" + data.config.mapShowType;
            bool canupgrade = CurrentData.IsCanUpgrade_Resource();
            mCanUp.gameObject.SetActive(canupgrade);

            mCityIcon.LoadImage(atlas, icon, (img) =>
            {
                img.SetNativeSize();
            });
            // Starred cities show their name in orange and the rest in blue. TagEvent repeats this
            // after a change.
            mName.text = ColorTools.HandlerTextAddColor(CurrentData.IsStar ? ColorTools.LabelColor_Orange : ColorTools.LabelColor_Blue, CurrentData.config.name);
            mLv.text = Lang.get("Common_Level_4", CurrentData.GetMiniData().Lv);

            // The cityer UID is converted to a string to match member Uids. A UID with no matching
            // member shows the localized empty-cityer text.
            SociatyMemberData currMemberData = SociatySystemModel.Inst.MySociatyData.GetMemberByUid(CurrentData.GetMiniData().CityerUID.ToString());
            if (currMemberData != null)
            {
                mCityer.text = currMemberData.name;
            }
            else
            {
                mCityer.text = Lang.get("SociatyCityer_Null") ;
            }

            mSetCityerBtn.gameObject.SetActive(SociatySystemModel.Inst.MySelf.Position == SociatyPositionType.President);
            // The coordinates are joined as "x,y" from UVCoord[0] and UVCoord[1] before
            // formatting.
            mPos.text = GameUtils.ToCoordText(CurrentData.config.UVCoord[0] + "," + CurrentData.config.UVCoord[1]);
            mPower.text = CurrentData.config.Power.ToString();

            // The tag icon's active state mirrors IsStar, and TagEvent reads it back as the
            // current star state.
            m_Tag.SetActive(data.IsStar);
        }

        void TagEvent()
        {
            // Only the president can change stars; clicks from anyone else do nothing.
            if (SociatySystemModel.Inst.MySelf.Position != SociatyPositionType.President)
            {
                return;
            }
            // Adding a star is refused with a short message when IsMaxTag is set, but removing one
            // is never blocked here.
            if(!m_Tag.activeSelf && SociatySystemModel.Inst.IsMaxTag)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("SociatySendMailCityer4"), 0.5f, 0);
                return;
            }
            // Sends 0 to remove the star or 1 to add it. The local state flips only in the success
            // callback.
            GameNetBase.getNet<SociatySystemNet>().SetCityStar(CurrentData.SID, m_Tag.activeSelf ? 0 : 1, () =>
            {
                //成功回调
                CurrentData.IsStar = !CurrentData.IsStar;
                m_Tag.SetActive(CurrentData.IsStar);
                mName.text = ColorTools.HandlerTextAddColor(CurrentData.IsStar ? ColorTools.LabelColor_Orange : ColorTools.LabelColor_Blue, CurrentData.config.name);
            });
        }

        /// <summary>
        /// ここジャンプボタンを押し
        /// </summary>
        void JumpClick()
        {
            // Closes the guild view before moving the map to the city's coordinates.
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.SociatySystemView);

            FunctionGuide.Instance.GuideMapView_Pos(CurrentData.config.UVCoord[0], CurrentData.config.UVCoord[1], null, MapJumpType.JustShowSelect);
        }

        void SetCityerClick()
        {
            // The first click builds the panel. Later clicks only show it again, so the candidate
            // list and the InitData call from that first build are reused.
            if(mSoicatyCityerSetting == null)
            {
                ResourceTool.CreatObj("TSUprefabs/SociatySystemView/SociatyCityerSetting", (view) =>
                {
                    view.transform.SetParent(mInfoWindow.transform, false);
                    mSoicatyCityerSetting = view.GetComponent<SoicatyCityerSetting>();

                    // Merges the UIDs from the cityer lists of types 4, 5 and 3 into one exclusion
                    // list.
                    List<string> CommanderUid = SociatySystemModel.Inst.MySociatyData.GetCityerUIDListByType(4);
                    CommanderUid.AddRange(SociatySystemModel.Inst.MySociatyData.GetCityerUIDListByType(5));

                    List<string> CanUp = SociatySystemModel.Inst.MySociatyData.GetCityerUIDListByType(3);
                    CommanderUid.AddRange(CanUp);

                    List<SociatyMemberData> dataSource = new List<SociatyMemberData>();//排除已经是主城管理官和总大将的人
                    for (int i = 0; i < SociatySystemModel.Inst.MySociatyData.MemberList.Count; i++)
                    {
                        SociatyMemberData member = SociatySystemModel.Inst.MySociatyData.MemberList[i];
                        // A member is kept if their Uid is not in that list, or if it equals this
                        // city's CityerUID. For example, a member found in the type-4 list is
                        // dropped unless they are this city's current cityer, so the present
                        // holder stays selectable.
                        if(!CommanderUid.Contains(member.Uid) || member.Uid== CurrentData.GetMiniData().CityerUID.ToString())
                        {
                            dataSource.Add(member);
                        }
                    }

                    // Sorts by Position descending, then by onLine, Level and Contribution, each
                    // ascending.
                    dataSource = dataSource.OrderByDescending(v => v.Position).ThenBy(v => v.onLine).ThenBy(v => v.Level).ThenBy(v => v.Contribution).ToList();

                    mSoicatyCityerSetting.InitData(dataSource, CurrentData, mInfoWindow);

                });
            }
            else
            {
                mSoicatyCityerSetting.gameObject.SetActive(true);
            }
        }
    }
}
