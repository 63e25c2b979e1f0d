/*
 * Drives one row of the position-assignment list. The constructor binds the widgets of a cloned
 * row, and InitInfo fills the row for one position and the member being assigned. The confirm
 * click checks the club's capacity before asking the server to set that member's position. On
 * success it updates the cached member, raises the position-change event and closes the owning
 * SociatyPositionWidgets, which also shows the permission popup for the row.
 */
using HonorFore.App;
using UnityEngine;
using UnityEngine.UI;

namespace GameLib
{
    class PositionItem
    {
        private AorImage mImage;
        private AorText tittle;
        private AorText count;
        private AorButton mSure;
        private AorText name;
        private AorButton setPower;
        private SociatyPositionType mType;
        private SociatyMemberData mCureData;
        private SociatyPositionWidgets mPositionWidgets;
        private Transform mTran;
        /// <summary>
        /// The row object must contain children named icon, tittle, count, sure, name and
        /// tittle/setPower. Both button listeners are attached here, once per constructed item.
        /// </summary>
        public PositionItem(GameObject go, SociatyPositionWidgets positionWidgets)
        {
            mTran = go.transform;
            mPositionWidgets = positionWidgets;
            mImage = UIUtils.GetChild<AorImage>(go.transform, "icon");
            tittle = UIUtils.GetChild<AorText>(go.transform, "tittle");
            count = UIUtils.GetChild<AorText>(go.transform, "count");
            mSure = UIUtils.GetChild<AorButton>(go.transform, "sure");
            name = UIUtils.GetChild<AorText>(go.transform, "name");
            setPower = UIUtils.GetChild<AorButton>(go.transform, "tittle/setPower");

            mSure.onClick.AddListener(SureClick);
            setPower.onClick.AddListener(SetPowerClick);
        }

        /// <summary>
        /// Must run before either button is clicked, since both handlers read mType and SureClick
        /// also reads mCureData. The icon sprite name is the enum name, and the title indexes
        /// PositionNameList by the enum's integer value.
        /// </summary>
        public void InitInfo(SociatyMemberData mcureData, SociatyPositionType type, string nametex, bool isShowSure)
        {
            mCureData = mcureData;
            mType = type;
            mImage.LoadImage("Atlas/SociatySystemAtlas/RGB/SociatySystemAtlas_RGB", type.ToString(), image =>
            {
                image.SetNativeSize();
            });
            // Only positions with a lower enum value than Elite get the permission button, and
            // only the Elite row shows the filled/max counter, such as 3/10.
            setPower.gameObject.SetActive(type < SociatyPositionType.Elite);
            tittle.text = SociatySystemModel.Inst.PositionNameList[(int) type];
            count.gameObject.SetActive(type == SociatyPositionType.Elite);
            count.text = SociatySystemModel.Inst.MySociatyData.EliteCount + "/" + SociatySystemModel.Inst.MySociatyData.MaxEliteCount;
            name.text = nametex;
            mSure.gameObject.SetActive(isShowSure);
        }

        private void SureClick()
        {
            // The Elite cap and the vice-president cap are checked separately. Every type below
            // Elite counts toward the vice-president cap, so with 2 of 2 vice presidents filled,
            // every such row only shows the float message.
            if (mType == SociatyPositionType.Elite && SociatySystemModel.Inst.MySociatyData.EliteCount >= SociatySystemModel.Inst.MySociatyData.MaxEliteCount)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("SociatyMemberItem_3",Lang.get("Common_Elete")));
                return;
            }

            if (SociatySystemModel.Inst.MySociatyData.VicPresidentCout >= SociatySystemModel.Inst.MySociatyData.MaxVicPresidentCout
                && mType < SociatyPositionType.Elite)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("SociatyMemberItem_3",Lang.get("SociatyPositionType_Vice_President")));
                return;
            }

            // GetHashCode on an int-backed enum returns its numeric value, so the server receives
            // the position number. The callback updates the cached member before dispatching the
            // event, so listeners read the new position, and then destroys the list.
            GameNetBase.getNet<SociatySystemNet>().SetPosition(mCureData.Uid, mType.GetHashCode(), () =>
            {
                var data = SociatySystemModel.Inst.MySociatyData.GetMemberByUid(mCureData.Uid);
                data.Position = mType;

                    Main.Inst.GlobalEvent.DispatchEvent(eName.OnSociatyPositionChange);

                mPositionWidgets.CloseClick();

            });
        }

        private void SetPowerClick()
        {
            GameAudioManager.Inst.PlayAudioByID(113);
            mPositionWidgets.PowerInfo(mType);
        }
    }
}
