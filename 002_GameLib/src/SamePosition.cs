/*
 * Copies a target transform's world position onto this object on every update once Init has set
 * the target; with no target set it does nothing.
 */
namespace GameLib
{
    using HonorFore.App;
    using UnityEngine;

    public class SamePosition : MonoSwitch
    {
        private Transform mFollowObject;

        public void Init(Transform _FollowObject)
        {
            this.mFollowObject = _FollowObject;
        }

        public override void OnAwake()
        {
        }

        protected override void OnStart()
        {
            base.OnStart();
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();
            if (this.mFollowObject != null)
            {
                base.transform.position = this.mFollowObject.position;
            }
        }
    }
}
