/*
 * Drives one troop sprite on a march line through a GPUSpritePlay component: the play state picks
 * its column and the facing direction picks its row. Init must run first, since the other methods
 * write to that component. MoveToPos tweens the troop to a target at constant speed while it faces
 * the way it moves, then switches it to the attack animation facing the line direction on arrival.
 * StopSequence cancels that tween and restores full opacity, and SetAlpha fades the sprite through
 * a ChangeNum component.
 */
using DG.Tweening;
using HonorCore.Misc;
using HonorFore.GUI.AorUI.Components;
using UnityEngine;

namespace GameLib
{
    /// <summary>
    /// 架马部队
    /// </summary>
    class MarchRoleItem : MonoBehaviour
    {
        /// <summary>
        /// transform
        /// </summary>
        private Transform mTran;

        /// <summary>
        /// 是否开始播放队攻防
        /// </summary>
        private bool isPlayAnimaiton;

        /// <summary>
        /// 修改透明度
        /// </summary>
        private ChangeNum mChangeNumContent;

        /// <summary>
        /// Builds the play state's name and the direction's number, each followed by an underscore;
        /// for example, Move with direction 3 gives "Move_3_". It needs mLineData, which Init sets.
        /// </summary>
        public string PlaySpriteName
        {
            get
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                sb.Append(m_PlayState.ToString());
                sb.Append("_");
                sb.Append((int)mLineData.direction);
                sb.Append("_");
                return sb.ToString();
            }
        }

        /// <summary>
        /// 停止动画
        /// </summary>
        public void StopSequence()
        {
            // Kills the tween without completing it, so the OnComplete switch to attack and the
            // callback do not run. It relies on MoveToPos having created the sequence.
            mySequence.Kill(false);
            m_ShaderPlayer.Alpha = 1f;
            isPlayAnimaiton = false;
        }

        /// <summary>
        /// GPU动画播放类组件
        /// </summary>
        private GPUSpritePlay m_ShaderPlayer;
        /// <summary>
        /// 动画播放状态
        /// </summary>
        private MapLinePlayerState m_PlayState;
        /// <summary>
        /// 方向
        /// </summary>
        private MapLineData mLineData;
        private int mDirection;
        /// <summary>
        /// 移动部队速度
        /// </summary>
        private float mRoleItemSpeed = 0.7f;

        //移动到目标位置
        private Sequence mySequence;
        public void MoveToPos(Transform target, MapLineData _troopLineData,CallBack _call = null)
        {
            float distance = Vector3.Distance(mTran.localPosition, target.localPosition);
            Vector2 dir = new Vector2(target.localPosition.x - mTran.localPosition.x, target.localPosition.y - mTran.localPosition.y);
            Vector2 par = dir.normalized;
            // Turns the normalised offset toward the target into the facing used while walking.
            MapLineData _lineData =  MathUtils.GetMapArmyDirectionRow(par, 16);
            mySequence = DOTween.Sequence();
            // On arrival the troop turns to the supplied line direction and plays the attack
            // animation, but only while the flag set in OnStart is still true; the optional
            // callback runs either way.
            mySequence.OnComplete(() =>
            {
                if (isPlayAnimaiton)
                {
                    SetAnimationState(MapLinePlayerState.Attack);
                    SetDirection(_troopLineData);
                }
                if (_call != null)
                    _call();
            });
            mySequence.OnStart(() =>
            {
                SetDirection(_lineData);
                isPlayAnimaiton = true;
            });
            // A linear tween lasting distance / mRoleItemSpeed seconds; for example, a distance of
            // 1.4 at speed 0.7 takes 2 seconds.
            mySequence.Append(mTran.DOLocalMove(target.localPosition, distance / mRoleItemSpeed).SetEase(Ease.Linear));
        }

        private void Awake()
        {
            // Cached here because MoveToPos reads it.
            mTran = transform;
        }

        /// <summary>
        /// 初始化图层属性材质
        /// </summary>
        /// <param name="_data"></param>
        /// <param name="_state"></param>
        /// <param name="_material"></param>
        public void Init(MapLineData _data, MapLinePlayerState _state, Material _material)
        {
            // The component is added before the state and direction are applied, because both
            // write to it.
            m_ShaderPlayer = GameUtils.AddComponent<GPUSpritePlay>(gameObject);
            m_ShaderPlayer.Init(_material, 10002);
            m_PlayState = _state;
            SetAnimationState(_state);
            SetDirection(_data);
        }

        /// <summary>
        /// 初始化部队
        /// </summary>
        private void InitRole()
        {
            m_ShaderPlayer.PlayColumn = (int)m_PlayState;
        }

        /// <summary>
        /// 设置方向
        /// </summary>
        /// <param name="_data"></param>
        public void SetDirection(MapLineData _data)
        {
            mLineData = _data;
            m_ShaderPlayer.PlayRow = (int)mLineData.direction;
        }

        /// <summary>
        /// 设置动画状态
        /// </summary>
        /// <param name="_state"></param>
        public void SetAnimationState(MapLinePlayerState _state)
        {
            // Stores the state first; the column, play speed and base are then derived from it in
            // that order.
            m_PlayState = _state;
            InitRole();
            SetAnimationPlay();
            SetBaseHorizontal();
        }

        /// <summary>
        /// 播放动画速度
        /// </summary>
        private void SetAnimationPlay()
        {
            // States other than Move and Attack keep the previous speed.
            switch (m_PlayState)
            {
                //移动
                case MapLinePlayerState.Move:
                    m_ShaderPlayer.PlaySpeed = 15;
                    break;
                //攻防
                case MapLinePlayerState.Attack:
                    m_ShaderPlayer.PlaySpeed = 10;
                    break;
            }
        }

        /// <summary>
        /// 播放haveBase处理
        /// </summary>
        private void SetBaseHorizontal()
        {
            switch (m_PlayState)
            {
                //移动
                case MapLinePlayerState.Move:
                    m_ShaderPlayer.BaseHorizontal = 0;
                    break;
                //攻防
                case MapLinePlayerState.Attack:
                    // Integer Random.Range excludes its upper bound, so the base is between 0 and
                    // 7.
                    int randomNum = UnityEngine.Random.Range(0, 8);
                    m_ShaderPlayer.BaseHorizontal = randomNum;
                    break;
            }
        }

        /// <summary>
        /// 修改部队透明度
        /// </summary>
        /// <param name="_alpha"></param>
        /// <param name="_duration"></param>
        public void SetAlpha(float _alpha, float _duration)
        {
            // Fades from the current alpha to _alpha over _duration, writing each step into the
            // shader player's alpha.
            mChangeNumContent = GameUtils.AddComponent<ChangeNum>(gameObject);
            mChangeNumContent.Init(m_ShaderPlayer.Alpha, m_ShaderPlayer.Alpha, _alpha, _duration,(alpha => { m_ShaderPlayer.Alpha = alpha; }), false, null, int.MaxValue);
        }
    }

}
