using LitJson;
using UnityEngine;

namespace GameLib
{
    /// <summary>
    /// A map tile drawn as one quad from an atlas: the material holds the atlas texture and the
    /// atlas's json ({"frames":{name:{"frame":{"x","y","w","h"}}}}) gives the sprite's rect. Init
    /// sizes the quad (pixels over pixelsPerUnit) and sets its drawing order.
    /// </summary>
    public class QuadAtlasSprite : MonoBehaviour
    {
        public Material material;
        public TextAsset jsonData;
        public string spriteName;

        /// <summary>
        /// The sprite's rect in the atlas, in pixels.
        /// </summary>
        public Rect SpriteRect { get; private set; }

        /// <summary>
        /// The quad's size in world units.
        /// </summary>
        public Vector2 Size { get; private set; }

        public int SortingOrder { get; private set; }

        public void Init(float pixelsPerUnit, int sorting)
        {
            SortingOrder = sorting;
            SpriteRect = FindRect();
            Size = pixelsPerUnit <= 0 ? Vector2.zero : new Vector2(SpriteRect.width / pixelsPerUnit, SpriteRect.height / pixelsPerUnit);
        }

        private Rect FindRect()
        {
            if (jsonData == null || string.IsNullOrEmpty(jsonData.text) || string.IsNullOrEmpty(spriteName))
            {
                return new Rect();
            }
            JsonData frames = JsonMapper.ToObject(jsonData.text)["frames"];
            if (!frames.ContainsKey(spriteName))
            {
                return new Rect();
            }
            JsonData frame = frames[spriteName]["frame"];
            return new Rect((int)frame["x"], (int)frame["y"], (int)frame["w"], (int)frame["h"]);
        }
    }
}
