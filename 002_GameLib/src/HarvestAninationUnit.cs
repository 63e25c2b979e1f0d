/*
 * Animates a resource icon flying to its matching icon on a shared resource title view, then
 * destroys itself. Init sets the resource type and loads the sprite, and ShowFlyEffect starts from
 * the load callback. The static mResTitleView must be set first, or the unit destroys itself
 * without moving.
 */
using DG.Tweening;
using HonorFore;
using HonorFore.App;
using HonorFore.GUI.AorUI.Components;
using HonorFore.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace GameLib
{
    public class HarvestAninationUnit : MonoSwitch
    {
        /// <summary>
        /// Shared by every unit. When it is null, ShowFlyEffect destroys the unit instead of
        /// animating it.
        /// </summary>
        public static ResTitleView mResTitleView = null;
        private ImageMapping mIcon;

        private ResType mResType;

        private RectTransform mMoveElement;

        private int mLeftOrRight;
        private AorImage mImageIcon;

        public override void OnAwake()
        {
            base.OnAwake();
            mMoveElement = transform.GetComponent<RectTransform>();
            mIcon = transform.GetComponent<ImageMapping>();
            mImageIcon = transform.GetComponent<AorImage>();
        }

        public void Init(ResType _ResType)
        {
            mResType = _ResType;
            gameObject.SetActive(true);

            string sprName = GameUtils.GetResSpriteNameByType_2(mResType);
            // The fly effect starts only inside the load callback, after the sprite chosen for the
            // resource type is applied.
            mImageIcon.LoadImage("Atlas/Common/RGB/Common_RGB", sprName, (AorImage _ReturnImag) =>
            {
                 ShowFlyEffect();
            }, "");
        }

        void ShowFlyEffect()
        {
            if (mResTitleView == null)
            {
                GameObject.Destroy(gameObject);
                return;
            }

            Vector2 pos = mResTitleView.GetResIconScreenAnchorPosition(mResType);
            // If the title view returns an x of -10000, the unit is destroyed without animating.
            if (pos.x == -10000)
            {
                GameObject.Destroy(gameObject);
                return;
            }

            Vector2 startPos = mMoveElement.anchoredPosition;
            startPos.x += UnityEngine.Random.Range(-30, 30);
            startPos.y += UnityEngine.Random.Range(0, 10);
            mMoveElement.anchoredPosition = startPos;

            // Snaps the Y rotation between 0 and 180 degrees every 0.25 s and restarts forever, so
            // the icon appears to flip.
            Sequence flipSequence = DOTween.Sequence();
            flipSequence.Append(transform.DORotateQuaternion(Quaternion.Euler(0, 0, 0), 0));

            flipSequence.AppendInterval(0.25f);
            flipSequence.Append(transform.DORotateQuaternion(Quaternion.Euler(0, 180, 0), 0));

            flipSequence.AppendInterval(0.25f);
            flipSequence.SetLoops(-1, LoopType.Restart).SetEase(Ease.Linear);

            flipSequence.Play();

            // The midpoint lies 80% of the way to the target before the random horizontal offset.
            // For example, going from (0,0) to (100,200) gives (80,160).
            Vector2 midPos = Vector3.Lerp(mMoveElement.anchoredPosition, pos, 0.8f);
            if (startPos.x < mMoveElement.anchoredPosition.x)
            {
                midPos.x += UnityEngine.Random.Range(-70, 0);
            }
            else
            {
                midPos.x += UnityEngine.Random.Range(70, 0);
            }
            Sequence seq = DOTween.Sequence();
            seq.Append(mMoveElement.DOAnchorPos(midPos, 0.2f, false).SetEase(Ease.Linear));
            seq.Append(mMoveElement.DOAnchorPos(pos, 0.6f, false).SetEase(Ease.Linear));
            // The movement takes 0.2 s plus 0.6 s. At 0.98 s the rotation eases back to 0 over 0.1
            // s, so OnComplete fires at about 1.08 s.
            seq.Insert(0.98f, transform.DORotateQuaternion(Quaternion.Euler(0, 0, 0), 0.1f));
            seq.SetEase(Ease.Linear).OnComplete(() =>
            {
                GameObject.Destroy(gameObject);
                mResTitleView.ShiningResIcon(mResType);
            });
        }

    }
}
