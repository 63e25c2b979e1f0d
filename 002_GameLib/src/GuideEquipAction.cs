/*
 * A guide step that adds nothing to the base GuideAction behavior.
 */
namespace GameLib
{
    using UnityEngine;

    public class GuideEquipAction : GuideAction
    {
        public GuideEquipAction(GuideActionConfig config, int index = 0) : base(config, index)
        {
        }
    }
}
