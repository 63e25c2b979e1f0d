/*
 * Runs a window where one of four resource types is picked on a side tag bar and a worship is
 * performed for it, showing free, cost and remaining-count info read from WorshipModel. Tag index
 * i maps to ShowList[i], to the i-th SpecWorship vessel and to the i-th red point, so these lists
 * must keep the same order. A successful worship returns a multiplier and award data. The window
 * stores the data, plays the vessel effect and raises a mask. The award window then opens after a
 * timer or on a mask click, and the stored data is passed to PlayerModel.ParseAward once.
 */
using HonorCore.Time;
using System; 
using System.Collections.Generic;
using HonorCore.Net;
using HonorCore.Net.Erl;
using HonorCore.Misc;
using UnityEngine;
using UnityEngine.UI; 
using DG.Tweening;
using HonorFore.App;
using HonorFore.Asset;
using HonorFore.GUI.AorUI.layout;

namespace GameLib
{
    public class WorshipWindow : AorWindowBase
    {
		#region	界面组件变量
		private PageTagManager pageMan;
        private AorText childTitle;
        private AorButton m_btnWorship;
        private Text text_times;
        private Text text_free;
        private Text text_cost;
        /// <summary>
        /// One entry per vessel child Info/Vessel/0 to 3, built in OnStart in tag order.
        /// </summary>
        private List<SpecWorship> m_kWorshipList = new List<SpecWorship>();
        private AorButton m_btnMask;
        /// <summary>
        /// Cost text color used when enough of the Rmb resource is held; red is used otherwise.
        /// </summary>
        public static Color color = new Color(0.654902f, 0.6745098f, 0.8f);
        private Text mDesc1;
        private Text mDesc2;
        private List<RedPointPref> m_kRedPoints = new List<RedPointPref>();
        /// <summary>
        /// Award data from the last successful worship. SpecWorship.PlayerEffect reads it, and it
        /// is kept until AddAwardToBag consumes it and nulls it.
        /// </summary>
        private ErlArray m_nAwardData;
        private Transform resTittleRoot;
        /// <summary>
        /// This order sets the tag order, the vessel order and the red point order.
        /// </summary>
        private List<WorshipResType> ShowList = new List<WorshipResType>()
            {
                WorshipResType.Forage,WorshipResType.Wood,WorshipResType.Mineral,WorshipResType.Iron
            };
        public Transform mEffectRoot;
        private GameObject mNomarlEffectObj;
        public GameObject mGetEffectObj;

		#endregion

        #region	界面响应函数
		public override void OnAwake()
		{
            base.OnAwake();
            var button = UIUtils.GetChild<AorButton>(gameObject, "Background/closeBtn/close");
            resTittleRoot = UIUtils.GetChild(transform, "Title/ResTitle");
            button.onClick.AddListener( ()=>
            {
                ShowWindowManager.Instance.CloseUI(Def.eWindowType.WorshipWindow);
            });

            mEffectRoot = transform.Find("Background/Img_Bg/Effect");

            Transform info = transform.Find("Info");
            childTitle = info.Find("TitleBG").GetComponent<AorText>();
            m_btnWorship = info.Find("Btn_Worship").GetComponent<AorButton>();
            m_btnWorship.onClick.AddListener(OnBtnWorshipClick);

            pageMan = this.transform.Find("LeftPageTagPref").GetComponent<PageTagManager>();
            text_times = info.Find("Times").GetComponent<Text>();
            text_free = m_btnWorship.transform.Find("Free").GetComponent<Text>();
            text_cost = m_btnWorship.transform.Find("Cost").GetComponent<Text>();
            mDesc1 = transform.Find("Desc2/Desc1").GetComponent<Text>();
            mDesc2 = transform.Find("Desc2").GetComponent<Text>();
            m_btnMask = UIUtils.GetChild<AorButton>(gameObject, "EffectMask");
            m_btnMask.onClick.AddListener(OnBtnMaskClick);
            // Any resource update redraws the info panel; OnDestroy removes this handler.
            AppMain.Instance.GlobalEvent.AddEvent(eName.OnResUpdate, OnReceiveRefreshView); 
		}

		protected override void OnStart()
		{
			base.OnStart();
            ResourceTool.CreatObj("Effect/uiEffect/UI_qidao_effect/ui_qidaoputong_effect", (obj) => {
                mNomarlEffectObj = obj;
                obj.transform.SetParent(mEffectRoot, false);
            }, ELoadType.Default);
            for (int i = 0; i < 4; i++)
            {
                GameObject item = UIUtils.GetChild(gameObject, string.Format("Info/Vessel/{0}", i));
                SpecWorship worship = new SpecWorship(item, this);
                m_kWorshipList.Add(worship);
            }

            // Fetches info now and again after the seconds given by
            // TimeUtils.GetSecondsToSpecDay(0, 0, 1); OnDestroy removes this timer.
            ReqWorshipInfo();
            int second = TimeUtils.GetSecondsToSpecDay(0, 0, 1);
            TimerManager.AddTimer(second, ReqWorshipInfo);

            List<string> nameList = WorshipModel.Instance.WorshipTypeListToNameList(ShowList);
            List<string> iconList = WorshipModel.Instance.WorshipTypeListToIconList(ShowList);
            int index = ShowList.IndexOf(WorshipModel.Instance.CurOpType);
            this.pageMan.needInitCallBack = true;
            this.pageMan.InitData(nameList, iconList, iconList, OnTagChange, null, new Vector2(0, -110f), 0, false, "Atlas/Common/RGB/Common_RGB");
            List<GameObject> tagList = pageMan.GetTagObjects();
            // Red points are matched to tags by position, so tagList[i] tracks the free count of
            // ShowList[i].
            for (int i = 0; i < tagList.Count; i++)
            {
                RedPointPref pref = UIUtils.GetChild<RedPointPref>(tagList[i], "RedPointPref");
                m_kRedPoints.Add(pref);
                m_kRedPoints[i].InitWorshipFreeTimeByType(ShowList[i]);
            }
            // Clears the global button-disable flag and re-enables main scene clicks.
            AorButton.IsDisableAllBtn = false;
            MainSceneView.IsMainSceneCanClick = true;
            InitResTittle();
        }
        void InitResTittle()
        {
            // Resource types shown in the title widget, in display order.
            var resList = new List<object>()
            {
                ResType.Res_Rmb,ResType.Res_Money,ResType.Res_Forage,ResType.Res_Wood,ResType.Res_Mineral,ResType.Res_Iron
            };
            ResourceTool.CreatObj("CommRes/Common/ResTittleWidget",
            view =>
            {
                view.transform.SetParent(resTittleRoot, false);
                RestittleWidget tittle = view.GetComponent<RestittleWidget>();
                tittle.InitResTittle(resList);
            }, ELoadType.Default);
        }
        void OnReceiveRefreshView(params object[] objs)
        {
            UpdateWorshipInfo();
        }
		protected override void OnDestroy()
		{
			base.OnDestroy();
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.OnResUpdate, OnReceiveRefreshView); 
            WorshipModel.Instance.CurOpType = WorshipResType.Forage;
            TimerManager.RemoveTimer(ReqWorshipInfo);
            for (int i = 0; i < m_kWorshipList.Count; i++)
            {
                m_kWorshipList[i].ClearEffect();
            }
            // An award that was never handed over, for example when the window closes during the
            // effect, is passed to ParseAward here.
            AddAwardToBag();   
        }

        void OnTagChange(int index, GameObject newobj, GameObject oldobj)
        {
            // The type is stored in the model first because UpdateWorshipInfo reads CurOpType.
            // After that, only the vessel at the same index stays visible.
            WorshipModel.Instance.CurOpType = ShowList[index];
            for (int i = 0; i < m_kWorshipList.Count; i ++ )
            {
                if (index == i)
                {
                    m_kWorshipList[i].Show(ShowList[i]);
                }
                else
                {
                    m_kWorshipList[i].Hide();
                }
            }
            UpdateWorshipInfo();
        }

        void ReqWorshipInfo()
        {
            // The panel is redrawn in the response callback, once the model has the returned info.
            GameNetBase.getNet<WorshipNet>().SendWorshipGetInfo(() =>
            {
                UpdateWorshipInfo();
            });
        }

        void UpdateWorshipInfo()
        {
            WorshipResType curType = WorshipModel.Instance.CurOpType;
            childTitle.text = WorshipModel.Instance.ConvertWorshipTypeToNameString(curType);
            int free = WorshipModel.Instance.GetFreeTime(curType);
            int remainTime = WorshipModel.Instance.GetRemainTime(curType);
            int maxTimes = WorshipModel.Instance.GetMaxTime();
            // The free label shows while a free try is left, and the cost label shows when only
            // paid tries remain. With remainTime 0, both are hidden.
            text_free.gameObject.SetActive(free > 0 && remainTime > 0);
            text_cost.gameObject.SetActive(free <= 0 && remainTime > 0);
            text_times.text = string.Format("{0}{1}/{2}", Lang.get("Common_TodayRemainTime"), remainTime, maxTimes);
            int[] percent;
            mDesc1.text = Lang.get("Worship_Desc1", ColorTools.HandlerTextAddColor(ColorTools.Color_NewGreen,
                WorshipModel.Instance.GetCurrentWorshipBaseMountByType(curType, out percent).ToString()));
            // percent is filled by the base amount call above. When it is null the second
            // description is blank; otherwise percent[0] and a colored percent[1] fill the text.
            mDesc2.text = null == percent ? "" : Lang.get("Worship_Desc2", new object[] { percent[0], ColorTools.HandlerTextAddColor(ColorTools.Color_NewGreen, percent[1].ToString()) });
            if (free <= 0)
            {
                long costMount = WorshipModel.Instance.GetWorshipCost(curType);
                long mount = PlayerModel.Inst.GetCoinCount(ResType.Res_Rmb);
                // For example, a cost of 50 with 40 Rmb held is shown in red.
                text_cost.text = ColorTools.HandlerTextAddColor(mount >= costMount ? color : ColorTools.red, costMount.ToString());
            }
        }

        void ReceiveWorshipSucceed(int mul, ErlArray datas)
        {
            int index = ShowList.IndexOf(WorshipModel.Instance.CurOpType);
            // Must be set before PlayerEffect, which copies m_nAwardData into the vessel.
            m_nAwardData = datas;
            m_kWorshipList[index].PlayerEffect(mul);
            UpdateWorshipInfo();
            // The mask covers the window during the effect. Its click handler disables the button,
            // so the award can be forced only once per worship.
            m_btnMask.gameObject.SetActive(true);
            if (null != mNomarlEffectObj)
            {
                mNomarlEffectObj.SetActive(false);
            }
            m_btnMask.enabled = true;
        }

        void HideEffectMask()
        {
            m_btnMask.gameObject.SetActive(false);
            if(null != mNomarlEffectObj)
            {
                mNomarlEffectObj.SetActive(true);
            }
        }

        void AddAwardToBag()
        {
            if (null != m_nAwardData)
            {
                // Nulling the data after parsing means the calls from ShowGetAward and OnDestroy
                // hand over one award no more than once.
                PlayerModel.Inst.ParseAward(m_nAwardData, 2);
                m_nAwardData = null;
            }
        }

        void OnBtnMaskClick()
        {
            int index = ShowList.IndexOf(WorshipModel.Instance.CurOpType);
            m_kWorshipList[index].ShowAwardFinally();
            // Disabling the button blocks repeat clicks until the next success turns it back on in
            // ReceiveWorshipSucceed.
            m_btnMask.enabled = false;
        }
        void OnBtnWorshipClick()
        {
            // Sends for the selected type; the callback receives the multiplier and the award
            // array.
            WorshipModel.Instance.SendWorshipExecuse(WorshipModel.Instance.CurOpType, (mul, awards) =>
            {
                ReceiveWorshipSucceed(mul, awards);
            });
        }

        public string GetTypeTitleIconName(WorshipResType type)
        {
            string iconName = "title_";
            switch (type )
            {
                case WorshipResType.Forage:
                    iconName += "3";
                    break;
                case WorshipResType.Wood:
                    iconName += "2";
                    break;
                case WorshipResType.Mineral:
                    iconName += "4";
                    break;
                case WorshipResType.Iron:
                    iconName += "1";
                    break;
            }
            return iconName;
        }

        #endregion

        #region  特效
        /// <summary>
        /// Wraps one vessel item. It toggles the item's images and runs the award effect under the
        /// window's shared effect root, reading the window's pending award data.
        /// </summary>
        class SpecWorship
        {
            private GameObject m_objItem;
            private WorshipWindow m_parent;
            private Transform m_objEffectRoot;
            private const string mMulEffectPath = "Effect/uiEffect/UI_qidao_effect/ui_qidaohuode_effect";
            private string m_strPlayerEffect_1;
            private string m_strPlayerEffect_2;
            private List<AwardData> m_nAwardList = new List<AwardData>();
            private ErlArray m_nAwardData;
            private AorRawImage m_imgBg_1;
            private AorRawImage m_imgBg_2;
            private WorshipResType m_type;
            private GameObject mEffectObj;
            public SpecWorship(GameObject obj, WorshipWindow parent)
            {
                m_objItem = obj;
                m_parent = parent;
                m_objEffectRoot = parent.mEffectRoot;
                m_imgBg_1 = UIUtils.GetChild<AorRawImage>(m_objItem, "Bg");
                m_imgBg_2 = UIUtils.GetChild<AorRawImage>(m_objItem, "Harvest");
            }

            public void Show(WorshipResType worshipResType)
            {
                m_objItem.SetActive(true);
                m_imgBg_1.gameObject.SetActive(true);
                m_imgBg_2.gameObject.SetActive(false);
            }

            /// <summary>
            /// Clears any earlier effect and award list and copies the parent's award data. It then
            /// parses that data with 1 into the list to show, loads the award effect under the
            /// shared root and schedules ShowGetAward after 2.5. If the effect fails to load,
            /// nothing is scheduled, and the award waits for a mask click or for the window to
            /// close.
            /// </summary>
            public void PlayerEffect(int mul)
            {
                ClearEffect();
                m_nAwardData = m_parent.m_nAwardData;
                CallBack call = new CallBack(() =>
                {
                    m_nAwardList = PlayerModel.Inst.ParseAward(m_nAwardData, 1);
                    ResourceTool.CreatObj(mMulEffectPath, (obj) =>
                    {
                        if (null == obj)
                        {
                            return;
                        }
                        if (null == this)
                        {
                            GameObject.Destroy(obj);
                            return;
                        }
                        mEffectObj = obj;
                        obj.transform.SetParent(m_objEffectRoot);
                        obj.transform.localPosition = Vector3.zero;
                        obj.transform.localScale = Vector3.one;
                        HonorCore.Log.Error("准备倒计时");
                        TimerManager.AddTimer(2.5f, ShowGetAward);
                    }, ELoadType.Sync);
                });
                call.Invoke();
            }

            public void ShowAwardFinally()
            {
                // The timers are removed first so the scheduled ShowGetAward cannot run again
                // after this direct call.
                TimerManager.RemoveTimer(ShowGetAward);
                TimerManager.RemoveTimer(ClearEffect);
                if (null != mEffectObj)
                {
                    GameObject.Destroy(mEffectObj);
                }
                m_imgBg_2.gameObject.SetActive(false);
                ShowGetAward();
            }

            void ShowGetAward()
            {
                // Runs only when PlayerEffect has parsed awards. ClearEffect empties the list, so
                // a timer firing after a clear does nothing.
                if (m_nAwardList.Count > 0)
                {
                    GetAwardManager.Instance.ShowGetAwardWindow(m_nAwardList, AwardCloseType.AutoClose);
                    m_parent.AddAwardToBag();
                    m_parent.HideEffectMask();
                }
            }

            public void ClearEffect()
            {
                // Also hides the mask and restores the normal effect through the parent, which
                // resets the shared visuals before a new effect or on window destroy.
                m_nAwardList.Clear();
                m_parent.HideEffectMask();
                if(null != mEffectObj)
                {
                    GameObject.Destroy(mEffectObj);
                }
                m_imgBg_2.gameObject.SetActive(false);
            }

            public void Hide()
            {
                m_objItem.SetActive(false);
            }
        }
        #endregion
    }
} 
