/*
 * Lets the player pick an avatar icon from a scroll list and apply it. OnStart builds a one-tab
 * tag bar with _OnTypeClick as its handler, and tab 0 rebuilds the list. Each rebuild refreshes
 * unlock info in UserIconModel, refills the scroll list and then switches between the confirm
 * button and the "in use" text. Clicking an unlocked icon stores its index in
 * UserIconModel.Inst.SelectIndex and rebuilds; a locked icon shows a floating message instead.
 * Confirm sends the change through UserIconModel, and its callback resets the selection to 0 and
 * rebuilds.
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

    /// <summary>
    /// 用户头像头像框更换界面
    /// </summary>
    public class ChangePlayerInfoWindow : AorWindowBase
    {
        private Transform wind;
        private AorButton _btnClose;
        private PageTagManager _pageTag;
        private AorButton _SureBtn;
        private Text _Title;
        private MyScrollList _myScrollList;
        private AorText _UsedText;
        private List<UserIcon> _dataList;
        private string path = "TSUprefabs/PlayerInfoWindow/PlayerInfoItem";
        private int _nowTagType;

        protected override void OnStart()
        {
            base.OnStart();
            wind = transform.Find("Window#");
            _btnClose = wind.Find("closeBtn").GetComponent<AorButton>();
            _btnClose.onClick.AddListener(_Close);
            _myScrollList = wind.Find("ListPanel/ScrollList").GetComponent<MyScrollList>();
            _Title = wind.Find("Background/Txt_Title").GetComponent<Text>();
            _Title.text = Lang.get("ChangePlayerInfoWindow_Title");
            _SureBtn = wind.Find("SureBtn").GetComponent<AorButton>();
            UIUtils.JustAddOneButtonEvent(_SureBtn, _SureBtnOnClick);
            _UsedText = wind.Find("Text").GetComponent<AorText>();

            _pageTag = wind.Find("PageTagPref").GetComponent<PageTagManager>();

            // nameList, iconList_UnSe and iconList_Se line up by index: one tab with an empty
            // name, using the "All" icon in its unselected and selected states.
            List<string> nameList = new List<string>() { "" };
            _pageTag.needInitCallBack = true;
            List<string> iconList_UnSe = new List<string>()
            {
                GameUtils.GetTagIconName(NewTagIconType.All,TagState.UnSelect),
            };

            List<string> iconList_Se = new List<string>()
            {
                GameUtils.GetTagIconName(NewTagIconType.All,TagState.Select),
            };
            // Reset before the tag bar is set up, so the first list built highlights index 0.
            UserIconModel.Inst.SelectIndex = 0;


            _pageTag.InitData(nameList, iconList_UnSe, iconList_Se, _OnTypeClick, null, new Vector2(0, -108), 0, false, "Atlas/NewTagIcon/NewTagIconAtlas_RGB");
        }

        private void _OnTypeClick(int index, GameObject nowTag, GameObject oldTag)
        {
            _nowTagType = index;
            // Only tab 0 is handled; any other index just logs an error.
            if (index == 0)
            {
                _RefreshList(0);
            }
            else
            {
                Debug.LogError("这里还没写");
            }
        }


        /// <summary>
        /// 头像
        /// </summary>
        public void InitIconView1(int index = 0)
        {
            // Runs the same refresh-and-fill as _RefreshList, then calls it with the same index.
            UserIconModel.Inst.RefreshInfo();
            _dataList = UserIconModel.Inst.IconList;
            
            _myScrollList.StartUpdataDragInfo(_dataList.Count, _RefreshItem, path, index);

            _RefreshList(index);
        }


        private void _RefreshList(int index)
        {
            /*先获得头像解锁信息再刷新头像列表*/
            UserIconModel.Inst.RefreshInfo();
            _dataList = UserIconModel.Inst.IconList;

            // The list is rebuilt on each call so that every visible row redraws its selection and
            // "in use" markers.
            _myScrollList.StartUpdataDragInfo(_dataList.Count, _RefreshItem, path, index);

            //刷新“更改”和“使用中”
            bool isNow = (index == UserIconModel.Inst.SelectIndex) && PlayerModel.Inst.IconId == _dataList[index].id;

            // isNow is true only when index is the selected row and that row is the player's
            // current icon. Example: the player uses the icon at index 2; selecting index 2 hides
            // the confirm button and shows the "in use" text, while selecting index 3 shows
            // confirm. Because of the && short-circuit, _dataList[index] is read only when index
            // equals SelectIndex.
            _SureBtn.gameObject.SetActive(!isNow);
            _UsedText.gameObject.SetActive(isNow);
        }

        private void _RefreshItem(Transform trans, int index)
        {
            //图标名称获取
            long id = _dataList[index].id;

            // Rows come from the scroll list's prefab, so child names such as "icon", "select" and
            // "Tip_Uesd" must exist in it.
            AorRawImage mRawIcon = trans.Find("icon").GetComponent<AorRawImage>();
            GameObject mSelectObj= trans.Find("select").gameObject;
            //图标
            mRawIcon.LoadImage(UserIconModel.Inst.GetIcon(id));
            //灰色
            mRawIcon.SetGray(!(_dataList[index].isUnLock));
            //正在使用
            GameObject mNowObj = trans.Find("Tip_Uesd").gameObject;
            // Tip_Uesd marks the icon the player is using, whatever is selected, while select
            // marks the row at UserIconModel.SelectIndex; the two can sit on different rows.
            mNowObj.SetActive((PlayerModel.Inst.IconId == id) ? true : false);
            //点击框
            mSelectObj.SetActive((index == UserIconModel.Inst.SelectIndex)?true:false);

            AorButton mClickBtn = trans.Find("icon").GetComponent<AorButton>();
            // The handler captures index, so a click acts on the row index last bound to this
            // transform.
            UIUtils.JustAddOneButtonEvent(mClickBtn, () => {

                // Locked icons never change the selection; only the floating message appears.
                if (_dataList[index].isUnLock)
                {
                    //音效
                    GameAudioManager.Inst.PlayAudioByID(113);

                    UserIconModel.Inst.SelectIndex = index;
                   // Rebuilding the list moves the highlight and updates the confirm/"in use"
                   // state for the new index.
                   _RefreshList(index);
                }
                else
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("ChangePlayerInfoWindow_3"), 0.5f, 0, false);
                }

            });
        }

        private void _SureBtnOnClick()
        {
            CallBack _call = () =>
            {
                // After a successful change the selection returns to row 0 and the list is
                // rebuilt, so the markers show the new icon.
                UserIconModel.Inst.SelectIndex = 0;
                _RefreshList(0);
            };

            UserIconModel.Inst.SendChangeIcon(_call);
        }

        private void _Close()
        {
          
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.ChangePlayerInfoWindow);
          
        }
    }
}
