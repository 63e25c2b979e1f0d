/*
 * Drives one dragon head button in a selection list. InitMagicDragonHead stores the config, index,
 * callback and owner view. It then sets the icon, gray state, selection background, red dot and
 * unlock effect from MagicDragonModel; a null config shows a placeholder slot instead. Each head
 * listens on the global event bus: a select-change event toggles its backgrounds, and a
 * head-refresh event with a matching config id replays initialisation with the stored arguments. A
 * click calls the stored callback, then broadcasts the select change so every listening head
 * updates.
 */
using System;
using HonorCore;
using HonorCore.Enent;
using HonorCore.Misc;
using HonorFore.App;
using HonorFore.GUI.AorUI.Components;
using UnityEngine;
using UnityEngine.Events;
using HonorFore.Asset;

namespace GameLib
{
    public class MagicDragonHead : MonoSwitch
    {
        private GameObject mObj;
        private MagicDragonConfig mConfig;
        private CallBack<MagicDragonConfig, int> mCall;

        AorButton btn;
        Transform red;
        AorRawImage image;
        Transform mBG;
        Transform mBG1;
        Transform mTran;
        MagicDragonView mMagicDragonView;
        Transform mEffect;
        /// <summary>
        /// Kept so RefreshItem can replay InitMagicDragonHead with the same index.
        /// </summary>
        int mIndex = 0;

        public override void OnAwake()
        {
            base.OnAwake();
            mTran = this.transform;
            btn = mTran.GetComponent<AorButton>();
            red = mTran.transform.Find("red");
            mBG = mTran.transform.Find("bg");
            mBG1 = mTran.transform.Find("bg1");

            image = mTran.transform.Find("Icon").GetComponent<AorRawImage>();

            mEffect = mTran.transform.Find("Effect");
        }
        protected override void OnStart()
        {
            base.OnStart();

            // Listeners are added in OnStart and removed in OnDestroy, so a head gets events only
            // between those two points.
            Main.Inst.GlobalEvent.AddEvent(eName.MagicDragonSelectChange, SelectChange);
            Main.Inst.GlobalEvent.AddEvent(eName.MagicDragonHeadRefresh, RefreshItem);
        }
        private void RefreshItem(params object[] args)
        {
            // args[0] must be a MagicDragonConfig. Heads without a config, or with a different id,
            // ignore the event.
            MagicDragonConfig config = (MagicDragonConfig)args[0];
            if (mConfig != null && config.id == mConfig.id)
            {
                InitMagicDragonHead(config, mIndex, mCall, mMagicDragonView);
            }
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();

            Main.Inst.GlobalEvent.RemoveEvent(eName.MagicDragonSelectChange, SelectChange);
            Main.Inst.GlobalEvent.RemoveEvent(eName.MagicDragonHeadRefresh, RefreshItem);
        }
        private void SelectChange(params object[] args)
        {
            // args[0] must be a boxed long, because unboxing any other numeric type throws
            // InvalidCastException.
            long id = (long)args[0];
            if (mConfig != null)
            {
                // bg shows when this head is not selected and bg1 when it is.
                bool isCurSelect = (id == mConfig.id);
                this.mBG.gameObject.SetActive(!isCurSelect);
                this.mBG1.gameObject.SetActive(isCurSelect);
            }
            else
            {
                this.mBG.gameObject.SetActive(true);
                this.mBG1.gameObject.SetActive(false);
            }

        }

        public void InitMagicDragonHead(MagicDragonConfig config, int index, CallBack<MagicDragonConfig, int> call, MagicDragonView view)
        {
            this.mMagicDragonView = view;
            this.mIndex = index;
            this.mConfig = config;
            this.mCall = call;

            if (config != null)
            {
                bool isCanOpen = MagicDragonModel.Instance.isCanOpenLock(config.id);

                if (isCanOpen)
                {
                    // The effect prefab is loaded only when the Effect node has no children, so
                    // repeated inits reuse the first instance.
                    if (mEffect.childCount == 0)
                    {
                        mEffect.gameObject.SetActive(true);
                        ResourceTool.CreatObj($"Effect/uiEffect/molong_kejiesuo/molong_kejiesuo", (obj) =>
                        {
                            obj.transform.SetParent(mEffect, false);

                        }, ELoadType.Default, true, null);
                    }
                    else
                    {
                        mEffect.gameObject.SetActive(true);
                    }
                }
                else
                {
                    mEffect.gameObject.SetActive(false);
                }

                bool isLock = MagicDragonModel.Instance.CheckOpenLock(config.id);
                UIUtils.JustAddOneButtonEvent(btn, BtnClick);
                image.LoadImage(config.icon);

                // The icon is grayed whenever CheckOpenLock returns false for this id.
                image.SetGray(!isLock);

                bool isCurSelect = MagicDragonModel.Instance.mCurSelectID == mConfig.id;
                this.mBG.gameObject.SetActive(!isCurSelect);
                this.mBG1.gameObject.SetActive(isCurSelect);
                //是否显示红点
                red.gameObject.SetActive(MagicDragonModel.Instance.CheckCurDrgonIsShowRed(mConfig.id));
            }
            else
            {
                // Placeholder slot: a default texture, the unselected background, and no red dot
                // or effect.
                image.SetGray(false);
                image.LoadImage("Texture/MagicDragon/ml_huid");
                this.mBG.gameObject.SetActive(true);
                this.mBG1.gameObject.SetActive(false);
                red.gameObject.SetActive(false);
                mEffect.gameObject.SetActive(false);
            }
        }

        public void BtnClick()
        {
            if (this.mCall != null)
            {
                // The index sent to the callback is parsed from the GameObject's name, not taken
                // from mIndex.
                mCall(mConfig, StringUtils.ToInt(gameObject.name));
                int num = Main.Inst.GlobalEvent.ContainsEventCount(eName.MagicDragonSelectChange);
                Log.Error(num.ToString());
                // The broadcast happens after the callback, so every listening head, this one
                // included, recomputes its background from the new id.
                Main.Inst.GlobalEvent.DispatchEvent(eName.MagicDragonSelectChange, mConfig.id);
            }
        }
    }
}
