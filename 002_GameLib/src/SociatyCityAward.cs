/*
 * Shows one reward entry, an icon with an amount. Owners call Init after OnAwake has found the
 * child components, and the icon is grayed when the reward cannot be claimed.
 */
using HonorCore.Config;
using HonorFore.App;
using UnityEngine;
using UnityEngine.UI;
using HonorCore.Misc;
using HonorCore.Net;
using HonorCore.Enent;

namespace GameLib
{
    public class SociatyCityAward : MonoSwitch
    {
        private AorRawImage m_Icon;
        private AorText m_Num;

        public override void OnAwake()
        {
            base.OnAwake();
            m_Icon = transform.Find("icon").GetComponent<AorRawImage>();
            m_Num = transform.Find("value").GetComponent<AorText>();
        }

        /// <summary>
        /// The gray state is the inverse of isCanAward, so claimable rewards show in full colour.
        /// </summary>
        public void Init(string icon, int num, bool isCanAward)
        {
            m_Icon.LoadImage(icon);
            m_Icon.SetGray(!isCanAward);
            m_Num.text = num.ToString();
        }
    }
}
