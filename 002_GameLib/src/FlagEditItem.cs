/*
 * A row in the flag editor's part lists that shows one part icon and reports clicks through a
 * callback. It keeps its selected look in step with the other rows through the FlagPartSelect
 * global event. InitData sets the row's data and first look. A click broadcasts the row's type and
 * config id, and each subscribed row compares that id with its own config to choose between the
 * plain sprite and the "_2" sprite, and to show or hide the Select marker.
 */
using UnityEngine;
using UnityEngine.UI;
using HonorFore.App;
using HonorCore.Config;
using HonorCore.Misc;
using HonorCore.Enent;

namespace GameLib
{
    public class FlagEditItem : HonorFore.App.MonoSwitch
    {
        long mSelectID;
        FlagType mType;
        AorImage mIcon;

        Transform mSelect;

        AorButton mClick;

        CallBack<long> mCall;

        SociatySystemFlagConfig mConfig;

        public override void OnAwake()
        {
            base.OnAwake();
            mIcon = UIUtils.GetChild<AorImage>(transform, "icon");
            mSelect = UIUtils.GetChild(transform, "Select");
            mClick = UIUtils.GetChild<AorButton>(transform, "bg");
        }

        protected override void OnStart()
        {
            base.OnStart();
            UIUtils.JustAddOneButtonEvent(mClick, ClickBtn);
            // Subscribed here and removed in OnDestroy, so each started row hears every part
            // click, including its own.
            Main.Inst.GlobalEvent.AddEvent(eName.FlagPartSelect, RefreshItem);
        }

        void ClickBtn()
        {
            Main.Inst.GlobalEvent.DispatchEvent(eName.FlagPartSelect, mType, mConfig.id);
            mCall?.Invoke(mConfig.id);
        }

        public void InitData(SociatySystemFlagConfig config, FlagType type, long selectID, CallBack<long> clickBack, params object[] args)
        {
            mType = type;
            mConfig = config;
            mSelectID = selectID;

            mCall = clickBack;

            mIcon.LoadImage("Atlas/SociatyFlagAtlas/SociatyFlagAtlas_RGBA", IsSelect ? mConfig.partName + "_2" : mConfig.partName);
            mSelect.gameObject.SetActive(IsSelect);
        }

        void RefreshItem(params object[] args)
        {
            // Rows of the other flag type ignore the event, so picking an emblem leaves the
            // background rows as they are.
            if (mType != (FlagType)args[0])
            {
                return;
            }

            mSelectID = (long)args[1];

            // Only rows whose selected state flips reload their sprite. For example, moving the
            // pick from id 3 to id 7 changes only those two rows.
            if (mSelect.gameObject.activeSelf != IsSelect)
            {
                mSelect.gameObject.SetActive(IsSelect);
                mIcon.LoadImage("Atlas/SociatyFlagAtlas/SociatyFlagAtlas_RGBA", IsSelect ? mConfig.partName + "_2" : mConfig.partName);
            }
        }

        bool IsSelect
        {
            get { return mConfig.id == mSelectID; }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Main.Inst.GlobalEvent.RemoveEvent(eName.FlagPartSelect, RefreshItem);
        }
    }
}
