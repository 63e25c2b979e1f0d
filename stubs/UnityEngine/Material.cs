// Stand-in for Unity's Material (UnityEngine): a shader and the values set on its properties,
// read back as set; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Material : Object
    {
        private Dictionary<int, object> m_Properties = new Dictionary<int, object>();
        private Shader m_Shader;
        private Texture m_MainTexture;

        public Material()
        {
        }

        internal override Object CloneAsset()
        {
            Material copy = (Material)base.CloneAsset();
            copy.m_Properties = new Dictionary<int, object>(m_Properties);
            return copy;
        }

        public Shader shader
        {
            get { return m_Shader; }
            set { m_Shader = value; }
        }

        public Texture mainTexture
        {
            get { return m_MainTexture; }
            set { m_MainTexture = value; }
        }

        /// <summary>
        /// True only for a property whose value has been set on this material, whatever its shader
        /// holds; Unity's HasProperty asks the shader, so a shader property never set gives false
        /// here but true in Unity.
        /// </summary>
        public bool HasProperty(int nameID)
        {
            return m_Properties.ContainsKey(nameID);
        }

        public void SetColor(string name, Color value)
        {
            SetColor(Shader.PropertyToID(name), value);
        }

        public void SetColor(int nameID, Color value)
        {
            m_Properties[nameID] = value;
        }

        /// <summary>The colour set on the property (clear when none was set).</summary>
        public Color GetColor(string name)
        {
            return GetColor(Shader.PropertyToID(name));
        }

        public Color GetColor(int nameID)
        {
            object value;
            return m_Properties.TryGetValue(nameID, out value) && value is Color ? (Color)value : default(Color);
        }

        public void SetFloat(string name, float value)
        {
            SetFloat(Shader.PropertyToID(name), value);
        }

        public void SetFloat(int nameID, float value)
        {
            m_Properties[nameID] = value;
        }

        /// <summary>The number set on the property (0 when none was set).</summary>
        public float GetFloat(string name)
        {
            return GetFloat(Shader.PropertyToID(name));
        }

        public float GetFloat(int nameID)
        {
            object value;
            return m_Properties.TryGetValue(nameID, out value) && value is float ? (float)value : 0f;
        }

        public void SetTexture(string name, Texture value)
        {
            int id = Shader.PropertyToID(name);
            m_Properties[id] = value;
            if (name == "_MainTex")
            {
                m_MainTexture = value;
            }
        }
    }
}
