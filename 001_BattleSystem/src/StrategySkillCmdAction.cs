/*
 * Carries a stratagem cast command, an index plus a target point, as a plus-separated text record,
 * and when run asks an SLGBattle to cast it unless the battle is on auto fight. BytesWrite and
 * BytesRead must keep the same field order: index, x, y.
 */
using System;
using System.Globalization;
using HonorCore.Mathlib;

namespace BattleSystem
{
public class StrategySkillCmdAction : BattleCmdAction
{
    private int _index;
    private double circle_x;
    private double circle_y;

    public StrategySkillCmdAction() { }

    public StrategySkillCmdAction(int index, double x, double y)
    {
        _index = index;
        circle_x = x;
        circle_y = y;
    }
    
    protected override string BytesWrite()
    {
        // Index 2 at (1.5, -3) gives "2+1.5+-3", which splits back into "2", "1.5" and "-3".
        return _index.ToString(CultureInfo.InvariantCulture)+"+"+circle_x.ToString(CultureInfo.InvariantCulture)+"+"+circle_y.ToString(CultureInfo.InvariantCulture);
    }

    protected override void BytesRead(string data)
    {
        var dataList = data.Split('+');
        _index = int.Parse(dataList[0], CultureInfo.InvariantCulture);
        // Parsing uses the invariant culture, as ToString does, so both ends share one number
        // format.
        circle_x = double.Parse(dataList[1], CultureInfo.InvariantCulture);
        circle_y = double.Parse(dataList[2], CultureInfo.InvariantCulture);
    }

    public override bool OnAction(Battle battle)
    {
        // A battle that is not an SLGBattle makes this cast throw; during auto fight the command
        // is refused with false.
        var slgBattle = (SLGBattle) battle;
        if (slgBattle._autoFight == true)
        {
            return false;
        }

        return slgBattle.CastStratagems(_index, circle_x, circle_y);
    }
}
}
