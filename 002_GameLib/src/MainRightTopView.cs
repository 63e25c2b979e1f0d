/*
 * Drives the top-right panel of the main screen: a button that shows the player's flourish point
 * count and opens the flourish window when clicked, plus a check that broadcasts whether enemy
 * armies are heading for the player's city. OnAwake finds the button and its text child. OnStart
 * subscribes handlers to global events and fills the text once. OnDestroy removes the same four
 * subscriptions, so the two lists must be changed together.
 */
using HonorFore.App;
using HonorFore.Asset;
using UnityEngine;
using UnityEngine.UI;

namespace GameLib
{
    //右上方UI
    public class MainRightTopView : MonoSwitch
    {
        AorButton m_btnFlourish;
        Text m_txtFlourish;
        private Transform mTran;

        public override void OnAwake()
        {
            base.OnAwake();
            mTran = transform;
            // The button is looked up by the path "Flourish" under this object and the text by
            // "bg/Txt_Value" under the button, so these paths must match the prefab hierarchy.
            m_btnFlourish = UIUtils.GetChild<AorButton>(mTran, "Flourish");
            m_btnFlourish.onClick.AddListener(OnBtnFlourishClick);
            m_txtFlourish = UIUtils.GetChild<Text>(m_btnFlourish.transform, "bg/Txt_Value");
        }

        protected override void OnStart()
        {
            base.OnStart();
            // Both warning tables are refreshed once at start, so the model holds current data
            // before any queue-change event arrives.
            CityEarlyWarningModel.Inst.UpdateNeedDic();
            CityEarlyWarningModel.Inst.UpdateOtherNeedDic();
            bool isFinish = FunctionModel.Instance.IsOpen(FUNCTION_ID.SociatySystem) && JoinSociatyAwardModel.Inst.State != TaskState.FinishAndGetAward;
            // QueueChange passes a queue type as its first argument, which
            // UpdateCityEarlyWarningBtn filters on. The map-loading close event reaches the same
            // method through SceneInited with no arguments.
            Main.Inst.GlobalEvent.AddEvent(MSGQueueState.QueueChange, UpdateCityEarlyWarningBtn);
            Main.Inst.GlobalEvent.AddEvent(eName.Flourish_Update, UpdateFlourishText);
            Main.Inst.GlobalEvent.AddEvent(eName.OnResUpdate, UpdateFlourish);
            // This subscription is on AppMain's event hub rather than Main's, and OnDestroy
            // removes it from that same hub.
            AppMain.Instance.GlobalEvent.AddEvent(eNameUI.SetLoadingMapClose, SceneInited);
            UpdateFlourishText();
        }

        void SceneInited(params object[] args)
        {
            // Passing no arguments skips the queue-type filter, so the warning state is recomputed
            // whenever the loading map closes.
            UpdateCityEarlyWarningBtn();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Main.Inst.GlobalEvent.RemoveEvent(MSGQueueState.QueueChange, UpdateCityEarlyWarningBtn);
            Main.Inst.GlobalEvent.RemoveEvent(eName.OnResUpdate, UpdateFlourish);
            Main.Inst.GlobalEvent.RemoveEvent(eName.Flourish_Update, UpdateFlourishText);
            AppMain.Instance.GlobalEvent.RemoveEvent(eNameUI.SetLoadingMapClose, SceneInited);
        }

        void UpdateFlourish(params object[] arg)
        {
            // The resource-update event carries the changed resource type first. Only the flourish
            // type refreshes the text; any other resource change is ignored.
            ResType type = (ResType)arg[0];
            if (type != ResType.Res_Flourish)
            {
                return;
            }
            UpdateFlourishText();
        }

        /// <summary>
        /// 更新城市预警的按钮  显示 注意/告警/无
        /// </summary>
        /// <param name="args"></param>
        private void UpdateCityEarlyWarningBtn(params object[] args)
        {
            // An empty argument list means a direct call (scene load) and always recomputes. With
            // arguments, only the three listed army and formation queue types pass: for example, a
            // Formation change recomputes, while any other type returns early.
            if (args.Length != 0)
            {
                MSGQueueType type = (MSGQueueType)args[0];
                if (type != MSGQueueType.OtherServerOtherArmyState &&
                    type != MSGQueueType.OtherArmyState &&
                    type != MSGQueueType.Formation)
                {
                    return;
                }
            }

            CityEarlyWarningModel.Inst.UpdateNeedDic();
            CityEarlyWarningModel.Inst.UpdateOtherNeedDic();
            // True if either the same-server or the other-server check finds an enemy arriving. It
            // is sent as the argument of the city-warning effect event.
            bool hasEnemyEnd = CityEarlyWarningModel.Inst.HasEnemyEndForMe() || CityEarlyWarningModel.Inst.HasOtherServerEnemyEndForMe();
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.CityWarningViewEffect, hasEnemyEnd);
        }

        void UpdateFlourishText(params object[] args)
        {
            int value = FlourishModel.Instance.FlourishPoint;
            int maxValue = FlourishModel.Instance.MaxFlourishPoint;
            // Only the current point count is written to the label.
            m_txtFlourish.text = value.ToString();
        }

        void OnBtnFlourishClick()
        {
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.FlourishWindow, ELoadType.Default);
        }
    }
}
