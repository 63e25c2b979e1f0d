using HonorCore.Config;
using HonorCore.Net;
using HonorCore.Net.Erl;
using UnityEngine;

namespace GameLib
{
    /// <summary>
    /// Fetches the scripted first-battle data from the server and opens the battle page with it.
    /// </summary>
    public class GuideShowGuideBattleAction : GuideAction
    {
        public GuideShowGuideBattleAction(GuideActionConfig config, int index = 0) : base(config, index)
        {
        }

        public override bool Execute()
        {
            if (!Condition()) {return false;}
            if (!IsCanExecute) {return false;}
            SetMask();
            // The step waits for the server reply; only a successful reply opens the page and
            // releases the step.
            SetWait(true);
            GameAudioManager.Inst.StopAudioByID(61);       
            LevelModel.Instance.CurrentLevelItemData = new LevelItemData(ConfigManager.Instance.GetConfigFromDic<LevelConfig>(610000));
            var erlArg = new ErlKVMessage("/game/drama/get_fight_info");
            GameNetBase.getNet<FightNet>().Access(erlArg, (connect, obj, state) =>
            {
                var arg = obj as ErlKVMessage;
                if (state == NetDef.ReceiveFunState.Succeed) {
                    var data = arg.GetValue("msg") as ErlArray;
                    // Previous battle data is cleared so the page builds a live battle from the
                    // fetched array rather than a report.
                    SGGame.isBattleReport = false;
                    SGGame._battleData = null;
                    SGGame.battleDataErlArray = data;
                    ShowWindowManager.Instance.OpenUI(Def.eWindowType.TS_BattlePage, ELoadType.Default);
                    IsCanNext = true;
                    SetIndex();
                    SetWait(false);
                }
            });
            return true;
        }

        private bool IsCanExecute
        {
            get 
            {
                return m_Steps == null || Index == m_Steps.Index;
            }
        }
    }
}
