/*
 * Guide step that tweens a named scene object to a local position and marks the step done when the
 * tween completes. The owning sequence is held in a wait state while the object moves.
 */
using UnityEngine;
using DG.Tweening;

namespace GameLib
{
    /// <summary>
    /// 移动指引
    /// </summary>
    public class GuideMoveAction : GuideAction
    {
        private string m_Path;
        private Vector3 m_EndPos;
        private float m_Duration;

        private Transform m_TargetTrans;
        private bool m_IsInMove;

        public GuideMoveAction(GuideActionConfig config, int index = 0)
            : base(config, index)
        {
            // With fewer than three Param rows the target, position and duration keep their
            // defaults, and Execute always returns false.
            if (Config.Param.Length < 3) return;

            m_Path = Config.Param[0][0];

            // Param[1] holds the x, y and z of the end position, in the target's local space.
            m_EndPos = new Vector3(StringUtils.Str2Float(Config.Param[1][0]), StringUtils.Str2Float(Config.Param[1][1]), StringUtils.Str2Float(Config.Param[1][2]));

            m_Duration = StringUtils.Str2Float(Config.Param[2][0]);
        }

        public override bool Execute()
        {
            if (!Condition())
            {
                return false;
            }

            if (Config.Param.Length < 3) return false;

            // The object is looked up by name or path on every call, so Execute returns false
            // until it exists.
            GameObject target = GameObject.Find(m_Path);
            m_TargetTrans = target != null ? target.transform : null;

            if (m_TargetTrans == null) return false;

            SetMask();

            // Repeated calls while the tween runs return true without starting a second tween.
            if (!m_IsInMove)
            {
                m_IsInMove = true;
                SetWait(true);
                m_TargetTrans.DOLocalMove(m_EndPos, m_Duration).OnComplete(() =>
                {
                    m_IsInMove = false;
                    // Marks the step done, which reports progress once, then advances the owner
                    // and lifts the wait.
                    IsCanNext = true;
                    SetIndex();
                    SetWait(false);
                });
            }
            return true;
        }
    }
}
