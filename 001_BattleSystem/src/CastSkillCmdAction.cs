
/*
 * A battle command that makes the scene object with the given uuid run its SuperSkill behavior;
 * the uuid is written as decimal text.
 */
namespace BattleSystem
{
    /// <summary>
    /// 释放武将战法
    /// </summary>
    public class CastSkillCmdAction : BattleCmdAction
    {
        private ulong _uuid;

        public CastSkillCmdAction() { }

        public CastSkillCmdAction(ulong uuid)
        {
            _uuid = uuid;
        }

        protected override string BytesWrite()
        {
            return _uuid.ToString();
        }

        protected override void BytesRead(string data)
        {
            _uuid = ulong.Parse(data);
        }

        public override bool OnAction(Battle battle)
        {
            // If no scene object has this uuid, nothing happens.
            BattleRole role = battle.Scene.GetSceneObject(_uuid);
            if (null != role)
            {
                // The second argument, true, is passed to DoBehavior together with the role's
                // SuperSkill behavior.
                role.DoBehavior(role.behaviors[EBehaviorType.SuperSkill], true);
            }

            // OnAction returns false on both paths, whether or not the skill was cast.
            return false;
        }
    }
}
