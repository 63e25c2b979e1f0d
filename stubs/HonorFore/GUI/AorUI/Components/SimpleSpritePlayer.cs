// Stand-in for HonorFore's SimpleSpritePlayer (HonorFore.GUI.AorUI.Components): plays the sprites
// whose names start with animGroupStartName as a frame animation; only the frame is counted here.
using UnityEngine;

namespace HonorFore.GUI.AorUI.Components
{
    public partial class SimpleSpritePlayer : MonoBehaviour
    {
        /// <summary>Frames a second.</summary>
        public float FPS = 10f;

        public string animGroupStartName;

        public WrapMode clipWrapMode = WrapMode.Loop;

        private float _time;

        public bool IsPlaying { get; private set; }

        /// <summary>Frames shown since Play.</summary>
        public int Frame
        {
            get { return (int)(_time * FPS); }
        }

        /// <summary>Plays the sprite group of that name (from its start unless keepTime).</summary>
        public void Play(string groupStartName, WrapMode wrapMode, bool keepTime)
        {
            animGroupStartName = groupStartName;
            clipWrapMode = wrapMode;
            if (!keepTime)
            {
                _time = 0f;
            }
            IsPlaying = true;
        }

        private void Update()
        {
            if (IsPlaying)
            {
                _time += Time.deltaTime;
            }
        }
    }
}
