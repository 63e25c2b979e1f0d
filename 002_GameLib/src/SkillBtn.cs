/*
 * Wraps one skill button of MagicDragonView. It shows the skill icon, and each click toggles the
 * button between raised (local y 30) and lowered (local y 0) with a 0.2 s tween, then reports the
 * new state through the callback. The constructor wires the click once, and RefreshInfo can be
 * called again to rebind the skill, index and callback.
 */
using HonorCore.Misc;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using HonorFore.App;

namespace GameLib
{
    class SkillBtn
    {
        public GameObject mObj;
        private MagicDragonView mMagicDragonView;
        private CallBack<MagicDragonSkillData, bool, GameObject, int> mCallBack;
        private AorButton mBtn;
        private AorRawImage mIcon;
        private int mIndex;
        public MagicDragonSkillData mMagicDragonSkillData;
        public SkillBtn(GameObject go, MagicDragonView magicDragonView)
        {
            mMagicDragonView = magicDragonView;
            mObj = go;
            mBtn = go.GetComponent<AorButton>();
            mIcon = go.transform.Find("RawImage").GetComponent<AorRawImage>();
            mBtn.onClick.AddListener(Click);
        }

        /// <summary>
        /// Replaces the data, index and callback on each call; the icon is loaded from the skill
        /// config's icon path.
        /// </summary>
        public void RefreshInfo(MagicDragonSkillData magicDragonSkillData, int index, CallBack<MagicDragonSkillData, bool, GameObject, int> downAction)
        {
            mCallBack = downAction;
            mIndex = index;
            mMagicDragonSkillData = magicDragonSkillData;
            mIcon.LoadImage(magicDragonSkillData.ConfigData.SkillIconPath);
        }

        /// <summary>
        /// Lowers the button without calling the callback, so the owning view can reset buttons on
        /// its own.
        /// </summary>
        public void DoMoveDown()
        {
            mObj.transform.DOLocalMoveY(0, 0.2f);
        }
        private void Click()
        {
            bool isDown = false;
            // Reads the current position, so a click during a tween decides from the midway point:
            // anything below 30 counts as lowered, so the button rises and isDown is true.
            if (mObj.transform.localPosition.y < 30)
            {
                mObj.transform.DOLocalMoveY(30, 0.2f);
                isDown = true;
            }
            else
            {
                DoMoveDown();
                isDown = false;
            }

            // Before RefreshInfo there is no callback, and a click only moves the button.
            if (mCallBack != null)
            {
                mCallBack(mMagicDragonSkillData, isDown, mObj, mIndex);
            }
            
        }

        public void SetIsShow(bool isShow)
        {
            mObj.SetActive(isShow);
        }
    }
}
