/*
 * Marks a tagged point on the detail map: Init records its float type, which Type exposes, and
 * stores the given position in the inherited Point.
 */
using UnityEngine;
using HonorCore.Misc;
using HonorCore.Net;
using HonorCore.Net.Erl;
using HonorFore.GUI.AorUI;

namespace GameLib
{
	public class DetailMapTagItem : DetailMapItem
	{
		private DetailMapFloatType mType;
		private Transform mTran;


		public DetailMapFloatType Type {
			get { return mType;}
		}

		private void Awake ()
		{
			mTran = transform;
		}

		public void Init (DetailMapFloatType _type , Vector2 _pos)
        {
            mType = _type;
		    Point = _pos;
        }
    }
}
