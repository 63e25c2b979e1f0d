/*
 * Client-side bullet visuals not tied to a logical Bullet. AnalogBulletView homes on a target
 * RoleView every frame using a CommonAttackSkillConfig, optionally lifting itself along an arc,
 * and plays the config's end effect on arrival. DummyBulletView flies straight along
 * DummyBulletData.Direction at Speed and writes its position and travelled distance back into that
 * data. At full progress it snaps to endPos, shows the end effect and calls mBoomCall, then
 * destroys itself two seconds later. Both views use the same parabola formula, whose height falls
 * from the start height to zero as progress goes from 0 to 1.
 */
using HonorCore.Misc;
using HonorFore.App;
using HonorFore.Asset;
using System;
using System.Linq;
using UnityEngine;
using HonorFore.Graphics;
using HonorCore;
using HonorCore.Time;
using BattleSystem;

namespace GameLib
{
    /// <summary>
    /// Mutable flight state shared with DummyBulletView; the view advances runDistance and position
    /// and sets isEnd.
    /// </summary>
    class DummyBulletData : IParabolicMotion
    {
        public Vector3 position;
        public float Speed;
        public Vector3 startPos;//子弹的开始位置
        public Vector3 endPos;//子弹的结束位置
        public string objectPath;
        public string endEffectPath;
        public Vector3 Direction ;//子弹的方向

        public float runDistance;//子弹已经飞的距离
        public bool isEnd;

        /// <summary>
        /// Progress is travelled distance over total distance. A zero Distance with some distance
        /// travelled yields infinity, which the view treats as 1.
        /// </summary>
        public double Progress { get { return runDistance / (float)Distance; } }
        public bool ParabolicEnable { get; set; }

        public double Angle { get; set; }

        public double Distance { get; set; }
    }
    /// <summary>
    /// 模拟子弹，朝着指定对象赶过去
    /// </summary>
    class AnalogBulletView : DummyView
    {
        BattleSystem.CommonAttackSkillConfig config;
        RoleView targetView;
        Vector3 starPos;
        BattleManager _bm;
        GameObject _bulletEffect;
        TrailRenderer[] trails;
        /// <summary>
        /// Suffix appended to the caster's name to name the bullet object.
        /// </summary>
        const string Bullet = "_Bullet";
        float _startHeight;
        public static AnalogBulletView
            Create(BattleSystem.CommonAttackSkillConfig config, RoleView caster, RoleView target, int level,float heigh)
        {
            GameObject bulletObj = new GameObject();
            bulletObj.name = caster.gameObject.name + Bullet;
            AnalogBulletView view = bulletObj.AddComponent<AnalogBulletView>();
            view._bm = AppMain.Instance.GetManager<BattleManager>();
            view.config = config;
            // The bullet starts heigh above the caster, and _startHeight adds heigh again to that
            // y. For example, a caster at y 0 with heigh 1 gives a start y of 1 and _startHeight
            // 2.
            view.starPos = caster.transform.position + new Vector3(0, heigh, 0);
            bulletObj.transform.position = view.starPos;
            view._startHeight = bulletObj.transform.position.y + heigh;
            // delta is the tangent of the launch angle in degrees, or 0 when there is no config.
            view.delta = view.config == null ? 0 : Math.Tan((view.config.Angle) / 180 * Math.PI);
            //load effect
            view.targetView = target;
            bulletObj.transform.SetParent(BulletView.bulletRoot.transform,true);
            if (view.config != null)
            {
                
                if (!string.IsNullOrEmpty(view.config.ContinueEffect))
                {
                    string effectPath = view.config.ContinueEffect;

                    if (level > 0 && view.config.ContinueEffectAdd != null)
                    {
                        // A positive level selects an upgraded continuous effect, clamped to the
                        // last entry.
                        level = Math.Min(level, view.config.ContinueEffectAdd.Length-1);
                        effectPath = view.config.ContinueEffectAdd[level];
                    }
                    view._bulletEffect = view.PlayEffect(effectPath, null, null, view._bm.CreateEffectObj);
                    // Same off, reparent, on sequence as in BulletView, so the effect is enabled
                    // again under the bullet.
                    view._bulletEffect.gameObject.SetActive(false);
                    view._bulletEffect.transform.SetParent(bulletObj.transform, true);
                    view._bulletEffect.gameObject.SetActive(true);
                    view.trails = view._bulletEffect.GetComponentsInChildren<TrailRenderer>();
                }
            }
            else
            {
                // Without a config the object is destroyed, but the component is still returned to
                // the caller.
                GameObject.Destroy(bulletObj);
            }
            return view;
        }


        /// <summary>
        /// 清除独孤渲染的脏，不清除的话会出现拖尾被拉长
        /// </summary>
        private void ClearRenderError()
        {
            if (trails != null&&trails.Length>0)
            {
                for (int i = 0; i < trails.Length; ++i )
                {
                    if (trails[i] != null)
                    {
                        trails[i].Clear();
                    }
                }
            }
        }


        readonly float distanceMin = 0.05f;
        /// 飞行过程计算
        protected override void Update()
        {
            base.Update();

            if (_bm.Battle.IsEnd)
            {
                if (gameObject.activeInHierarchy)
                {
                    gameObject.SetActive(false);
                }
                return;
            }
            if (config != null&&targetView != null)
            {
                var thisPos = cacheTrans.position;
                var targetNowPos = targetView.cacheTrans.position;
                // Total horizontal distance is measured from the launch point to the target's
                // current position, so it changes as the target moves.
                double distance = (Math.Sqrt(Math.Pow(targetNowPos.z - starPos.z, 2) + Math.Pow(targetNowPos.x - starPos.x, 2)));

                if (distance < 0.01)//总距离若太短
                {
                    BulletBoom();
                    return;
                }
                /// 判断是否已到达目标
                if (Math.Pow(targetNowPos.z - thisPos.z, 2) + Math.Pow(targetNowPos.x - thisPos.x, 2) < 0.1f)
                {
                    // Arrival means a squared horizontal distance under 0.1, about 0.32 units.
                    BulletBoom();
                }
                else
                {
                    // Steps toward the target by bulletSpeed times the frame time; for example,
                    // speed 10 at 0.02 s moves 0.2 units.
                    Vector3 thisTimeMove = (targetNowPos - thisPos).normalized * (float)(config.bulletSpeed * Time.deltaTime);
                    thisPos = thisPos + thisTimeMove;
                    float height = _startHeight;
                    float positive = 0;
                    if(config.Angle != 0)
                    {
                        double distanceNow = Math.Sqrt(Math.Pow(thisPos.z - starPos.z, 2) + Math.Pow(thisPos.x - starPos.x, 2));
                        // inputs is horizontal progress from the launch point, 0 at the start and
                        // near 1 at the target.
                        float inputs = (float)(distanceNow / distance);
                        // The arc is added on top of _startHeight and adds nothing once progress
                        // reaches 1.
                        height = height + GetParabolicHeight(delta, inputs, _startHeight/distance, distance);
                        // positive is the arc's slope at this progress and becomes the y of the
                        // forward vector, tilting the bullet along the curve.
                        positive = (float)(2 * (-delta - _startHeight/distance) * distanceNow / distance + delta);
                    }
                    cacheTrans.position = new Vector3(thisPos.x, height, thisPos.z);

                    Vector3 dir = (targetView.cacheTrans.position - thisPos).normalized;
                    
                    cacheTrans.forward = new Vector3(dir.x, positive, dir.z);
                    
                }
            }
            else
            {
                BulletBoom();
            }

        }
        double delta;
        private void BulletBoom()
        {
            // The end effect copies the bullet's pose and is not parented, so it outlives the
            // destroyed bullet.
            if (config != null && !string.IsNullOrEmpty(config.EndEffect))
            {
                Transform endEffectTran = PlayEffect(config.EndEffect, null, null, _bm.CreateEffectObj).transform;
                endEffectTran.position = transform.position;
                endEffectTran.rotation = transform.rotation;
            }
            ClearRenderError();
            Destroy(gameObject);
        }

        /// <summary>
        /// 抛物线方程计算
        /// </summary>
        /// <param name="selta">抛物线方程二次项系数</param>
        /// <param name="range">x(0~1)</param>
        /// <param name="h0">抛物线方程的常数项</param>
        /// <param name="distance">子弹飞行的总长度（换算成抛物线的变化存在差异）</param>
        /// <returns>y</returns>
        public float GetParabolicHeight(double selta, double range, double h0,double distance)
        {
            // Equals h0 * distance at range 0 and 0 at range 1; at the start, selta is the rise
            // per unit of distance.
            return (float)(((-selta - h0) * range * range + selta * range + h0) * distance);
        }
    }

    /// <summary>
    /// 子弹表现
    /// </summary>
    class DummyBulletView : DummyView
    {
        /// <summary>
        /// Called once when the bullet reaches its end, after the end effect load has been
        /// requested.
        /// </summary>
        public CallBack mBoomCall;
        //子弹数据
        public DummyBulletData m_Data;
        Transform mObjectTran;
        Transform mEndEffectTran;
        Transform mTran;
        float _startHeight;
        public static DummyBulletView Create(DummyBulletData _dummyBulletData, CallBack _boomCall = null)
        {
            GameObject go = new GameObject();
            DummyBulletView _view = go.AddComponent<DummyBulletView>();
            _view.m_Data = _dummyBulletData;
            _view.mBoomCall = _boomCall;
            // Arc heights are computed from startPos.y; Update adds endPos.y on top.
            _view._startHeight = _dummyBulletData.startPos.y;
            go.transform.position = _dummyBulletData.startPos;
            if (!string.IsNullOrEmpty(_dummyBulletData.objectPath))
            {
                // The model loads asynchronously; mObjectTran stays null until it arrives, and
                // BulletBoom checks for that.
                ResourceTool.CreatObj(_dummyBulletData.objectPath, (obj) =>
                {
                    if (obj == null)
                    {
                        return;
                    }


                    obj.transform.SetParent(go.transform, false);
                    obj.transform.localPosition = Vector3.zero;
                    obj.transform.localScale = Vector3.one;
                    _view.mObjectTran = obj.transform;
                    // Shadows are added only when the graphics quality level is above 0.
                    if (AppMain.Instance.GetManager<GraphicsManager>().GraphicsQuality> 0)
                    {
                        AppMain.Instance.GetManager<GraphicsManager>().AddShadow(obj);
                    }
                }, ELoadType.Default, true);
            }
            return _view;
        }
        protected override void Awake()
        {
            base.Awake();
            // Caches the transform for the per-frame updates.
            mTran = transform;
        }

        private float checkDistance = 1;

        protected override void Update()
        {
            base.Update();            
                        
            float y = _startHeight;

            //开启抛物线
            if (m_Data != null && !m_Data.isEnd)
            {
                // Facing is the raw Direction, so the arc does not tilt this bullet.
                mTran.forward = m_Data.Direction;
                if (m_Data.ParabolicEnable)
                {
                    double delta = Math.Tan((m_Data.Angle) / 180 * Math.PI);
                    // Infinite progress is clamped to 1, and a zero Distance gives h0 = 0.
                    y = GetParabolicHeight(delta, double.IsInfinity(m_Data.Progress) ? 1 : m_Data.Progress, m_Data.Distance != 0 ? (_startHeight / m_Data.Distance) : 0, m_Data.Distance);
                }
                // Only the x and z parts of Direction move the bullet, so runDistance counts
                // horizontal travel.
                Vector3 thisTimeMove = new Vector3(m_Data.Direction.x * m_Data.Speed * Time.deltaTime, 0, m_Data.Direction.z * m_Data.Speed * Time.deltaTime);
                // Height is the arc value above endPos.y; without the arc it stays _startHeight
                // above it.
                mTran.position = new Vector3(mTran.position.x + m_Data.Direction.x * m_Data.Speed * Time.deltaTime, y + m_Data.endPos.y, mTran.position.z + m_Data.Direction.z * m_Data.Speed * Time.deltaTime);
                m_Data.runDistance += thisTimeMove.magnitude;
                m_Data.position = mTran.position;

                // At full progress the position snaps exactly to endPos, and isEnd stops further
                // updates.
                if (m_Data.Progress >= 1)
                {
                    mTran.position = m_Data.endPos;
                    m_Data.isEnd = true;
                    BulletBoom();
                }
            }            
        }

        void BulletBoom()
        {
            if (mObjectTran != null)
            {
                mObjectTran.gameObject.SetActive(false);
            }

            // The end effect is parented to the bullet object, so it is removed together with it.
            if (!string.IsNullOrEmpty(m_Data.endEffectPath))
            {
                ResourceTool.CreatObj(m_Data.endEffectPath, (obj) =>
                {
                    if (obj == null)
                    {
                        return;
                    }
                    obj.transform.SetParent(gameObject.transform, false);
                    obj.transform.localScale = Vector3.one;
                    obj.transform.localPosition = Vector3.zero;
                    mEndEffectTran = obj.transform;
                }, ELoadType.Default, true);
            }
            // The object is destroyed two seconds later, so the end effect stays visible that
            // long.
            TimerManager.AddTimer(2, BulletDestroy);
            if (mBoomCall != null)
            {
                mBoomCall();
            }
        }

        private void OnDestroy()
        {
            // Drops the pending timer so it does not fire for a destroyed view.
            TimerManager.RemoveTimer(BulletDestroy);
        }

        public void BulletDestroy()
        {
            // Unity's overloaded equality makes a destroyed component compare equal to null, so a
            // late timer call returns here.
            if (this == null)
            {
                return;
            }
            Destroy(gameObject);
        }

        /// <summary>
        /// 抛物线方程计算
        /// </summary>
        /// <param name="selta">抛物线方程二次项系数</param>
        /// <param name="range">x(0~1)</param>
        /// <param name="h0">抛物线方程的常数项</param>
        /// <param name="distance">子弹飞行的总长度（换算成抛物线的变化存在差异）</param>
        /// <returns>y</returns>
        public float GetParabolicHeight(double selta, double range, double h0, double distance)
        {
            return (float)(((-selta - h0) * range * range + selta * range + h0) * distance);
        }
        
    }
}
