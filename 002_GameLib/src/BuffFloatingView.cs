/*
 * Shows a short-lived buff effect image over a battle unit that pops in, drifts up, fades and then
 * destroys itself. LeaseStateEffect must be called once after OnAwake. It parents the view under
 * the battle page, starts the tweens and sets the target. Only after that does OnUpdate pin the
 * view to the target's screen position each frame. The view is hidden while the shared
 * BattleManager reports IsEnd or IsPass, and shown again otherwise.
 */
using DG.Tweening;
using HonorFore.App;
using HonorFore.GUI.AorUI;
using HonorFore.View;
using UnityEngine;
using UnityEngine.UI;

namespace GameLib
{
    public class BuffFloatingView : HonorFore.App.MonoSwitch
    {

        private UnityEngine.UI.RawImage _image;
        private HonorFore.View.ObjectView _view;
        private Camera _camera;

        private BattleManager _bm;
        public override void OnAwake()
        {
            _image = transform.Find("RawImage").GetComponent<RawImage>();
            // Starts at zero scale, so nothing shows until LeaseStateEffect runs its pop-in tween.
            transform.localScale = Vector3.zero;
        }
        /// <summary>
        /// 临时buff特效
        /// </summary>
        /// <param name="bm"></param>
        /// <param name="path"></param>
        /// <param name="target"></param>
        public void LeaseStateEffect(BattleManager bm, string path, ObjectView target)
        {
            _bm = bm;
            Transform conent = AppMain.Instance.GetManager<AorUIManager>().Stage.Find("MainLayer/TS_BattlePage/Content");
            if (conent != null)
            {
                // Passing true keeps the world position while the view moves under the battle page
                // content.
                GetComponent<RectTransform>().SetParent(conent, true);
            }
            _camera = AppMain.Instance.GetManager<BattleManager>().battleCamera.GetComponent<Camera>();

            _view = target;
            _image.rectTransform.anchoredPosition += Vector2.up * 30;
            _image.DOFade(0, .5f).SetDelay(1);
            // The drift lasts 1.5 seconds, the same as the 1 second delay plus the 0.5 second
            // fade, so the object is destroyed just as it becomes fully transparent.
            _image.rectTransform.DOAnchorPos(_image.rectTransform.anchoredPosition + new Vector2(0, 20), 1.5f).OnComplete(() => { Destroy(gameObject); });

            transform.DOScale(Vector3.one * 1.2f, 0.1f).OnComplete(() => { transform.DOScale(Vector3.one, 0.2f); });
        }


        protected override void OnUpdate()
        {
            if (_view != null)
            {
                //位置锁定目标
                GetComponent<RectTransform>().anchoredPosition = GameUtils.WorldToViewPoint(_camera, _view.transform.position);



                if (_bm.IsEnd||_bm.IsPass)
                {
                    if (gameObject.activeInHierarchy)
                    {
                        gameObject.SetActive(false);
                    }
                }
                else
                {
                    if(!gameObject.activeInHierarchy)
                    {
                        gameObject.SetActive(true);
                    }
                }

            }



        }

    }
}
