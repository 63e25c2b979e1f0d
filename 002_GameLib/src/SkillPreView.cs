/*
 * Popup that shows one magic dragon skill's name, description, cost and cooldown. OnAwake caches
 * the texts and hooks the mask as the close button. InitInfo fills the texts and stores a close
 * callback, which CloseClick invokes before hiding the popup.
 */
using DG.Tweening;
using HonorCore.Misc;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using HonorFore.App;

namespace GameLib {
    public class SkillPreView : HonorFore.App.MonoSwitch
    {
        private AorText mText;
        private AorText mName;
        private AorText mInfo1;
        private AorText mInfo2;
        private AorButton mClose;

        private RectTransform mRoot;
        private Vector3[] pos=new Vector3[] { new Vector3(-356, -162, 0),new Vector3(-330, -162, 0)
            ,new Vector3(-306,-162,0),new Vector3(-206,-162,0)
        };

        private CallBack mCloseCall;
        public override void OnAwake()
        {
            base.OnAwake();
            mClose = UIUtils.GetChild<AorButton>(transform, "mask");

            mText = UIUtils.GetChild<AorText>(transform,"Root/Background/Des");
            mRoot = UIUtils.GetChild(transform, "Root") as RectTransform;
            mInfo1 = UIUtils.GetChild<AorText>(transform, "Root/info1");
            mInfo2 = UIUtils.GetChild<AorText>(transform, "Root/info2");
            mName = UIUtils.GetChild<AorText>(transform, "Root/name");
            mClose.onClick.AddListener(CloseClick);

            
        }

        private void CloseClick()
        {
            if (mCloseCall!=null)
            {
                mCloseCall();
            }
            // The popup is hidden rather than destroyed, so a later InitInfo can reuse it.
            gameObject.SetActive(false);
        }

        protected override void OnStart()
        {
            base.OnStart();
        }

        public void InitInfo(MagicDragonSkillData skillData, HonorCore.Misc.CallBack call)
        {
            // Replaces any earlier callback. Null is allowed because CloseClick checks before
            // calling it.
            mCloseCall = call;
            mName.text = skillData.ConfigData.SkillName;
            mText.text =skillData.Describe;
            mInfo1.text = skillData.MagicCost.ToString();
            mInfo2.text = (skillData.CooldownTime).ToString();
        }

        public void SetPos(int index)
        {
            
        }
    }
}
