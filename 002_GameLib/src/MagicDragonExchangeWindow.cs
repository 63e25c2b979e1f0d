/*
 * Lets the player exchange one item for another at a fixed rate. The start arguments supply a
 * two-entry CostInfo array (source at 0, target at 1), the rate as a float and a callback. A
 * slider plus add, subtract and max buttons picks how many target items to get, up to what the
 * source count can pay for, and both amount labels are recomputed from the slider value.
 * Confirming sends the source id, the amount and the target id to the server; on success the
 * window shows a tip, runs the caller's callback and closes.
 */
using HonorFore.GUI.AorUI.layout;
using HonorFore.Asset;
using UnityEngine;
using UnityEngine.UI;
using HonorCore.Misc;
using HonorCore.Net;
using HonorFore.App;

namespace GameLib
{
    public class MagicDragonExchangeWindow : AorWindowBase
    {
        #region Data
        /// <summary>
        /// 界面标题
        /// </summary>
        AorText m_Title;
        /// <summary>
        /// 左边道具容器
        /// </summary>
        Transform m_LeftPoint;
        /// <summary>
        /// 右边道具容器
        /// </summary>
        Transform m_RightPoint;
        /// <summary>
        /// 左边道具数量
        /// </summary>
        AorText m_LeftText;
        /// <summary>
        /// 右边道具数量
        /// </summary>
        AorText m_RightText;
        /// <summary>
        /// 滑动条
        /// </summary>
        Slider m_Slider;
        /// <summary>
        /// 加号按钮
        /// </summary>
        AorButton m_AddBtn;
        /// <summary>
        /// 减号按钮
        /// </summary>
        AorButton m_SubBtn;
        /// <summary>
        /// 最大按钮
        /// </summary>
        AorButton m_MaxBtn;
        /// <summary>
        /// 兑换道具描述
        /// </summary>
        AorText m_Describe;
        /// <summary>
        /// 确认兑换按钮
        /// </summary>
        AorButton m_ExchangeBtn;
        /// <summary>
        /// 关闭按钮
        /// </summary>
        AorButton m_CloseBtn;
        /// <summary>
        /// 数据
        /// </summary>
        CostInfo[] m_Data;
        /// <summary>
        /// 兑换回调
        /// </summary>
        CallBack m_ExchangeCall;
        /// <summary>
        /// Loaded from the BagItem prefab and null until the load callback has set them.
        /// </summary>
        ItemPref m_LeftItem;
        ItemPref m_RightItem;
        /// <summary>
        /// Source items spent per target item, taken from the start arguments.
        /// </summary>
        float rate;
        #endregion

        #region OverFlow
        public override void OnAwake()
        {
            base.OnAwake();
            m_Title = transform.Find("Confirm/title/Lbl_Title").GetComponent<AorText>();
            m_LeftPoint = transform.Find("Confirm/itemPoint/leftPoint");
            m_RightPoint = transform.Find("Confirm/itemPoint/rightPoint");
            m_LeftText = transform.Find("Confirm/itemPoint/leftPoint/num").GetComponent<AorText>();
            m_RightText = transform.Find("Confirm/itemPoint/rightPoint/num").GetComponent<AorText>();
            m_Slider = transform.Find("Confirm/Buy_Sld/Slider").GetComponent<Slider>();
            m_AddBtn = transform.Find("Confirm/Buy_Sld/Btn_Add").GetComponent<AorButton>();
            m_SubBtn = transform.Find("Confirm/Buy_Sld/Btn_Sub").GetComponent<AorButton>();
            m_MaxBtn = transform.Find("Confirm/Buy_Sld/Btn_Max").GetComponent<AorButton>();
            m_Describe = transform.Find("Confirm/Lbl_Tip").GetComponent<AorText>();
            m_ExchangeBtn = transform.Find("Confirm/Btn_Sure").GetComponent<AorButton>();
            m_CloseBtn = transform.Find("Confirm/btn_close").GetComponent<AorButton>();
            m_CloseBtn.onClick.AddListener(CloseClickEvent);
            m_Slider.onValueChanged.AddListener(OnSliderChange);
            m_AddBtn.onClick.AddListener(OnAddBtnClick);
            m_SubBtn.onClick.AddListener(OnSubBtnClick);
            m_MaxBtn.onClick.AddListener(OnMaxBtnClick);
            m_ExchangeBtn.onClick.AddListener(SureExchangeClickEvent);
        }
        protected override void OnStart()
        {
            base.OnStart();
            RefreshUI();
        }
        #endregion

        #region Method
        /// <summary>
        /// 刷新界面
        /// </summary>
        private void RefreshUI()
        {
            // Expects three start arguments; index 1 must be a boxed float, or the unboxing cast
            // below throws.
            object[] date = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.MagicDragonExchangeWindow);
            m_Data = date[0] as CostInfo[];
            rate = (float)date[1];
            m_ExchangeCall = date[2] as CallBack;
            m_Title.text = Lang.get("MagicDragon_Tab_19");
            InitItem();
            m_Slider.minValue = 0;
            // The maximum is the truncated quotient of source count and rate; for example, a count
            // of 100 at rate 3 gives 33.
            m_Slider.maxValue = (int)(m_Data[0].ItemInfo.count / rate);
            // The slider resets to zero on each refresh, so the window opens with nothing
            // selected.
            m_Slider.value = 0;
            RefreshNum();
            m_Describe.text = Lang.get("MagicDragon_Tab_20", m_Data[1].ItemInfo.name, m_Data[1].NeedCount);
        }
        /// <summary>
        /// 刷新道具数量
        /// </summary>
        void RefreshNum()
        {
            // The left label is the source count minus the truncated cost. At count 100, rate 3
            // and value 10 it shows 70; at rate 1.5 and value 3 the cost 4.5 truncates to 4, so it
            // shows 96.
            m_LeftText.text = (m_Data[0].ItemInfo.count - (int)(m_Slider.value * rate)).ToString();
            m_RightText.text = m_Slider.value.ToString();
        }
        private void OnSliderChange(float value)
        {
            RefreshNum();
        }
        /// <summary>
        /// 加按钮点击
        /// </summary>
        private void OnAddBtnClick()
        {
            // Steps by one and stops at the maximum.
            if (m_Slider.value >= m_Slider.maxValue)
            {
                return;
            }
            m_Slider.value++;
            RefreshNum();
        }
        /// <summary>
        /// 减按钮点击
        /// </summary>
        private void OnSubBtnClick()
        {
            // Steps down by one and stops at the minimum of zero.
            if (m_Slider.value <= m_Slider.minValue)
            {
                return;
            }
            m_Slider.value--;
            RefreshNum();
        }
        /// <summary>
        /// 最大按钮点击
        /// </summary>
        private void OnMaxBtnClick()
        {
            // Jumps straight to the largest affordable amount.
            if (m_Slider.value >= m_Slider.maxValue)
            {
                return;
            }
            m_Slider.value = m_Slider.maxValue;
            RefreshNum();
        }
        /// <summary>
        /// 初始化道具
        /// </summary>
        private void InitItem()
        {
            InitLeftItem();
            InitRightItem();
        }
        /// <summary>
        /// 初始化左边道具
        /// </summary>
        private void InitLeftItem()
        {
            if (m_LeftItem == null)
            {
                ResourceTool.CreatObj("CommRes/Common/Items/BagItem", (GameObject obj) =>
                {
                    // gameObject is null when the window was destroyed before the load finished;
                    // the loaded object is then destroyed and the field stays null.
                    if (null == gameObject || null == obj)
                    {
                        if (null != obj)
                        {
                            Destroy(obj);
                        }
                        return;
                    }
	                if (m_LeftItem != null)
	                {
                        Destroy(m_LeftItem);
	                }
                    obj.transform.SetParent(m_LeftPoint, false);
                    obj.transform.localPosition = Vector3.zero;
                    (obj.transform as RectTransform).sizeDelta = new Vector2(90, 90);
                    m_LeftItem = obj.GetComponent<ItemPref>();
                    // The left item shows the source entry at index 0, and the right item shows
                    // the target entry at index 1.
                    m_LeftItem.SetData(m_Data[0].ItemInfo.baseData, false);
                });
            }
            else
            {
                m_LeftItem.SetData(m_Data[0].ItemInfo.baseData, false);
            }
        }
        /// <summary>
        /// 初始化右边道具
        /// </summary>
        private void InitRightItem()
        {
            if (m_RightItem == null)
            {
                ResourceTool.CreatObj("CommRes/Common/Items/BagItem", (GameObject obj) =>
                {
                    if (null == gameObject || null == obj)
                    {
                        if (null != obj)
                        {
                            Destroy(obj);
                        }
                        return;
                    }
                    if (m_RightItem != null)
                    {
                        Destroy(m_RightItem);
                    }
                    obj.transform.SetParent(m_RightPoint, false);
                    obj.transform.localPosition = Vector3.zero;
                    (obj.transform as RectTransform).sizeDelta = new Vector2(90, 90);
                    m_RightItem = obj.GetComponent<ItemPref>();
                    m_RightItem.SetData(m_Data[1].ItemInfo.baseData, false);
                });
            }
            else
            {
                m_RightItem.SetData(m_Data[1].ItemInfo.baseData, false);
            }
        }
        /// <summary>
        /// 发起兑换请求
        /// </summary>
        private void SureExchangeClickEvent()
        {
            // A zero amount shows a tip and sends no request.
            if ((int)m_Slider.value <= 0)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("MagicDragon_Tab_53"), 0.5f);
                return;
            }
            // The amount sent is the slider value truncated to an int.
            GameNetBase.getNet<MagicDragonNet>().SendChange(m_Data[0].ItemInfo.sid, (int)m_Slider.value, m_Data[1].ItemInfo.sid, SendMessageCallBack);
        }
        /// <summary>
        /// 兑换成功回调
        /// </summary>
        private void SendMessageCallBack()
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("MagicDragon_Tab_46"), 0.5f);
            // The caller's callback is optional; a null callback is skipped.
            m_ExchangeCall?.Invoke();
            // The window closes only after the caller's callback has run.
            CloseClickEvent();
        }
        /// <summary>
        /// 关闭界面
        /// </summary>
        private void CloseClickEvent()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.MagicDragonExchangeWindow);
        }
        #endregion
    }
}
