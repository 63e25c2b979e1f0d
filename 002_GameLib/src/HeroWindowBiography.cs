/*
 * Child panel of the hero window that shows a hero's biography title and text. ShowRole sets both
 * texts and moves the description's parent back to its origin, while ShowWgt and HideWgt toggle
 * the panel's root object.
 */
using UnityEngine;
using UnityEngine.UI;
using  GameLib;
using HonorCore.Config;
using HonorFore.Asset;
using HonorCore.Misc;
using HonorCore.Net;
using HonorFore.App;

namespace GameLib
{
    public class HeroWindowBiography : HeroChildPanel
    {

        private GameObject m_objWgt;
        /// <summary>
        /// Owning hero window. It is optional and defaults to null.
        /// </summary>
        private HeroWindow m_parent;

        private AorText mDes;
        private AorText mTittle;


        public HeroWindowBiography(GameObject obj, HeroWindow parent = null)
        {
            m_objWgt = obj;
            m_parent = parent;
            mTittle = UIUtils.GetChild<AorText>(obj.transform, "RightPanel/Title/Writing", true);
            mDes = UIUtils.GetChild<AorText>(obj.transform, "RightPanel/VerticalPanel/Content/Descr", true);
        }


        public void ShowRole(string des, string name)
        {
            mDes.text = des;
            mTittle.text = name;
            // Resets the description's parent, the scrolled content, to local zero so a new
            // biography starts at the origin.
            mDes.transform.parent.localPosition = Vector3.zero;

        }

        /// <summary>
        /// Shows the widget.
        /// </summary>
        public override void ShowWgt() { m_objWgt.SetActive(true); }

        /// <summary>
        /// Hides the widget.
        /// </summary>
        public override void HideWgt() {  m_objWgt.SetActive(false);}
    }
}
