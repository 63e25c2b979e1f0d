/*
 * Keeps this object at the vertical offset it had from a target object at awake, copying the
 * target's Y movement every update while leaving X and Z untouched.
 */
using HonorFore.App;
using UnityEngine;

namespace Game
{
    class UpdateObjPosition : MonoSwitch
    {
        public GameObject targetObj;

        private float oldY;
        private float mY;

        Transform mTran;

        public override void OnAwake()
        {
            base.OnAwake();

            mTran = transform;

            mY = mTran.position.y;

            if (targetObj != null)
            {
                oldY = targetObj.transform.position.y;
            }
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();

            if (targetObj != null)
            {
                // Example: mY 5, oldY 2 and the target now at 3.5 give Y 6.5. With no target at
                // awake, oldY stays 0.
                mTran.position = new Vector3(mTran.position.x, mY + targetObj.transform.position.y - oldY, mTran.position.z);
            }
        }
    }
}
