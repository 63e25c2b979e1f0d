/*
 * A single swatch in the sociaty color picker. Init sets its color, whether its selection frame
 * shows, and a callback. A click first passes the swatch color to the callback and then shows the
 * frame. Because of that order, a callback that clears every frame, as the color window's callback
 * does, still leaves the clicked swatch selected.
 */
using UnityEngine;
using HonorFore.App;
using HonorFore;
using HonorCore.Misc;
using UnityEngine.UI;

namespace GameLib
{
    class ModifSociatyColorItem : MonoSwitch
    {
        Transform mTran;
        CallBack<Color> m_Callback;

        AorButton m_Btn;
        Image m_ColorImage;
        Transform m_SelectBg;

        public override void OnAwake()
        {
            base.OnAwake();
            mTran = transform;
            m_Btn = UIUtils.GetChild<AorButton>(mTran,"btn");
            m_ColorImage = UIUtils.GetChild<Image>(mTran, "Image");
            m_SelectBg = mTran.Find("SelectBg");
        }

        void Start()
        {
            InitBtnEvent();
        }

        void InitBtnEvent()
        {
            UIUtils.JustAddOneButtonEvent(m_Btn,BtnOnClick);
        }

        void BtnOnClick()
        {
            if(m_Callback != null)
            {
                m_Callback(m_ColorImage.color);
            }
            m_SelectBg.gameObject.SetActive(true);
        }

        public void Init(Color _color, bool _isSelect,CallBack<Color> _callBack)
        {
            m_Callback = _callBack;
            m_ColorImage.color = _color;
            m_SelectBg.gameObject.SetActive(_isSelect);
        }

        public void CloseSelectBg()
        {
            m_SelectBg.gameObject.SetActive(false);
        }
    }
}
