/*
 * Drives a pop-up menu of function buttons that FuncMenuCircleLayout arranges and animates,
 * together with an info panel and a pulsing selection background. OnAwake finds the child objects
 * by fixed names, and OnStart fires InitCallback and starts the endless fade. InitFuncBtn fills
 * the pooled buttons before ShowUI, SetParentShow or HideUI play the circle animation. Buttons are
 * reused: new ones are cloned from the first child only when the pool is too small, and the
 * surplus ones are hidden. Every show and hide goes through ShowCircleEffect, which activates the
 * object first and deactivates it once a hide has finished.
 */
using DG.Tweening;
using HonorCore.Misc;
using HonorFore.App;
using HonorFore.GUI.AorUI.Components;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GameLib
{
    /// <summary>
    /// 功能ui控制器
    /// </summary>
    public class FuncMenuController : MonoSwitch
    {
        public const float DEFAULT_ITEM_SCALE = 3.74f;

        /// <summary>
        /// Background image of the "select" child, whose alpha the OnStart sequence pulses between
        /// 0.1 and 0.4.
        /// </summary>
        Image selectBgImage;

        /// <summary>
        /// 按钮预制
        /// </summary>
        GameObject BtnPref;

        /// <summary>
        /// 按钮父对象
        /// </summary>
        Transform btnPare;

        /// <summary>
        /// 属性信息面板
        /// </summary>
        public Transform infoPanel;
        /// <summary>
        /// 展示属性信息
        /// </summary>
        public bool isShow;

        public Text text1, text2;

        public AorButton posBtn;

        /// <summary>
        /// Layout on the BtnS object that holds the pooled button transforms; its ChildCount,
        /// GetChild and ShowBtnNum drive both InitFuncBtn and ShowCircleEffect.
        /// </summary>
        FuncMenuCircleLayout mFunMenuLayout;

        FloatingItemHandler floatingHandler;
        public FloatingItemHandler mFloatingHandler
        {
            get
            {
                // The component is looked up lazily and cached. If none is attached, the field
                // stays null and the lookup repeats on every access.
                if (floatingHandler == null)
                {
                    floatingHandler = GetComponent<FloatingItemHandler>();
                }
                return floatingHandler;
            }
        }

        /// <summary>
        /// 初始化完成的回调
        /// </summary>
        public Action InitCallback;
        /// <summary>
        /// 是否初始化
        /// </summary>
        bool isInit;

        RectTransform mBtnsRect;
        /// <summary>
        /// Base Y of the button container, read once in OnAwake. InitFuncBtn applies its town
        /// offset to this base, so repeated calls set the offset again instead of adding to it.
        /// </summary>
        float mBtnsRectAnY;
        public override void OnAwake()
        {
            base.OnAwake();
            // OnAwake expects this hierarchy: the first child is the button template, plus BtnS,
            // InfoPanel with PositionText and NameText, and select. A missing child throws here.
            // text1 and posBtn both come from PositionText.
            BtnPref = transform.GetChild(0).gameObject;
            btnPare = transform.Find("BtnS");
            mBtnsRect = btnPare.GetComponent<RectTransform>();
            mBtnsRectAnY = mBtnsRect.anchoredPosition.y;

            mFunMenuLayout = btnPare.GetComponent<FuncMenuCircleLayout>();
            infoPanel = transform.Find("InfoPanel");
            text1 = infoPanel.Find("PositionText").GetComponent<Text>();
            text2 = infoPanel.Find("NameText").GetComponent<Text>();
            posBtn = infoPanel.Find("PositionText").GetComponent<AorButton>();

            selectBgImage = transform.Find("select").GetComponent<Image>();
            // Gets the localized text for the key "Map_Func_Name_1".
            m_GongJiStr = Lang.get("Map_Func_Name_" + 1);
        }
        protected override void OnStart()
        {
            base.OnStart();
            isInit = true;
            if (InitCallback != null) { InitCallback(); }
            // Fades to 0.1 and back to 0.4, 0.6 s each. OnComplete restarts the sequence, so the
            // pulse repeats every 1.2 s.
            sequence = DOTween.Sequence();
            var shan = selectBgImage.DOFade(0.1f, 0.6f);
            var liang = selectBgImage.DOFade(0.4f, 0.6f);
            sequence.Append(shan)
            .Append(liang).OnComplete(() =>
            {
                sequence.Restart(true);
            });
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }
        DG.Tweening.Sequence sequence;


        public void ShowUI(Transform _Target = null, Action _OnCompelete = null)
        {
            // A non-null target makes the floating handler follow it. Without one, the menu keeps
            // its last target.
            if (_Target != null)
            {
                RefreshFloatingTarget(_Target);
            }

            isShow = true;
            ShowCircleEffect(0.2f, 1f, 0.2f, true, _OnCompelete);

        }

        public void SetParentShow(Transform _parent, Vector3 _pos, Action _OnCompelete = null)
        {
            isShow = true;

            // Reparents the menu, resets its scale to one, places it at _pos in the new parent's
            // space, and moves it last so it draws on top.
            transform.SetParent(_parent);
            transform.localPosition = Vector3.zero;
            transform.transform.localScale = Vector3.one;
            transform.localPosition = _pos;
            transform.SetAsLastSibling();
            ShowCircleEffect(0.2f, 1f, 0.2f, true, _OnCompelete);
        }

        public void HideUI(Action _OnCompelete = null)
        {
            // When the menu is already inactive, nothing plays and _OnCompelete is not invoked.
            if (!gameObject.activeInHierarchy)
            {
                return;
            }
            //递减弹出
            isShow = false;
            ShowCircleEffect(1f, 0.2f, 0.2f, false, _OnCompelete);
        }

        /// <summary>
        /// 刷新浮动组件，及界面显示位置
        /// </summary>
        void RefreshFloatingTarget(Transform _Target)
        {
            mFloatingHandler.FloatingTarget = _Target;
            transform.SetAsLastSibling();
        }

        public void InitFuncBtn(List<string> btnNames, List<string> btnIconsPath, Action<int, Transform> callback, bool CanClick)
        {
            InitFuncBtn(btnPare, BtnPref, btnNames, btnIconsPath, callback, CanClick);
        }

        public void InitFuncBtn(Transform btnParent, GameObject btnPref,
            List<string> btnNames, List<string> btnIconsPath, Action<int, Transform> callback, bool CanClick, MapTileData data = null)
        {
            // Null lists or lists of different lengths fall back to an empty list, so every pooled
            // button ends up hidden.
            if (btnNames == null || btnIconsPath == null || btnNames.Count != btnIconsPath.Count)
            {
                btnNames = new List<string>();
            }
            float deHigh = 0;
            if (data != null)
            {
                if (data is MapTileTownData)
                    deHigh = ((data as MapTileTownData).Config.type) * 25;
            }

            mBtnsRect.anchoredPosition = new Vector2(mBtnsRect.anchoredPosition.x, mBtnsRectAnY + deHigh);
            btnParent.gameObject.SetActive(true);

            for (int i = 0; i < btnNames.Count; i++)
            {
                int btnIndex = i;
                Transform itemTrans;

                // A new clone is created only when index i is past the pool. Afterwards both new
                // and reused items are read back through GetChild, so they take the same path.
                if (i + 1 > mFunMenuLayout.ChildCount)
                {
                    GameObject item = UIUtils.AddChild(btnPref, null, true);

                    itemTrans = item.transform;

                    mFunMenuLayout.AddChild(itemTrans);
                }

                itemTrans = mFunMenuLayout.GetChild(i);

                if (itemTrans == null) continue;

                itemTrans.gameObject.SetActive(true);
                itemTrans.name = i.ToString();
                itemTrans.localScale = Vector3.one;
                var image = itemTrans.Find("Icon").GetComponent<AorImage>();
                // The icon loads asynchronously from the town view atlas and is set to its native
                // size once the load finishes.
                image.LoadImage("Atlas/MapTownView/RGBA/MapTownViewAtlas_RGBA", btnIconsPath[i], (ima) =>
                    {
                        ima.SetNativeSize();
                    }, "");
                var text = itemTrans.Find("Writing").GetComponent<Text>();
                text.text = btnNames[i];

                var makeRP = itemTrans.Find("Icon/RedPointPref").GetComponent<RedPointPref>();
                // The red point is chosen from the button's label. The building-select button on a
                // town the player owns tracks all town buildings. Rebuild or repair on a building
                // whose parent town is owned tracks that building. Every other case clears the red
                // point.
                if (btnNames[btnIndex].Equals(MapFuncMenuManage.Inst.GetFuncNameWithType(PlayerMapFunc.XuanZe_DiTuJianZhu)) && data is MapTileTownData && (data as MapTileTownData).IsCityOwner())
                {
                    makeRP.Init(RedPointType.TownAllBuildingsState, data);
                }
                else if (btnNames[btnIndex].Equals(MapFuncMenuManage.Inst.GetFuncNameWithType(PlayerMapFunc.Rebuild_MapBuilding)) ||
                       btnNames[btnIndex].Equals(MapFuncMenuManage.Inst.GetFuncNameWithType(PlayerMapFunc.Repair_MapBuilding)))
                {
                    if (data is MapTileTownBuildingData && (data as MapTileTownBuildingData).ParenTileTownData.IsCityOwner())
                    {
                        makeRP.Init(RedPointType.TownBuildingState, data);
                    }
                    else
                    {
                        makeRP.Init(RedPointType.None);
                    }
                }
                else
                {
                    makeRP.Init(RedPointType.None);
                }
                var button = itemTrans.GetComponent<AorButton>();
                // A fresh event replaces the old one, so listeners from earlier InitFuncBtn calls
                // on a reused button are dropped.
                button.onClick = new Button.ButtonClickedEvent();
                button.onClick.AddListener(() =>
                {
                    // The click reports the button's index, which was captured as btnIndex so each
                    // closure keeps its own value.
                    callback?.Invoke(btnIndex, itemTrans);
                });
                // With CanClick false, all buttons in this batch are grayed and made
                // non-interactable.
                button.SetGrayWithInteractable(!CanClick);
            }

            // Reports the visible count, then hides the leftover pool items. For example, going
            // from 5 buttons to 3 deactivates children 3 and 4.
            mFunMenuLayout.SetShowNum(btnNames.Count);
            for (int i = btnNames.Count; i < mFunMenuLayout.ChildCount; i++)
            {
                mFunMenuLayout.GetChild(i).gameObject.SetActive(false);
            }
        }

        void ShowCircleEffect(float _StartValue, float _EndValue, float _Duration, bool _IsActive, Action _OnCompelete = null)
        {
            //展示动画前先激活自身，防止发生看不见动画，直接状态发生变化的问题
            gameObject.SetActive(true);

            // With no visible buttons there is no animation, so the deactivation and _OnCompelete
            // happen at once within this call.
            if (mFunMenuLayout.ShowBtnNum != 0)
            {
                mFunMenuLayout.ShowBtnCircle(_StartValue, _EndValue, _Duration, _IsActive, new CallBack(() =>
                {
                    if (!_IsActive)
                    {
                        gameObject.SetActive(false);
                    }

                    if (_OnCompelete != null)
                    {
                        _OnCompelete();
                    }
                }));
            }
            else
            {
                if (!_IsActive)
                {
                    gameObject.SetActive(false);
                }

                if (_OnCompelete != null)
                {
                    _OnCompelete();
                }
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();
        }

        string m_GongJiStr;
    }
}
