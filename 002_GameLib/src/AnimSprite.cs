/*
 * Plays frame-by-frame sprite animations packed into one atlas, picking both the frame and the
 * facing from a binary table and the view direction. OnAwake reads JsonData into clips keyed by
 * name, then by heading, then by frame index, and builds a child object carrying a Billboard and a
 * SpriteEx quad. Each Update turns elapsed time into a frame tick and the angle between this
 * object's facing and the camera into a heading index. It wraps the tick and rewrites the quad's
 * four vertices and texture coordinates only when either index changes. Play switches clips and
 * can register a callback for the end of a Once clip.
 */
using GameLib;
using HonorCore.IO;
using HonorCore.Misc;
using HonorFore;
using HonorFore.App;
using HonorFore.Graphics;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameLib
{
    public class AnimSprite : MonoSwitch
    {
        #region Struct


        /// <summary>
        /// Placement of one frame as Update reads it: FramePos is x, y, width and height in the
        /// atlas in pixels; SourceSize x and y are the frame's offset inside the untrimmed source,
        /// and z and w are the source's width and height.
        /// </summary>
        public class AtlasData
        {
            public Vector4 FramePos;
            public Vector4 SourceSize;
        }

        /// <summary>
        /// One named clip; AtlasDatas maps a heading index to a map from frame index to that
        /// frame's placement.
        /// </summary>
        public class AnimSpriteClip
        {
            public string Name;

            /// <summary>
            /// Duration in seconds, counted from the frames under heading 0, so a clip without
            /// heading 0 throws KeyNotFoundException here; 30 frames give 30 × 0.03333333 ≈ 1 s.
            /// </summary>
            public float Length
            {
                get { return AtlasDatas[0].Count * FrameDelta; }
            }
            public WrapMode Wrap = WrapMode.Loop;

            /// <summary>
            /// Update looks headings up as 0..count-1 and frames as 0..n-1, so the keys read from
            /// the data must run contiguously from zero.
            /// </summary>
            public readonly Dictionary<int, Dictionary<int, AtlasData>> AtlasDatas = new Dictionary<int, Dictionary<int, AtlasData>>();
        }

        #endregion

        #region Common
        /// <summary>
        /// Set at the end of OnAwake; Update does nothing until then.
        /// </summary>
        private bool _isInit;
        private Dictionary<string, AnimSpriteClip> _animClips;
        /// <summary>
        /// Only x and y are filled: the atlas width and height in pixels, used as divisors for
        /// texture coordinates.
        /// </summary>
        private Vector4 _atlasSize;
        public Material Material;

        /// <summary>
        /// Seconds accumulated since the last Play; Speed is applied in Update, not here.
        /// </summary>
        private float _animTimePassed = 0;
        /// <summary>
        /// Last drawn frame tick and heading; -1 forces the next Update to rebuild the quad.
        /// </summary>
        private int _currentFrameIndex = -1;
        private int _currentFaceIndex = -1;
        /// <summary>
        /// Degrees subtracted from the computed view angle, as InitialAngle / 360 of a turn, before
        /// a heading is picked.
        /// </summary>
        public float InitialAngle = 0f;
        private Camera _camera= null;
                                                     
        /// <summary>
        /// 获得视角相机
        /// </summary>
        /// <returns>相机</returns>
        public Camera GetViewCam()
        {
            // Caches the first camera found, preferring the GraphicsManager's main camera object
            // and falling back to Camera.main; while nothing is found the field stays null, the
            // lookup is retried on the next call, and Update skips the frame.
            if (_camera==null)
            {
                if (AppMain.Instance!=null&& AppMain.Instance.GetManager<GraphicsManager>() != null && AppMain.Instance.GetManager<GraphicsManager>().mainCamera != null)
                {
                    _camera= AppMain.Instance.GetManager<GraphicsManager>().mainCamera.GetComponent<Camera>();
                }
                else
                {
                    _camera = Camera.main;
                }
            }
            return _camera;
        }
        #endregion

        #region Public
        /// <summary>
        /// Seconds per frame tick, about 1/30 s, so at Speed 1 the tick advances 30 times a second.
        /// </summary>
        public const float FrameDelta = 0.03333333f;
        public TextAsset JsonData;
        public string CurrentClip;
        public float Speed = 1.0f;

        public Color Color
        {
            get { return _color; }
            set
            {
                // Needs _sprite, which OnAwake creates; all four quad corners get the same color.
                _sprite.Colors[0] = value;
                _sprite.Colors[1] = value;
                _sprite.Colors[2] = value;
                _sprite.Colors[3] = value;
                _color = value;
            }
        }

        public List<string> AnimClips = new List<string>();
        private Color _color = Color.white;
        private HonorCore.Misc.CallBack _finishCallback;

        public AnimSpriteClip this[string clipName]
        {
            get {
                // Before OnAwake builds the dictionary this returns null; afterwards an unknown
                // name throws KeyNotFoundException rather than returning null.
                if (_animClips != null)
                {
                    return _animClips[clipName];
                }
                return null; }
        }
        #endregion

        #region Override (BaseEntityObject)
        public override void OnAwake()
        {
            base.OnAwake();
            _animClips = new Dictionary<string, AnimSpriteClip>();
            _ParseJsonData();
            // With no clip set from the inspector or an earlier Play, picks a clip whose name
            // contains "idle"; the loop does not stop at a match, so the last match in dictionary
            // order wins, and CurrentClip stays null when none matches.
            if (CurrentClip == null)
            {
                foreach (string item in _animClips.Keys)
                {
                    if (item.IndexOf("idle") != -1)
                    {
                        CurrentClip = item;
                    }
                }
            }
            // The drawing child shares this object's layer, gets the view camera for its
            // Billboard, and its SpriteEx starts disabled until OnEnable turns it on.
            var billboardGo = new GameObject("Billboard");
            billboardGo.transform.SetParent(transform, false);
            billboardGo.layer = gameObject.layer;
            var billboard = billboardGo.AddComponent<Billboard>();
            billboard.InitialRotation = Quaternion.identity;
            billboard.Camera = GetViewCam();
            _sprite = billboardGo.AddComponent<SpriteEx>();
            _sprite.Material = Material;
            _sprite.enabled = false;

            _isInit = true;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            _sprite.enabled = true;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            _sprite.enabled = false;
        }
        private SpriteEx _sprite;


        // Update is called once per frame
        void Update()
        {
            // Skips the frame until OnAwake has run and a camera is available; time does not
            // accumulate while skipped.
            if (GetViewCam() == null || !_isInit)
            {
                return;
            }

            _animTimePassed += Time.deltaTime;
            // Example: 0.1 s passed at Speed 1 gives 0.1 / 0.03333333 ≈ 3.0000003, floored to tick
            // 3; a negative Speed gives negative ticks, which the wrap logic maps back into range.
            int tick = (int)Mathf.Floor(_animTimePassed * Speed / FrameDelta);

            AnimSpriteClip animSpriteClip;
            if (CurrentClip != null && _animClips.TryGetValue(CurrentClip, out animSpriteClip))
            {
                #region Animation Logic


                // Number of headings; a full turn is split into this many equal sectors.
                int cAngle = animSpriteClip.AtlasDatas.Count;
                Vector2 entityDir = new Vector2(transform.forward.x, transform.forward.z).normalized;

                Vector3 camDir = transform.position - GetViewCam().transform.position;
                Vector2 screenCamDir = new Vector2(camDir.x, camDir.z).normalized;
                // Acos of the x component gives an angle in [0, π]; multiplying by the sign of y
                // turns it into a signed angle in [-π, π] (Mathf.Sign returns 1 for 0), and (a / π
                // + 1) / 2 maps that to a fraction of a turn in [0, 1].
                float deltaRotation = Mathf.Acos(screenCamDir.x);
                float baseRotation = (float)Math.Acos(entityDir.x);

                deltaRotation = ((deltaRotation * Mathf.Sign(screenCamDir.y)) / Mathf.PI + 1) / 2;
                // The entity angle is mirrored as π minus its Acos before the same mapping to a
                // fraction of a turn.
                baseRotation = Mathf.PI - baseRotation;
                baseRotation = ((baseRotation * Mathf.Sign(entityDir.y)) / Mathf.PI + 1) / 2;

                deltaRotation += baseRotation;
                deltaRotation -= InitialAngle / 360;

                // Adding half a sector rounds to the nearest heading instead of flooring, and
                // subtracting the floor wraps the sum into [0, 1). Example with 8 headings: 0.3 +
                // 0.0625 = 0.3625, times 8 is 2.9, heading 2; a sum of 1.2 becomes 0.2625, also
                // heading 2.
                deltaRotation += 0.5f / cAngle;
                deltaRotation -= (float)Math.Floor(deltaRotation);
                // Despite its name this is the heading index; it is cached in _currentFaceIndex.
                int currentFrameIndex = (int)Mathf.Floor(deltaRotation * cAngle);

                int cSheetCounts = animSpriteClip.AtlasDatas[currentFrameIndex].Count;
                int bias = cSheetCounts - 1;
                #endregion

                #region Wrap Logic
                // Loop takes the tick modulo the frame count; any other mode clamps it to [-bias,
                // bias]. The term (int)(-Sign(tick) / 2 + 0.5) is 1 only for negative ticks, so
                // only they get bias added. With 10 frames (bias 9): Loop tick 23 gives 3 and tick
                // -1 gives 8; clamped tick 15 gives 9 and tick -3 gives 6.
                tick = animSpriteClip.Wrap == WrapMode.Loop ? tick % cSheetCounts + bias * (int)(-Math.Sign(tick) / 2f + 0.5f) : Math.Max(Math.Min(tick, bias), -bias) + bias * (int)(-Math.Sign(tick) / 2f + 0.5f);
                #endregion

                // The quad is rebuilt only when the tick or heading changes; Play resets both
                // cached values so a newly played clip always redraws.
                if (tick != _currentFrameIndex || currentFrameIndex != _currentFaceIndex)
                {
                    AtlasData atlasData = animSpriteClip.AtlasDatas[currentFrameIndex][tick];

                    // Horizontal extent of the trimmed frame as a fraction of the source width,
                    // then mapped from [0, 1] to [-1, 1]: source width 100, offset 25, frame width
                    // 50 give 0.25..0.75, then -0.5..0.5. The vertical pair uses 1 minus the
                    // fraction, so a larger source y places the frame lower.
                    float minStretch = atlasData.SourceSize.x / atlasData.SourceSize.z;
                    float maxStretch = (atlasData.SourceSize.x + atlasData.FramePos.z) / atlasData.SourceSize.z;
                    float minPress = 1 - (atlasData.SourceSize.y + atlasData.FramePos.w) / atlasData.SourceSize.w;
                    float maxPress = 1 - atlasData.SourceSize.y / atlasData.SourceSize.w;

                    minStretch = (minStretch - 0.5f) * 2;
                    maxStretch = (maxStretch - 0.5f) * 2;
                    minPress = (minPress - 0.5f) * 2;
                    maxPress = (maxPress - 0.5f) * 2;

                    // Corners run min/min, min/max, max/max, max/min, matching the texture
                    // coordinate order below.
                    _sprite.Vertices[0] = new Vector3(minStretch, minPress, 0);
                    _sprite.Vertices[1] = new Vector3(minStretch, maxPress, 0);
                    _sprite.Vertices[2] = new Vector3(maxStretch, maxPress, 0);
                    _sprite.Vertices[3] = new Vector3(maxStretch, minPress, 0);


                    // The atlas rectangle divided by atlas size, with V flipped the same way: a
                    // 128-pixel-high frame at y 0 in a 512-pixel-high atlas spans V 0.75 to 1.
                    float minU = atlasData.FramePos.x / _atlasSize.x;
                    float maxU = (atlasData.FramePos.x + atlasData.FramePos.z) / _atlasSize.x;
                    float minV = 1 - (atlasData.FramePos.y + atlasData.FramePos.w) / _atlasSize.y;
                    float maxV = 1 - atlasData.FramePos.y / _atlasSize.y;

                    _sprite.TexCoords[0] = new Vector2(minU, minV);
                    _sprite.TexCoords[1] = new Vector2(minU, maxV);
                    _sprite.TexCoords[2] = new Vector2(maxU, maxV);
                    _sprite.TexCoords[3] = new Vector2(maxU, minV);

                    _currentFrameIndex = tick;
                    _currentFaceIndex = currentFrameIndex;
                }

                // After wrapping, a non-Loop tick lies in [0, bias], so this fires for a Once clip
                // on the first Update that shows the last frame (at once for a one-frame clip),
                // then drops the callback so it runs one time.
                if (_finishCallback != null && animSpriteClip.Wrap == WrapMode.Once && Math.Abs(tick) == Math.Abs(bias))
                {
                    _finishCallback.Invoke();
                    _finishCallback = null;
                }
            }
        }

        #endregion

        #region Public (AnimSprite)

        /// <summary>
        /// 播放动画
        /// </summary>
        /// <param name="animName">动画名称</param>
        /// <param name="startTime">开始时间</param>
        public void Play(string animName, float startTime = 0, CallBack finishCallback = null)
        {
            // The callback is replaced even when the clip name is then rejected.
            _finishCallback = finishCallback;
            // Before OnAwake the name is stored unchecked, and OnAwake's idle fallback is then
            // skipped because CurrentClip is no longer null.
            if (!_isInit)
            {
                CurrentClip = animName;
                // Dividing by Speed makes the next tick equal startTime / FrameDelta: startTime
                // 0.5 starts at tick 15 whatever the Speed.
                _animTimePassed = startTime / Speed;
                return;
            }


            // After initialization an unknown name is ignored and the current clip keeps playing.
            if (_animClips.ContainsKey(animName))
            {
                CurrentClip = animName;
                _animTimePassed = startTime / Speed;
                _currentFrameIndex = -1;
                _currentFaceIndex = -1;
            }
        }
        #endregion

        #region Impl (AnimSprite)

        private void _ParseJsonData()
        {
            // Layout read here: atlas width and height, a sheet count, then per sheet a UTF name,
            // frame index, heading, four FramePos values and four SourceSize values, every number
            // read as a short.
            ByteBuffer buffer = new ByteBuffer(JsonData.bytes);
            _atlasSize = new Vector2(buffer.readShort(), buffer.readShort());
            short sheetCount = buffer.readShort();
            for (short i = 0; i < sheetCount; i++)
            {
                AtlasData atlasData = new AtlasData();
                string animName = buffer.readUTF();
                int frameIndex = buffer.readShort();
                int animHeading = buffer.readShort();
                atlasData.FramePos = new Vector4(buffer.readShort(), buffer.readShort(), buffer.readShort(), buffer.readShort());
                atlasData.SourceSize = new Vector4(buffer.readShort(), buffer.readShort(), buffer.readShort(), buffer.readShort());
                AnimSpriteClip animSpriteClip;
                if (!_animClips.TryGetValue(animName, out animSpriteClip))
                {
                    animSpriteClip = new AnimSpriteClip { Name = animName };
                    _animClips.Add(animName, animSpriteClip);
                }
                Dictionary<int, AtlasData> headingClips;
                if (!animSpriteClip.AtlasDatas.TryGetValue(animHeading, out headingClips))
                {
                    headingClips = new Dictionary<int, AtlasData>();
                    animSpriteClip.AtlasDatas.Add(animHeading, headingClips);
                }
                // A repeated frame index within one clip and heading throws ArgumentException from
                // Dictionary.Add.
                headingClips.Add(frameIndex, atlasData);
            }
            // AnimClips is refilled with the parsed clip names.
            AnimClips.Clear();
            AnimClips.AddRange(_animClips.Keys);
        }

        #endregion
    }
}
