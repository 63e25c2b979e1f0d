/*
 * A battle command that switches an SLGBattle between automatic and manual fighting; its payload
 * is the bool written as text.
 */
namespace BattleSystem
{
    /// <summary>
    /// 自动/手动
    /// </summary>
    public class AutoFightCmdAction : BattleCmdAction
    {
        private bool _isAuto;

        public AutoFightCmdAction() { }

        public AutoFightCmdAction(bool isAuto)
        {
            _isAuto = isAuto;
        }

        protected override string BytesWrite()
        {
            // Writes "True" or "False", which bool.Parse in BytesRead reads back.
            return _isAuto.ToString();
        }

        protected override void BytesRead(string data)
        {
            _isAuto = bool.Parse(data);
        }

        public override bool OnAction(Battle battle)
        {
            SLGBattle slg = (SLGBattle)battle;
            // If the requested mode equals the current one, it returns false and no
            // BattleModeChange event is sent.
            if (slg._autoFight == _isAuto)
            {
                return false;
            }
            slg._autoFight = _isAuto;
            slg.Scene.DispatchEvent(EBattleEvent.BattleModeChange, _isAuto);
            return true;
        }
    }
}
