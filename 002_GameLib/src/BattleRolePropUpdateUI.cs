/*
 * Drives a battle health bar that follows a group of role views and shows their combined health,
 * shield and the first role's rage as three sliders. Init must be called first: it finds the
 * sliders, picks the fill sprite by camp, collects the roles behind the views, sets the starting
 * values and the screen position, then enables OnUpdate. Each frame OnUpdate recomputes the target
 * fractions and eases the shown values toward them. When the health fraction reaches zero and the
 * phalanx is dead or the role is a boss, the bar destroys itself and dispatches PhalanxDeath.
 * GetAnchoredPosition and ChangePosition place the bar over the living troops in screen space.
 */
using System.Collections;
using UnityEngine;
using HonorFore.App;
using UnityEngine.UI;
using BattleSystem;
using HonorCore.Mathlib;
using HonorCore.Set;
using HonorCore;

namespace GameLib
{
    /// <summary>
    /// 战斗中 血条刷新界面
    /// </summary>
    public class BattleRolePropUpdateUI : MonoSwitch
    {
        /// <summary>
        /// Found by child name in Init; the other bars are looked up the same way.
        /// </summary>
        private Slider m_HpSlider;
        private Slider m_ShieldSlider;
        private Slider m_EnergySlider;
        private Transform m_Transform;
        /// <summary>
        /// Stays false until Init finishes, so OnUpdate does nothing when Init never ran or
        /// returned early.
        /// </summary>
        private bool m_canUpdate = false;

        /// <summary>
        /// Shown fractions in 0..1; each eases toward the target fraction computed in OnUpdate.
        /// </summary>
        private double _hp = 0;
        /// <summary>
        /// Lerp factor that grows by deltaTime while the shown value differs from its target, and
        /// resets to 0 once they match.
        /// </summary>
        private float _hpLerp = 0;
        private double _shield = 0;
        private float _shieldLerp = 0;
        private double _rage = 0;
        private float _rageLerp = 0;

        private string buleBlood = "blood_blue";
        private string redBlood="blood_red";

        /// <summary>
        /// Parallel arrays: mBattleRoles[i] is the role behind mRoleViews[i].
        /// </summary>
        private RoleView[] mRoleViews;
        /// <summary>
        /// The role of the first view, which supplies rage, camp, boss type and the phalanx death
        /// check.
        /// </summary>
        private BattleRole m_BattleRole;
		private BattleRole[] mBattleRoles;

        BattleManager _bm;



        /// <summary>
        /// Target position that ChangePosition eases the bar toward.
        /// </summary>
        public Vector2 willTo;







        /// <summary>
        /// 初始化血条
        /// </summary>
        /// <param name="roleViews">跟随对象</param>
        public void Init(RoleView[] roleViews, int Camp)
        {
            thisRect = transform as RectTransform;
            m_Transform = transform;
            m_HpSlider = m_Transform.Find("HpBar").GetComponent<Slider>();
			m_EnergySlider = m_Transform.Find("EnergyBar").GetComponent<Slider>();
			m_ShieldSlider = m_Transform.Find("SjieldBar").GetComponent<Slider>();

            AorImage _image = m_HpSlider.transform.Find("Fill").GetComponent<AorImage>();
            // Attacker-camp bars get the blue fill and every other camp gets the red one.
            _image.LoadImage("Atlas/BattleView/RGBA/BattleView_RGBA", Camp == BattleCamps.Attacker ? buleBlood : redBlood); 
            _bm = AppMain.Instance.GetManager<BattleManager>();
            
            // Returning here leaves m_canUpdate false, so OnUpdate stays idle while the object is
            // being destroyed.
            if (_bm.Battle == null)
            {
                Destroy(gameObject);
                return;
            }
            mRoleViews = roleViews;
            m_BattleRole = roleViews[0].GetController<BattleRoleController>().BattleRole;
            mBattleRoles = new BattleRole[mRoleViews.Length];
            for (int i = 0; i < mRoleViews.Length; i++)
            {
                mBattleRoles[i] = roleViews[i].GetController<BattleRoleController>().BattleRole;
            }

            nowHp = 0;
            maxHp = 0;
            for (int i = 0; i < mBattleRoles.Length; i++)
            {
                // Dead roles add nothing to current health but still count toward the maximum,
                // e.g. two roles of 500 max HP with one dead at 300 HP left gives 0 / 1000.
                nowHp += mBattleRoles[i].CheckDeath() ? 0 : mBattleRoles[i].Data[ERoleProperty.Hp];
                maxHp += mBattleRoles[i].Data[ERoleProperty.MaxHp];
            }

            _hp = nowHp / maxHp;
            _rage = m_BattleRole.Data[ERoleProperty.Rage] / m_BattleRole.Data[ERoleProperty.MaxRage];
            m_HpSlider.value = (float)_hp;
			m_ShieldSlider.value =0;
			m_EnergySlider.value = (float)_rage;
            thisRect.anchoredPosition = GetAnchoredPosition();

            m_canUpdate = true;
        }
        /// <summary>
        /// Fields reused every frame by OnUpdate rather than allocated per call.
        /// </summary>
        double nowHp, shieldHp, maxHp,hp,shieldp,rage;
        protected override void OnUpdate()
        {
            base.OnUpdate();
            if(!m_canUpdate)
            {
                return;
            }
            
            nowHp = 0;
            maxHp = 0;
            // Shield totals come only from living roles.
            double allShields = 0;
            for(int i =0;i< mBattleRoles.Length;i++)
            {
                if(!mBattleRoles[i].CheckDeath())
                {
                    nowHp += mBattleRoles[i].Data[ERoleProperty.Hp];
                    ArrayList<ShieldEffect> effects= mBattleRoles[i].Shields();
                    for( int j= 0;j<effects.Size;j++)
                    {
                        allShields += effects[j].RealShield;
                    }
                }
                maxHp += mBattleRoles[i].Data[ERoleProperty.MaxHp];
            }

            // Shields widen the denominator of both fractions, e.g. nowHp 600, maxHp 1000, shields
            // 250 gives hp 600/1250 = 0.48 and shieldp 850/1250 = 0.68, so the shield bar ends
            // above the health bar by the shield share.
            hp = nowHp / (maxHp+ allShields);
            shieldp = (nowHp+ allShields) / (maxHp + allShields);
            rage = m_BattleRole.Data[ERoleProperty.Rage] / m_BattleRole.Data[ERoleProperty.MaxRage];

            if (_hp != hp)
            {
                // With deltaTime 0.1 and a shown value of 1.0 heading to 0.5, the first frame uses
                // factor 0.1 (0.95), the next 0.2 (0.86); once the factor reaches 1 Mathf.Lerp
                // clamps and lands on the target.
                _hpLerp += Time.deltaTime;
                _hp = Mathf.Lerp((float)_hp, (float)hp, _hpLerp);
            }
            else
            {
                _hpLerp = 0;
            }
            if (_rage != rage)
            {
                _rageLerp += Time.deltaTime;
                _rage = Mathf.Lerp((float)_rage, (float)rage, _rageLerp);
            }
            else
            {
                _rageLerp = 0;
            }


            if (_shield != shieldp)
            {
                _shieldLerp += Time.deltaTime;
                _shield = Mathf.Lerp((float)_shield, (float)shieldp, _shieldLerp);
            }
            else
            {
                _shieldLerp = 0;
            }
            
            m_HpSlider.value = (float)_hp;
            m_ShieldSlider.value = (float)_shield;
            m_EnergySlider.value = (float)_rage;

            // Tests the computed target, not the eased value, so destruction does not wait for the
            // bar animation.
            if (hp <= 0)
            {
                if (m_BattleRole.CheckPhalanxDeath() || m_BattleRole.Data.battleRoleType == EBattleRoleType.BOSS)
                {
                    // Unity defers Destroy to the end of the frame, so the event below is still
                    // dispatched.
                    Destroy(gameObject);
                    AppMain.Instance.GlobalEvent.DispatchEvent(eName.PhalanxDeath, m_BattleRole.Camp);
                }
            }
        }



        RectTransform thisRect;
        /// <summary>
        /// 调整回原来位置
        /// </summary>
        public void ChangePosition()
        {
            if (thisRect != null)
            {
                // The factor is deltaTime times the target frame rate, about 1 when the frame rate
                // matches the target; Vector2.Lerp clamps it to 0..1.
                thisRect.anchoredPosition = Vector2.Lerp(thisRect.anchoredPosition, willTo, Time.deltaTime * Application.targetFrameRate);
            }
        }
        public Vector2 anchorPosition { get { return thisRect.anchoredPosition; } }
        #region 世界空间转换为屏幕空间
        Vector3d vec3To3d(Vector3 vec3)
        {
            return new Vector3d(vec3.x, vec3.y, vec3.z);
        }
        /// <summary>
        /// 计算方法，保证镜头移动时 血条的位置设定正确
        /// </summary>
        public Vector2 GetAnchoredPosition()
        {
            if (null != _bm && mRoleViews!=null && mBattleRoles!=null)
            {
                AABB3d aabb = new AABB3d().Reset();
                int pointCount = 0;
                // Starts at index 1; only living TroopView members add points to the box.
                for (int i = 1; i < mRoleViews.Length; i++)
                {
                    if (mRoleViews[i] != null && !mBattleRoles[i].CheckDeath() && mRoleViews[i] is TroopView)
                    {
                        pointCount++;
                        aabb.AddPoint(vec3To3d(mRoleViews[i].transform.position));
                    }
                }
                // With no living troops, falls back to the first view's position.
                if (pointCount == 0 && mRoleViews!=null&& mRoleViews.Length>0 &&  mRoleViews[0] != null)
                {
                    pointCount++;
                    aabb.AddPoint(vec3To3d(mRoleViews[0].transform.position));
                }


                // With no points the bar is sent to a far-off point.
                Vector3d vec= (pointCount == 0 ? new Vector3d(100000, 100000, 0) : aabb.Center);
                // Lifts the point one world unit, projects it through the battle camera, then adds
                // 60 units upward in screen space.
                return GameUtils.WorldToViewPoint(_bm.battleCamera, new Vector3((float)vec.x, (float)vec.y, (float)vec.z) + new Vector3(0, 1))+new Vector2(0,60);
            }
            else
            {
                Debug.LogError("致命错误!");
                return new Vector2(0f,100f);
            }
        }
        #endregion
    }
}
