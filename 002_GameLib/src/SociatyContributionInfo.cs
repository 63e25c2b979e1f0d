/*
 * A small info popup. OnStart copies the title and body text from the start arguments into the
 * ExpDesc labels and turns the ExpDesc object into a close button, which closes the window through
 * ShowWindowManager.
 */
using HonorCore.Misc;
using HonorCore.Net;
using HonorCore.Net.Erl;
using HonorFore.GUI.AorUI.layout;
using UnityEngine;
using UnityEngine.UI;
using HonorFore.App;

namespace GameLib
{
    public class SociatyContributionInfo : AorWindowBase
    {

        private AorText tittleText;
        private AorText mText;

        public override void OnAwake()
        {
            base.OnAwake();
            tittleText = UIUtils.GetChild<AorText>(gameObject, "ExpDesc/Panel/BG/Title/Text");
            mText = UIUtils.GetChild<AorText>(gameObject, "ExpDesc/Panel/Text");

        }

        protected override void OnStart()
        {
            base.OnStart();
            // Index 1 is read whenever any argument exists, so callers must pass the title first
            // and the body second.
            if (StartArgs.Length > 0)
            {
                tittleText.text = StartArgs[0].ToString();
                mText.text = StartArgs[1].ToString();
            }
            // The ExpDesc root itself acts as the close button, so clicking anywhere on the popup
            // closes it.
            var closeBtn = transform.Find("ExpDesc").GetComponent<AorButton>();
            closeBtn.onClick.AddListener(OnClickCloseBtn);
        }

        public void OnClickCloseBtn()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.SociatyContributionInfo);
        }
    }

}
