/*
 * Shows one chat-skin option in a list. OnAwake caches the child widgets by path. InitItem then
 * binds a ResSkinData and a click callback, fills the title and lays out two sample chat bubbles
 * from the skin's config. UpdateUsing and RefreshItem redraw the in-use and locked markers, so
 * they can be called again after the current skin or its unlock state changes. Every method here
 * relies on the widgets OnAwake has cached, so OnAwake must run first.
 */
using UnityEngine;
using UnityEngine.UI;
using HonorCore;
using HonorCore.Misc;
using HonorFore.App;
using HonorFore.GUI.AorUI.layout;

namespace GameLib
{
    public class ChatResSkinItem : MonoSwitch
    {
        private AorButton btn;
        private Transform grayParent;
        private Text title;
        private GameObject usingTag;
        private Transform unlockTag;
        private Text unlockTagText;
        private GameObject selectBG;


        private AorImage Chat1BG;
        private AorText Chat1Text;
        private AorImage Chat2BG;
        private AorText Chat2Text;

        /// <summary>
        /// The skin on display. RefreshItem does nothing while it is null, but UpdateUsing reads it
        /// directly, so InitItem must have set it before UpdateUsing is called.
        /// </summary>
        public ResSkinData showData;

        public override void OnAwake()
        {
            base.OnAwake();
            Transform trans = transform;
            btn = trans.GetComponent<AorButton>();
            grayParent = trans.Find("GrayPanel");
            title = grayParent.Find("Title/Text").GetComponent<Text>();
            usingTag = grayParent.Find("UsingTag").gameObject;
            unlockTag = trans.Find("Tag");
            unlockTagText = unlockTag.Find("Text").GetComponent<Text>();
            selectBG = trans.Find("Select").gameObject;
            Chat1BG = trans.Find("Chat1/Content").GetComponent<AorImage>();
            Chat1Text = trans.Find("Chat1/Text").GetComponent<AorText>();
            Chat2BG = trans.Find("Chat2/Content").GetComponent<AorImage>();
            Chat2Text = trans.Find("Chat2/Text").GetComponent<AorText>();
        }


        public void RefreshItem()
        {
            if (showData == null)
            {
                return;
            }

            UpdateUsing();
            // The lock tag is shown while the skin is not yet unlocked.
            unlockTag.gameObject.SetActive(!showData.IsUnClock());
        }

        public void InitItem(ResSkinData _data, CallBack _click)
        {
            showData = _data;

            // Clearing the listeners first keeps a reused item from firing earlier callbacks
            // alongside the new one.
            btn.onClick.RemoveAllListeners();
            btn.onClick.AddListener(() => { _click.Invoke(); });

            title.text = showData.Config.name;
            UpdateUsing();


            unlockTag.gameObject.SetActive(!showData.IsUnClock());
            string[] temp = showData.Config.path;
            ChatSkinValueData data = showData.Config.ChatSkinValueData;
            Chat1BG.rectTransform.anchoredPosition = data.ImageOffect_L;
            Chat2BG.rectTransform.anchoredPosition = data.ImageOffect_R;
            Chat1Text.rectTransform.anchoredPosition = data.TextOffect_L;
            Chat2Text.rectTransform.anchoredPosition = data.TextOffect_R;
            Chat1Text.color = data.TextColor;
            Chat2Text.color = data.TextColor;
            // The tip holds two messages separated by '+'. The first is a format string that takes
            // the app name; the second is used as it is.
            string[] ss = showData.Config.tip.Split('+');
            // The app name comes from the SDK when running under it with its app info loaded, and
            // otherwise from the localized AppName string.
            if (Main.Inst.IsSDK && SDKHandler.inst.AppInfo != null)
            {
                Chat1Text.text = string.Format(ss[0], SDKHandler.inst.AppInfo.appName);
            }
            else
            {
                Chat1Text.text =string.Format(ss[0],Lang.get("AppName"));
            }
            Chat2Text.text = ss[1];

            // The second text is set to its preferred size before the bubbles are fitted around
            // it.
            Chat2Text.rectTransform.sizeDelta = new Vector2(Chat2Text.preferredWidth, Chat2Text.preferredHeight);

            // BgRect x and y give the minimum bubble size, and its width and height give the
            // padding added around the text. For example, with BgRect (200,60,40,20), a 120×30
            // text gives a 200×60 bubble, while a text 300 wide gives a width of 340.
            Chat1BG.rectTransform.sizeDelta = new Vector2(Mathf.Max(data.BgRect.x, Chat1Text.preferredWidth + data.BgRect.width), Mathf.Max(data.BgRect.y, Chat1Text.preferredHeight + data.BgRect.height));
            Chat2BG.rectTransform.sizeDelta = new Vector2(Mathf.Max(data.BgRect.x, Chat2Text.preferredWidth + data.BgRect.width), Mathf.Max(data.BgRect.y, Chat2Text.preferredHeight + data.BgRect.height));
        }


        public void SetSelect(bool _value)
        {
            selectBG.SetActive(_value);
        }

        public void UpdateUsing()
        {
            // The using tag shows only when this skin's Sid equals the Sid of the player's current
            // chat skin.
            usingTag.SetActive(ResSkinModel.Inst.mineChatSkinSid == showData.Sid);
            unlockTagText.text = showData.Config.unclockTip;
        }




        protected override void OnDestroy()
        {
            base.OnDestroy();
        }
    }
}
