/*
 * Declares plain data holders for a popup request, a floating tip request and the rows they carry.
 * None has behaviour beyond field initialisers and the two FloatAttrInfo constructors, so every
 * value is set by whoever creates the object.
 */
using System.Collections.Generic;
using UnityEngine;
using BattleSystem;

namespace GameLib
{
    public class PopViewInfo
    {
        public PopView_Type m_Type;//是否要求队列显示
        public POP_TYPE m_PopType;//显示界面的类型
        public string m_strTitle;//标题<如果文本信息打开该界面有值则会显示界面，反之则不显示>
        public string m_strContent;//显示的文本<如果文本信息打开该界面有值则会显示界面，反之则不显示>
        /// <summary>
        /// Starts as an empty string, unlike the other text fields, which stay null until assigned.
        /// </summary>
        public string m_strItemName = "";
        public string m_strBottomTip;//底部提示 特殊使用，为null则表示隐藏该提示
        public bool m_bShowExitBtn = true;//是否显示窗口的关闭按钮 为false时则需要手动关闭界面
        public string m_strSureText;
        public string m_strCancelText;
        public HonorCore.Misc.CallBack<object[]> m_okHandler;//点击确定的指针 包含参数传递
        public object[] m_opArgs;//确定按钮接受弹出界面打开的时候传递过来的参数
        public HonorCore.Misc.CallBack<object[]> m_cancelHandler;//点击取消的指针跟上面一样 包含参数传递
        public object[] m_cancelArgs;//提示界面点击取消接受参数
        public long m_nEndTime;        //<自动拿物品时需要执行的时间 标准UTC时间 Hour.minute.second>
        public object m_ItemData;     //领取物品的数据 类型包含三种：1：ItemData（单个物品数据）2：List<ItemData>（物品组数据）3：null（传空则显示item列表界面所有物品）
        public int m_nItemNum;      //item显示界面需要显示时的数量
        public ResType m_nCostType;
        public long m_nCostNum;
        public int m_nInitNum;      //数量调整界面的初始值
        public int m_nMaxNum;       //数量调整界面的最大值
        /// <summary>
        /// Has no initialiser, so it is null unless the creator assigns a list.
        /// </summary>
        public List<NeedItem> NeedItemList;
        public bool m_bShowNumAdjust;//是否显示数量调整界面(默认false),为true时InitNum和MaxNum为null则MaxNum和InitNum默认为1
        public BuyPopType m_BuyType;
        public HonorCore.Misc.CallBack<int, object[]> m_buyHandler; //数量调整界面变化时传递的调整值
        public string m_strSureBtnTip;//弹出购买界面，点击购买时弹出的确认界面中的确定按钮提示
    }

    /// <summary>
    /// Pairs an sid with a required count; both default to zero.
    /// </summary>
    public class NeedItem
    {
        public long sid;
        public int NeedCount;
    }

    public class FloatInfo
    {
        public FloatTipType m_Type;
        /// <summary>
        /// Created empty, so callers can add lines without a null check.
        /// </summary>
        public List<string> m_strContents = new List<string>();
        /// <summary>
        /// Unlike the other two lists, this stays null until assigned.
        /// </summary>
        public List<ItemData> m_ItemList;
        public List<FloatAttrInfo> m_AttrList = new List<FloatAttrInfo>();
        public Vector3 m_nOffset;//偏移位置
        public float m_nDelay;//显示时间
        public float m_nPlayDelay;//动画延时
        public bool m_bAloneShow;//是否跟随主轨同屏显示
        public bool m_bLockScreen;//是否锁屏
    }

    public class FloatAttrInfo
    {
        public string icon;
        public string attrName;
        public string attrNum;

        public FloatAttrInfo(string _icon, string _attrName, string _attrNum)
        {
            icon = _icon;
            attrName = _attrName;
            attrNum = _attrNum;
        }

		/// <summary>
		/// Sets only attrName, so icon and attrNum stay null for rows built from plain text.
		/// </summary>
		public FloatAttrInfo(string content)
		{
			attrName = content;
		}
    }
}
