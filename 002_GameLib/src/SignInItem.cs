/*
 * One cell of the sign-in grid. InitView stores the data and the click callback, finds the marker
 * nodes, hides them and calls OnRefresh. OnRefresh sets the glow effect, click action, KeepOn
 * badge, Signed mark and grayness from several inputs: whether this cell is today's entry, whether
 * it is signed, whether its reward is multiplied (Times above 1), and how the required VIP level
 * compares with the player's. Clicks go back to the owner through the callback with the cell data
 * and world position.
 */
using HonorCore.Misc;
using HonorFore.App;
namespace GameLib
{
    using UnityEngine;
    using UnityEngine.UI;
    using HonorFore.Asset;

    public class SignInItem : MonoSwitch
    {
        public override void OnAwake()
        {
            base.OnAwake();
        }
        Transform m_Transform;
        Transform m_Signed;
        /// <summary>
        /// Every field that OnRefresh uses is assigned here, so OnRefresh must not run before this
        /// method.
        /// </summary>
        public void InitView(SignInData data, CallBack<SignInData, Vector3> callBack)
        {
            currentSignInData = data;
            m_callBack = callBack;
            m_Transform = transform;
            m_Double = m_Transform.Find("Double");
            m_Double.gameObject.SetActive(false);
            m_KeepOn = m_Transform.Find("KeepOn");
            m_KeepOn.gameObject.SetActive(false);
            m_Signed = m_Transform.Find("Signed");
            m_ItemPref = m_Transform.Find("BagItem").GetComponent<ItemPref>();
            // Each marker starts hidden, and OnRefresh decides which ones to show.
            m_Signed.gameObject.SetActive(false);
            OnRefresh();
            m_ItemPref.SetData(currentSignInData.Data, false, false);
            // The Double label appears only on multiplied cells and shows the VIP level that the
            // bonus needs.
            if (currentSignInData.mSignInConfig.Times > 1)
            {
                m_Double.gameObject.SetActive(true);
                Text text = m_Double.Find("Text").GetComponent<Text>();
                text.text = "VIP" + data.mSignInConfig.VipLevel + Lang.get("SignInItem_1");
            }
        }

        Transform m_Double;
        Transform m_KeepOn;
        public void OnRefresh()
        {
            if (SignInModel.Instance.TodaySignInData == currentSignInData)
            {
                m_ItemPref.ClearEffect();
                // Today's unsigned cell glows, and clicking it goes through to the window.
                if (!currentSignInData.Signed)
                {
                    m_ItemPref.ShowEffect(true);
                    m_ItemPref.AddEffect("Effect/uiEffect/UI_meiriqiandao_effect/ui_qiandao_effect",
                        Def.eWindowType.SignInWindow);

                    m_ItemPref.SetClick(click, true);
                }
                else if (currentSignInData.mSignInConfig.Times > 1)
                {
                    // SignInWindow raises SignedFlag to 2 once a player who meets the VIP level
                    // signs. Below 2, today's signed multiplied cell keeps its glow for the extra
                    // claim.
                    if (SignInModel.Instance.TodaySignInData == currentSignInData && currentSignInData.Signed && 2 != SignInModel.Instance.SignedFlag)
                    {
                        m_ItemPref.ShowEffect(true);
                        m_ItemPref.AddEffect("Effect/uiEffect/UI_meiriqiandao_effect/ui_qiandao_effect",
                            Def.eWindowType.SignInWindow);
                    }
                    m_KeepOn.gameObject.SetActive(true);

                    // A player below the required VIP level gets a confirm dialog instead, which
                    // opens VIP recharge only when recharge is enabled.
                    if (currentSignInData.mSignInConfig.VipLevel <= PlayerModel.Inst.VipLv)
                        m_ItemPref.SetClick(click, true);
                    else
                    {
                        m_ItemPref.SetClick((go) =>
                        {
                            PopViewManager.Instance.ShowConfirmView(Lang.get("SignInItem_2"), Lang.get("Common_Title"), "",
                                    (obj) =>
                                    {
                                        if (Main.Inst.IsOpenRecharge(true))
                                        {
                                            ShowWindowManager.Instance.OpenUI(Def.eWindowType.VIPView, ELoadType.Default,
                                            VipViewTag.Recharge);
                                        }
                                    });
                        }, true);
                    }
                }
            }
            else
            {
                m_ItemPref.SetClick(click, true);

                m_ItemPref.ShowEffect(false);
            }
            // Any KeepOn shown above is hidden again here, so the block below sets its final
            // state.
            m_KeepOn.gameObject.SetActive(false);

            if (currentSignInData.mSignInConfig.Times > 1)
            {
                if (currentSignInData == SignInModel.Instance.TodaySignInData)
                {
                    m_KeepOn.gameObject.SetActive(
                        (SignInModel.Instance.TodaySignInData == currentSignInData) && currentSignInData.Signed &&
                        !(2 == SignInModel.Instance.SignedFlag));

                    // Today's multiplied cell counts as done only when it is signed, the VIP level
                    // is met and CanKeepOn is false.
                    bool signed = currentSignInData.Signed &&
                                  currentSignInData.mSignInConfig.VipLevel <= PlayerModel.Inst.VipLv &&
                                  !SignInModel.Instance.CanKeepOn;
                    m_Signed.gameObject.SetActive(signed);
                    m_ItemPref.SetItemGray(signed);
                }
                else
                {
                    // Every cell other than today's simply mirrors its Signed state.
                    m_Signed.gameObject.SetActive(currentSignInData.Signed);
                    m_ItemPref.SetItemGray(currentSignInData.Signed);
                }
            }
            else
            {
                m_Signed.gameObject.SetActive(currentSignInData.Signed);
                m_ItemPref.SetItemGray(currentSignInData.Signed);
            }
        }

        /// <summary>
        /// The world position lets the window anchor an item info panel at this cell.
        /// </summary>
        void click(GameObject go)
        {
            if (m_callBack != null)
            {
                m_callBack(currentSignInData, transform.position);
            }
        }

        SignInData currentSignInData;
        ItemPref m_ItemPref;
        /// <summary>
        /// Set by InitView. When it is null, clicks do nothing.
        /// </summary>
        CallBack<SignInData, Vector3> m_callBack;
    }
}
