// Stand-in for HonorFore's FPS (HonorFore.Graphics): counts the frames drawn each second (shown on
// screen in the game; here only counted).
using UnityEngine;

namespace HonorFore.Graphics
{
    public partial class FPS : MonoBehaviour
    {
        private float _time;
        private int _frames;

        /// <summary>Frames counted over the last whole second.</summary>
        public int FrameRate { get; private set; }

        private void Update()
        {
            _frames++;
            _time += Time.deltaTime;
            if (_time >= 1f)
            {
                FrameRate = Mathf.RoundToInt(_frames / _time);
                _frames = 0;
                _time = 0f;
            }
        }
    }
}
