/*
 * Lazily created singleton that routes the end of a battle to the win or lose window. The first
 * element of the result array decides the outcome, with 0 meaning a win. When the matching story
 * flag is set, the window is not opened directly: a global BattleWin or BattleLose event is
 * dispatched carrying the opening callback. Otherwise the window opens at once.
 */
using UnityEngine;
using System.Collections.Generic;
using HonorCore.Net;
using HonorCore.Misc;
using HonorCore.Net.Erl;
using HonorFore.GUI.AorUI.layout;
using HonorFore.App;
using BattleSystem;
using HonorFore.Asset;
using static BattleSystem.SLGBattle;

namespace GameLib
{

    /// <summary>
    /// 战斗结束数据处理
    /// </summary>
    class GameOverModel
    {
        #region 单例
        static private GameOverModel instance;
        static public GameOverModel Inst
        {
            get
            {
                if (instance == null)
                {
                    instance = new GameOverModel();
                }
                return instance;
            }
        }
        #endregion

        public void GameOver(ErlArray array, Dictionary<long, bool> roles, Dictionary<BattleRole, RoleBattleRecord> BattleRecord, BattleController controller, long dragonSid, bool winStory, bool loseStory)
        {
            int result = StringUtils.Str2Int(array.Value[0].GetValueString()); // 0 胜利
            // Both windows get the same arguments in this order: raw result array, roles, dragon
            // sid, battle record, controller.
            System.Action showWindowCallback = () =>
            {
                if (result.Equals(0)) //胜利
                {
                    ShowWindowManager.Instance.OpenUI(Def.eWindowType.GameWinWindow, ELoadType.Default, new object[] { array, roles, dragonSid, BattleRecord, controller });
                }
                else//失败
                {

                    ShowWindowManager.Instance.OpenUI(Def.eWindowType.GameLoseWindow, ELoadType.Default, new object[] { array, roles, dragonSid, BattleRecord, controller });
                }
            };

            if ((result.Equals(0) && winStory) || (!result.Equals(0) && loseStory))
            {
                // Here the window opens only when a listener of the event invokes the passed
                // callback.
                AppMain.Instance.GlobalEvent.DispatchEvent(result.Equals(0) ? eName.BattleWin : eName.BattleLose, showWindowCallback);
            }
            else
            {
                showWindowCallback();
            }
        }

        public void ShowBackWindow(bool isWin, BattleController controller, CallBack<AorWindowBase> action)
        {
            // The back window receives the win flag and the controller, and the action is handed
            // the opened window.
            ShowWindowManager.Instance.OpenUIWindow(Def.eWindowType.GameBackWindow, action, ELoadType.Default, new object[]{isWin,controller});
        }
    }
}
