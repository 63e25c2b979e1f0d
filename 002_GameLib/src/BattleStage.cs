/*
 * Runs a battle stage that waits for two separate completions before it closes the loading screen
 * and starts combat. The stage's UI load and the BattleManager's battle creation each add one to
 * loadFinishCount, and whichever one brings it to 2 dispatches SetLoadingCompleteClose. The later
 * LoadingComplete event starts the battle only while the count is still 2. Leaving the stage
 * clears the battle, the shared SGGame battle data and the event listener.
 */
using HonorCore.Misc;
using BattleSystem;
using HonorCore.Enent;
using HonorFore.App;
using HonorFore.Scene;
using HonorFore.GUI;
using HonorFore.GUI.AorUI.layout;
namespace GameLib
{
    public class BattleStage : GameStage
    {
        /// <summary>
        /// Counts finished loads: 0 at start, 1 after either the UI or the battle is ready, and 2
        /// after both. It is reset to 0 when the battle starts or the stage is left.
        /// </summary>
        private int loadFinishCount = 0;

        public BattleStage(StageConfig cfg, GUIStackComponent cpt)
            : base(cfg, cpt)
        {
            // BattleManager is registered only the first time and is then reused by later battle
            // stages.
            if (AppMain.Instance.GetManager<BattleManager>() == null)
            {
                AppMain.Instance.AddManager(BattleManager.CreateBattleManager());
            }
        }
        public override void OnUILoadComplete()
        {
            base.OnUILoadComplete();
            loadFinishCount++;
            if(loadFinishCount == 2)
                AppMain.Instance.GlobalEvent.DispatchEvent(eNameUI.SetLoadingCompleteClose); //还会dispatch一个
        }

        private void OnLoadingComplete(params object[] args)
        {
            eSceneType type = (eSceneType)args[0];
            // Other scene types ignore the event. For the listed types the battle starts only if
            // both loads have already finished.
            if (type == eSceneType.PVE || type == eSceneType.Sociaty || type == eSceneType.BattleReport || type == eSceneType.NONE)
            {
                if (loadFinishCount == 2) 
                    PreStartBattle();
            } 
        }
        
        public override void OnLoadStage()
        {
            base.OnLoadStage();

            AppMain.Instance.GlobalEvent.AddEvent(eNameUI.LoadingComplete, OnLoadingComplete);

            if (!SGGame.isBattleReport)
            {
                // Rebuilds the cached battle data when it is missing or when its stored dataHash
                // no longer matches the hash code of the current battleDataErlArray. Battle
                // reports use SGGame._battleData as it is.
                if (SGGame._battleData == null || SGGame.battleDataErlArray == null || SGGame._battleData.dataHash != SGGame.battleDataErlArray.GetHashCode())
                {
                    BattleData battleData = new BattleData();
                    battleData.Init(SGGame.battleDataErlArray);
                    SGGame._battleData = battleData;
                }
            }
            
            AppMain.Instance.GetManager<BattleManager>().CreateBattle(SGGame._battleData,
                ()=>{
                    loadFinishCount++;
                    if (loadFinishCount == 2)
                        AppMain.Instance.GlobalEvent.DispatchEvent(eNameUI.SetLoadingCompleteClose); //还会dispatch一个
                });
        }

        public override void OnLeaveStage(CallBack CloseFinish)
        {
            base.OnLeaveStage(CloseFinish);
            AppMain.Instance.GetManager<BattleManager>().Clear();
            // Resetting the count and nulling the shared data here makes the next battle stage
            // start from zero and rebuild its data.
            loadFinishCount = 0;

            SGGame.battleDataErlArray = null;
            SGGame._battleData = null;
            AppMain.Instance.GlobalEvent.RemoveEvent(eNameUI.LoadingComplete, OnLoadingComplete);
        }

        private void PreStartBattle()
        {
            // Resetting first stops a repeated LoadingComplete event from starting the same battle
            // again.
            loadFinishCount = 0;
            AppMain.Instance.GetManager<BattleManager>().StartBattle();
            
        }
    }
}
