/*
 * Shows one background block of the detail map that can be tinted in a society's colour. Init sets
 * its sprite, draw order and material, and InitConfig positions and scales it from config.
 * OnRefreshInfluence then switches the block on or off, using the shared model's influence flag
 * and m_AreaData.
 */
namespace GameLib
{
    using HonorFore.App;
    using UnityEngine;

    /// <summary>
    /// 详细图背景块.
    /// </summary>
    class DetailMapMiniBack : MonoSwitch
    {
        private Transform mTran;
        SpriteRenderer mSpriteRender;

        DetailMapMiniView mParentView;

        MiniMapDetailConfig mConfig;

        public MiniMapAreaData m_AreaData;

        public override void OnAwake()
        {
            base.OnAwake();
            mTran = base.transform;
            mSpriteRender = UIUtils.GetChild<SpriteRenderer>(mTran, "back");
        }

        public void Init(Sprite _sprite, int _orderInLayer, DetailMapMiniView _parentView, Material _material)
        {
            mParentView = _parentView;
            mSpriteRender.sprite = _sprite;
            mSpriteRender.sortingOrder = _orderInLayer;


            mSpriteRender.material = _material;
        }

        public void InitConfig(MiniMapDetailConfig _config)
        {
            mConfig = _config;
            // Config values are in hundredths of a unit: x = 250 gives a local x of 2.5, and a
            // scale of 150 gives 1.5.
            mTran.transform.localPosition = new Vector3(_config.x / 100f, _config.y / 100f, 0);
            mTran.transform.localScale = new Vector3(_config.scale[0] / 100f, _config.scale[1] / 100f, 1);
        }

        public void OnRefreshInfluence(bool _state)
        {
            // The block appears only when all five checks pass. If any check fails, including
            // m_AreaData being null, the whole GameObject is hidden.
            if (_state && m_AreaData != null && DetailMapMiniModel.Instance.IsShowInfluence && m_AreaData.OccupySociatyColorId != -1L && m_AreaData.IsFullyOccupied)
            {
                mSpriteRender.color = m_AreaData.OccupySociatyColor;
                gameObject.SetActive(true);
            }
            else
            {
                gameObject.SetActive(false);
            }
        }
    }
}
