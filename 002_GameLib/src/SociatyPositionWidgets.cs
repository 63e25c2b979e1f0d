/*
 * Builds the popup that lists the club positions the chosen member can be assigned to, plus the
 * positions already held. It also hosts the permission popup for each row. InitMemberData must be
 * called before OnStart, because OnStart builds the rows with the stored member. Each PositionItem
 * calls back into CloseClick after a successful assignment and into PowerInfo from its permission
 * button. The mask popup's button opens the editor window.
 */
using System.Collections.Generic;
using DG.Tweening;
using HonorFore.App;
using UnityEngine;
using UnityEngine.UI;
using HonorFore.Asset;

namespace GameLib
{
    class SociatyPositionWidgets : MonoSwitch
    {
        private AorButton mClose;
        private Transform mItem;
        private Transform mGrid;
        private GridLayoutGroup mGridLayoutGroup;
        private SociatyMemberData mcureData;
        private AorButton mMask;
        private AorButton mMaskSetBtn;
        private AorText mText;
        private AorRawImage mBG;

        /// <summary>
        /// Permissions that may appear in the PowerInfo popup, fixed at construction. Any other
        /// permission a position holds is not listed.
        /// </summary>
        private List<SociatyPermissionsType> mSociatyPositionTypeList; 
        public SociatyPositionWidgets()
        {
            List<SociatyPermissionsType> list = new List<SociatyPermissionsType>();
            list.Add(SociatyPermissionsType.Set_Recruiting);
            list.Add(SociatyPermissionsType.SociatyTec);
            list.Add(SociatyPermissionsType.SendMail);
            list.Add(SociatyPermissionsType.SociatyNotice);
            list.Add(SociatyPermissionsType.SociatyUpStage);
            list.Add(SociatyPermissionsType.SociatyFight);

            mSociatyPositionTypeList = list;
        }

        protected override void OnStart()
        {
            base.OnStart();
            // The background must load before InitInfo; mBG is bound in OnAwake, which runs before
            // OnStart.
            mBG.LoadImage("Texture/Common/bg_common_04");
            InitInfo();
           
        }

        public override void OnAwake()
        {
            base.OnAwake();
            mClose = UIUtils.GetChild<AorButton>(transform, "Window/Background/closeBtn");
            mItem = UIUtils.GetChild(transform, "Window/Pre/Item");
            mGrid = UIUtils.GetChild(transform, "Window/scrollView/Panel");
            mGridLayoutGroup = UIUtils.GetChild<GridLayoutGroup>(transform, "Window/scrollView/Panel");
            mBG = UIUtils.GetChild<AorRawImage>(transform, "Window/Background");
            mMask = UIUtils.GetChild<AorButton>(transform, "Window/PowerInfoRoot/Mask");
            mText = UIUtils.GetChild<AorText>(transform, "Window/PowerInfoRoot/Mask/Bg/Text");
            mMaskSetBtn = UIUtils.GetChild<AorButton>(transform, "Window/PowerInfoRoot/Mask/Bg/Btn");

            UIUtils.JustAddOneButtonEvent(mClose, CloseClick);
            UIUtils.JustAddOneButtonEvent(mMask, HidePowerInfo);
            UIUtils.JustAddOneButtonEvent(mMaskSetBtn,
                () =>
                {
                    ShowWindowManager.Instance.OpenUI(Def.eWindowType.SociatyEditorWindow, ELoadType.Default, 1);
                });
        }

        /// <summary>
        /// Destroys the whole popup object; PositionItem also calls this after a position is set.
        /// </summary>
        public void CloseClick()
        {
            Object.Destroy(this.gameObject);
        }

        public void InitMemberData(SociatyMemberData cureData)
        {
            mcureData = cureData;
        }

        private void InitInfo()
        {
            // The president sees types 1 to 9, and everyone else sees only 8 and 9.
            var index = SociatySystemModel.Inst.MySelf.Position == SociatyPositionType.President ? 1 : 8;

            var presidentList = SociatySystemModel.Inst.MySociatyData.VicPresidentList();
            var vicPresidentTypeList = SociatySystemModel.Inst.MySociatyData.VicPresidentTypeList();
            var hide = false;
            for (int i = index; i <= 9; i++)
            {
                var type = (SociatyPositionType)i;
                // Types already held are skipped here and listed later with their holder's name.
                // Of the rest, types up to MaxVicPresidentCout and types 8 and 9 are shown. For
                // example, a president with a cap of 3 and type 2 held gets empty rows for 1, 3, 8
                // and 9.
                if (!vicPresidentTypeList.Contains(type))
                {
                    if (i <= SociatySystemModel.Inst.MySociatyData.MaxVicPresidentCout || i >=8)//是否为保留职位
                    {
                        // A full Elite row is not added here but deferred through hide, so it
                        // comes last, after the held positions. Its confirm click then only shows
                        // the capacity message.
                        if (type == SociatyPositionType.Elite && SociatySystemModel.Inst.MySociatyData.EliteCount == SociatySystemModel.Inst.MySociatyData.MaxEliteCount)
                        {
                            hide = true;
                        }
                        else
                        {
                            GameObject go = UIUtils.AddChild(mItem.gameObject, mGrid);
                            PositionItem positionItem = new PositionItem(go, this);
                            positionItem.InitInfo(mcureData, type, "", true);
                        }
                    }
                }
            }

            // Held positions show the holder's name and no confirm button.
            for (int i = 0; i < presidentList.Count; i++)
            {
                var memberData = presidentList[i];

                var go = UIUtils.AddChild(mItem.gameObject, mGrid);
                PositionItem positionItem = new PositionItem(go, this);
                positionItem.InitInfo(mcureData, memberData.Position, memberData.name, false);
            }

            if (hide)
            {
                var go = UIUtils.AddChild(mItem.gameObject, mGrid);
                PositionItem positionItem = new PositionItem(go, this);
                positionItem.InitInfo(mcureData, SociatyPositionType.Elite, "", true);
            }
            RectTransform rt = mGrid as RectTransform;
            // The grid height is set to fit every row; a cell height of 100, spacing of 10 and 5
            // rows give 550.
            var height = (mGridLayoutGroup.cellSize.y + mGridLayoutGroup.spacing.y) * mGrid.childCount;
            rt.sizeDelta = new Vector2(rt.sizeDelta.x, height);
        }

        /// <summary>
        /// Lists, one per line, the localized names of this position's permissions that are also in
        /// mSociatyPositionTypeList, in the model's order. The text is cleared first, so repeated
        /// opens don't accumulate.
        /// </summary>
        public void PowerInfo(SociatyPositionType type)
        {
            mText.text = "";
            mMask.gameObject.SetActive(true);

            var list = SociatySystemModel.Inst.MySociatyData.GetPermissionsListByPosition(type);
            for (int i = 0; i < list.Count; i++)
            {
                if (mSociatyPositionTypeList.Contains(list[i]))
                {
                    mText.text += Lang.get(list[i].ToString()) + "\n";
                }
            }
        }

        private void HidePowerInfo()
        {
            GameAudioManager.Inst.PlayAudioByID(102);

            mMask.gameObject.SetActive(false);
        }
    }
}
