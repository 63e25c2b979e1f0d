/*
 * Shows a search panel where the player types a sociaty name. The name is checked locally and then
 * sent to the server, and the matches are listed in a scroll view of SociatySelectCityItem rows.
 * Results are parsed into SociatyRecommendList, which RefreshListPanel and RefreshItem read by
 * index. The SociatySendFight passed to InitData is handed unchanged to every row, so InitData
 * should run before a search fills the list. The close button destroys the view's own game object.
 */
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine;
using HonorFore.App;
using HonorFore.GUI.AorUI.layout;
using HonorFore.GUI.AorUI;
using HonorCore.Net;
using HonorCore.Net.Erl;
using HonorCore.Misc;

namespace GameLib
{
    public class SociatyFindView : MonoSwitch
    {
        AorButton m_searchBtn;
        Transform m_objJoinPanel;
        MyScrollList scroll;

        /// <summary>
        /// Cleared and refilled on each server reply. RefreshItem indexes it directly, so its count
        /// must match the count given to the scroll list.
        /// </summary>
        public List<SociatyData> SociatyRecommendList = new List<SociatyData>();

        AorButton mClose;
        AorRawImage mBG;

        SociatySendFight mSendFight;

        bool m_isClickedSearchBtn;

        public override void OnAwake()
        {
            base.OnAwake();
            mBG = transform.Find("Background").GetComponent<AorRawImage>();
            m_objJoinPanel = transform.Find("Panel0");
            m_searchBtn = m_objJoinPanel.transform.Find("search/Btn").GetComponent<AorButton>();
            // Existing listeners are removed first so only SearchBtnClick runs on this button.
            m_searchBtn.onClick.RemoveAllListeners();
            m_searchBtn.onClick.AddListener(SearchBtnClick);
            scroll = m_objJoinPanel.transform.Find("ScrollList").GetComponent<MyScrollList>();
            mClose = UIUtils.GetChild<AorButton>(transform, "closeBtn");
            mClose.onClick.AddListener(CloseClick);
        }

        protected override void OnStart()
        {
            base.OnStart();
            mBG.LoadImage("Texture/Common/bg_common_04");
        }
        public void InitData(SociatySendFight sendFight)
        {
            mSendFight = sendFight;
        }
        /// <summary>
        /// Validation order is spaces, empty, width, then deny words. Each failure shows a message
        /// and returns before any request is made, and only the Search reply changes the list.
        /// </summary>
        private void SearchBtnClick()
        {
            // Emptiness, width and deny words are checked on the input's child Text component,
            // while the space check uses the InputField's own text.
            var sociatysNameText = m_objJoinPanel.transform.Find("search/InputField/Text").GetComponent<Text>();
            var inputField = m_objJoinPanel.transform.Find("search/InputField").GetComponent<InputField>();
            if (DenyWordModel.Instance.IsExistSpace(inputField.text))
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("Tips_HasDenyWord_SpecialCharcter"), 0.5f, 0);
                inputField.text = DenyWordModel.Instance.ReplaceSpace(inputField.text);
                return;
            }

            if (string.IsNullOrEmpty(sociatysNameText.text))
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("JoinSociatyWindow_12"), 0.5f, 0);
                return;
            }

            // GetUWidthLength must be between 3 and 15 inclusive; a width of 2 shows
            // JoinSociatyWindow_11 and a width of 16 shows JoinSociatyWindow_10.
            var names = sociatysNameText.text.GetUWidthLength();
            if (names > 15)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("JoinSociatyWindow_10"), 0.5f, 0);
                return;
            }
            if (names < 3)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("JoinSociatyWindow_11"), 0.5f, 0);
                return;
            }
            if (DenyWordModel.Instance.HasDenyWordIgnoreSpecialCharacter(sociatysNameText.text))
            {
                var replaceResult = DenyWordModel.Instance.ReplaceWordIgnoreSpecialCharacterAndGetMaskWord(sociatysNameText.text);
                // The masked text is written into the Text component, and a pop view lists the
                // matched words from replaceResult.Value.
                sociatysNameText.text = replaceResult.Key;
                PopViewManager.Instance.ShowPopView(Lang.get("Tips_HasDenyWord_SpecWord", replaceResult.Value), "", "", "");
                return;
            }

            GameNetBase.getNet<SociatySystemNet>().Search(sociatysNameText.text.ToString(), erlArray =>
            {
                // The old results are cleared before the empty check. If nothing is found the list
                // is emptied and the scroll view is redrawn.
                SociatyRecommendList.Clear();
                var length = erlArray.Value.Length;
                if (length.Equals(0))
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("JoinSociatyWindow_5"), 0.5f, 0);
                    RefreshListPanel();
                    return;
                }

                m_isClickedSearchBtn = true;
                for (var i = 0; i < length; i++)
                {
                    // Each entry is an ErlArray read by position: 0 Uid, 1 Name, 2 NameSX, 3
                    // level, 4 stage, 5 icon as a long, 6 country, 7 member count, and 8 a nested
                    // array passed to InitSociatyLimit. Numeric fields arrive as strings and are
                    // converted with StringUtils.
                    var item = erlArray.Value[i] as ErlArray;
                    var data = new SociatyData(true);
                    data.Uid = item.Value[0].GetValueString();
                    data.Name = item.Value[1].GetValueString();
                    data.Uid = item.Value[0].GetValueString();
                    data.Name = item.Value[1].GetValueString();
                    data.NameSX = item.Value[2].GetValueString();
                    data.Level = StringUtils.Str2Int(item.Value[3].GetValueString());

                    data.CurSociatyStage = StringUtils.Str2Int(item.Value[4].GetValueString());
                    data.IconInfoData = new IconInfo(StringUtils.Str2Long(item.Value[5].GetValueString()));
                    data.Country = StringUtils.Str2Int(item.Value[6].GetValueString());
                    data.memberCount = StringUtils.Str2Int(item.Value[7].GetValueString());
                    var sociatyPvpData = item.Value[8] as ErlArray;
                    data.InitSociatyLimit(sociatyPvpData);

                    SociatyRecommendList.Add(data);
                }

                // Redraws once after all entries are parsed, so the scroll list sees the final
                // count.
                RefreshListPanel();
            });
        }

        private void RefreshListPanel()
        {
            // Passes the scroll list the row count, the fill callback and the row prefab path.
            scroll.StartUpdataDragInfo(SociatyRecommendList.Count, RefreshItem, "TSUprefabs/SociatySystemView/Item/SociatySelectCityItem");
        }

        private void RefreshItem(Transform t, int index)
        {
            var item = t.GetComponent<SociatySelectCityItem>();
            // Each row receives its SociatyData, the stored SociatySendFight and this view.
            item.InitView(SociatyRecommendList[index], mSendFight, this);
        }

        public void CloseClick()
        {
            // Destroys the view directly instead of closing it through ShowWindowManager.
            Destroy(this.gameObject);
        }
    }
}
