/*
 * Pops up a circular menu of building-type buttons over a buildable area of the main city. A click
 * on one of those buttons becomes a build request that finishes at once. PassClickEvent is the
 * entry point: it toggles the menu for the same area, rebuilds buttons from the area's BuildType
 * array, places the menu through FloatingItemHandler and runs the open animation through
 * FuncMenuCircleLayout.ShowBtnCircle. HideFunctionCircle closes it and is called from a button
 * click, PassClickNoThing, a refused click or the global HideBuildingBuildCircle event, which is
 * subscribed in OnStart and removed in OnDestroy. The stored caller callback also runs when the
 * show or hide animation ends.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using HonorFore;
using HonorFore.App;
using HonorFore.GUI.AorUI.Components;
using HonorCore.Misc;

namespace GameLib
{
    public class BuildingBuildCircle : MonoSwitch
    {
        private GameObject mBtnItemPref;
        private FuncMenuCircleLayout mCircleLayout;
        private FloatingItemHandler mFloatingHandler;
        /// <summary>
        /// SID of the area from the most recent PassClickEvent. It is set at its end on both the
        /// buildable and the refused path, and the toggle and IsCurrentBuildingAreaAndShow compare
        /// against it.
        /// </summary>
        private long mSelectBuildingAreaSID;
        private MajorCityBuildingItemData mMajorCityItemData;
        /// <summary>
        /// Caller's callback. ShowCircleEffect runs it when an animation ends, and
        /// HideFunctionCircle runs and clears it directly when there is nothing visible to animate.
        /// </summary>
        private CallBack mCallBack;
        private Transform mTran;
        private bool isHide;

        public override void OnAwake()
        {
            mTran = transform;
            base.OnAwake();
            mCircleLayout = mTran.Find("BtnS").GetComponent<FuncMenuCircleLayout>();
            mBtnItemPref = mTran.Find("Btn").gameObject;
            // Starts hidden; the menu only becomes active through ShowCircleEffect.
            gameObject.SetActive(false);
        }
        protected override void OnStart()
        {
            base.OnStart();
            InitEvent();
        }

        private void InitEvent()
        {
            Main.Inst.GlobalEvent.AddEvent(eName.HideBuildingBuildCircle, HideFunctionCircleEvent);
        }

        private void RemoveEvent()
        {
            Main.Inst.GlobalEvent.RemoveEvent(eName.HideBuildingBuildCircle, HideFunctionCircleEvent);
        }

        public void PassClickEvent(MajorCityBuildingItemData _MajorCityBuildingData, CallBack _CallBack)
        {
            AppMain.Instance.GlobalEvent.DispatchEvent(eName.DisableEventSystem);
            mCallBack = _CallBack;
            mMajorCityItemData = _MajorCityBuildingData;
            BuildingAreaItemData buildingAreaItemData = _MajorCityBuildingData.BuildingAreaItemData;
            if (buildingAreaItemData.IsCanBuild())
            {
                GameAudioManager.Inst.PlayAudioByID(113);
                // A second click on the same area while the menu is open closes it; a click on
                // another area rebuilds the buttons and moves the menu there.
                if (gameObject.activeSelf && mSelectBuildingAreaSID == _MajorCityBuildingData.BuildingAreaSID)
                {
                    HideFunctionCircle();
                }
                else
                {
                    //检查一下，按钮是不是要重新加个。
                    RefreshBtnS();
                    ShowFuncitonCircle(_MajorCityBuildingData);
                }
            }
            else
            {
                // A refused area shows a floating message built from the area's precondition value
                // and closes any open menu.
                string text = Lang.get("BuildingUpgrade_LordMansionRequest", buildingAreaItemData.BaseConfig.Precondition.ToString());
                HideFunctionCircle();
                PopViewManager.Instance.ShowFloatView(text, 0.5f);
                GameAudioManager.Inst.PlayAudioByID(10005);
            }
            // The callback runs here at once, besides being stored in mCallBack for the animation,
            // so it can run again when that animation completes.
            if (_CallBack != null)
            {
                _CallBack();
            }
            mSelectBuildingAreaSID = _MajorCityBuildingData.BuildingAreaSID;
        }

        public void PassClickNoThing()
        {
            HideFunctionCircle();
        }

        public bool IsCurrentBuildingAreaAndShow(long _BuildingSID)
        {
            // True only while the menu is active and the last click was on this area.
            return _BuildingSID == mSelectBuildingAreaSID && gameObject.activeSelf;
        }

        /// <summary>
        /// Buttons are reused by index. With three build types and two existing children, the first
        /// two are updated in place and a third is created from the prefab. SetShowNum then
        /// receives the array length.
        /// </summary>
        private void RefreshBtnS()
        {
            int[] buildingTypes = mMajorCityItemData.BuildingAreaItemData.BaseConfig.BuildType;
            for (int i = 0; i < buildingTypes.Length; i++)
            {
                AddOneBuildingTypeBtn(i, buildingTypes[i]);
            }
            mCircleLayout.SetShowNum(buildingTypes.Length);
        }

        private void AddOneBuildingTypeBtn(int _index, int _BuildingType)
        {
            Transform tempBtnRoot;
            // A new button is made only when the index lies past the last child; either way the
            // root is then fetched by index from the layout.
            if (_index + 1 > mCircleLayout.ChildCount)
            {
                GameObject tempBtn = UIUtils.AddChild(mBtnItemPref);
                tempBtnRoot = tempBtn.transform;
                mCircleLayout.AddChild(tempBtnRoot);
            }
            tempBtnRoot = mCircleLayout.GetChild(_index);
            BuildingType buildType = (BuildingType)_BuildingType;
            int buildingConfigSID;
            // The click handler below captures this list, so it reflects what was buildable at
            // refresh time, not at click time.
            List<BuildingSID> nowCanBuildingSIDs = BuildingManager.Inst.GetAreaNowCanBuildingSIDByBuildingType(buildType, out buildingConfigSID, mMajorCityItemData.BuildingAreaItemData.BuildingAreaSID);
            tempBtnRoot.name = _BuildingType.ToString();

            //在这刷新一下图标和按钮回调
            tempBtnRoot.Find("Icon").GetComponent<AorRawImage>().LoadImage(GameUtils.GetBuildingBuildCircleIconPath(buildType), (image) =>
            {
                image.SetNativeSize();
            });
            //名称
            tempBtnRoot.Find("Writing").GetComponent<Text>().text = Lang.get("BuildingType_" + buildType.ToString());
            //点击回调
            UIUtils.JustAddOneButtonEvent(tempBtnRoot.GetComponent<AorButton>(), () =>
            {
                // Takes the first buildable SID, so the list needs at least one entry. The SID is
                // written into the area's building data before the request reads it back.
                BuildingSID nowBuildingSID = nowCanBuildingSIDs[0];
                mMajorCityItemData.BuildingAreaItemData.BuildingItemData.SID = (int)nowBuildingSID;
                BuildingManager.Inst.StartUpgradeOrDirectlyFinish(mMajorCityItemData.BuildingAreaSID, mMajorCityItemData.BuildingAreaItemData.BuildingItemData.SID, BuildingOperatorType.DirectlyFinish);
                HideFunctionCircle();
            });
        }

        private void ShowFuncitonCircle(MajorCityBuildingItemData _ItemData)
        {
            gameObject.SetActive(false);
            // FloatingItemHandler is looked up once and then cached.
            mFloatingHandler = mFloatingHandler ?? transform.GetComponent<FloatingItemHandler>();
            mFloatingHandler.ItemScaleDef = _ItemData.BuildingAreaItemData.BuildingItemData.GetFunctionShowScale();
            // The offset array is read as x at index 0 and y at index 1, so it needs at least two
            // entries.
            int[] menuOffset = _ItemData.BuildingAreaItemData.BuildingItemData.GetFunctionShowOffset();
            mFloatingHandler.SrceenOffset = new Vector2(menuOffset[0], menuOffset[1]);
            mFloatingHandler.FloatingTarget = _ItemData.BuildingPosReferCollider;
            // Moved to last among its siblings so the menu draws above them.
            transform.SetAsLastSibling();
            MainSceneView.IsMainSceneCanClick = true;
            ShowCircleEffect(0.2f, 1f, 0.2f, true, mCallBack);

        }

        private void HideFunctionCircleEvent(params object[] _Args)
        {
            HideFunctionCircle();
        }

        private void HideFunctionCircle()
        {
            MainSceneView.IsMainSceneCanClick = true;
            // Animates closed only when both the menu and its layout are active. Otherwise no
            // closing animation runs, so the callback is run and cleared here directly.
            if (gameObject.activeSelf && mCircleLayout.IsActive)
            {
                ShowCircleEffect(1, 0.01f, 0.2f, false, mCallBack);
            }
            else
            {
                if (mCallBack != null)
                {
                    mCallBack();
                    mCallBack = null;
                }
            }
        }

        /// <summary>
        /// Opening passes 0.2 to 1 and closing passes 1 to 0.01, both over 0.2 seconds. The first
        /// delegate applies the final active state and runs the callback; the second plays the
        /// building's circle audio (skipped when the id is 0) and activates the object.
        /// </summary>
        private void ShowCircleEffect(float _StartValue, float _EndValue, float _Duration, bool _IsActive, CallBack _OnCompelete = null)
        {
            mCircleLayout.ShowBtnCircle(_StartValue, _EndValue, _Duration, _IsActive, () =>
            {
                gameObject.SetActive(_IsActive);
                if (_OnCompelete != null)
                {
                    _OnCompelete();
                    // Clearing the captured parameter only keeps this lambda from running it
                    // twice; mCallBack itself stays set.
                    _OnCompelete = null;
                }
            }, () =>
            {
                long id = mMajorCityItemData.BuildingAreaItemData.BuildingItemData.GetCircleFunctionAudioID();
                if (id != 0) GameAudioManager.Inst.PlayAudioByID(id);
                gameObject.SetActive(true);
            });
        }


        protected override void OnDestroy()
        {
            base.OnDestroy();
            RemoveEvent();
        }

    }
}
