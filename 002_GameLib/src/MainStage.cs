/*
 * A stage that keeps one shared static GameScene. After the base close runs, leaving the stage
 * removes that scene from SceneManager, if one is set, and clears the field.
 */
using HonorFore.GUI;
using HonorFore.Scene;
using HonorCore.Misc;
using HonorFore.App;
namespace GameLib
{
    public class MainStage : GameStage
    {
        public static GameScene MainStageScene;

        public MainStage(StageConfig cfg, GUIStackComponent cpt)
            : base(cfg, cpt)
        {
        }
        public override void OnLeaveStage(CallBack CloseFinish)
        {
            base.OnLeaveStage(CloseFinish);
            if (MainStageScene != null)
                AppMain.Instance.GetManager<SceneManager>().RemoveScene(MainStageScene);
            MainStageScene = null;
        }
    }
}
