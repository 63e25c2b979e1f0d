/*
 * Shows one palace card in the palace window and tells a click apart from a horizontal swipe. The
 * press position is saved on down. On release, a horizontal move of more than 100 pixels scrolls
 * the owning window left or right. A click plays a grow-and-fade tween and then opens the palace
 * info window. InitData must run before any input, because the handlers use the window and data it
 * stores.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using HonorFore.GUI.AorUI.events;
using GameLib;
using HonorCore.Config;
using HonorFore.App;
using HonorFore.Asset;

namespace GameLib
{
    public class HeroPalaceItem : MonoSwitch
    {
        private AorUIEventListener m_Listener;
        AorRawImage mIcon;
        AorText mText;
        AorText mNum;
        RedPointPref mRedPointPref;
        HeroPalaceData mData;
        HeroPalaceWindow mWindow;
        RectTransform mTweenRoot;
        CanvasGroup cg;
        Vector3 pos;
        long mCurGroupID;
        public override void OnAwake()
        {
            base.OnAwake();
            mIcon = UIUtils.GetChild<AorRawImage>(transform, "Icon");
            cg = UIUtils.GetChild<CanvasGroup>(transform, "Icon");
            mText = UIUtils.GetChild<AorText>(transform, "Text");
            mNum = UIUtils.GetChild<AorText>(transform, "Num");
            mRedPointPref = UIUtils.GetChild<RedPointPref>(transform, "Text/RedPointPref");
            mTweenRoot = UIUtils.GetChild(transform, "Icon") as RectTransform;
            m_Listener = transform.GetComponent<AorUIEventListener>();
        }
        protected override void OnStart()
        {
            base.OnStart();
            m_Listener.onEventClick.AddListener(BtnClick);
            m_Listener.onEventDown.AddListener(OnItemDragStart);
            m_Listener.onEventUp.AddListener(OnItemDrapEnd);
            //只有一个回调没有第二个，所以自定义个bool来保证只有一个回调和点击事件做区分
            m_Listener.Down = true;
            m_Listener.Up = true;
        }

        void OnItemDragStart(GameObject obj, PointerEventData pointerEventData)
        {
            pos = pointerEventData.position;
        }

        void OnItemDrapEnd(GameObject obj,PointerEventData pointerEvenetData)
        {

            float x = pos.x - pointerEvenetData.position.x;
            int distance = (int)(Mathf.Abs(x) / 100);
            // The rate is taken before distance is clamped: a 350-pixel swipe to the left gives x
            // 350, distance 3, rate 0.7 and LeftMove(3, 0.14); a 1200-pixel swipe gives distance
            // 12 and rate 0.8, and distance is then clamped to 5.
            float rate = 1 - (distance % 10) / 10f;
            if (distance > 5)
            {
                distance = 5;
            }
            // A move of 100 pixels or less either way counts as no swipe; tempCount on the window
            // is reset before either move.
            if (x > 100)
            {
                mWindow.tempCount = 0;
                mWindow.LeftMove(distance, rate * 0.2f);
            }
            else if (x < -100)
            {
                mWindow.tempCount = 0;
                mWindow.RightMove(distance, rate * 0.2f);
            }
        }
        public void InitData(HeroPalaceData data, long curGroupID, HeroPalaceWindow mWind)
        {
            mWindow = mWind;
            mCurGroupID = curGroupID;
            mData = data;
            mIcon.LoadImage(data.mBaseConfig.ModelPath, (img) => {
                img.SetNativeSize();
            });
            mText.text = data.mBaseConfig.type;
            int maxNum = data.mPosNum;
            int curNum = 0;
            // Counts slots holding an id above zero: mRoleArr [5, 0, 9] with mPosNum 3 shows 2/3.
            for (int i = 0; i < data.mRoleArr.Length; i++)
            {
                if (data.mRoleArr[i] > 0)
                {
                    curNum++;
                }
            }
            mNum.text = curNum + "/" + maxNum;

            mRedPointPref.Init(RedPointType.HeroPalaceItemRedPoint, mCurGroupID,data.mBaseConfig.id);
        }


        void BtnClick(GameObject obj, PointerEventData pointerEventData)
        {
            // The window opens only after the 0.3 second grow and fade ends; then alpha and scale
            // go back over 0.1 seconds so the card looks normal again.
            cg.DOFade(0, 0.3f);
            mTweenRoot.DOScale(new Vector3(1.5f, 1.5f, 1), 0.3f).OnComplete(() =>
            {
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.HeroPalaceInfoWindow, ELoadType.Async, mData, mCurGroupID);
                cg.DOFade(1, 0.1f);
                mTweenRoot.DOScale(new Vector3(1, 1, 1), 0.1f);
            });
        }

    }
}
