// Stand-in for HonorFore's GPUSkinningPlayerMono (HonorFore.GPUSkinning): the animation player on a
// GPU-skinned model's root; it keeps the clip played and its material's values (nothing is drawn).
using System.Collections.Generic;
using UnityEngine;

namespace HonorFore.GPUSkinning
{
    public partial class GPUSkinningPlayerMono : MonoBehaviour, IGPUSkinningPlayerAction
    {
        private readonly Dictionary<int, float> _floats = new Dictionary<int, float>();

        /// <summary>The clip last played or faded to.</summary>
        public string Clip { get; private set; }

        public void Play(string clipName, float speed, float startTime)
        {
            Clip = clipName;
        }

        public void CrossFade(string clipName, float speed, float startTime, float transitionDuration)
        {
            Clip = clipName;
        }

        public void SetClipWrapMode(string clipName, GPUSkinningDef.GPUSkinningWrapMode wrapMode)
        {
        }

        public float GetMaterialFloatBlock(int propertyId)
        {
            float value;
            return _floats.TryGetValue(propertyId, out value) ? value : 1f;
        }

        public void SetMaterialPropertyBlock(int propertyId, float value)
        {
            _floats[propertyId] = value;
        }
    }
}
