/*
 * Displays the player's official rank and feat progress. It copies every OfficialConfig once,
 * finds the entry whose id matches the player's official level, and keeps that entry and the list
 * entry after it as the current and next configs. InitInfo fills the feat count, salary items,
 * icon, rank, progress slider, attribute list and promotion-award button from those two configs.
 * Resource and official-level events repeat the lookup and then InitInfo, while the button
 * handlers send salary requests or open other windows. The lookup must run before InitInfo,
 * because InitInfo reads mCurConfig directly.
 */
using HonorCore.Net;
using HonorFore.App;
using HonorFore.Asset;
using HonorFore.GUI.AorUI.layout;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

namespace GameLib
{
    /// <summary>
    /// 骑士功勋窗口
    /// </summary>
    public class KnightGloryWindow : AorWindowBase
    {
        private Transform mContent;
        private AorButton mClose;

        private AorText mHonorPoint;        //功勋点
        private AorText mRankText;          //功勋等级
        private AorButton mRankBtn;         //排行榜按钮
        private AorButton mInfoBtn;         //官职按钮

        private Transform mGridRoot;
        private AorButton mGetBtn;          //领取俸禄

        //中间部分

        private AorRawImage mHonorIcon;     //勋章图标
        private AorText mPosTittle;         //职位名
        private Slider mSlider;             //进度条
        private AorText mSliderText;        //进度条数值
        private AorButton mAwardBtn;        //领取嘉奖按钮
        private AorText mAwardText;         //领取嘉奖的说明文字

        //右侧部分
        private AorButton mAttributeBtn;
        private Transform mAttItem;          //属性子物
        private Transform mAttRoot;          //显示属性根节点
        private AorButton mGotoBtn;          //前往按钮的父节点
        private RedPointPref mGotoPointPref;

        //数据
        private List<OfficialConfig> mAllOffical;
        /// <summary>
        /// These three fields are set together by RefreshSelfOffcialIndex. mNextConfig becomes null
        /// when the current entry is the last one in mAllOffical.
        /// </summary>
        private int mSelfOfficialIndex = 0;
        private OfficialConfig mCurConfig = null;
        private OfficialConfig mNextConfig = null;

        private Transform mHelpRoot;
        private AorButton mCloseHelp;

        private Transform mMax;
        /// <summary>
        /// Holds the award-button effect. It is created once, and after that PlayAwardEffect only
        /// shows or hides it.
        /// </summary>
        private GameObject mEffectObj;

        public override void OnAwake()
        {
            base.OnAwake();
            mContent = transform.Find("Content");
            mClose = UIUtils.GetChild<AorButton>(mContent, "Background/closeBtn/close", true);
            mHonorPoint = UIUtils.GetChild<AorText>(mContent, "LeftTop/honorPoint/value", true);
            mRankText = UIUtils.GetChild<AorText>(mContent, "LeftTop/myRank/value", true);
            mRankBtn = UIUtils.GetChild<AorButton>(mContent, "LeftTop/RankBtn", true);
            mInfoBtn = UIUtils.GetChild<AorButton>(mContent, "LeftDown/Button", true);

            mGridRoot = UIUtils.GetChild(mContent, "LeftDown/Grid", true);
            mGetBtn = UIUtils.GetChild<AorButton>(mContent, "LeftDown/GetBtn", true);

            mHonorIcon = UIUtils.GetChild<AorRawImage>(mContent, "Middle/Icon", true);
            mPosTittle = UIUtils.GetChild<AorText>(mContent, "Middle/PosTittle", true);
            mSlider = UIUtils.GetChild<Slider>(mContent, "Middle/Sld_Exp", true);
            mSliderText = UIUtils.GetChild<AorText>(mContent, "Middle/Sld_Exp/Exp", true);
            mAwardBtn = UIUtils.GetChild<AorButton>(mContent, "Middle/AwardBtn", true);
            mAwardText = UIUtils.GetChild<AorText>(mContent, "Middle/AwardBtn/Text", true);

            mAttributeBtn = UIUtils.GetChild<AorButton>(mContent, "Right/AttributeBtn", true);
            mAttItem = UIUtils.GetChild(mContent, "Prefab/Item", true);
            mAttRoot = UIUtils.GetChild(mContent, "Right/Grid", true);
            mGotoBtn = UIUtils.GetChild<AorButton>(mContent, "Right/GotoBtn", true);
            mGotoPointPref = UIUtils.GetChild<RedPointPref>(mContent, "Right/GotoBtn/RedPointPref", true);

            mHelpRoot = UIUtils.GetChild(mContent, "Help", true);
            mCloseHelp = UIUtils.GetChild<AorButton>(mContent, "Help/mask", true);

            // The list keeps the enumeration order of the dictionary's Values, and
            // RefreshSelfOffcialIndex treats the following list entry as the next rank.
            mAllOffical = new List<OfficialConfig>(OfficialModel.Instance.BaseDataDic.Values);
            mMax = UIUtils.GetChild(transform, "Middle/MAX", true);
            // Runs in OnAwake so that mCurConfig is set before OnStart calls InitInfo. If no entry
            // matches the player's level, mCurConfig stays null.
            RefreshSelfOffcialIndex();
        }

        protected override void OnStart()
        {
            base.OnStart();
            // Both handlers are removed in OnDestroy using the same delegates.
            AppMain.Instance.GlobalEvent.AddEvent(eName.OnResUpdate, ResUpdate);
            AppMain.Instance.GlobalEvent.AddEvent(eName.PlayerOfficial_Update, LvUpdate);

            mRankBtn.onClick.AddListener(RankBtnClick);
            mGetBtn.onClick.AddListener(GetAwardBtnClick);
            mInfoBtn.onClick.AddListener(OfficialClick);
            mAwardBtn.onClick.AddListener(GetUpAwardBtnClick);
            mClose.onClick.AddListener(CloseClick);
            mAttributeBtn.onClick.AddListener(TipsClick);
            mGotoBtn.onClick.AddListener(GotoBtnClick);
            mCloseHelp.onClick.AddListener(CloseTips);
            InitInfo();
            PlayIconEffect();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.OnResUpdate, ResUpdate);
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.PlayerOfficial_Update, LvUpdate);
        }

        void ResUpdate(params object[] args)
        {
            // args[0] must be a ResType. Only feat changes trigger a redraw, because the slider
            // and feat count depend on them.
            var resType = (ResType)args[0];
            if (resType == ResType.Res_Feats)
            {
                RefreshSelfOffcialIndex();
                InitInfo();
            }
        }

        void LvUpdate(params object[] args)
        {
            RefreshSelfOffcialIndex();
            InitInfo();
        }

        /// <summary>
        /// 播放icon特效
        /// </summary>
        private void PlayIconEffect()
        {
            // Called once from OnStart. The effect is attached under the icon so it follows the
            // icon's layout.
            ResourceTool.CreatObj("Effect/uiEffect/Qishi_rongyao/Qishi_rongyao_Effect", (obj) =>
            {
                obj.transform.SetParent(mHonorIcon.transform, false);
            });
        }

        private void PlayAwardEffect()
        {
            // The effect shows when GetSalaryMaxOffice differs from OfficialLv and OfficialLv is
            // above zero. GetUpAwardBtnClick uses the same condition to decide whether a claim
            // request is sent.
            if (PlayerModel.Inst.GetSalaryMaxOffice != PlayerModel.Inst.OfficialLv && PlayerModel.Inst.OfficialLv >0)
            {
                // mEffectObj stays null while a load is pending, so a second call can start
                // another load. The callback therefore destroys any effect already stored before
                // keeping the new one, which leaves a single effect attached.
                if (mEffectObj == null)
                {
                    ResourceTool.CreatObj("Effect/uiEffect/Qishi_rongyao/qishi_rongyao_Effect_02", (obj) =>
                    {
                        if (this == null)
                        {
                            GameObject.Destroy(obj);
                            return;
                        }
                        if (mEffectObj != null)
                        {
                            GameObject.Destroy(mEffectObj);
                        }
                        mEffectObj = obj;
                        obj.transform.SetParent(mAwardBtn.transform, false);
                    });
                }
                else
                {
                    mEffectObj.SetActive(true);
                }
            }
            else
            {
                if (mEffectObj != null)
                {
                    mEffectObj.SetActive(false);
                }
            }
        }

        /// <summary>
        /// 初始化显示
        /// </summary>
        void InitInfo()
        {
            var curFeatNum = PlayerModel.Inst.GetCoinCount(ResType.Res_Feats);
            mHonorPoint.text = curFeatNum.ToString();
            var conut = BagManager.Inst.GetItemListForConfig(mCurConfig.award);
            InitItem(conut, mGridRoot);

            mHonorIcon.LoadImage(mCurConfig.icon);
            mRankText.text = PlayerModel.Inst.GetOfficiaRank == 0 ? Lang.get("KnightGlory_Tips6") : PlayerModel.Inst.GetOfficiaRank.ToString();
            // At the last rank mNextConfig is null, so the bar is measured against the current
            // rank's needFeat.
            int needNum = mNextConfig != null ? mNextConfig.needFeat : mCurConfig.needFeat;
            mSliderText.text = curFeatNum + "/" + needNum;
            float curNum = 0;
            // Example: 450 feats with needNum 600 gives a slider value of 0.75. A feat count of
            // zero or below leaves the value at 0.
            if(curFeatNum > 0)
            {
                curNum = curFeatNum / (float)needNum;
            }
            
            mSlider.value = curNum;

            mPosTittle.text = mCurConfig.name;
            // The salary button is greyed once today's salary has been taken. It stays clickable,
            // and GetAwardBtnClick shows a message in that case.
            if (PlayerModel.Inst.IfGetSalary)
            {
                mGetBtn.SetGray(true);
            }
            else
            {
                mGetBtn.SetGray(false);
            }
            InitAttribute();

            // Case 1: the level differs from GetSalaryMaxOffice, so the current rank's award can
            // be claimed and the button is active with the current name. Case 2: otherwise, if a
            // next rank exists, the button is greyed and shows the next rank's name as a preview.
            // Case 3: at the top rank with the award taken, the button and slider are hidden.
            if (PlayerModel.Inst.GetSalaryMaxOffice != PlayerModel.Inst.OfficialLv)
            {
                mAwardText.text = mCurConfig.name;
                mAwardBtn.SetGray(false);
            }
            else if(mNextConfig !=null)
            {
                mAwardText.text = mNextConfig.name;
                mAwardBtn.SetGray(true);
            }
            else
            {
                mAwardBtn.gameObject.SetActive(false);
                mSlider.gameObject.SetActive(false);
            }

            PlayAwardEffect();

            mGotoPointPref.Init(RedPointType.KnightGloryTask ,- 1);
        }

        void InitItem(List<ItemData> resultItemDataS ,Transform root)
        {
            // Clearing first stops repeated InitInfo calls from stacking item icons.
            UIUtils.ClearChildren(root);
            for (var i = 0; i < resultItemDataS.Count; i++)
            {
                // C# for-loops share a single i, so this copy gives each asynchronous load
                // callback its own index instead of the loop's final value.
                int tempIndex = i;
                ItemPref.LoadPref((go) => {
                    ItemPref item = go.GetComponent<ItemPref>();
                    go.transform.localScale = Vector3.one * 0.9f;
                    item.SetData(resultItemDataS[tempIndex],true, false);
                    item.ShowName(false);
                }, root, ItemPref.ItemPrefType.prop);
            }
        }

        /// <summary>
        /// 初始化属性显示
        /// </summary>
        void InitAttribute()
        {
            UIUtils.ClearChildren(mAttRoot);

            for (var i = 0; i < mCurConfig.attr.Length; i++)
            {
                // Each attr entry is a string pair. Element 0 becomes the icon sprite suffix after
                // "icon_", and element 1 is formatted by GameUtils.GetValueDes for the text.
                string[] str = mCurConfig.attr[i];
                // Clones the hidden template under the grid, which was emptied above, so each
                // InitInfo call rebuilds the list.
                GameObject item = UIUtils.AddChild(mAttItem.gameObject, mAttRoot);
                AorImage icon = item.transform.Find("Icon").GetComponent<AorImage>();
                AorText text = item.transform.Find("Text").GetComponent<AorText>();
                text.text = GameUtils.GetValueDes(str[1]);

                icon.LoadImage("Atlas/Common/RGB/Common_RGB", "icon_" + str[0], (AorImage loadedIcon) => { loadedIcon.SetNativeSize(); });
            }
        }

        private void RefreshSelfOffcialIndex()
        {
            // Linear search by id. If nothing matches, mSelfOfficialIndex, mCurConfig and
            // mNextConfig keep their previous values.
            for (var i = 0; i < mAllOffical.Count; i++)
            {
                if (mAllOffical[i].id == PlayerModel.Inst.OfficialLv)
                {
                    mSelfOfficialIndex = i;
                    if (mSelfOfficialIndex + 1 < mAllOffical.Count)
                    {
                        mNextConfig = mAllOffical[mSelfOfficialIndex + 1];
                    }
                    else
                    {
                        mNextConfig = null;
                    }

                    mCurConfig = mAllOffical[i];
                    break;
                }
            }
        }

        /// <summary>
        /// 升官嘉奖按钮回调
        /// </summary>
        void GetUpAwardBtnClick()
        {
            GameAudioManager.Inst.PlayAudioByID(18);
            // When the award is claimable, the server request runs, and its callback redraws the
            // window and refreshes red-point state. Otherwise the click only previews the next
            // rank's firstAward items in CommonAwardCheckWindow.
            if (PlayerModel.Inst.GetSalaryMaxOffice != PlayerModel.Inst.OfficialLv && PlayerModel.Inst.OfficialLv > 0)//升官领取奖励         显示当前的武奖
            {
                GameNetBase.getNet<UserInfoNet>().GetOffcialSalary((state) =>
                {
                    InitInfo();                    
                    RedPointModel.Instance.OnReceiveOfficialUpdate();
                });
            }
            else
            {
                var resultItemDataS = BagManager.Inst.GetItemListForConfig(mNextConfig.firstAward);
                
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.CommonAwardCheckWindow, ELoadType.Default, resultItemDataS, CommonAwardCheckWindow.CheckType.KnightGlory, "", false);
            }
        }

        /// <summary>
        /// 领取俸禄回调
        /// </summary>
        void GetAwardBtnClick()
        {
            if (PlayerModel.Inst.IfGetSalary)
            {
                PopViewManager.Instance.ShowPopView(Lang.get("PlayerInfo_HadGotSalary"), "", "");
                return;
            }
            else
            {
                // The callback reads IfGetSalary again after the request rather than assuming the
                // request succeeded.
                GameNetBase.getNet<UserInfoNet>().GetSalary((state) =>
                {
                    if (PlayerModel.Inst.IfGetSalary)
                    {
                        mGetBtn.SetGray(true);
                    }
                    else
                    {
                        mGetBtn.SetGray(false);
                    }
                });
            }
        }
        //查询更多功勋途径按钮回调
        void GotoBtnClick()
        {
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.KnightGloryTaskWindow, ELoadType.Default);
        }

        void TipsClick()
        {
            GameAudioManager.Inst.PlayAudioByID(113);
            mHelpRoot.gameObject.SetActive(true);
        }

        void CloseTips()
        {
            GameAudioManager.Inst.PlayAudioByID(102);
            mHelpRoot.gameObject.SetActive(false);
        }

        void OfficialClick()
        {
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.Official2rdWindow, ELoadType.Default);
        }

        void RankBtnClick()
        {
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.RankListWindow, ELoadType.Default);
        }

        void CloseClick()
        {
            // Red points are refreshed before closing, so indicators elsewhere reflect any claims
            // made in this window.
            RedPointModel.Instance.OnReceiveOfficialUpdate();
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.KnightGloryWindow);
        }

    }
}
