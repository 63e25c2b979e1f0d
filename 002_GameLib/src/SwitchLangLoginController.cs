/*
 * On start, waits one frame, then opens the UI window named after the current scene's stage. Its
 * coroutines stop when the window is destroyed.
 */
using System.Collections;
using HonorFore.App;
using HonorFore.GUI.AorUI.layout;

namespace GameLib
{
    /// <summary>
    /// Desc : 国家登录切换语言,出现点击空白处继续的界面 
    /// </summary>
    public class SwitchLangLoginController : AorWindowBase
    {

        protected override void OnStart()
        {
            base.OnStart();
            StartCoroutine(YieldFinish());
        }
        public IEnumerator YieldFinish()
        {
            // Defers the open until this OnStart has returned.
            yield return null;
            var levelname =StageManager.GetSceneStageName(AppMain.Instance.GetManager<StageManager>().CurSceneType);
            ShowWindowManager.Instance.OpenUI(levelname);

        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            StopAllCoroutines();
        }
    }
}
