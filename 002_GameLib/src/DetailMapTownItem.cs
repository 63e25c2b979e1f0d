/*
 * Manages one town marker on the detail map. Awake caches the "back" sprite, the "Effect" holder
 * and a ChangeNum on the sprite, adding one if missing, so Awake must run before Init. Init places
 * and scales the marker from a MapAreaTownConfig and then shows it at full opacity with no fade.
 * Show and Hide either fade the sprite and the attached floating label through their ChangeNum
 * callbacks or set their alpha at once. SetFloatItem and CleraFloatItem attach and detach that
 * label. ShowFightEffect loads a combat effect under the Effect holder the first time it is
 * needed.
 */
using HonorFore.App;
using UnityEngine;
using UnityEngine.UI;
using HonorFore.GUI.AorUI.Components;
using HonorCore;
using HonorCore.Config;
using HonorFore;
using HonorCore.Misc;
using HonorFore.Asset;

namespace GameLib
{
    class DetailMapTownItem: DetailMapItem
    {
        const float minScale = 0.4f;
        const float maxScale = 1f;
        Transform mTran;
        SpriteRenderer mBack;
        DetailMapMiniView mParentView;

        FloatingItemHandler mFloatUI;
        DetailMapFloatItem mFloatItem;
        ChangeNum mBackChange;
        ChangeNum mFloatChange;
        GameObject mFightEffectObj;
        MapAreaTownConfig mConfig;

        GameObject fightEffect;
        bool isLoadEffect;

        public GameObject FightEffectObj {
            get { return mFightEffectObj; }
        }

        public bool IsAreaTown {
            get { return mConfig.IsAreaTown; }
        }

        void Awake()
        {
            mTran = transform;
            mBack = mTran.Find("back").GetComponent<SpriteRenderer>();
            mFightEffectObj = mTran.Find("Effect").gameObject;
            mBackChange = mBack.gameObject.GetComponent<ChangeNum>();

            // Reusing an existing ChangeNum keeps a second one from being added to the same object
            // when it already carries one.
            if(null == mBackChange) {
                mBackChange = mBack.gameObject.AddComponent<ChangeNum>();
            }
        }

        public void ShowFightEffect(bool _state)
        {
            if (_state)
            {
                // isLoadEffect stops a second load request while the first is still pending,
                // because fightEffect stays null until the callback runs.
                if (fightEffect == null && !isLoadEffect)
                {
                    isLoadEffect = true;
                    ResourceTool.CreatObj("Effect/uiEffect/UI_fuben_effect/UI_fuben_jiaozhan_effect", (effect) =>
                    {
                        if (null != effect)
                        {
                            // Unity's overloaded null test makes "null == this" true once this
                            // component is destroyed, so an effect that arrives late is destroyed
                            // instead of being left under a dead marker.
                            if (null == mFightEffectObj || null == this)
                            {
                                GameObject.Destroy(effect);
                                return;
                            }
                            effect.transform.localPosition = Vector3.zero;
                            effect.transform.localScale = Vector3.one * 0.06f;
                            // Setting every child to layer 0 makes the effect render on the same
                            // layer as ordinary scene objects, whatever layer the prefab used.
                            GameUtils.SetAllChildLayer(effect.transform, 0);
                            fightEffect = effect;
                            isLoadEffect = false;
                        }
                    }, ELoadType.Default, true, mFightEffectObj.transform);
                }
            }
            // The holder is toggled even while the effect is still loading, and the effect is
            // parented under it, so hiding the holder hides the effect too.
            mFightEffectObj.gameObject.SetActive(_state);
        }

        public void Init(MapAreaTownConfig _config, Vector3 Pos, Sprite _sprite, Material _material, Vector2 uv, DetailMapMiniView parentView)
        {
            mConfig = _config;
            mBack.sprite = _sprite;
            mBack.material = _material;
            mBack.sortingOrder = 2;
            // The z value is always -0.05, whatever Pos.z is; only x and y come from the caller.
            mTran.transform.localPosition = new Vector3(Pos.x, Pos.y, -0.05f);
            // The sprite is scaled uniformly by the config's type value; for example, type 2 draws
            // it at twice its base size.
            mBack.transform.localScale = new Vector3(_config.type, _config.type, _config.type);
            Point = uv;
            type = mConfig.mapShowType;
            mParentView = parentView;
            // Passing false selects the immediate path, so a new marker starts fully opaque rather
            // than hidden.
            Show(false);
        }

        public void SetFloatItem(FloatingItemHandler _item)
        {
            if (null == _item) { return; }

            mFloatUI = _item;
            mFloatItem = mFloatUI.GetComponent<DetailMapFloatItem>();
            mFloatChange = mFloatUI.gameObject.GetComponent<ChangeNum>();

            if (null == mFloatChange)
            {
                mFloatChange = mFloatUI.gameObject.AddComponent<ChangeNum>();
            }
        }

        public FloatingItemHandler GetFloatItem()
        {
            return mFloatUI;
        }

        public override void Show(bool isPlayAnimation = true)
        {
            // The base class always receives true; the argument only chooses between a fade and an
            // immediate alpha change here.
            base.Show(true);
            if (isPlayAnimation)
            {
                if (null != mBackChange)
                {
                    mBackChange.Init(0, 0, 1, 20, (float alpha) =>
                    {
                        mBack.color = new Color(1, 1, 1, alpha);
                    });
                }
            }
            else
            {
                mBack.color = new Color(1, 1, 1, 1);
            }

            if (isPlayAnimation)
            {
                // mFloatChange is null whenever mFloatUI is, because SetFloatItem and
                // CleraFloatItem set them together, so the first test short-circuits before
                // mFloatUI is dereferenced.
                if (null != mFloatChange && null != mFloatUI.gameObject)
                {
                    mFloatChange.Init(0, 0, 1, 10, (float alpha) =>
                    {
                        SetFloatItemAlpha(alpha);
                    });
                }
            }
            else
            {
                if (null != mFloatUI) { SetFloatItemAlpha(1); }
            }
        }

        void SetFloatItemAlpha(float _value)
        {
            // Only the name canvas group fades, and this needs the label object to carry a
            // DetailMapFloatItem.
            mFloatItem.NameCanvasGroup.alpha = _value;
        }

        public override void Hide(bool isPlayAnimation = true)
        {
            base.Hide(true);
            if (isPlayAnimation)
            {
                if (null != mBackChange)
                {
                    mBackChange.Init(1, 1, 0, 20, (float alpha) =>
                    {
                        mBack.color = new Color(1, 1, 1, alpha);
                    });
                }
            }
            else
            {
                mBack.color = new Color(1, 1, 1, 0);
            }

            if (isPlayAnimation)
            {
                if (null != mFloatChange && null != mFloatUI.gameObject)
                {
                    mFloatChange.Init(1, 1, 0, 10, (float alpha) =>
                    {
                        SetFloatItemAlpha(alpha);
                    });
                }
            }
            else
            {
                if (null != mFloatUI) { SetFloatItemAlpha(0); }
            }
        }

        /// <summary>
        /// Only the references are cleared, not the objects; afterwards Show and Hide leave the
        /// label alone.
        /// </summary>
        public void CleraFloatItem()
        {
            mFloatUI = null;
            mFloatChange = null;
            mFloatItem = null;
        }
    }
}
