// Stand-in for Unity's Material (UnityEngine): a shader's settings; nothing is drawn.
namespace UnityEngine
{
    public partial class Material : Object
    {
        public Material()
        {
        }

        public Material(Material source)
        {
            name = source.name;
        }
    }
}
