/*
 * Shows one reward resource as an icon plus a label, filled by InitData after OnAwake has bound
 * the two widgets.
 */
using HonorFore.App;
using HonorFore.View;
using UnityEngine;
using UnityEngine.UI;

namespace GameLib
{
    public class TaskAwardResourceItem : MonoSwitch
    {
        private AorRawImage mIcon;
        private Text mNum;
        public override void OnAwake()
        {
            base.OnAwake();
            mIcon = transform.Find("Icon").GetComponent<AorRawImage>();
            mNum = transform.Find("Writing").GetComponent<Text>();
        }
        public void InitData(ItemData _ItemData)
        {
            mIcon.LoadImage(_ItemData.baseData.icon, null);
            // Name and count are joined with no separator, so name A with count 5 reads "A5".
            mNum.text = _ItemData.name + _ItemData.count;
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
        }
    }
}
