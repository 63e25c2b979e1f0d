/*
 * Drives the on-screen body of a battle Bullet. Create builds a GameObject under a shared root,
 * hooks the bullet's Hit and BulletDispose events, and plays its start and continuous effects.
 * Each frame, Update copies the bullet's logical position and direction onto the transform. When
 * the bullet implements IParabolicMotion with the arc enabled, Update also bends height and facing
 * along that arc. Chain bullets also draw a line from the previous target to the locked target on
 * each hit and switch the caster between skill and run animations. The dispose handler plays the
 * end effect, releases the continuous effect and destroys the object.
 */
using System;
using System.Linq;
using UnityEngine;
using HonorCore;
using HonorFore;
using HonorFore.View;
using HonorFore.App;
using HonorFore.Asset;
using HonorFore.Scene;
using HonorCore.Misc;
using HonorCore.Time;
using DG.Tweening;
using BattleSystem;
using HonorCore.Enent;

namespace GameLib
{
    public class BulletView : DummyView
    {
        private TrailRenderer[] trails;

        /// <summary>
        /// Shared parent for every bullet object; bulletRoot creates it on first access and again
        /// if it has been destroyed.
        /// </summary>
        public static GameObject _bulletRoot;

        float starY;

        private Bullet _bullet;

        private GameObject _bulletEffect;

        private BattleRole _lastTarget;

        private float _startHeight;

        private BattleManager _bm;

        public static GameObject bulletRoot
        {
            get
            {
                if (_bulletRoot == null)
                {
                    _bulletRoot = new GameObject("BulletManager");
                }
                return _bulletRoot;
            }
        }

        public static BulletView Create(Bullet bullet,int level, float heigh)
        {
            // Track bullets pass the second entry of their Offset as the height argument; other
            // bullets pass 0.
            var bulletGo = new GameObject()
            {
                name = bullet.RootCaster.name + "_Bullet",
                transform =
                {
                    position = bullet.position.ToVector3U(bullet is TrackBullet ? ((TrackBullet)bullet).Offset[1] : 0),
                    forward = bullet.Direction.ToVector3U(),
                }
            };
            var bulletView = bulletGo.AddComponent<BulletView>();
            bulletView._bm = HonorFore.App.AppMain.Instance.GetManager<BattleManager>();
            bulletView._bullet = bullet;
            bulletView._startHeight = bulletGo.transform.position.y + heigh;
            bullet.AddEvent(Bullet.EBulletEvent.Hit, bulletView._OnBulletHit);
            // worldPositionStays is true, so the pose set above survives the reparenting.
            bulletGo.transform.SetParent(bulletRoot.transform,true);
            if (!string.IsNullOrEmpty(bullet.startEffect))
            {
         
                // The start effect only copies the bullet's pose and is not parented, so it stays
                // where the bullet was launched.
                var effect = bulletView.PlayEffect(bullet.startEffect, null,null,bulletView._bm.CreateEffectObj).transform;
                effect.position = bulletGo.transform.position;
                effect.rotation = bulletGo.transform.rotation;
            }

            // 播放持续特效
            if (!string.IsNullOrEmpty(bullet.continueEffect))
            {
                var effectName = bullet.continueEffect;
                if(level > 0 && bullet.continueEffectIsUpLv)
                {
                    // A positive level picks an upgraded continuous effect, clamped to the last
                    // entry; for example, level 5 with three entries uses index 2.
                    level = Math.Min(level, bullet.continueEffects.Length - 1);
                    effectName = bullet.continueEffects[level];
                }
                bulletView._bulletEffect = bulletView.PlayEffect(effectName, null, null, bulletView._bm.CreateEffectObj);
                // Toggling the effect off and on around the reparent makes its components receive
                // disable and enable calls while under the bullet.
                bulletView._bulletEffect.gameObject.SetActive(false);
                bulletView._bulletEffect.transform.SetParent(bulletGo.transform, true);
                bulletView._bulletEffect.gameObject.SetActive(true);
                bulletView.trails = bulletView._bulletEffect.GetComponentsInChildren<TrailRenderer>();

                if (bullet is ChainBullet)
                {
                    var lineRenderer = bulletView._bulletEffect.GetComponentsInChildren<LineRenderer>();
                    if (lineRenderer != null)
                    {
                        for (int i = 0; i < lineRenderer.Length; i++)
                        {
                            // Chain line renderers start as two points at the origin; _OnBulletHit
                            // fills in the real endpoints.
                            lineRenderer[i].positionCount = 2;
                            lineRenderer[i].SetPosition(0, Vector3.zero);
                            lineRenderer[i].SetPosition(1, Vector3.zero);

                        }
                    }
                }
            }
            bullet.AddEvent(EBulletEvent.BulletDispose, bulletView._OnBulletDestroy);


            if (bullet is ChainBullet)
            {
                if ((bullet as ChainBullet).isFollow)
                {
                    // A following chain bullet keeps the caster in a looping run animation until
                    // the bullet is disposed.
                    bulletView._bm.GetRoleView(bullet.RootCaster).PlayAnim(AnimName.RUN, WrapMode.Loop, 1);

                }
            }

            
            return bulletView;
        }

        /// <summary>
        /// Clears the accumulated trail points of the continuous effect before the object is
        /// destroyed.
        /// </summary>
        private void ClearRenderError()
        {
            if (trails == null || trails.Length<=0) {
                return;
            }
            for (int i =0; i< trails.Length ; i++) {
                if (trails[i] != null) {
                    trails[i].Clear();
                }
            }
        }

        protected BattleRole LastTarget
        {
            // Until the first chain hit is recorded this falls back to the caster, so the first
            // line starts at the caster.
            get { return _lastTarget ?? Bullet.caster; }
            set { _lastTarget = value; }
        }
        public Bullet Bullet { get { return _bullet; } }

        public override GameObject PlayEffect(string effect, Transform effectParent, CallBack<object> callBack, Action<string, Action<GameObject>, ELoadType> customCreate = null)
        {

            // Wraps the callback so that a null callBack is tolerated.
            return base.PlayEffect(effect, effectParent, obj =>
            {
                if (callBack != null)
                {
                    callBack(obj);
                }
            }, customCreate);
        }

        #region 功能方法
        /// <summary>
        /// Hit handler, where args[1] carries the role just hit. Only chain bullets react: the line
        /// runs from the previous target to the locked target with height argument 2. The hit role
        /// then becomes the previous target for the next jump.
        /// </summary>
        private void _OnBulletHit(object[] args)
        {
            // 打到角色
            var lastTarget = (BattleRole)args[1];

            // 链式
            if (_bullet is ChainBullet )
            {
                
                if (_bulletEffect != null )
                {
                    var chainBullet = (ChainBullet)_bullet;
                    var lineRenderer = _bulletEffect.GetComponentsInChildren<LineRenderer>();
                    if(lineRenderer != null)
                    {
                        for(int i =0; i < lineRenderer.Length; i++)
                        {
                            lineRenderer[i].SetPosition(0, LastTarget.position.ToVector3U(2));
                            lineRenderer[i].SetPosition(1, chainBullet.LockedTarget.position.ToVector3U(2));

                        }
                    }

                    LastTarget = lastTarget;
                }

                // The caster plays its skill animation once, and after jumpInterval seconds a
                // timer returns it to the run loop.
                _bm.GetRoleView(_bullet.RootCaster).PlayAnim(AnimName.SKILL, WrapMode.Once, 1);

                TimerManager.AddTimer((float)(((ChainBullet)_bullet).jumpInterval), () =>
                {
                    _bm.GetRoleView(_bullet.RootCaster).PlayAnim(AnimName.RUN, WrapMode.Loop, 1);

                }, true);
            }
        }

        private void _OnBulletDestroy(object[] args)
        {

            // endEffect
            if (!string.IsNullOrEmpty(_bullet.endEffect))
            {
                var effect = PlayEffect(_bullet.endEffect, null, null , _bm.CreateEffectObj).transform;
                effect.position = transform.position;
                effect.rotation = transform.rotation;
            }

            // bulletEffect
            if (_bulletEffect != null)
            {
                // The continuous effect is detached before DisposeEffect, so destroying the bullet
                // object below does not take it along.
                _bulletEffect.transform.parent = null;
                DisposeEffect(_bulletEffect);
            }
            if (_bullet is ChainBullet)
            {
                if ((_bullet as ChainBullet).isFollow)
                {
                    // Mirrors Create: a following chain bullet returns the caster to idle.
                    _bm.GetRoleView(_bullet.RootCaster).PlayAnim(AnimName.IDLE, WrapMode.Loop, 1);

                }
            }
            ClearRenderError();
            Destroy(this.gameObject);
        }
        #endregion
        #region 更新
        
        protected override void Update()
        {
            base.Update();
            // Once the battle has ended, the bullet is only hidden and stops following its logical
            // position.
            if(((Battle)_bm.Battle).IsEnd)
            {
                if (this.gameObject.activeInHierarchy) this.gameObject.SetActive(false);
                return;
            }
            // 更新姿态
            var height = _startHeight;
            float slope = 0;
            if (_bullet is IParabolicMotion)
            {
                var parabolic = (IParabolicMotion)_bullet;
                if (parabolic.ParabolicEnable)
                {
                    var tan = Math.Tan(parabolic.Angle * Math.PI / 180);
                    // Height follows GetParabolicHeight. Infinite progress is treated as 1, and a
                    // zero distance gives h0 = 0.
                    height = GetParabolicHeight(tan, double.IsInfinity(parabolic.Progress) ? 1 : parabolic.Progress, parabolic.Distance != 0 ? _startHeight / parabolic.Distance : 0,parabolic.Distance);
                    // slope is the arc's derivative with respect to distance, 2(-tan - h0)p + tan.
                    // It is passed as the argument for the facing direction so the bullet points
                    // along the curve.
                    slope = (float)(2 * (-tan - _startHeight / parabolic.Distance) * parabolic.Progress + tan);
                }
            }
            base.transform.position = _bullet.position.ToVector3U(height + 0.5f);
            base.transform.forward = _bullet.Direction.ToVector3U(slope);
        }


        public float GetParabolicHeight(double selta, double range, double h0,double distance)
        {

            // With h0 = startHeight / distance, the curve equals startHeight at range 0 and 0 at
            // range 1. Example: 45 degrees (tan 1), startHeight 2 and distance 10 give h0 0.2, and
            // at range 0.5 the height is ((-1.2)(0.25) + 0.5 + 0.2) * 10 = 4.
            return (float)(((-selta - h0) * range * range + selta * range + h0)*distance);
        }
        #endregion

        public static void ClearEffect()
        {
            // Disposes each child of the shared effect root inherited from DummyView.
            if (_effectRoot.transform.childCount > 0)
            {
                for (int i = 0; i < _effectRoot.transform.childCount; i++)
                {
                    DisposeEffect(_effectRoot.transform.GetChild(i).gameObject);
                
                }
            }
        }
    }
}
