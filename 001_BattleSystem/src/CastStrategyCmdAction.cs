/*
 * A battle command that casts the stratagem card at a given index, and only while the battle is in
 * manual mode.
 */
namespace BattleSystem
{
    /// <summary>
    /// 释放计谋卡
    /// </summary>
    public class CastStrategyCmdAction : BattleCmdAction
    {
        private int _index;

        public CastStrategyCmdAction() { }

        public CastStrategyCmdAction(int index)
        {
            _index = index;
        }

        protected override string BytesWrite()
        {
            return _index.ToString();
        }

        protected override void BytesRead(string data)
        {
            // The index round-trips as decimal text written by BytesWrite.
            _index = int.Parse(data);
        }

        public override bool OnAction(Battle battle)
        {
            // The battle is cast to SLGBattle, so any other Battle type throws here; in auto mode
            // the command is ignored and returns false.
            if (((SLGBattle)battle)._autoFight)
            {
                return false;
            }
            // Otherwise the result is whatever CastStratagems reports for this index.
            return ((SLGBattle)battle).CastStratagems(_index);
        }
    }
}
