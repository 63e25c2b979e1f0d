/*
 * Fades a tinted map range quad in and out. Awake caches the "back" renderer, its first material
 * and a ChangeNum on it; Init sets tint, sorting order, position and scale and hides the quad at
 * once, and Show and Hide then tween the tint alpha through ChangeNum.
 */
using UnityEngine;
using HonorCore.Misc;

namespace GameLib
{
	internal class DetailMapResRangeItem : DetailMapItem
	{
		public const float proportion = 47.5f;
		private ChangeNum mBackChange;
		private Material mMaterial;
		private MeshRenderer mBack;
		private float mMaterialAlpha;
		
		private Transform mTran;
		private void Awake ()
		{
			mTran = transform;
			mBack = mTran.Find("back").GetComponent<MeshRenderer>();
			// Renderer.materials hands back per-renderer material instances, which is why
			// OnDestroy destroys this one.
			mMaterial = mBack.materials[0];
			mBackChange = mBack.gameObject.GetComponent<ChangeNum> ();
			if (null == mBackChange) {
				mBackChange = mBack.gameObject.AddComponent<ChangeNum> ();
			}
		}
		public void Init (Vector3 Pos,float scale, Vector2 _tileSize,Color _color,int _orderId)
        {
			mMaterial.SetColor ("_TintColor", _color);
			mBack.sortingOrder = _orderId;
			// The requested alpha is kept before Hide(false) zeroes it, so Show can fade back up
			// to it.
			mMaterialAlpha = _color.a;
			Hide (false);
			mTran.transform.localPosition = Pos;
			// The back is twice as wide as it is deep: scale 3 gives (6, 1, 3).
			mBack.transform.localScale = new Vector3(scale * 2f,1f,scale);
		}

		public override void Show (bool isPlayAnimation = true)
        {
			base.Show(true);

			Color tintColor = mMaterial.GetColor("_TintColor");
			if (isPlayAnimation) {
				if(mBackChange != null)
				{
					mBackChange.Init(0,0f,mMaterialAlpha,20f,delegate(float alpha) {
						mMaterial.SetColor("_TintColor",new Color(tintColor.r,tintColor.g,tintColor.b,alpha));
					});
				}
			} else {
				mMaterial.SetColor("_TintColor",new Color(tintColor.r,tintColor.g,tintColor.b,1f));
			}
		}

		private void OnDestroy()
		{
			Destroy(mMaterial);
		}

		public override void Hide (bool isPlayAnimation = true)
		{
			base.Hide(true);
			Color tintColor = mMaterial.GetColor("_TintColor");
			if (isPlayAnimation) {
				if(mBackChange != null)
				{
					mBackChange.Init(mMaterialAlpha,mMaterialAlpha,0f,20f,delegate(float alpha) {
						mMaterial.SetColor("_TintColor",new Color(tintColor.r,tintColor.g,tintColor.b,alpha));
					});
				}
			} else {
				mMaterial.SetColor("_TintColor",new Color(tintColor.r,tintColor.g,tintColor.b,0f));
			}
		}
	}
}
