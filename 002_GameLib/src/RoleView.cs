/*
 * Abstract role view on top of ObjectView that adds a camp number, a config and anchor transforms
 * for attaching effects. GetPosTran picks an anchor, falling back to coarser ones when a point is
 * unassigned. Each physics step is forwarded to the active controller if it opts into fixed
 * updates.
 */
using System;
using BattleSystem;
using HonorCore.Misc;
using HonorFore.View;
using UnityEngine;
using HonorFore.Asset;

namespace GameLib
{
    public abstract class RoleView : ObjectView
    {
        public int camp;
        public RoleViewConfig config;

        //各种伤病点
        [HideInInspector]
        public Transform headPoint;

        [HideInInspector] public Transform bodyPoint;
        [HideInInspector] public Transform castLPoint;
        [HideInInspector] public Transform castRPoint;

        public virtual void OnParade()
        {
            PlayAnim("stand", WrapMode.Loop);
        }

        public override GameObject PlayEffect(string effect, Transform effectParent,
            CallBack<object> callBack, Action<string, Action<GameObject>, ELoadType> customCreate = null)
        {
            // The wrapper guarantees base always gets a non-null delegate; with a null callBack
            // the loaded object is ignored.
            return base.PlayEffect(effect, effectParent, (obj) =>
            {
                if (callBack != null)
                {
                    callBack(obj);
                }
            }, customCreate);
        }

        public virtual void OnPause()
        {
        }

        public virtual void OnPlay()
        {
        }

        /// <summary>
        /// Skipped while not visible, and only controllers implementing IFixedUpdateViewController
        /// receive the tick.
        /// </summary>
        private void FixedUpdate()
        {
            if (!IsVisible) return;
            if (ActiveController is IFixedUpdateViewController)
            {
                ((IFixedUpdateViewController) ActiveController).OnFixedUpdate();
            }
        }

        /// <summary>
        /// Static, so it walks the effect root shared by all roles and hands each child to
        /// DisposeEffect.
        /// </summary>
        public static void ClearEffect()
        {
            if (_effectRoot.transform.childCount > 0)
            {
                for (int i = 0; i < _effectRoot.transform.childCount; i++)
                {
                    DisposeEffect(_effectRoot.transform.GetChild(i).gameObject);
                }
            }
        }

        /// <summary>
        /// Example: HandLeft with castLPoint unassigned but headPoint set returns headPoint; with
        /// neither set it returns the role's own transform.
        /// </summary>
        public Transform GetPosTran(EffectPosType type)
        {
            switch (type)
            {
                case EffectPosType.Head:
                    return headPoint ?? transform;
                case EffectPosType.Body:
                    return bodyPoint ?? transform;
                case EffectPosType.HandLeft:
                    return castLPoint ?? headPoint ?? transform;
                case EffectPosType.HandRight:
                    return castRPoint ?? headPoint ?? transform;
                default:
                    return transform;
            }
        }

        /// <summary>
        /// Deactivating the GameObject also stops Unity calling FixedUpdate on this component.
        /// </summary>
        public virtual void Hide()
        {
            gameObject.SetActive(false);
        }

        public virtual void Show()
        {
            gameObject.SetActive(true);
        }
    }

}
