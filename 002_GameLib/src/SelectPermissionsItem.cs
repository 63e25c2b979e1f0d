/*
 * Shows the permission toggles for one club position. SelectPermissionsItem clones a template row
 * under its grid for each permission passed in, and each clone's SelectBtnData marks whether that
 * position holds the permission. Only the president can click a toggle. A click sends the position
 * and the permission index to the server and re-reads the state once the request returns.
 */
using System.Collections.Generic;
using HonorFore.App;
using UnityEngine;
using UnityEngine.UI;

namespace GameLib
{
    class SelectPermissionsItem : MonoSwitch
    {
        private AorText mTittle;
        private Transform mSelectItem;
        private Transform mGrid;
        private SociatyPositionType mPositionType;
        private List<SociatyPermissionsType> list; 
        public override void OnAwake()
        {
            base.OnAwake();
            mTittle = UIUtils.GetChild<AorText>(transform, "TittleItem/Text");
            mSelectItem = UIUtils.GetChild(transform, "SlectItem");
            mGrid = UIUtils.GetChild(transform, "Grid");
        }

        /// <summary>
        /// Clears the grid first, so repeated calls replace the rows rather than append to them.
        /// Each clone must carry a SelectBtnData component on its root, or the Init call below
        /// fails.
        /// </summary>
        public void InitInfo(SociatyPositionType positionType,List<SociatyPermissionsType> permissionsType)
        {
            UIUtils.ClearChildren(mGrid);
            mTittle.text = SociatySystemModel.Inst.GetPositionName(positionType);
            mPositionType = positionType;
            list = permissionsType;

            for (int i = 0; i < list.Count; i++)
            {
               GameObject go = UIUtils.AddChild(mSelectItem.gameObject,mGrid);

               SelectBtnData selectBtnData = go.GetComponent<SelectBtnData>();
              selectBtnData.Init(positionType,list[i]);
            }
        }
    }

    public class SelectBtnData : MonoSwitch
    {
        private AorButton mBtn;
        private Transform mSelect;
        private SociatyPermissionsType mPermissionsType;
        private SociatyPositionType mPositionType;
        private AorImage mBG;
        private AorImage mSelectBG;
        public override void OnAwake()
        {
            base.OnAwake();
            mBtn = this.gameObject.GetComponent<AorButton>();
            mBG = this.gameObject.GetComponent<AorImage>();
            mSelect = UIUtils.GetChild(transform, "select");
            mSelectBG = UIUtils.GetChild<AorImage>(transform, "select");
            mBtn.onClick.AddListener(BtnClick);
        }

        /// <summary>
        /// Stores the position and permission for BtnClick, which runs later and needs both to
        /// build its request.
        /// </summary>
        public void Init(SociatyPositionType positionType,SociatyPermissionsType permissionsType)
        {
            mPositionType = positionType;
            mPermissionsType = permissionsType;

            // The check mark mirrors StatusCheck for this position and permission at the time of
            // the call.
            mSelect.gameObject.SetActive(SociatySystemModel.Inst.MySociatyData.StatusCheck(positionType, permissionsType));

            // Non-presidents get grayed images and a disabled button, and BtnClick repeats the
            // same check, so nothing can be toggled by them.
            if (SociatySystemModel.Inst.MySelf.Position != SociatyPositionType.President)
            {
                mSelectBG.SetGray();
                mBG.SetGray();
                mBtn.enabled = false;
            }
        }

        private void BtnClick()
        {
            if (SociatySystemModel.Inst.MySelf.Position != SociatyPositionType.President)
                return;

            // The request is the position's integer value and the permission's index from
            // PermissionsTypeIndex, joined by a comma; position 2 with index 4 gives "2,4".
            var str = (int) mPositionType + "," + SociatySystemModel.Inst.MySociatyData.PermissionsTypeIndex[mPermissionsType];
            GameNetBase.getNet<SociatySystemNet>().SetSociatyPower(str, () =>
            {
                // Refreshes the mark from the model after the server answers, instead of flipping
                // it locally, so it shows whatever state the model then holds.
                mSelect.gameObject.SetActive(
                    SociatySystemModel.Inst.MySociatyData.StatusCheck(mPositionType, mPermissionsType));
            });

        }
    }
}
