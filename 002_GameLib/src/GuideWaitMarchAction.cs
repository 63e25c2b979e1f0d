/*
 * Closes the dummy-map monster guide once IsWaitMarch is false, turning off the flags that
 * GuideSetMonster turned on.
 */
namespace GameLib
{
    using UnityEngine;

    public class GuideWaitMarchAction : GuideAction
    {
        public GuideWaitMarchAction(GuideActionConfig config, int index = 0) : base(config, index)
        {
        }
        public override bool Execute()
        {
            if (!Condition())
            {
                return false;
            }
            SetMask();
            // While the flag is still set the step returns true but stays open, since IsCanNext is
            // not set.
            if (TriggerGuideModel.Instance.IsWaitMarch)
            {
                return true;
            }
            MapModel.Instance.DummyMap = false;
            TriggerGuideModel.Instance.IsMonsterGuide = false;
            TriggerGuideModel.Instance.IsWaitMarch = false;
            IsCanNext = true;
            return true;
        }
    }
}
