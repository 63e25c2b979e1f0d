/*
 * Shows one country row in the country picker: a flag image loaded through
 * CountryModel.LoadCountry and a "select" marker. Clicking plays a sound and broadcasts
 * eName.CountrySelect with this row's id on the global event bus. It then calls the callback given
 * to InitData. Each live CountryItem subscribes to that event in OnStart and removes the
 * subscription in OnDestroy, so every row turns its marker on only when the broadcast id equals
 * its own.
 */
using HonorFore.App;
using DG.Tweening;

namespace GameLib 
{
    using HonorCore.Misc;
    using UnityEngine;
    using UnityEngine.UI;

    public class CountryItem : MonoSwitch
    {
        private CountryConfig mCountryConfig;

        private AorImage mIcon;

        private Transform mSelect;

        private AorButton mClick;

        private CallBack<long> mCall;

        private long selectCountryID;

        public override void OnAwake()
        {
            base.OnAwake();

            mIcon = UIUtils.GetChild<AorImage>(transform, "icon");
            mSelect = UIUtils.GetChild(transform, "select");
            // The same "icon" child provides both the image and the click button.
            mClick = UIUtils.GetChild<AorButton>(transform, "icon");
        }

        protected override void OnStart()
        {
            base.OnStart();
            mClick.onClick.AddListener(ClickBtn);

            Main.Inst.GlobalEvent.AddEvent(eName.CountrySelect, RefreshItem);
        }
        
        private void RefreshItem(params object[] args)
        {
            // args[0] is unboxed as long, so any dispatcher of CountrySelect must send a long.
            selectCountryID = (long)args[0];
            mSelect.gameObject.SetActive(mCountryConfig.id == selectCountryID ? true : false);
        }

        private void ClickBtn()
        {
            GameAudioManager.Inst.PlayAudioByID(113);
            Main.Inst.GlobalEvent.DispatchEvent(eName.CountrySelect, mCountryConfig.id);

            if (mCall != null)
            {
                mCall(mCountryConfig.id);
            }

        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Main.Inst.GlobalEvent.RemoveEvent(eName.CountrySelect, RefreshItem);
        }

        public void InitData(CountryConfig config,long selectID,CallBack<long> clickBack)
        {
            mCountryConfig = config;
            // selectID is only the id highlighted at first; later changes arrive through the
            // CountrySelect event.
            selectCountryID = selectID;
            mCall = clickBack;
            
            CountryModel.Inst.LoadCountry(mIcon, (int)mCountryConfig.id);
           mSelect.gameObject.SetActive(config.id == selectID?true : false);
        }


    }
}
