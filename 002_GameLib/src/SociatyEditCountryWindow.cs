/*
 * Shows the country list for the player's guild and applies the chosen country on confirm. OnStart
 * wires the buttons, seeds mSelectID with the model's current country and fills the scroll list.
 * Each row reports a pick through a callback that only stores the id. On confirm, the id goes to
 * the server when the player has a guild and is written to the model inside the reply callback;
 * otherwise it is written straight away. In both cases the caller's callback then runs and the
 * window closes.
 */
using HonorCore.Misc;
using HonorCore.Net;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using HonorFore.App;

namespace GameLib
{
    public class SociatyEditCountryWindow : HonorFore.GUI.AorUI.layout.AorWindowBase
    {
        private Transform wind;
        private AorButton _btnClose;
        private MyScrollList _myScrollList;
        private List<CountryConfig> _dataList;
        private Text _Title;
        private int _nowTagType;
        private AorButton _SureBtn;
        private CallBack _callBack;
        protected override void OnStart()
        {
            base.OnStart();
            // If the first start argument is a CallBack, it runs after a country is applied.
            // Otherwise _callBack stays null and nothing is called.
            if (StartArgs != null && StartArgs.Length != 0)
            {
                _callBack = StartArgs[0] as CallBack;
            }
            wind = transform.Find("EditCountryPanel");
            _btnClose = wind.Find("Background/closeBtn").GetComponent<AorButton>();
            _btnClose.onClick.AddListener(_Close);
            _myScrollList = wind.Find("ListPanel/ScrollList").GetComponent<MyScrollList>();
            _Title = wind.Find("Background/Txt_Title").GetComponent<Text>();
            _Title.text = Lang.get("ChangePlayerCountryWindow_Title");
            _SureBtn = wind.Find("SureBtn").GetComponent<AorButton>();
            UIUtils.JustAddOneButtonEvent(_SureBtn, _SureBtnOnClick);

            mSelectID = SociatySystemModel.Inst.MySociatyData.Country;
            RefreshView();
        }

        public void RefreshView(int index = 0)
        {
            _dataList = CountryModel.Inst.listCountryConfig;
            // Ordering by a bool in descending order puts true first, so the current country heads
            // the list and the rest follow by ascending sort value.
            _dataList = _dataList.OrderByDescending(v => SociatySystemModel.Inst.MySociatyData.Country == (int)v.id)
                                    .ThenBy(v => v.sort)
                                    .ToList();
            if (_dataList == null)
            {
                Debug.LogError("空?");
            }
            _RefreshList(index);
        }

        private void _RefreshList(int index)
        {
            var AssetName = "TSUprefabs/PlayerInfoWindow/CountryItem";
            // The list asks _RefreshItem to fill each visible row by index into _dataList, so
            // _dataList must be set before this call.
            this._myScrollList.StartUpdataDragInfo(this._dataList.Count, this._RefreshItem, AssetName, index);
        }

        /// <summary>
        /// Last country picked in the list. It starts as the current guild country, which is
        /// what gets applied if the player confirms at once.
        /// </summary>
        long mSelectID;

        private void _RefreshItem(Transform trans, int index)
        {
            // Each row is given the model's country, not mSelectID, as its selected id. A pick
            // only updates mSelectID and takes effect on confirm.
            CallBack<long> callback = (selectID) => {
                mSelectID = selectID;
            };
            trans.GetComponent<CountryItem>().InitData(_dataList[index], SociatySystemModel.Inst.MySociatyData.Country, callback);
        }

        private void _SureBtnOnClick()
        {
            // With a guild, the model is written only inside the ChangeCountry callback. Without
            // one, there is no request and the model changes at once.
            if (SociatySystemModel.Inst.HasSociaty())
            {
                //有社团 调用改变社团国家接口
                GameNetBase.getNet<SociatySystemNet>().ChangeCountry((int)mSelectID, () => {
                    //更改当前国家
                    SociatySystemModel.Inst.MySociatyData.Country = (int)mSelectID;
                    //关闭当前页面  刷新界面
                    if (_callBack != null)
                    {
                        _callBack();
                    }
                    ShowWindowManager.Instance.CloseUI(Def.eWindowType.SociatyEditCountryWindow);

                });
            }
            else
            {
                //没有社团 直接赋值
                SociatySystemModel.Inst.MySociatyData.Country = (int)mSelectID;
                //关闭当前页面  刷新界面
                if (_callBack != null)
                {
                    _callBack();
                }
                ShowWindowManager.Instance.CloseUI(Def.eWindowType.SociatyEditCountryWindow);
            }
        }

        private void _Close()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.SociatyEditCountryWindow);
        }
    }
}
