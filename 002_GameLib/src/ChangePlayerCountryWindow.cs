/*
 * Shows a scrollable list of countries and, when the confirm button is pressed, asks CountryModel
 * to change the player's country. OnStart wires the close and confirm buttons, resets
 * CountryModel.SelectIndex to 0, has CountryModel sort its country list, and then fills the list
 * from CountryModel.Inst.listCountryConfig. Each row is a CountryItem. Clicking a row writes that
 * row's index into the shared CountryModel.SelectIndex. The confirm handler calls
 * SendChangeCountry and closes the window from the callback it passes in.
 */
namespace GameLib
{
    using System;
    using System.Collections.Generic;
    using HonorCore.Misc;
    using HonorFore.GUI.AorUI.layout;
    using HonorFore.App;
    using UnityEngine;
    using UnityEngine.UI;
    public class ChangePlayerCountryWindow : AorWindowBase
    {
        private Transform wind;
        private AorButton _btnClose;
        private AorButton _SureBtn;
        private Text _Title;
        private MyScrollList _myScrollList;
        private List<CountryConfig> _dataList;
        private int _nowTagType;

        protected override void OnStart()
        {
            base.OnStart();

            wind = transform.Find("Window#");
            _btnClose = wind.Find("Background/closeBtn").GetComponent<AorButton>();
            _btnClose.onClick.AddListener(_Close);
            _myScrollList = wind.Find("ListPanel/ScrollList").GetComponent<MyScrollList>();
            _Title = wind.Find("Background/Txt_Title").GetComponent<Text>();
            _Title.text = Lang.get("ChangePlayerCountryWindow_Title");
            _SureBtn = wind.Find("SureBtn").GetComponent<AorButton>();
            UIUtils.JustAddOneButtonEvent(_SureBtn, _SureBtnOnClick);


            // The selection is reset before the sort and the first fill, so each opening starts
            // from index 0 and not from a selection left by an earlier window.
            CountryModel.SelectIndex = 0;
            CountryModel.Inst.ItemSort();

            RefreshView(0);


        }

        public void RefreshView(int index = 0)
        {
            _dataList = CountryModel.Inst.listCountryConfig;

            if (_dataList == null)
            {
                Debug.LogError("空?");
            }

            _RefreshList(index);
        }

        private void _RefreshList(int index)
        {
            string path = "TSUprefabs/PlayerInfoWindow/CountryItem";
            // The scroll list receives the row count, the per-row callback and the row prefab
            // path, and builds rows from these; index is passed on unchanged.
            _myScrollList.StartUpdataDragInfo(_dataList.Count, _RefreshItem, path, index);

        }

        private void _RefreshItem(Transform trans, int index)
        {
            //刷新CountryItem
            CallBack<long> call = (selectID) =>
            {
                CountryModel.SelectIndex = index;
            };

            long ID = _dataList[index].id;
            CountryItem mCountryItem = trans.GetComponent<CountryItem>();
            // The player's current country id is passed as the selected id, so the marker first
            // shows on the player's own country.
            mCountryItem.InitData(_dataList[index], PlayerModel.Inst.Country, call);
        }

        private void _SureBtnOnClick()
        {
          
            CallBack _call = () =>
            {
                _Close();
            };

            // The window closes only when SendChangeCountry invokes this callback.
            CountryModel.Inst.SendChangeCountry(_call);
        }

        private void _Close()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.ChangePlayerCountryWindow);
          
        }
    }
}
