/*
 * Runs a chat settings window that looks up its child widgets on awake, builds a single page tag
 * on start, and swaps between a blacklist panel and a chat skin list. Picking the tag whose icon
 * is "page_list" sets the title and requests the blacklist from ChatModel. The panel switch, and
 * the lazily built ChatView_BlackList, happen only inside that request's callback. The skin list
 * pulls chat skins from ResSkinModel into a recycling scroll list, where currItemIndex and
 * currItem carry the selection across row rebinds. RefreshBtn rewires the one action button to
 * either change or unlock the selected skin, and both actions rebind the visible rows and rebuild
 * the button once the model calls back.
 */
using System.Collections.Generic;
using DG.Tweening;
using HonorCore.Misc;
using HonorFore.GUI.AorUI.layout;
using UnityEngine;
using UnityEngine.UI;
using HonorFore.App;

namespace GameLib
{
    public class ChatSettingWindow : AorWindowBase
    {
        //页签管理
        PageTagManager m_PageTag;

        //皮肤内容
        GameObject m_SkinContent;
        /// <summary>
        /// Recycling list that binds skin rows by their index into dataList.
        /// </summary>
        MyScrollList m_SkinScroll;

        //黑名单内容
        GameObject m_BlackContent;

        //关闭按钮
        AorButton m_CloseBtn;

        AorText m_Title;

        AorButton m_SkinBtn;
        Text m_SkinBtnText;

        //页签列表
        List<string> m_TagList = new List<string>()
        {
            ""
        };

        //页签的图标路径
        List<string> m_TagIconStr = new List<string>()
        {
            "page_list"
        };

        /// <summary>
        /// Unselected icon names, read by index in step with m_TagList and m_TagIconStr.
        /// </summary>
        List<string> m_TagUnIconStr = new List<string>()
        {
            "Unpage_list"
        };

        private const string ItemPath = "TSUprefabs/ChatSettingWindow/ChatSkinItem";

        //数据列表
        List<ResSkinData> dataList;
        /// <summary>
        /// Index into dataList of the selected skin, kept across rebinds, so the first skin starts
        /// out selected; currItem is whichever row component currently shows that index.
        /// </summary>
        int currItemIndex = 0;
        ChatResSkinItem currItem;

        //当前页签
        int m_TagIndex = -1;

        /// <summary>
        /// Created on the first blacklist reply and reused after that.
        /// </summary>
        ChatView_BlackList m_kBlackList;

        public override void OnAwake()
        {
            base.OnAwake();
            // Each path must exist under this window, because the lookup result is dereferenced at
            // once.
            m_PageTag = transform.Find("root/tagPanel").GetComponent<PageTagManager>();

            m_SkinContent = transform.Find("root/skinContent").gameObject;
            m_SkinScroll = transform.Find("root/skinContent/Scrolllist").GetComponent<MyScrollList>();
            m_BlackContent = transform.Find("root/BlackContent").gameObject;
            m_CloseBtn = transform.Find("root/closeBtn").GetComponent<AorButton>();
            m_CloseBtn.onClick.AddListener(CloseWindow);

            m_SkinBtn = transform.Find("root/skinContent/Button").GetComponent<AorButton>();
            m_SkinBtnText = transform.Find("root/skinContent/Button/Text").GetComponent<AorText>();

            m_Title = transform.Find("root/titlePanel/Text").GetComponent<AorText>();
        }

        private void RefreshUI()
        {
            m_PageTag.IconAtlasPath = "Atlas/ChatWindowAtlas/RGB/ChatWindowAtlas_RGB";
            m_PageTag.IconAtlasMatPath = "Atlas/ChatWindowAtlas/RGB/ChatWindowAtlasRGBMat";
            // OnTagChange receives the tag index, which is also used to index the icon lists.
            m_PageTag.InitData(m_TagList,m_TagUnIconStr, m_TagIconStr, OnTagChange, null, Vector3.zero, 0,
                false, "Atlas/ChatWindowAtlas/RGB/ChatWindowAtlas_RGB");
        }

        //页签切换回调
        void OnTagChange(int index, GameObject newObj, GameObject oldObj)
        {
            // Clicking the tag that is already current does nothing; because m_TagIndex starts at
            // -1, the first selection always goes through.
            if (m_TagIndex == index)
            {
                return;
            }

            // The tag is identified by its icon name, not by its position.
            if (m_TagIconStr[index] == "page_list")
            {
                m_Title.text = Lang.get("Chat_Tips_02");
                OnBlackClick();
            }

            m_TagIndex = index;
        }

        void OnSkinClick()
        {
            m_BlackContent.SetActive(false);
            m_SkinContent.SetActive(true);
            RefreshSkin();
        }

        void OnBlackClick()
        {
            // The panels switch only when the server reply arrives, so until then the previous
            // panel stays visible.
            ChatModel.Instance.SendGetBlackList(() =>
            {
                m_BlackContent.SetActive(true);
                m_SkinContent.SetActive(false);
                if (m_kBlackList == null)
                {
                    m_kBlackList = new ChatView_BlackList(m_BlackContent, this);
                }
                m_kBlackList.UpdateView();
                // An empty blacklist still shows the panel, plus a floating tip passed a 0.5f
                // duration.
                if (ChatModel.Instance.BlackList.Count < 1)
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("Chat_Tip_NotBlackList"), 0.5f);
                }
            });
        }

        protected override void OnStart()
        {
            base.OnStart();
            RefreshUI();
        }

        public void RefreshSkin()
        {
            // The list is fetched again on every refresh, so the row count follows the model.
            dataList = ResSkinModel.Inst.GetSkinDataListByType(ResSkinType.Chat);

            // Rows are reused as the list scrolls, so each bind resets the row's selection mark
            // and click handler for the index it now shows.
            m_SkinScroll.StartUpdataDragInfo(dataList.Count, (_trans, _index) =>
            {
                ResSkinData data = dataList[_index];
                ChatResSkinItem _item = _trans.GetComponent<ChatResSkinItem>();
                _item.SetSelect(_index == currItemIndex);
                _item.InitItem(data, () =>
                {
                    // Clicking the row that is already selected is ignored.
                    if (currItem.Equals(_item))
                    {
                        return;
                    }
                    if (currItem != null)
                    {
                        currItem.SetSelect(false);
                    }       
                    currItemIndex = _index;
                    currItem = _item;
                    currItem.SetSelect(true);
                    RefreshBtn();
                });
                // When the selected index is bound, currItem is pointed at the component now
                // showing it; for example, scrolling index 3 back into view makes that row
                // currItem and rebuilds the button.
                if (_index == currItemIndex)
                {
                    currItem = _item;
                    RefreshBtn();
                }
            }, ItemPath);

        }

        public void RefreshBtn()
        {
            // Old listeners are cleared first, so the button never holds both handlers; with no
            // selection it is left with none.
            m_SkinBtn.onClick.RemoveAllListeners();

            if (currItem == null || currItem.showData == null)
            {
                return;
            }

            // Unlocked skins offer a change, and the button is grayed when this skin's Sid already
            // equals mineChatSkinSid.
            if (currItem.showData.IsUnClock())
            {
                m_SkinBtnText.text = Lang.get("ResSkin_Btn_Name1");
                m_SkinBtn.onClick.AddListener(OnChangeBtn);
                m_SkinBtn.SetGray(currItem.showData.Sid == ResSkinModel.Inst.mineChatSkinSid);
            }
            else
            {
                // Locked skins offer an unlock, and that button is never grayed.
                m_SkinBtnText.text = Lang.get("ResSkin_Btn_Name2");
                m_SkinBtn.onClick.AddListener(OnUnclockBtn);
                m_SkinBtn.SetGray(false);
            }
        }

        void OnChangeBtn()
        {
            ResSkinModel.Inst.ChangeSkin(currItem.showData, ()=> { 
                RefreshCurrentView();
                RefreshBtn();
            });
        }

        void OnUnclockBtn()
        {
            // The data is captured before the async call, so the callback marks the skin that was
            // requested even if the selection moves in the meantime.
            ResSkinData unlockData = currItem.showData;
            ResSkinModel.Inst.UnclockSkin(unlockData, (succ) => {
                if (!succ)
                {
                    return;
                }
                // The skin is marked only after a successful reply; a failure leaves the view
                // untouched.
                unlockData.SetClockTagForServer(true);
                RefreshCurrentView();
                RefreshBtn();
            });
        }


        /// <summary>
        /// The arguments are ignored; the visible rows are rebound, which reruns the bind callback
        /// in RefreshSkin.
        /// </summary>
        public void RefreshCurrentView(params object[] args)
        {
            m_SkinScroll.RefreshAllShowItem();
        }

        public void CloseWindow()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.ChatSettingWindow);
        }
    }
}
