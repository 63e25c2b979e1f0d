/*
 * Lets the player choose an amount to transport with a slider and plus and minus buttons, up to a
 * maximum that WarHallModel derives from the free weight. The choice is kept in
 * WarHallModel.SelectNum, so the slider reads it on every rebuild and writes it back on every
 * change. The panel rebuilds on start, on InitFreeWeight and whenever one of five global events
 * fires. The same five handlers are removed in OnDestroy.
 */
using HonorCore.Enent;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using HonorFore.App;
using HonorFore.GUI.AorUI.layout;

namespace GameLib
{
    public class TransportSolderWindow : MonoSwitch
    {
        private Transform wind;
        private Slider _slider;
        private AorButton _addBtn;
        private AorButton _removeBtn;
        private AorText _chooseCount;
        private AorText _transportNum;

        /// <summary>
        /// Stays 0 until InitFreeWeight is called; it is the only input passed to
        /// CurTransportMaxNum.
        /// </summary>
        private int _freeWeight;
        private int _canTransMaxNum;

        /// <summary>
        /// 此界面已经独立作为一个窗口,如果将来引入然必须显示调用下面这个方法.
        /// </summary>
        public void InitFreeWeight(int _weight)
        {
            _freeWeight = _weight;
            _InitPanel();
        }

        public override void OnAwake()
        {
            base.OnAwake();
             wind = transform;
            _slider = wind.Find("Slider").GetComponent<Slider>();
            _addBtn = wind.transform.Find("addBtn").GetComponent<AorButton>();
            UIUtils.JustAddOneButtonEvent(_addBtn, _AddBtnOnClick);
            _removeBtn = wind.transform.Find("removeBtn").GetComponent<AorButton>();
            UIUtils.JustAddOneButtonEvent(_removeBtn, _RemoveBtnOnClick);
            _chooseCount = _slider.transform.Find("chooseCount").GetComponent<AorText>();
            _transportNum = UIUtils.GetChild<AorText>(_slider.transform, "transportNum");  
        }

        protected override void OnStart()
        {
            base.OnStart();
            SetEvent();
            _InitPanel();
        }

        private void SetEvent()
        {
            // Each handler added here needs a matching RemoveEvent in OnDestroy, or the event
            // would keep calling into a destroyed panel.
            AppMain.Instance.GlobalEvent.AddEvent(eNameUI.Barracks_Update, _InitPanel);
            AppMain.Instance.GlobalEvent.AddEvent(eNameUI.Invalides_Update, _InitPanel);
            AppMain.Instance.GlobalEvent.AddEvent(eName.AddAttrUpdate, _InitPanel);
            AppMain.Instance.GlobalEvent.AddEvent(eName.OnFormationUpdate, _InitPanel);
            AppMain.Instance.GlobalEvent.AddEvent(eName.OnSoilderUpdate, _InitPanel);
        }

        /// <summary>
        /// Receives the event arguments to fit the handler shape and ignores them.
        /// </summary>
        private void _InitPanel(params object[] objs)
        {
            InitSlider();
        }

        private void InitSlider()
        {
            _slider.value = WarHallModel.Inst.SelectNum;

            _canTransMaxNum = WarHallModel.Inst.CurTransportMaxNum(_freeWeight);
            // A fresh event replaces the old one, so repeated rebuilds do not stack listeners.
            _slider.onValueChanged = new Slider.SliderEvent();
            _slider.onValueChanged.AddListener(SliderValueChange);
            if (_canTransMaxNum <= 0)
            {
                // With nothing to transport the range collapses to 0..0, and SliderValueChange is
                // called directly to store 0 and set the button states.
                _slider.value = _slider.minValue= _slider.maxValue=0;
                SliderValueChange(0);  
            }
            else
            {
                // Otherwise the range runs from 1 to the maximum, e.g. a maximum of 5 allows 1 to
                // 5.
                _slider.minValue = 1;
                _slider.maxValue = _canTransMaxNum;
            }
            
            _slider.wholeNumbers = true;
            // The stored value is assigned again once the range is set, and the slider clamps it
            // to that range, e.g. a stored 8 with a maximum of 5 shows 5.
            _slider.value = WarHallModel.Inst.SelectNum;
            _chooseCount.text = _slider.value + "/" + _canTransMaxNum;
            _transportNum.text = Lang.get("SelectFormationView_Destination8", WarHallModel.Inst.TransportLeftNum);
        }

        private void SliderValueChange(float value)
        {
            // At the maximum the add button is greyed, at 1 or below the remove button is greyed,
            // and in between both are enabled.
            if(value==_slider.maxValue)
            {
                UIUtils.SetButtonGray(_addBtn, true, false);
            }
            else if(value<=1)
            {
                UIUtils.SetButtonGray(_removeBtn, true, false);
            }
            else
            {
                UIUtils.SetButtonGray(_addBtn, false, true);
                UIUtils.SetButtonGray(_removeBtn, false, true);
            }
            WarHallModel.Inst.SelectNum =(int) value;
            _chooseCount.text = WarHallModel.Inst.SelectNum + "/" + WarHallModel.Inst.CurTransportMaxNum(_freeWeight);
            
            WarHallModel.Inst.SelectNum = (int)_slider.value;
        }

        private void _AddBtnOnClick()
        {
            // Each step goes through the slider, so its change handler updates the model and the
            // text, and the value stays whole and inside the range.
            _slider.value++;
        }
        private void _RemoveBtnOnClick()
        {
            _slider.value--;
        }



        protected override void OnDestroy()
        {
            base.OnDestroy();
            AppMain.Instance.GlobalEvent.RemoveEvent(eNameUI.Barracks_Update, _InitPanel);
            AppMain.Instance.GlobalEvent.RemoveEvent(eNameUI.Invalides_Update, _InitPanel);
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.AddAttrUpdate, _InitPanel);
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.OnFormationUpdate, _InitPanel);
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.OnSoilderUpdate, _InitPanel);
        }


    }

}
