/*
 * Shows an on-screen arrow that points toward the trade dock building while award boxes are
 * waiting and that building is off screen, and tapping it asks the main view to move to that
 * building. OnAwake binds the "node" child, its button, the "Arrow" transform and the "Text"
 * label. OnStart then looks up the trade dock's building area and the main page controller, and
 * registers UpdateCompass on the AwardBoxCompass global event. UpdateCompass projects the building
 * and this widget into screen space, then either hides the node or rotates the arrow toward the
 * target.
 */
using HonorFore.App;
using HonorFore.GUI.AorUI;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace GameLib
{
    //星盘显示的箭头指向Mono 
    public class AwardBoxCompass_mono : MonoSwitch
    {
        private Text compassValue;
        private AorButton compassBtn;   //Img,挂载点击事件按钮
        private Transform mArrowTran;   //加箭头
        private AorUIManager uiManager;
        private RectTransform mTran;
        private BuildingAreaItemData buildingAreaItemData;
        private MainGameController mainGameController;
        private GameObject showNode;

        #region MONO

        public override void OnAwake()
        {
            base.OnAwake();
            mTran = gameObject.GetComponent<RectTransform>();
            // Only the "node" child is shown or hidden, never this object itself, so the component
            // stays alive and keeps receiving events while the arrow is hidden.
            showNode = mTran.Find("node").gameObject;
            compassBtn = showNode.GetComponent<AorButton>();
            compassBtn.onClick.AddListener(OnClickCompassBtn);
            mArrowTran = showNode.transform.Find("Arrow");
            compassValue = showNode.transform.Find("Text").GetComponent<Text>();
        }

        protected override void OnStart()
        {
            base.OnStart();
            // If no building area matches, this stays null and UpdateCompass always hides the
            // node.
            buildingAreaItemData = BuildingManager.Inst.GetMatchBuildingAreaModelByBuildingSID(BuildingSID.TradeDock);
            var uiLayer = Main.Inst.GetManager<AorUIManager>().GetLayerById(0);
            var trans1 = uiLayer.Find(Def.eWindowType.TS_MainPage.ToString());
            mainGameController = trans1.GetComponent<MainGameController>();
            // The handler is registered here, after the fields above are set, because
            // UpdateCompass reads buildingAreaItemData and mainGameController.
            Main.Inst.GlobalEvent.AddEvent(eName.AwardBoxCompass, UpdateCompass);
        }

        private void OnTimer()
        {
            UpdateCompass();
        }

        private void OnClickCompassBtn()
        {
            GameAudioManager.Inst.PlayAudioByID(113);

            //定位到交易商行
            AppMain.Instance.GlobalEvent.DispatchEvent(MainGame.GotoBuilding, buildingAreaItemData.BuildingAreaSID, BuildingLocateType.CentreView);
        }
        /// <summary>
        /// 刷新界面，是否显示，根据相机在屏幕的位置角度
        /// </summary>
        /// <param name="args"></param>
        public void UpdateCompass(params object[] args)
        {

            //显示 = 配置条件满足 ＆＆ 宝箱数量大于0
            if (this == null ||
                buildingAreaItemData == null ||
                TradeDockModel.Inst.Data.CurAwardBoxNum <= 0)
            {
                // The arrow is hidden when the component is gone, the building data is missing or
                // no award box is stored.
                showNode.SetActive(false);
                return;
            }

            //指定目标
            var model = mainGameController.GetMatchModel(buildingAreaItemData.BuildingAreaSID);
            // Stays at zero when the model has no reference collider, and (0,0) lies inside Area
            // below, so the node is hidden.
            Vector2 refPos = Vector2.zero;
            if (model.BuildingPosReferCollider != null)
            {
                refPos = mainGameController.sceneView.sceneCamera.WorldToScreenPoint(model.BuildingPosReferCollider.transform.position);
            }
            Vector2 curValue = AppMain.Instance.GetManager<AorUIManager>().UICamera.WorldToScreenPoint(this.transform.position);
            // The rectangle starts at (0,0) and reaches 50 pixels past the right and top edges,
            // e.g. 1920x1080 gives x 0..1970 and y 0..1130.
            Vector3 visibleArea = new Vector2(Screen.width + 50, Screen.height + 50);
            Rect Area = new Rect(0, 0, visibleArea.x, visibleArea.y);
            if (Area.Contains(refPos))
            {
                showNode.SetActive(false);
                return;
            }
            else
            {
                // Equal x values would make the Atan below divide by zero, so the update stops
                // here and the arrow keeps its last state.
                if (Math.Abs(refPos.x - curValue.x) < 0.0001f)
                {
                    return;
                }

                if (!showNode.activeInHierarchy)
                {
                    showNode.SetActive(true);
                }
            }

            //箭头开始转动 
            float angle = 57.29578f * Mathf.Atan((refPos.y - curValue.y) / (refPos.x - curValue.x));
            // Atan only covers -90..90 degrees, so a target to the left adds 180; e.g. dx = -100
            // and dy = 0 gives atan 0, then 180, and the arrow points left.
            if (refPos.x < curValue.x)
            {
                angle = 180 + angle;
            }
            mArrowTran.localEulerAngles = new Vector3(0, 0, angle);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            HonorCore.Time.TimerManager.RemoveTimer(OnTimer);
            // Drops the event subscription so later dispatches no longer reach this destroyed
            // object.
            Main.Inst.GlobalEvent.RemoveEvent(eName.AwardBoxCompass);
        }
        #endregion
    }
}
