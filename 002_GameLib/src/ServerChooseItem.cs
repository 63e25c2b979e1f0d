/*
 * Shows one server entry in the server choice list. OnAwake finds the child objects Region, Name,
 * Icon and StateText and makes sure StateText has a Gradient component, adding one if needed.
 * InitData must come after OnAwake: it fills those children from a server record and takes the
 * status label from LoginModel.Inst.
 */
namespace GameLib
{
    using HonorFore.App;
    using Gradient = HonorFore.GUI.AorUI.effects.Gradient;
    using System.Runtime.CompilerServices;
    using UnityEngine;
    using UnityEngine.UI;

    public class ServerChooseItem : MonoSwitch
    {
        private AorRawImage Icon;
        private Text m_StateText;
        private Gradient m_Gradient;
        public SDK_ServerListInfo mServerData;
        private Text mServerName;
        private Text mServerRegion;

        public override void OnAwake()
        {
            this.mServerRegion = base.transform.Find("Region").GetComponent<Text>();
            this.mServerName = base.transform.Find("Name").GetComponent<Text>();
            this.Icon = base.transform.Find("Icon").GetComponent<AorRawImage>();
            this.m_StateText = base.transform.Find("StateText").GetComponent<Text>();
            this.m_Gradient = base.transform.Find("StateText").GetComponent<Gradient>();
            if (null == this.m_Gradient)
            {
                this.m_Gradient = base.transform.Find("StateText").gameObject.AddComponent<Gradient>();
            }
        }

        public void InitData(SDK_ServerListInfo serverData)
        {
            this.mServerData = serverData;
            // The region text is the sid followed by the localized Login_server_item4 text, e.g.
            // sid 12 gives "12" plus that text.
            this.mServerRegion.text = serverData.sid.ToString() + Lang.get("Login_server_item4", new object[0]);
            this.mServerName.text = serverData.name;
            this.m_StateText.gameObject.SetActive(true);
            this.m_StateText.text = LoginModel.Inst.GetServerStateWithGradient(serverData, this.m_Gradient);
            // The || short-circuits, so outside SDK mode userInfo is never read and a blank image
            // is loaded. In SDK mode, the icon loads only when userInfo.icon is non-empty.
            if (!Main.Inst.IsSDK || string.IsNullOrEmpty(serverData.userInfo.icon))
            {
                this.Icon.LoadImage(null, null);
            }
            else
            {
                this.Icon.LoadImage(serverData.userInfo.icon, null);
            }
        }
    }
}
